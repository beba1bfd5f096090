/*
 * Switches the interface language and chooses between German and English strings. SetLanguage
 * updates every Language object found, including inactive ones, and resets the calendar's last
 * refresh and the current calculation type.
 */
using TMPro;
using UnityEngine;

using System;

public class LanguageManager : MonoBehaviour
{
    public static void SetLanguage(AccountManager.Languages language)
    {
        foreach (Language lang in Resources.FindObjectsOfTypeAll<Language>()) lang.SetLanguage(language);
        CalendarManager.lastRefresh = DateTime.MinValue;
        CalculationManager.currentCalculationType = CalculationManager.CalculationTypes.None;
    }

    public static string SetText(string deutsch, string english)
    {
        // English is returned when no settings exist or the stored language is neither English nor
        // German.
        if (!AccountManager.Settings.Exist()) return english;
        if(AccountManager.settings.userdata.language == AccountManager.Languages.english) return english;
        else if (AccountManager.settings.userdata.language == AccountManager.Languages.deutsch) return deutsch;
        else return english;
    }
}
