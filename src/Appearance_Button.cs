/*
 * Recolours the Button on this GameObject to match AppearanceManager.selectedAppearanceMode by
 * assigning one of two ColorBlocks that can be edited in the Inspector. The colours are not
 * updated on their own: ChangeColor must be called each time the mode changes.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button)), DisallowMultipleComponent]
public class Appearance_Button : MonoBehaviour
{
    public void ChangeColor()
    {
        Button button = base.gameObject.GetComponent<Button>();
        if (button == null) return;

        // Four modes share two palettes: lightmode and obenmode use lightMode, and darkmode and
        // discordmode use darkMode. Any other mode value leaves the button's colours as they were.
        if (AppearanceManager.selectedAppearanceMode == AccountManager.AppearanceMode.lightmode) button.colors = lightMode; 
        else if (AppearanceManager.selectedAppearanceMode == AccountManager.AppearanceMode.darkmode) button.colors = darkMode;
        else if (AppearanceManager.selectedAppearanceMode == AccountManager.AppearanceMode.obenmode) button.colors = lightMode;
        else if (AppearanceManager.selectedAppearanceMode == AccountManager.AppearanceMode.discordmode) button.colors = darkMode;
    }

    /// <summary>
    /// A black tint whose alpha climbs from 0.2 (normal) to 0.4 (highlighted) to 0.6 (pressed), so
    /// each interaction step darkens the button further.
    /// </summary>
    [Header("LightMode")]
    public ColorBlock lightMode = new ColorBlock()
    {
        normalColor = new Color(0f, 0f, 0f, 0.2f),
        highlightedColor = new Color(0f, 0f, 0f, 0.4f),
        pressedColor = new Color(0f, 0f, 0f, 0.6f),
        selectedColor = new Color(0f, 0f, 0f, 0.2f),
        disabledColor = new Color(0.5f, 0.5f, 0.5f, 0.5f),
        colorMultiplier = 1f,
        fadeDuration = 0.1f
    };

    [Header("DarkMode")]
    public ColorBlock darkMode = new ColorBlock()
    {
        normalColor = new Color(1f, 1f, 1f, 0.2f),
        highlightedColor = new Color(1f, 1f, 1f, 0.4f),
        pressedColor = new Color(1f, 1f, 1f, 0.6f),
        selectedColor = new Color(1f, 1f, 1f, 0.2f),
        disabledColor = new Color(0.5f, 0.5f, 0.5f, 0.5f),
        colorMultiplier = 1f,
        fadeDuration = 0.1f
    };
}
