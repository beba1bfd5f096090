/*
 * MainManager is a Unity component that starts the app and lays out its first screens. Awake shows
 * only the main menu, and copies the error, pop-up and loading UI references into the static
 * fields of ExceptionHandler and LoadingHandler. It then loads the stored settings, checks for
 * updates, and either refreshes the user's permission and applies the settings or opens the
 * welcome screen on a first run. Start labels unfinished objects, starts the clock, reports online
 * status, fetches tip and fact texts and begins a loop of information pop-ups. The static
 * AccountManager.settings is the shared state that every step reads and writes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System.Threading.Tasks;
using UnityEngine.UI;

/// <summary>
/// Its public fields are assigned in the Unity Inspector, and Awake uses them before any await, so
/// an unassigned one stops startup there.
/// </summary>
public class MainManager : MonoBehaviour
{
    /// <summary>
    /// Its GameObject is given to ExceptionHandler, and its transform is the parent of every
    /// information pop-up that ShowInformation creates.
    /// </summary>
    public CanvasScaler canvas;
    [Header("Screens")]
    public GameObject
    mainMenuScreen,
    schoolcalendarScreen,
    vertretungsplanScreen,
    settingsScreen,
    welcomeScreen,
    calculatorScreen,

    datetimeSubScreenScreen,
    autoUpdateScreen,
    oberstufenBeraterScreen,
    creditsScreen,
    exitButton,
    descriptionScreen,
    loadingScreen;

    /// <summary>
    /// Template that ShowInformation copies under the canvas for each tip or fact.
    /// </summary>
    public PopUp informationPopUp;

    [Header("SchoolCalendarScreens")]
    public GameObject
    calendar_NewEventScreen,
    calendar_EventInformationScreen,
    calendar_EventSubjectScreen,
    calendar_EventTypeScreen;

    [Header("ErrorScreen")]
    public GameObject errorScreen;
    public GameObject popUpScreen;
    public Button errorScreenTrigger;
    /// <summary>
    /// These error-screen texts and buttons are not used here directly. Awake hands them to
    /// ExceptionHandler.
    /// </summary>
    public TextMeshProUGUI 
    txt_infoTitle,
    txt_infoMessage,
    txt_exceptionMessage;
    
    public Button bt_actionProceed;
    public TextMeshProUGUI txt_buttonProceed;
    
    public Button bt_actionOptional;
    public TextMeshProUGUI txt_buttonOptional;
    [Header("CreditScreen")]
    public GameObject 
        ScrollScreen,
        CreditsScreen,
        DatenschutzerklärungScreen;

   [Header("Texts")]

    public TextMeshProUGUI txt_datetime;
    public TextMeshProUGUI txt_updateState;
    [Header("Buttons")]
    public Button bt_calculator;
    public Button bt_vertretungsplan;
    public Button bt_schoolcalendar;
    [Header("Toogle")]
    public Toggle toggle_autostart;
    public Toggle toggle_showyesterday;
    public Toggle toggle_showtoday;
    public Toggle toggle_compactMode;
    public Toggle toggle_fullVersion;
    public Toggle toggle_fullScreen;
    public Toggle toggle_autoCompletion;
    public Toggle toggle_insertVariables;
    [Header("Slider")]
    public Slider slider_maxDays;
    public Slider slider_maxEvents;
    public Slider slider_refreshTime;
    public Slider slider_decimals;
    public Slider slider_zoom;

    [Header("Scripts")]
    public AccountManager accountManager;
    public LanguageManager lanManager;
    public AppearanceManager appearanceManager;

    async void Awake(){
        // settings starts from the defaults for every section while the UI is wired. Settings.Get
        // replaces it further down.
        AccountManager.settings = AccountManager.Settings.Default(AccountManager.Settings.Type.all);
        // Only the main menu stays visible. All calendar sub-screens are hidden, and the credits
        // area opens on its scroll and credits pages.
        mainMenuScreen.SetActive(true);
        schoolcalendarScreen.SetActive(false);
        vertretungsplanScreen.SetActive(false);
        settingsScreen.SetActive(false);
        welcomeScreen.SetActive(false);
        datetimeSubScreenScreen.SetActive(false);
        exitButton.SetActive(false);
        autoUpdateScreen.SetActive(false);
        creditsScreen.SetActive(false);
        oberstufenBeraterScreen.SetActive(false);
        calculatorScreen.SetActive(false);
        loadingScreen.SetActive(false);

        calendar_EventInformationScreen.SetActive(false);
        calendar_NewEventScreen.SetActive(false);
        calendar_EventSubjectScreen.SetActive(false);
        calendar_EventTypeScreen.SetActive(false);

        ScrollScreen.SetActive(true);
        CreditsScreen.SetActive(true);
        DatenschutzerklärungScreen.SetActive(false);
        
        // ShowPopUp depends on these static references, so they have to be set before
        // CheckForUpdates or CheckSettings can raise a pop-up.
        ExceptionHandler.errorScreen = errorScreen;
        ExceptionHandler.popUpScreen = popUpScreen;

        ExceptionHandler.canvas = canvas.gameObject;
        
        ExceptionHandler.txt_infoTitle = txt_infoTitle;
        ExceptionHandler.txt_infoMessage = txt_infoMessage;
        ExceptionHandler.txt_exceptionMessage = txt_exceptionMessage;
        
        ExceptionHandler.txt_buttonOptional = txt_buttonOptional;
        ExceptionHandler.bt_actionOptional = bt_actionOptional;
        
        ExceptionHandler.txt_buttonProceed = txt_buttonProceed;
        ExceptionHandler.bt_actionProceed = bt_actionProceed;
        
        ExceptionHandler.errorScreenTrigger = errorScreenTrigger;
        LoadingHandler.loadingScreen = loadingScreen;

        // Disabling the Button component makes clicks do nothing while the buttons stay visible.
        bt_vertretungsplan.enabled = false;
        bt_schoolcalendar.enabled = false;
        AccountManager.settings = AccountManager.Settings.Get();

        //Legt das Token fest
        if (AccountManager.Settings.Registered()) WebManager.client.DefaultRequestHeaders.Add("token", WebManager.GenerateToken());

        // Awake is async void, so Unity does not wait for it. Start begins once this first await
        // yields, and its work overlaps the update check and settings load.
        await CheckForUpdates();
        //Wenn Settings schon vorhanden sind
        if (AccountManager.Settings.Exist())
        {
            // The server's permission and username are fetched before LoadSettings copies them
            // into the settings UI.
            await CheckSettings();
            LoadSettings();
        }
        else
        { //SETTINGS SIND NICHT VORHANDEN
            // With no stored settings, the welcome screen replaces the main menu and the window is
            // set to 960×540, not full screen.
            welcomeScreen.SetActive(true);
            mainMenuScreen.SetActive(false);
            accountManager.SetUpWelcomeScreen();
            Screen.SetResolution(960, 540, false);
        }
    }

    async void Start()
    {
        //Zeige "Demnächst" Tag an
        foreach (RectTransform child in Resources.FindObjectsOfTypeAll<RectTransform>())
        {
            // FindObjectsOfTypeAll also returns inactive objects, so tagged items on hidden
            // screens get the label too. Objects that already have a GameobjectDescription keep
            // their own text.
            if (child.tag == "AvailableSoon")
            {
                GameobjectDescription com;
                if (!child.gameObject.TryGetComponent<GameobjectDescription>(out com))
                {
                    GameobjectDescription desc = child.gameObject.AddComponent<GameobjectDescription>();
                    desc.txtDeutsch = "Bald verfügbar";
                    desc.txtEnglisch = "Available soon";
                }
            }
        }

        // UpdateDatetime loops forever, so it is started without await. Awaiting it would block
        // the rest of Start.
        UpdateDatetime();

        if (AccountManager.Settings.Exist())
        {
            // Registered on Application.quitting only when settings existed at Start. It saves
            // every settings section and reports the last-online time.
            async void Quit()
            {
                if (AccountManager.Settings.Exist()) AccountManager.Settings.Save(AccountManager.Settings.Type.all, false);
                await WebManager.ModifyUserRequest(false, false, new ModifyUserRequestParameter(WebManager.ModifyUserRequestParameterName.lastonline, WebManager.FormatDatetime()));
            }
            Application.quitting += Quit;
            // The start-up report sends the operating system along with the last-online time.
            await WebManager.ModifyUserRequest(false, false, new ModifyUserRequestParameter(WebManager.ModifyUserRequestParameterName.lastonline, WebManager.FormatDatetime()), new ModifyUserRequestParameter(WebManager.ModifyUserRequestParameterName.os, SettingsManager.GetOperatingSystem()));
        }
        (UpdateManager.Version.Difference, UpdateManager.Version.Elements, UpdateManager.Version) updatestate = await UpdateManager.UpdateAvailable();
        // News is handled only when the installed version is not older than the available one.
        if (AccountManager.Settings.Exist() && updatestate.Item1 != UpdateManager.Version.Difference.older) await WebManager.HandleNews();
        // The texts are fetched before the pop-up loop starts, so its first message can already
        // draw on them.
        await GetInformationTexts();
        ShowInformation();
    }

    public async Task CheckForUpdates()
    {
        new WaitForEndOfFrame();
        new WaitForEndOfFrame();
        // When HandleNewVersion returns true, the check ends without searching for updates.
        bool action = await UpdateManager.HandleNewVersion();
        if (action) return;
        txt_updateState.text = "Searching for Updates";
        var response = await UpdateManager.UpdateAvailable();
        // Returns quietly unless the installed version is older. Item2 tells which version element
        // differs: anything ranked below revision forces the update, while a revision-only
        // change offers it with an Ignore option.
        if (response.Item1 != UpdateManager.Version.Difference.older) return;
        if (response.Item2 < UpdateManager.Version.Elements.revision) ExceptionHandler.ShowPopUp(new PopUpData(LanguageManager.SetText("Update verfügbar", "Update available"), LanguageManager.SetText("Gute Nachrichten! Eine neue Version von SchoolApp mit coolen neuen Funktionen und Fixes ist verfügbar. Du musst SchoolApp aktualisieren, um sie weiter zu benutzen", "Good news! A new version of SchoolApp and many awesome new features and fixes is available. In order to use SchoolApp you need to update it"), PopUpData.Type.blue, LanguageManager.SetText("Aktualisieren", "Update"), async delegate () { await UpdateManager.DownloadUpdates(); }));
        else ExceptionHandler.ShowPopUp(new PopUpData(LanguageManager.SetText("Update verfügbar", "Update available"), LanguageManager.SetText("Hey, hast du in letzter Zeit nervende Bugs oder Probleme gehabt? Wir haben gerade ein paar Fixes gemacht um diesen hoffentlich ein Ende zu setzen!/nDu musst SchoolApp nicht dringend updaten, aber wir empfehlen dir immer auf dem neuesten Stand zu bleiben, sodass du nichts verpasst.", "Hey, have you experienced some weird bugs and issues in the past? Well, we just made some fixes to hopefully put an end to all the trouble!/nYou don't necessarily need to update SchoolApp, but we strongly encourage you to stay up to date with the latest stable version so you don't miss out on anything."), PopUpData.Type.blue, LanguageManager.SetText("Aktualisieren", "Update"), async delegate () { await UpdateManager.DownloadUpdates(); }, true, LanguageManager.SetText("Ignorieren", "Ignore")));

    }

    /// <summary>
    /// Each wait runs to the next full minute. At 10:15:42 it waits (60−42)×1000 = 18000 ms, so the
    /// next refresh happens at 10:16:00.
    /// </summary>
    async Task UpdateDatetime(){
        while(true){
            txt_datetime.text = DateTime.Now.ToShortTimeString() + "\n" + DateTime.Today.ToLongDateString();
            await Task.Delay((60-DateTime.Now.Second)*1000);
        }
    }
/// <summary>
/// Überprüft, ob die Berechtigung des Nutzers noch dieselbe ist.
/// </summary>
    public async Task CheckSettings()
    {
        (HttpRequest, RequestedUserData) data = await WebManager.GetUserRequest();
        // On success, the server's numeric permission is cast into PermissionState and saved with
        // the username. Only the userdata section is written.
        if (data.Item1.status.requestSuccess)
        {
            AccountManager.settings.userdata.permissionState = (AccountManager.PermissionState)data.Item2.permission;
            AccountManager.settings.userdata.username = data.Item2.username;
            AccountManager.Settings.Save(AccountManager.Settings.Type.userdata, false);
        }
        else
        {
            // After a failed request, permission falls back to basic and is saved, so an offline
            // start runs with basic rights. The red pop-up has an empty button text.
            AccountManager.settings.userdata.permissionState = AccountManager.PermissionState.basic;
            AccountManager.Settings.Save(AccountManager.Settings.Type.userdata, false);
            ExceptionHandler.ShowPopUp(new PopUpData(LanguageManager.SetText("Verbindung fehlgeschlagen", "Connection failed"), LanguageManager.SetText("Deine Einstellungen konnten nicht geladen werden./nÜberprüfe deine Internetverbindung und probiere es erneut.", "Your settings could not be loaded./nCheck your connection to the internet and try again later."), PopUpData.Type.red, ""));
        }
    }

    /// <summary>
    /// Applies AccountManager.settings to SettingsManager and to this class's toggles and sliders.
    /// It expects CheckSettings to have finished when called from Awake.
    /// </summary>
    public void LoadSettings()
    {
        AccountManager.Settings settings = AccountManager.settings; //User information

        // FindObjectOfType returns a loaded, active SettingsManager. If there is none, the next
        // line fails.
        SettingsManager settingsManager = GameObject.FindObjectOfType<SettingsManager>();
        settingsManager.SaveUsername(settings.userdata.username);
        // The toggle arrays are indexed by each enum's integer value, so their order must match
        // the enum order.
        settingsManager.toggles_language[(int)settings.userdata.language].isOn = true;
        settingsManager.toggles_appearance[(int)settings.userdata.appearance].isOn = true;
        settingsManager.toggles_permission[(int)settings.userdata.permissionState].isOn = true;

        settingsManager.SetLanguage((int)settings.userdata.language);
        settingsManager.SetAppearanceMode((int)settings.userdata.appearance);
        settingsManager.SetMainMenuButtons();

        settingsManager.SaveFullScreen(settings.userdata.fullScreen);

        // Autostart comes from the file system, not from the stored value: it is on when a .lnk
        // shortcut named after the product exists in the user's Startup folder.
        toggle_autostart.isOn = System.IO.File.Exists(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Startup), Application.productName + ".lnk"));
        settings.userdata.autoStart = toggle_autostart.isOn;

        toggle_showtoday.isOn = settings.schoolCalendar.showToday;
        toggle_showyesterday.isOn = settings.schoolCalendar.showYesterday;
        toggle_compactMode.isOn = settings.schoolCalendar.compactMode;
        toggle_fullVersion.isOn = settings.vertretungsplan.fullVersion;
        toggle_fullScreen.isOn = settings.userdata.fullScreen;
        toggle_autoCompletion.isOn = settings.calculator.autoCompletion;
        toggle_insertVariables.isOn = settings.calculator.insertVariables;

        slider_maxDays.value = settings.schoolCalendar.maxDays;
        slider_maxEvents.value = settings.schoolCalendar.maxEvents;
        slider_refreshTime.value = settings.schoolCalendar.calendarRefreshTimeSpan;

        slider_decimals.value = settings.calculator.decimals;

        slider_zoom.value = settings.userdata.zoom;
        // The zoom slider is set first, so Screen_SaveZoom can work with the stored zoom.
        settingsManager.Screen_SaveZoom();
    }

    public void Quit(){ //Wird durch Button aufgerufen -> MainMenu -> exitButton
        Application.Quit();
    }

    //INFORMATION
    public async Task ShowInformation(){
        // While another screen is open, the loop retries every 20 seconds and shows nothing.
        if(!mainMenuScreen.activeSelf){ //Ist das Hauptmenü nicht geöffnet?
            await Task.Delay(20000);
            ShowInformation();
            return;
        } 
        List<string[]> messageArray = new List<string[]>();
        string title = string.Empty;
        // lan picks the language array (0 German, 1 English, per the field comments), and perm is
        // compared against the permission tiers.
        int lan = (int)AccountManager.settings.userdata.language;
        int perm = (int)AccountManager.settings.userdata.permissionState;
        // Next(0,2) excludes its upper bound, so it returns only 0 or 1.
        switch (new System.Random().Next(0,2)){ //0: Tipp, 1: Fact
            case 0: //TIPP
                messageArray.Add(tipp_0[lan]);
                // Permission values rank basic < school < klasse, so higher permissions see every
                // lower tier's texts as well as their own.
                if(perm >= (int)AccountManager.PermissionState.school) messageArray.Add(tipp_1[lan]); //Authentifiziert oder mehr?
                if(perm >= (int)AccountManager.PermissionState.klasse) messageArray.Add(tipp_2[lan]); //Betatester?
                title = "Tipp:";
            break;
            case 1: //FACT
                messageArray.Add(funfact_0[lan]);
                if(perm >= (int)AccountManager.PermissionState.school) messageArray.Add(funfact_1[lan]);
                if(perm >= (int)AccountManager.PermissionState.klasse) messageArray.Add(funfact_2[lan]);
                title = "Fun fact:";
            break;
        }
        
        List<string> messages = new List<string>();
        foreach(string[] array in messageArray){
            // Blank entries (a trailing ';' or a text that could not be fetched) are left out.
            foreach(string mssg in array) if(mssg.Trim().Length > 0) messages.Add(mssg);
        }
        if(messages.Count > 0){
            // With 3 collected messages, Next(0,3) picks index 0, 1 or 2 with equal chance.
            int index = new System.Random().Next(0,messages.Count);
            Instantiate(informationPopUp.gameObject.transform, canvas.transform).GetComponent<PopUp>().DisplayInformation(new InformationData(title, messages[index], false, 7));
        }
        // The next pop-up comes after 60 to 119 seconds, because Next excludes 120.
        await Task.Delay(new System.Random().Next(60,120)*1000);
        ShowInformation();
    }
    //Wichtige Texte
    List<string[]> funfact_0 = new List<string[]>(){new string[0],new string[0]}; //Alle
    /// <summary>
    /// Each list holds one string array per language. Starting with two empty arrays lets
    /// ShowInformation index them before any text arrives, and in that case it finds no messages
    /// and shows nothing.
    /// </summary>
    List<string[]> funfact_1 = new List<string[]>(){new string[0],new string[0]}; //DEUTSCH [0] //ENGLISCH [1]
    List<string[]> funfact_2 = new List<string[]>(){new string[0],new string[0]}; //DEUTSCH [0] //ENGLISCH [1]
    List<string[]> tipp_0 = new List<string[]>(){new string[0],new string[0]}; //Alle
    List<string[]> tipp_1 = new List<string[]>(){new string[0],new string[0]}; //DEUTSCH [0] //ENGLISCH [1]
    List<string[]> tipp_2 = new List<string[]>(){new string[0],new string[0]}; //DEUTSCH [0] //ENGLISCH [1]

    /// <summary>
    /// Without internet it returns at once and the lists keep their earlier contents.
    /// </summary>
    public async Task GetInformationTexts(){
        if(!ExceptionHandler.InternetAvailability()) return;

        // Both folders sit under QuaroLia.websiteUrl. Each tier and language is a separate text
        // file.
        string funfactPath = QuaroLia.websiteUrl+"assets/texts/funfacts/";
        string tippPath = QuaroLia.websiteUrl+"assets/texts/tipps/";

        // The eight downloads run one after another, each awaited before the next begins.
        var funfact_1_german_array = await WebManager.GetString(funfactPath+"1-german.txt");
        var funfact_2_german_array = await WebManager.GetString(funfactPath+"2-german.txt");
        var funfact_1_english_array = await WebManager.GetString(funfactPath+"1-english.txt");
        var funfact_2_english_array = await WebManager.GetString(funfactPath+"2-english.txt");

        var tipp_1_german_array = await WebManager.GetString(tippPath+"1-german.txt");
        var tipp_2_german_array = await WebManager.GetString(tippPath+"2-german.txt");
        var tipp_1_english_array = await WebManager.GetString(tippPath+"1-english.txt");
        var tipp_2_english_array = await WebManager.GetString(tippPath+"2-english.txt");

        // Splitting on ';' lets one file hold many messages. "a;b;" gives "a", "b" and an empty
        // string, and ShowInformation drops the empty one. Only tiers 1 and 2 are replaced here.
        funfact_1 = new List<string[]>(){funfact_1_german_array.Item2.Split(';'), funfact_1_english_array.Item2.Split(';')};
        funfact_2 = new List<string[]>(){funfact_2_german_array.Item2.Split(';'), funfact_2_english_array.Item2.Split(';')};

        tipp_1 = new List<string[]>(){tipp_1_german_array.Item2.Split(';'), tipp_1_english_array.Item2.Split(';')};
        tipp_2 = new List<string[]>(){tipp_2_german_array.Item2.Split(';'), tipp_2_english_array.Item2.Split(';')};

        
    }
}
