/*
 * Sets the colour of the Image on this GameObject from four Inspector colours, one per appearance
 * mode, whenever ChangeColor is called.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image)), DisallowMultipleComponent]
public class Appearance_Image : MonoBehaviour
{
    /// <summary>
    /// Each mode has its own colour here. obenMode and discordMode start as the same black and
    /// white as lightMode and darkMode, but they can be set apart.
    /// </summary>
    public Color lightMode = Color.black;
    public Color darkMode = Color.white;
    public Color obenMode = Color.black;
    public Color discordMode = Color.white;

    public void ChangeColor()
    {
        Image image = base.gameObject.GetComponent<Image>();

        // A mode outside these four leaves the current image colour in place.
        if (AppearanceManager.selectedAppearanceMode == AccountManager.AppearanceMode.lightmode) image.color = lightMode;
        else if (AppearanceManager.selectedAppearanceMode == AccountManager.AppearanceMode.darkmode) image.color = darkMode;
        else if (AppearanceManager.selectedAppearanceMode == AccountManager.AppearanceMode.obenmode) image.color = obenMode;
        else if (AppearanceManager.selectedAppearanceMode == AccountManager.AppearanceMode.discordmode) image.color = discordMode;
    }
}
