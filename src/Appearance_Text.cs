/*
 * Sets the required TextMeshProUGUI's color to one of four Inspector colors, picked by the static
 * AppearanceManager.selectedAppearanceMode each time ChangeColor is called.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(TextMeshProUGUI))]
[DisallowMultipleComponent]
public class Appearance_Text : MonoBehaviour
{
    public Color lightMode = Color.black;
    public Color darkMode = Color.white;
    public Color obenMode = Color.black;
    public Color discordMode = Color.white;

    public void ChangeColor()
    {
        TextMeshProUGUI txt = gameObject.GetComponent<TextMeshProUGUI>();
        if (txt == null) return;

        // A mode that matches none of the four branches leaves the current text color unchanged.
        if (AppearanceManager.selectedAppearanceMode == AccountManager.AppearanceMode.lightmode)
            txt.color = lightMode;
        else if (AppearanceManager.selectedAppearanceMode == AccountManager.AppearanceMode.darkmode)
            txt.color = darkMode;
        else if (AppearanceManager.selectedAppearanceMode == AccountManager.AppearanceMode.obenmode)
            txt.color = obenMode;
        else if (AppearanceManager.selectedAppearanceMode == AccountManager.AppearanceMode.discordmode)
            txt.color = discordMode;
    }
}
