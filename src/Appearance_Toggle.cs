/*
 * Applies one of two ColorBlocks to the attached Toggle, picked by
 * AppearanceManager.selectedAppearanceMode when ChangeColor is called. It also tints the child
 * Image named Checkmark with that block's normal color. Lightmode and obenmode share the light
 * block, and darkmode and discordmode share the dark one.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
[DisallowMultipleComponent]
public class Appearance_Toggle : MonoBehaviour
{
    /// <summary>
    /// The defaults are black tints whose alpha drops from 1 when normal to 0.6 when highlighted
    /// and 0.4 when pressed. The darkMode block mirrors this in white.
    /// </summary>
    [Header("LightMode")]
    public ColorBlock lightMode = new ColorBlock()
    {
        highlightedColor = new Color(0, 0, 0, 0.6f),
        normalColor = new Color(0, 0, 0, 1),
        pressedColor = new Color(0, 0, 0, 0.4f),
        selectedColor = new Color(0, 0, 0, 1),
        disabledColor = new Color(0.5f, 0.5f, 0.5f, 0.5f),
        colorMultiplier = 1f,
        fadeDuration = .1f
    };

    [Header("DarkMode")]
    public ColorBlock darkMode = new ColorBlock()
    {
        highlightedColor = new Color(1, 1, 1, 0.6f),
        normalColor = new Color(1, 1, 1, 1),
        pressedColor = new Color(1, 1, 1, 0.4f),
        selectedColor = new Color(1, 1, 1, 1),
        disabledColor = new Color(0.5f, 0.5f, 0.5f, 0.5f),
        colorMultiplier = 1f,
        fadeDuration = .1f
    };

    public void ChangeColor()
    {
        Toggle toggle = gameObject.GetComponent<Toggle>();
        Image checkMark = null;
        // If several Images are named Checkmark, the last one found wins. The search also includes
        // the Toggle's own Image.
        foreach (Image img in toggle.GetComponentsInChildren<Image>())
            if (img.name == "Checkmark")
                checkMark = img;
        if (toggle == null) return;

        if (AppearanceManager.selectedAppearanceMode == AccountManager.AppearanceMode.lightmode)
        {
            toggle.colors = lightMode;
            // The Toggle colors are already applied at this point, so a missing Checkmark only
            // skips the tint.
            if (checkMark == null) return;
            checkMark.color = lightMode.normalColor;
        }
        else if (AppearanceManager.selectedAppearanceMode == AccountManager.AppearanceMode.darkmode)
        {
            toggle.colors = darkMode;
            if (checkMark == null) return;
            checkMark.color = darkMode.normalColor;
        }
        else if (AppearanceManager.selectedAppearanceMode == AccountManager.AppearanceMode.obenmode)
        {
            toggle.colors = lightMode;
            if (checkMark == null) return;
            checkMark.color = lightMode.normalColor;
        }
        else if (AppearanceManager.selectedAppearanceMode == AccountManager.AppearanceMode.discordmode)
        {
            toggle.colors = darkMode;
            if (checkMark == null) return;
            checkMark.color = darkMode.normalColor;
        }
    }
}
