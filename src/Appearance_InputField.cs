/*
 * Recolours the TMP_InputField on this GameObject to the palette for the current AppearanceManager
 * mode. The change only happens when ChangeColor is called.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(TMP_InputField)), DisallowMultipleComponent]
public class Appearance_InputField : MonoBehaviour
{
    public void ChangeColor()
    {
        TMP_InputField inputField = base.gameObject.GetComponent<TMP_InputField>();
        if (inputField == null) return;

        // lightmode and obenmode take lightMode, and darkmode and discordmode take darkMode. An
        // unmatched mode changes nothing.
        if (AppearanceManager.selectedAppearanceMode == AccountManager.AppearanceMode.lightmode) inputField.colors = lightMode;
        else if (AppearanceManager.selectedAppearanceMode == AccountManager.AppearanceMode.darkmode) inputField.colors = darkMode;
        else if (AppearanceManager.selectedAppearanceMode == AccountManager.AppearanceMode.obenmode) inputField.colors = lightMode;
        else if (AppearanceManager.selectedAppearanceMode == AccountManager.AppearanceMode.discordmode) inputField.colors = darkMode;
    }

    /// <summary>
    /// Normal is fully opaque, and highlighted and pressed lower the alpha to 0.6 and 0.4, the
    /// reverse of the button palettes. selectedColor (0, 186/255 ≈ 0.73, 1) is identical in both
    /// palettes, so a focused field looks the same in every mode.
    /// </summary>
    [Header("LightMode")]
    public ColorBlock lightMode = new ColorBlock()
    {
        normalColor = new Color(0f, 0f, 0f, 1f),
        highlightedColor = new Color(0f, 0f, 0f, 0.6f),
        pressedColor = new Color(0f, 0f, 0f, 0.4f),
        selectedColor = new Color(0f, 186f/255f, 1f, 1f),
        disabledColor = new Color(0.5f, 0.5f, 0.5f, 0.5f),
        colorMultiplier = 1f,
        fadeDuration = 0.1f
    };

    [Header("DarkMode")]
    public ColorBlock darkMode = new ColorBlock()
    {
        normalColor = new Color(1f, 1f, 1f, 1f),
        highlightedColor = new Color(1f, 1f, 1f, 0.6f),
        pressedColor = new Color(1f, 1f, 1f, 0.4f),
        selectedColor = new Color(0f, 186f / 255f, 1f, 1f),
        disabledColor = new Color(0.5f, 0.5f, 0.5f, 0.5f),
        colorMultiplier = 1f,
        fadeDuration = 0.1f
    };
}
