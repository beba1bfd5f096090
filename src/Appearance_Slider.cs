/*
 * Recolours the Slider on this GameObject to the palette for the current AppearanceManager mode.
 * It takes effect only when ChangeColor is called.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Slider)), DisallowMultipleComponent]
public class Appearance_Slider : MonoBehaviour
{
    public void ChangeColor()
    {
        Slider slider = base.gameObject.GetComponent<Slider>();
        if (slider == null) return;

        // lightmode and obenmode select lightMode, and darkmode and discordmode select darkMode.
        // Any other value keeps the slider's current colours.
        if (AppearanceManager.selectedAppearanceMode == AccountManager.AppearanceMode.lightmode) slider.colors = lightMode;
        else if (AppearanceManager.selectedAppearanceMode == AccountManager.AppearanceMode.darkmode) slider.colors = darkMode;
        else if (AppearanceManager.selectedAppearanceMode == AccountManager.AppearanceMode.obenmode) slider.colors = lightMode;
        else if (AppearanceManager.selectedAppearanceMode == AccountManager.AppearanceMode.discordmode) slider.colors = darkMode;
    }

    /// <summary>
    /// Opaque black when normal, with the alpha easing to 0.6 on highlight and 0.4 on press.
    /// selectedColor equals normalColor, so a focused slider shows no extra tint. darkMode mirrors
    /// this in white.
    /// </summary>
    [Header("LightMode")]
    public ColorBlock lightMode = new ColorBlock()
    {
        normalColor = new Color(0f, 0f, 0f, 1f),
        highlightedColor = new Color(0f, 0f, 0f, 0.6f),
        pressedColor = new Color(0f, 0f, 0f, 0.4f),
        selectedColor = new Color(0f, 0f, 0f, 1),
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
        selectedColor = new Color(1f, 1f, 1f, 1f),
        disabledColor = new Color(0.5f, 0.5f, 0.5f, 0.5f),
        colorMultiplier = 1f,
        fadeDuration = 0.1f
    };
}
