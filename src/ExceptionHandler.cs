/*
 * Shows errors to the user and records them. The static references to the pop-up prefab, canvas
 * and error-screen widgets are not set in this class and must be assigned before use. Once
 * started, it hides the error screen and listens to Unity's log, so every logged error or
 * exception opens a generic red pop-up and writes error.txt in Documents. ShowPopUp places a
 * pop-up under the canvas and, outside the editor, posts a report when details are given.
 * InternetAvailability checks connectivity and offers a retry pop-up when it fails.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

using System.Runtime.CompilerServices;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using Debug = UnityEngine.Debug;

public class ExceptionHandler : MonoBehaviour
{
    public static GameObject popUpScreen;
    public static GameObject canvas;

    public static GameObject errorScreen;
    public static Button errorScreenTrigger;
    public static TextMeshProUGUI txt_infoTitle;
    public static TextMeshProUGUI txt_infoMessage;
    public static TextMeshProUGUI txt_exceptionMessage;
    public static Button bt_actionProceed;
    public static TextMeshProUGUI txt_buttonProceed;
    public static Button bt_actionOptional;
    public static TextMeshProUGUI txt_buttonOptional;

    void Start()
    {
        errorScreen.SetActive(false);
        Application.logMessageReceived += _onLogMessageReceived;
    }

    async void _onLogMessageReceived(string condition, string stackTrace, LogType type)
    {
        // Warnings and ordinary log messages are ignored.
        if (type != LogType.Exception && type != LogType.Error) return;

        ShowPopUp(new PopUpData(LanguageManager.SetText("Ein unbekannter Fehler ist aufgetreten", "An unknown error occured"),
     LanguageManager.SetText("Wir wissen nicht genau was gerade passiert ist, aber eine Fehlermeldung wurde an uns übertragen und versuchen das Problem zu beheben.\nFalls der Fehler weiterhin bestehen sollte, zögere nicht die Entwickler zu kontaktieren und melde das Problem.", "We don't know what just happened but an error  report was sent to us and we try fixing the problem. If the error persists, don't fear contacting developers and reporting your trouble."),
     PopUpData.Type.red));
        // WriteAllText overwrites the file, so only the latest error is kept; condition and stack
        // trace are joined with no separator.
        File.WriteAllText(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "error.txt"), condition + stackTrace);
    }

    public static void ThrowLogError(ExceptionData e)
    {
        Debug.Log(e.infoTitle + " | " + e.exceptionMessage);
        // Once an ExceptionHandler has started, this LogError also reaches _onLogMessageReceived,
        // so a reported error also shows the generic pop-up and rewrites error.txt.
        Debug.LogError(e.exceptionMessage + " | " + e.exceptionStackTrace);
    }

    #region ExceptionStuff
    public class ErrorMessages
    {
        /// <summary>
        /// These properties are evaluated on each access, so they follow the language current at
        /// that moment.
        /// </summary>
        public static string connectionError => LanguageManager.SetText("Überprüfe deine Internetverbindung und versuche es erneut", "Check your connection to the internet and try again");
        public static string contactDevelopers => LanguageManager.SetText("Falls das Problem bestehen bleiben sollte, kontaktiere Entwickler und melde das Problem", "If the error persists, contact developers and report the problem");

        public static string tryAgain => LanguageManager.SetText("Erneut versuchen", "Try again");
    }

    /// <summary>
    /// Being async void, callers cannot await it; the pop-up is shown first, and the log entry is
    /// written only after the report post finishes.
    /// </summary>
    public static async void ShowPopUp(PopUpData data, ExceptionData e = null)
    {
        var popup = Instantiate(popUpScreen, canvas.transform);
        popup.GetComponent<PopUp>().DisplayWindow(data);

        // In the editor no report is posted and nothing is logged.
        if(e != null && !Application.isEditor) {
            await WebManager.PostErrorReport(e);
            ThrowLogError(e);
        }
    }
    #endregion

    public static bool InternetAvailability(UnityEngine.Events.UnityAction retry = null, System.Action action = null)
    {
        // Both the operating system's network check and Unity's reachability must pass.
        if (NetworkInterface.GetIsNetworkAvailable() && Application.internetReachability != NetworkReachability.NotReachable) return true;
        else
        {
            // A failed check hides the loading screen before the pop-up is shown.
            LoadingHandler.ShowScreen(false);
            ShowPopUp(new PopUpData(LanguageManager.SetText("Verbindung fehlgeschlagen", "Connection failed"), LanguageManager.SetText("Du musst für diese Aktion mit dem Internet verbunden sein.", "You need to establish a connection to the internet for this action"), PopUpData.Type.red, LanguageManager.SetText("Erneut versuchen", "Try again"), retry));
            // The optional action runs at once, not when the retry button is pressed.
            if (action != null) action();
            return false;
        }
    }
}

#region Loading
public class LoadingHandler
{
    public static GameObject loadingScreen;

    /// <summary>
    /// Passing false hides the loading screen; loadingScreen must be assigned first.
    /// </summary>
    public static void ShowScreen(bool active = true)
    {
        loadingScreen.SetActive(active);
    }
}
#endregion
