/*
 * Stores the chosen appearance mode in a static field that the whole app shares, and pushes it to
 * the UI. SetAppearance tells each appearance component to recolour itself, and SetColor and
 * SetSprite pick between a light and a dark value based on that mode.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System;
using Microsoft.Win32;

public class AppearanceManager : MonoBehaviour
{
    [HideInInspector]
    public static AccountManager.AppearanceMode selectedAppearanceMode = AccountManager.AppearanceMode.lightmode;

    public static void SetAppearance(AccountManager.AppearanceMode mode)
    {
        selectedAppearanceMode = mode;

        // Resources.FindObjectsOfTypeAll also returns inactive objects, so hidden screens are
        // recoloured as well; the mode is stored first so it is already current during this pass.
        foreach (Appearance_Text component in Resources.FindObjectsOfTypeAll<Appearance_Text>())
            component.ChangeColor();

        foreach (Appearance_Toggle component in Resources.FindObjectsOfTypeAll<Appearance_Toggle>())
            component.ChangeColor();

        foreach (Appearance_Image component in Resources.FindObjectsOfTypeAll<Appearance_Image>())
            component.ChangeColor();

        foreach (Appearance_Button component in Resources.FindObjectsOfTypeAll<Appearance_Button>())
            component.ChangeColor();

        foreach (Appearance_InputField component in Resources.FindObjectsOfTypeAll<Appearance_InputField>())
            component.ChangeColor();

        foreach (Appearance_Dropdown component in Resources.FindObjectsOfTypeAll<Appearance_Dropdown>())
            component.ChangeColor();

        foreach (Appearance_Slider component in Resources.FindObjectsOfTypeAll<Appearance_Slider>())
            component.ChangeColor();

        foreach (Appearance_Scrollbar component in Resources.FindObjectsOfTypeAll<Appearance_Scrollbar>())
            component.ChangeColor();

        // Marks the Vertretungsplan as not loaded and sets the calendar's last refresh time to the
        // earliest possible value.
        VertretungsplanManager.vertretungsplanIsLoaded = false;
        CalendarManager.lastRefresh = DateTime.MinValue;
    }

    public static Color SetColor(Color lightMode, Color darkMode)
    {
        // Only darkmode picks the dark value; lightmode, obenmode and discordmode all get the
        // light one.
        if (selectedAppearanceMode == AccountManager.AppearanceMode.lightmode)
            return lightMode;
        else if (selectedAppearanceMode == AccountManager.AppearanceMode.darkmode)
            return darkMode;
        else
            return lightMode;
    }

    public static Sprite SetSprite(Sprite lightMode, Sprite darkMode)
    {
        if (selectedAppearanceMode == AccountManager.AppearanceMode.lightmode)
            return lightMode;
        else if (selectedAppearanceMode == AccountManager.AppearanceMode.darkmode)
            return darkMode;
        else
            return lightMode;
    }
}
