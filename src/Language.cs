/*
 * Writes the German or English string to the attached TextMeshProUGUI and turns each literal "/n"
 * into a line break. Other language values leave the text unchanged.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(TextMeshProUGUI))]
[DisallowMultipleComponent]
public class Language : MonoBehaviour
{
    public string deutsch;
    public string englisch;


    public void SetLanguage(AccountManager.Languages lan)
    {
        if (lan == AccountManager.Languages.deutsch)
            gameObject.GetComponent<TextMeshProUGUI>().text = deutsch.Replace("/n", "\n");
        else if (lan == AccountManager.Languages.english)
            gameObject.GetComponent<TextMeshProUGUI>().text = englisch.Replace("/n", "\n");
    }
}
