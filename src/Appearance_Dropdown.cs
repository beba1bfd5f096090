/*
 * Recolours the TMP_Dropdown on this GameObject to the palette that fits
 * AppearanceManager.selectedAppearanceMode. Nothing changes until ChangeColor is called, so it has
 * to be called again after every mode switch.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(TMP_Dropdown)), DisallowMultipleComponent]
public class Appearance_Dropdown : MonoBehaviour
{
    public void ChangeColor()
    {
        TMP_Dropdown dropdown = base.gameObject.GetComponent<TMP_Dropdown>();
        if (dropdown == null) return;

        // Light and "oben" modes both map to lightMode, and dark and "discord" modes both map to
        // darkMode. A mode value outside these four keeps the current colours.
        if (AppearanceManager.selectedAppearanceMode == AccountManager.AppearanceMode.lightmode) dropdown.colors = lightMode;
        else if (AppearanceManager.selectedAppearanceMode == AccountManager.AppearanceMode.darkmode) dropdown.colors = darkMode;
        else if (AppearanceManager.selectedAppearanceMode == AccountManager.AppearanceMode.obenmode) dropdown.colors = lightMode;
        else if (AppearanceManager.selectedAppearanceMode == AccountManager.AppearanceMode.discordmode) dropdown.colors = darkMode;
    }

    /// <summary>
    /// A black overlay whose alpha rises 0.2, 0.4, 0.6 across normal, highlighted and pressed. The
    /// darkMode block below repeats these steps in white so that it shows on dark backgrounds.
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
