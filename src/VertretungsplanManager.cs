/*
 * Downloads the substitution plan XML for one weekday, parses it and fills a scroll view with one
 * field per changed lesson, plus the plan's title and its footer notes. LoadVertretungsplan is the
 * entry point from the UI: it shows the loading screen, hides the main menu and calls
 * SetVertretungsPlan only on a reload or when no plan has been loaded yet. SetVertretungsPlan
 * works out the weekday abbreviation, downloads to a temporary file, loads it as an XmlDocument,
 * deletes the file and walks the head, main and footer elements in document order.
 * OpenVertretungsplanInWebMethod repeats the weekday logic to open the same XML address outside
 * the app.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Xml;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the scene references the plan screen is built from. The static loaded flag is shared by
/// every instance, so a loaded plan stays loaded across scene objects.
/// </summary>
public class VertretungsplanManager : MonoBehaviour
{
    #region Variables
    [Header("----Components----")]
    public GameObject MainMenuScreen;
    public GameObject VertretungsplanScreen;
    [Space]
    public GameObject field_Änderungen;
    /// <summary>
    /// Receives the plan's title text, prefixed with the requested class when one is given.
    /// </summary>
    public TextMeshProUGUI txt_VetretungsplanSpecification;
    /// <summary>
    /// All three are used as prefabs and cloned into the scroll content. The no-changes text is
    /// also enabled or disabled directly at the end of parsing.
    /// </summary>
    public TextMeshProUGUI txt_vertretungsplan_subtitle,
        txt_vertretungsplan_informationen,
        txt_vertretungsplan_keineänderungen;

    /// <summary>
    /// A fresh copy of this prefab becomes the scroll view's content on every load, so old rows are
    /// dropped together with the previous copy.
    /// </summary>
    public VerticalLayoutGroup scrollviewLayoutGroupPrefab_vertretungsplan;
    public ScrollRect ScrollView_Vertretungsplan;
    [Space]

    #endregion

    #region Functions

    public static bool vertretungsplanIsLoaded = false;

    /// <summary>
    /// async void, so callers cannot await it. The loading screen is hidden here after the awaited
    /// work, and SetVertretungsPlan also hides it on its own exit paths.
    /// </summary>
    public async void LoadVertretungsplan(bool isReload)
    {
        LoadingHandler.ShowScreen(true);
        MainMenuScreen.SetActive(false);

        // Without a reload request, an already loaded plan is kept and no download happens. The
        // flag is set only after a complete parse, so a failed attempt is retried next time.
        if((isReload || !vertretungsplanIsLoaded))
        {
            // The full version passes an empty class. In the row filter an empty string is
            // contained in every class cell, so every row is listed.
            await SetVertretungsPlan(Wochentage.morgen, AccountManager.settings.vertretungsplan.fullVersion ? "" : AccountManager.settings.userdata.klasse);
        }

        LoadingHandler.ShowScreen(false);
    }

    public void OpenVertretungsplanInWeb()
    {
        OpenVertretungsplanInWebMethod(Wochentage.morgen);
    }

    public async Task SetVertretungsPlan(Wochentage wochentag = Wochentage.morgen, string requestedKlasse = "")
    {
        // Yields once before the synchronous download below blocks the thread, letting the frame
        // that shows the loading screen go on first.
        await Task.Delay(1);
        
        // On no connection the method ends here. The first lambda reruns this call with the same
        // weekday and class, and the second hides the loading screen.
        if (!ExceptionHandler.InternetAvailability(() => SetVertretungsPlan(wochentag, requestedKlasse), () => LoadingHandler.ShowScreen(false)))
            return;
        
        /*---------------------------Instantiate Scrollview----------------------------*/
        #region Instantiate ScrollView
        if (ScrollView_Vertretungsplan.GetComponentInChildren<VerticalLayoutGroup>() != null)
            Destroy(ScrollView_Vertretungsplan.GetComponentInChildren<VerticalLayoutGroup>().gameObject);

        // Parents the new content under the scroll view and points ScrollRect.content at it. Rows
        // from an earlier load or weekday are therefore not stacked onto the new ones.
        GameObject scrollviewLayoutGroup_vertretungsplan = Instantiate(scrollviewLayoutGroupPrefab_vertretungsplan.gameObject, ScrollView_Vertretungsplan.transform);
        ScrollView_Vertretungsplan.content = scrollviewLayoutGroup_vertretungsplan.GetComponent<RectTransform>();
        #endregion

        //Wenn Samstag, Sonntag oder "Morgen" gewählt wurde geht aus date diesen Tag aus. In Morgen wird der kommende Wochentag ausgewählt !
        /*---------------Get String specifier for the selected weekday in several languages-----------------*/
        #region Get String specifier

        Dictionary<string, string> weekDaysEng = new()
            {
                { "Mon", "Mo"},
                { "Tue", "Di"},
                { "Wed", "Mi"},
                { "Thu", "Do"},
                { "Fri", "Fr"},
                { "Sat", "Sa"},
                { "Sun", "So"}
            };

        // For "morgen" the weekday is derived from tomorrow's date: the English DayOfWeek name is
        // cut to three letters and mapped, e.g. tomorrow Thursday gives "Thu" then "Do". Other
        // values use the first two letters of the enum name, capitalised like the file names, e.g.
        // "dienstag" gives "Di".
        string wochentagKürzel = wochentag != Wochentage.morgen ? wochentag.ToString().Substring(0, 1).ToUpper() + wochentag.ToString().Substring(1, 1) : weekDaysEng[DateTime.Today.AddDays(1).DayOfWeek.ToString().Remove(3)];
        // The plan has no weekend files, so weekend days fall back to Monday. Example: on a
        // Friday, "morgen" gives tomorrow "Sat", then "Sa", then "Mo".
        if (wochentagKürzel == "Sa" || wochentagKürzel == "So") wochentagKürzel = "Mo";

        // The file name ends with the two-letter abbreviation and ".xml", e.g. "Di" gives a name
        // ending in "Di.xml".
        string url = QuaroLia.Server("https://cms.sachsen.schule/fileadmin/_special/gruppen/837/Vertretungsplan/p") + wochentagKürzel + ".xml";
        // Temporary download target. It is removed after a successful load and also when the
        // content fails to parse as XML.
        string filepath = Path.Combine(Application.dataPath, "Vertretungsplan.xml");
        #endregion

        /*---------------------------Download the file-------------------------*/
        #region XML DownloadAndParse
        using (System.Net.WebClient client = new System.Net.WebClient())
        {
            try
            {
                // A failed download shows a red pop-up whose retry button reruns this call, posts
                // an error report and returns. The loaded flag stays false.
                client.DownloadFile(url, filepath);
            }
            catch(Exception e)
            {
                LoadingHandler.ShowScreen(false);
                ExceptionHandler.ShowPopUp(new PopUpData(LanguageManager.SetText("Vetretungsplan konnte nicht geladen werden", "Vertertungsplan could not be loaded"),
                    LanguageManager.SetText("Beim download des Vertretungsplans ist ein Fehler aufgetreten. Überprüfe deine Internetverbindung und versuche es nochmal!", "Something went wrong while downloading the Vertretungslplan. Check your connection to the internet and try again!"),
                    PopUpData.Type.red, LanguageManager.SetText("Erneut versuchen", "Try again"), () => SetVertretungsPlan(wochentag, requestedKlasse), true));

                await WebManager.PostErrorReport(new ExceptionData(e));
                return;
            }
        }
        /*--------------------------Setup Values-----------------*/

        string änderungen = "";

        // Reused for every matching row and overwritten in full before each field is filled.
        string klasse = "";
        string stunde = "";
        string fach = "";
        string lehrer = "";
        string raum = "";
        string info = "";
        int changes = 0;

        /*--------------------Pase XML file-----------------*/
        XmlDocument doc = new();
        // With no resolver, external resources that the document references are not fetched while
        // loading.
        doc.XmlResolver = null;
        try
        {
            doc.Load(filepath);
        }
        catch (XmlException e)
        {
            // A file that is no plan (an error page, say) is dropped like a failed download.
            File.Delete(filepath);
            LoadingHandler.ShowScreen(false);
            ExceptionHandler.ShowPopUp(new PopUpData(LanguageManager.SetText("Vetretungsplan konnte nicht geladen werden", "Vertertungsplan could not be loaded"),
                ExceptionHandler.ErrorMessages.contactDevelopers, PopUpData.Type.red, LanguageManager.SetText("Erneut versuchen", "Try again"), () => SetVertretungsPlan(wochentag, requestedKlasse), true));

            await WebManager.PostErrorReport(new ExceptionData(e));
            return;
        }
        XmlNode node = doc.DocumentElement;
        // The parsed DOM is in memory, so the temporary file is no longer needed.
        File.Delete(filepath);

        // Only the root's direct children named "kopf", "haupt" and "fuss" are handled. Any other
        // element is skipped.
        foreach (XmlNode item in node.ChildNodes)
        {
            if (item.Name == "kopf") //head at the beginning :|
            {
                foreach (XmlNode child in item.ChildNodes)
                {
                    if (child.Name == "titel") //title (which day)
                    {
                        // An empty class means the full plan, so the title is shown without a
                        // prefix.
                        if (requestedKlasse == "")
                            txt_VetretungsplanSpecification.text = child.InnerText;
                        else
                            txt_VetretungsplanSpecification.text = requestedKlasse + " - " + child.InnerText;
                    }
                }
            }
            if (item.Name == "haupt") //announcements
            {
                foreach (XmlNode child in item.ChildNodes)
                {
                    // This is a substring match on the first cell. For example, class "5" also
                    // matches rows for "5a" and "15". An empty class matches every row.
                    if (child.ChildNodes.Item(0).InnerText.Contains(requestedKlasse)) //search for selected classnumber
                    {
                        // The "Änderungen" heading is added only before the first matching row.
                        if (changes == 0)
                        {
                            TextMeshProUGUI subtitleÄnderungen = Instantiate(txt_vertretungsplan_subtitle, scrollviewLayoutGroup_vertretungsplan.transform);
                            subtitleÄnderungen.text = "Änderungen";
                            subtitleÄnderungen.color = AppearanceManager.SetColor(Color.black, Color.white);
                        }

                        // Cells are read by position: class, hour, subject, teacher, room, info.
                        // Each row needs at least six child nodes.
                        klasse = child.ChildNodes.Item(0).InnerText;
                        stunde = child.ChildNodes.Item(1).InnerText;
                        fach = child.ChildNodes.Item(2).InnerText;
                        lehrer = child.ChildNodes.Item(3).InnerText;
                        raum = child.ChildNodes.Item(4).InnerText;
                        info = child.ChildNodes.Item(5).InnerText;

                        //Unsettable values
                        if (stunde.Length == 0)
                            stunde = "----";
                        if (fach.Length == 0)
                            fach = "----";
                        if (lehrer.Length == 0)
                            lehrer = "----";
                        if (raum.Length == 0)
                            raum = "----";
                        //Create a new Field and Text
                        GameObject currentField = Instantiate(field_Änderungen, scrollviewLayoutGroup_vertretungsplan.transform, false);
                        //Set Text
                        foreach (TMP_Text label in currentField.GetComponentsInChildren<TMP_Text>())
                        {
                            // Labels are chosen by a substring of their lower-cased object name,
                            // so the prefab's text children must contain these words in their
                            // names.
                            if (label.gameObject.name.ToLower().Contains("klasse"))
                                label.text = klasse;
                            if (label.gameObject.name.ToLower().Contains("stunde"))
                                label.text = stunde;
                            if (label.gameObject.name.ToLower().Contains("fach"))
                                label.text = fach;
                            if (label.gameObject.name.ToLower().Contains("lehrer"))
                                label.text = lehrer;
                            if (label.gameObject.name.ToLower().Contains("raum"))
                                label.text = raum;
                            if (label.gameObject.name.ToLower().Contains("info"))
                                label.text = info;

                            label.color = AppearanceManager.SetColor(Color.black, Color.white);
                        }

                        // The counter controls both the one-time heading and the no-changes notice
                        // below.
                        changes++;
                    }
                }


                // If no row matched the class, a copy of the no-changes text is placed into the
                // list instead.
                if (changes == 0)
                {
                    TextMeshProUGUI subtitleKeineÄnderungen = Instantiate(txt_vertretungsplan_keineänderungen, scrollviewLayoutGroup_vertretungsplan.transform);
                    subtitleKeineÄnderungen.color = AppearanceManager.SetColor(Color.black, Color.white);
                }
            }

            // Reset for every top-level element, so only the footer's own lines are collected.
            String zusÄndText = String.Empty;
            if (item.Name == "fuss") //additional information
            {
                foreach (XmlNode child in item.ChildNodes)
                    zusÄndText += child.InnerText + "\n";

                // An empty footer adds neither the heading nor the text block.
                if (zusÄndText != String.Empty)
                {
                    TextMeshProUGUI subtitleZusÄnd = Instantiate(txt_vertretungsplan_subtitle, scrollviewLayoutGroup_vertretungsplan.transform);
                    subtitleZusÄnd.text = "Zusätzliche Informationen";
                    subtitleZusÄnd.color = AppearanceManager.SetColor(Color.black, Color.white);
                    TextMeshProUGUI subtextZusÄnd = Instantiate(txt_vertretungsplan_informationen, scrollviewLayoutGroup_vertretungsplan.transform);
                    subtextZusÄnd.text = zusÄndText;
                    subtextZusÄnd.color = AppearanceManager.SetColor(Color.black, Color.white);
                }
            }
        }
        /*----------------------Set Output for no changes--------------------*/
        if (änderungen.Length == 0)
            txt_vertretungsplan_keineänderungen.enabled = true;
        else
            txt_vertretungsplan_keineänderungen.enabled = false;
        #endregion
        /*-----------------hide loading screen---------------*/
        
        LoadingHandler.ShowScreen(false);
        
        // Reached only after download and parse both succeed. LoadVertretungsplan then skips
        // reloading until it is asked to reload.
        vertretungsplanIsLoaded = true;
    }

    /// <summary>
    /// Applies the same weekday rules as SetVertretungsPlan, including the weekend-to-Monday step,
    /// then hands the address to Process.Start.
    /// </summary>
    public void OpenVertretungsplanInWebMethod(Wochentage wochentag = Wochentage.morgen)
    {

        /*------------Get Weekday----------------*/
        string wochentagKürzel = null;

        Dictionary<string, string> weekDaysEng = new()
            {
                { "Mon", "Mo"},
                { "Tue", "Di"},
                { "Wed", "Mi"},
                { "Thu", "Do"},
                { "Fri", "Fr"},
                { "Sat", "Sa"},
                { "Sun", "So"}
            };

        if (wochentag != Wochentage.morgen)
        {
            wochentagKürzel = wochentag.ToString().Substring(0, 1).ToUpper() + wochentag.ToString().Substring(1, 1);
        }
        else
        {
            wochentagKürzel = weekDaysEng[DateTime.Today.AddDays(1).DayOfWeek.ToString().Remove(3)];
        }
        if (wochentagKürzel == "Sa" || wochentagKürzel == "So") wochentagKürzel = "Mo";
        Process.Start(QuaroLia.Server("https://cms.sachsen.schule/fileadmin/_special/gruppen/837/Vertretungsplan/p") + wochentagKürzel + ".xml");
    }
    #endregion

    /// <summary>
    /// morgen is the first value and the parameter default. For the other values, the first two
    /// letters of the name, with the first one capitalised, form the file abbreviation: "mittwoch"
    /// gives "Mi".
    /// </summary>
    public enum Wochentage
    {
        morgen,
        montag,
        dienstag,
        mittwoch,
        donnerstag,
        freitag
    }
}
