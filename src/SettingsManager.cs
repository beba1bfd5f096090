/*
 * Drives the settings screen. It fills the profile, permission, appearance and language panels
 * from the shared AccountManager.settings object, checks and stores edits, and sends the username
 * and permission level to the server. Each Save or Set handler is bound to a UI control, writes
 * one field of that object and saves the matching settings section. Except SetLanguage, the
 * handlers use settings without a null check, so settings must be loaded first. Permission changes
 * take two steps: SetPermissionsState stages a level in tempSelectedPermissions, and
 * SavePermissionsState checks a password for upgrades and commits it.
 */
using AOT;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SettingsManager : MonoBehaviour
{
    /// <summary>
    /// Screen_SaveZoom rescales its reference resolution.
    /// </summary>
    public CanvasScaler canvas;

    [Header("Profile")]
    [SerializeField]
    public TextMeshProUGUI txt_username;

    [Header("SliderDisplays")]
    [SerializeField]
    public TextMeshProUGUI txt_maxDays;

    [SerializeField]
    public TextMeshProUGUI txt_maxEvents;

    [SerializeField]
    public TextMeshProUGUI txt_refreshTimespan;

    [SerializeField]
    public TextMeshProUGUI txt_decimals;

    [SerializeField]
    public TextMeshProUGUI txt_zoom;
    [SerializeField]
    public Slider slider_Zoom;

    [Header("Permission")]
    [SerializeField]
    public TMP_InputField IF_Username;

    [SerializeField]
    public TMP_InputField IF_Password;

    [SerializeField]
    public TMP_InputField IF_Klasse;

    [SerializeField]
    public TextMeshProUGUI IF_Username_Placeholder;

    [SerializeField]
    public TextMeshProUGUI IF_Klasse_Placeholder;

    [SerializeField]
    public TextMeshProUGUI txt_Error;

    [SerializeField]
    public TextMeshProUGUI txt_Success;

    [SerializeField]
    public TextMeshProUGUI txt_username_description;

    [SerializeField]
    public TextMeshProUGUI txt_permissions_description;

    [SerializeField]
    public TextMeshProUGUI txt_permissions_password_description;

    [SerializeField]
    public TextMeshProUGUI txt_permissions_basic;

    [SerializeField]
    public TextMeshProUGUI txt_permissions_school;

    [SerializeField]
    public TextMeshProUGUI txt_permissions_class;

    [Header("Buttons")]

    [SerializeField]
    public Button bt_calculator;
    [SerializeField]
    public Image img_calculator;

    [SerializeField]
    public Button bt_vertretungsplan;
    [SerializeField]
    public Image img_vertretungsplan;

    [SerializeField]
    public Button bt_schoolcalendar;
    [SerializeField]
    public Image img_schoolcalendar;

    [Header("Sprites")]
    [SerializeField]
    public Sprite bt_lightMode;
    [SerializeField]
    public Sprite bt_darkMode;

    [SerializeField]
    public Sprite image_btvetretungsplan_enabled;
    [SerializeField]
    public Sprite image_btvetretungsplan_disabled;

    [SerializeField]
    public Sprite image_btschoolcalendar_enabled;
    [SerializeField]
    public Sprite image_btschoolcalendar_disabled;

    [Header("Other")]
    [SerializeField]
    public Image Image_btSavePerms;

    /// <summary>
    /// Indexed by the integer value of AccountManager.PermissionState, so there must be one toggle
    /// per level, in enum order.
    /// </summary>
    [SerializeField]
    public Toggle[] toggles_permission;

    /// <summary>
    /// Indexed by the integer value of AccountManager.AppearanceMode, in enum order.
    /// </summary>
    [SerializeField]
    public Toggle[] toggles_appearance;

    /// <summary>
    /// Indexed by the integer value of AccountManager.Languages, in enum order.
    /// </summary>
    [SerializeField]
    public Toggle[] toggles_language;

    [SerializeField]
    public Toggle toggle_advancedInformation;

    [SerializeField]
    public GameObject ConfirmSubScreen;

    /// <summary>
    /// Text color that marks the permission level currently held.
    /// </summary>
    [SerializeField]
    public Color colorSelected;

    /// <summary>
    /// Both objects are shown only in fullscreen, as set by SaveFullScreen.
    /// </summary>
    public GameObject exitButton;
    public GameObject datetimeSubScreenScreen;

    [Header("Advanced")]
    [SerializeField]
    public TMP_InputField txt_Id;
    [SerializeField]
    public TMP_InputField txt_SignedUp;
    [SerializeField]
    public TMP_InputField txt_Version;
    [SerializeField]
    public TMP_InputField txt_Connection;
    [SerializeField]
    public TMP_InputField txt_OS;

    #region Class variables
    /// <summary>
    /// The level picked in the permission panel but not yet committed. SavePermissionsState
    /// compares it with the stored level and then stores it.
    /// </summary>
    private AccountManager.PermissionState tempSelectedPermissions;

    /// <summary>
    /// Its aspect ratio follows the window size every frame while settingsScreen is active.
    /// </summary>
    public UnityEngine.UI.AspectRatioFitter rectangleScreen;
    public GameObject settingsScreen;
    #endregion

    #region startup
    /// <summary>
    /// The advanced panel is filled only when stored settings exist. The call is not awaited, so
    /// Start returns before the ping finishes.
    /// </summary>
    async void Start()
    {
        SetAdvancedInformation(AccountManager.Settings.Exist());
    }

    /// <summary>
    /// Joins the platform, the bitness and the OS version string into one line, with a dash before
    /// the version string.
    /// </summary>
    public static string GetOperatingSystem()
    {
        string bit = (Environment.Is64BitOperatingSystem) ? "x64" : "x86";
        return String.Format("{0} {1} - {2}", Environment.OSVersion.Platform, bit, Environment.OSVersion.VersionString);
    }

    /// <summary>
    /// Returns at once for false.
    /// </summary>
    public async void SetAdvancedInformation(bool set)
    {
        if (set == false) return;
        // Yields before the fields are written, so the writes run on a later continuation rather
        // than inside the caller.
        await Task.Delay(1);

        // Account
        txt_Id.text = AccountManager.settings.identity.id;

        // Client
        string bit = (Environment.Is64BitOperatingSystem) ? "x64" : "x86";
        // Lists the platform with its bitness, the full OS version string and Unity's runtime
        // platform, each on its own line.
        txt_OS.text = String.Format("{0} {1}\n{2}\n{3}",
            Environment.OSVersion.Platform, bit, Environment.OSVersion.VersionString, Application.platform);

        txt_SignedUp.text = AccountManager.settings.identity.signedUp;
        txt_Version.text = $"v{Application.version}";

        // Connection
        string pingInfo = String.Empty;
        try
        {
            System.Net.NetworkInformation.Ping pinger = new System.Net.NetworkInformation.Ping();
            // Pings only the host part of the server address. Any exception, such as a failed name
            // lookup, lands in the catch and shows "not established".
            PingReply reply = await pinger.SendPingAsync(new Uri(QuaroLia.Server("https://schoolapp-server.example/")).Host);
            pingInfo = (reply.Status == IPStatus.Success) ? reply.RoundtripTime.ToString() + "ms" : "not established";
            if (reply.Status == IPStatus.Success)
            {
                // Round-trip thresholds in ms: under 20 is Low, under 100 Stable, under 200 High,
                // anything else Unstable. For example, 45 gives "45ms" and then "Stable" on the
                // next line.
                if (reply.RoundtripTime < 20) pingInfo += "\nLow";
                else if (reply.RoundtripTime < 100) pingInfo += "\nStable";
                else if (reply.RoundtripTime < 200) pingInfo += "\nHigh";
                else pingInfo += "\nUnstable";
            }
        }
        catch
        {
            pingInfo = "not established";
        }

        txt_Connection.text = pingInfo;
    }
    #endregion

    #region functionality
    /// <summary>
    /// Resets the panels to the stored settings each time the screen opens. Turning a toggle on and
    /// then calling its handler directly applies the stored value even if the toggle was already
    /// on.
    /// </summary>
    public void SetUpSettingsScreen()
    {
        AccountManager.Settings settings = AccountManager.settings;

        ConfirmSubScreen.SetActive(false);
        txt_Error.text = String.Empty;
        txt_Success.text = String.Empty;

        // Permission-Screen
        if (settings.userdata.permissionState == AccountManager.PermissionState.basic) txt_permissions_basic.color = colorSelected;
        // Only the held level's label is colored here. SavePermissionsState later resets all three
        // labels before it highlights one.
        if (settings.userdata.permissionState == AccountManager.PermissionState.school) txt_permissions_school.color = colorSelected;
        if (settings.userdata.permissionState == AccountManager.PermissionState.klasse) txt_permissions_class.color = colorSelected;

        SetUsername(settings.userdata.username);
        SetKlasse(settings.userdata.klasse);

        // An enum value with no matching array element throws IndexOutOfRangeException here.
        toggles_permission[(int)settings.userdata.permissionState].isOn = true;
        SetPermissionsState((int)settings.userdata.permissionState);

        // Appearance-Screen
        toggles_appearance[(int)settings.userdata.appearance].isOn = true;
        SetAppearanceMode((int)settings.userdata.appearance);

        // Language-Screen
        toggles_language[(int)settings.userdata.language].isOn = true;
        SetLanguage((int)settings.userdata.language);
        toggle_advancedInformation.isOn = false;
    }

    /// <summary>
    /// Only previews a name: it updates the placeholder and the hint text and stores nothing. A
    /// whitespace-only name counts as too short. A name with a character from illegalCharacters
    /// leaves the placeholder unchanged.
    /// </summary>
    public void SetUsername(string username)
    {
        if (username.Trim().Length > 0)
        {
            // Stops at the first listed character found.
            foreach (char x in username.ToCharArray()) if (illegalCharacters.Contains(x))
                {
                    txt_username_description.text = LanguageManager.SetText("Benutzername enthält nicht erlaubte Zeichen", "Username contains invalid characters");
                    return;
                }

            IF_Username_Placeholder.text = username;
            txt_username_description.text = LanguageManager.SetText("Das ist dein Name, mit dem wir dich ansprechen", "This will be the name we call you with. Be creative!");
        }
        else
        {
            txt_username_description.text = LanguageManager.SetText("Benutzername zu kurz", "Username too short");
            IF_Username_Placeholder.text = LanguageManager.SetText("Benutzername", "Username");
        }
    }

    /// <summary>
    /// Commits a name after the same length and character checks as SetUsername. It clears the
    /// input, shows the name in the placeholder and the profile label, saves userdata locally and
    /// then sends the name to the server. Nothing here undoes the local save if the request fails.
    /// </summary>
    public async void SaveUsername(string username)
    {
        if (username.Trim().Length < 1)
        {
            txt_username_description.text = LanguageManager.SetText("Benutzername zu kurz", "Username too short");
            return;
        }

        if (ContainsIllegalChars(username))
        {
            txt_username_description.text = LanguageManager.SetText("Benutzername enthält nicht erlaubte Zeichen", "Username contains invalid characters");
            return;
        }

        // Clearing the input makes the placeholder, now holding the saved name, visible.
        IF_Username.text = String.Empty;
        IF_Username_Placeholder.text = username;
        txt_username_description.text = LanguageManager.SetText("Das ist dein Name, mit dem wir dich ansprechen", "This will be the name we call you with. Be creative!");

        txt_username.text = username;
        AccountManager.settings.userdata.username = username;
        AccountManager.Settings.Save(AccountManager.Settings.Type.userdata);

        await WebManager.ModifyUserRequest(visible: true, showException: true, new ModifyUserRequestParameter(WebManager.ModifyUserRequestParameterName.username, username));
    }

    /// <summary>
    /// Creates a new list on each read. It holds quotes, curly and square brackets, line breaks,
    /// the backtick, the backslash and the percent sign.
    /// </summary>
    public static List<char> illegalCharacters
    {
        get
        {
            List<char> x = new List<char>();
            x.Add('\"');
            x.Add('\'');

            x.Add('{');
            x.Add('}');
            x.Add('[');
            x.Add(']');

            x.Add('\n');
            x.Add('\r');
            x.Add('`');
            x.Add('\\');
            x.Add('%');
            
            return x;
        }
    }

    /// <summary>
    /// True when at least one character of str is in illegalCharacters. For example, "a%b" gives
    /// true and "abc" gives false.
    /// </summary>
    public static bool ContainsIllegalChars(String str) => str.ToCharArray().Where(x => illegalCharacters.Contains(x)).ToArray().Length != 0;

    /// <summary>
    /// An empty class shows the localized prompt instead. Unlike SetUsername, whitespace is not
    /// trimmed here.
    /// </summary>
    public void SetKlasse(string klasse)
    {
        if (klasse.Length > 0) IF_Klasse_Placeholder.text = klasse;
        else IF_Klasse_Placeholder.text = LanguageManager.SetText("Deine Klasse", "Your Class");
    }

    /// <summary>
    /// Stores the class exactly as typed, with no checks.
    /// </summary>
    public void SaveKlasse(string klasse)
    {
        IF_Klasse.text = String.Empty;
        IF_Klasse_Placeholder.text = klasse;
        // Marks the substitution plan as not loaded, so it is no longer taken as current for the
        // new class.
        VertretungsplanManager.vertretungsplanIsLoaded = false;
        AccountManager.settings.userdata.klasse = klasse;
        AccountManager.Settings.Save(AccountManager.Settings.Type.userdata);
    }

    /// <summary>
    /// A toggle group's handler also fires for the toggle that turns off. The isOn check lets only
    /// the newly selected toggle apply. The int is cast straight to the enum, so the toggle order
    /// must match it.
    /// </summary>
    public void SetAppearanceMode(int appearance)
    {
        if (toggles_appearance[appearance].isOn == false) return;
        AppearanceManager.SetAppearance((AccountManager.AppearanceMode)appearance);
        // The button sprites depend on the appearance, so they are refreshed right after it
        // changes.
        SetMainMenuButtons();
        AccountManager.settings.userdata.appearance = (AccountManager.AppearanceMode)appearance;
        AccountManager.Settings.Save(AccountManager.Settings.Type.userdata);
    }

    public void SetMainMenuButtons()
    {
        // userdata?. makes permissionState null when userdata is missing. Lifted comparisons with
        // null are false, so both buttons are then disabled and show their disabled sprites.
        AccountManager.PermissionState? permissionState = AccountManager.Settings.Get().userdata?.permissionState;

        bt_calculator.image.sprite = AppearanceManager.SetSprite(bt_lightMode, bt_darkMode);
        bt_vertretungsplan.image.sprite = AppearanceManager.SetSprite(bt_lightMode, bt_darkMode);
        bt_schoolcalendar.image.sprite = AppearanceManager.SetSprite(bt_lightMode, bt_darkMode);

        // The comparisons rely on the enum order basic < school < klasse. With school only this
        // button is enabled; with klasse both are.
        bt_vertretungsplan.enabled = permissionState >= AccountManager.PermissionState.school;
        img_vertretungsplan.sprite = permissionState >= AccountManager.PermissionState.school ? image_btvetretungsplan_enabled : image_btvetretungsplan_disabled;

        bt_schoolcalendar.enabled = permissionState >= AccountManager.PermissionState.klasse;
        img_schoolcalendar.sprite = permissionState >= AccountManager.PermissionState.klasse ? image_btschoolcalendar_enabled : image_btschoolcalendar_disabled;
    }

    /// <summary>
    /// Applies the selected language and saves it.
    /// </summary>
    public void SetLanguage(int language)
    {
        if (toggles_language[language].isOn == false) return;
        // Returns without effect while settings are not loaded yet.
        if (AccountManager.settings == null) return;
        LanguageManager.SetLanguage((AccountManager.Languages)language);
        AccountManager.settings.userdata.language = (AccountManager.Languages)language;
        AccountManager.Settings.Save(AccountManager.Settings.Type.userdata);
    }

    /// <summary>
    /// Runs when a permission toggle changes. It stages the choice in tempSelectedPermissions and
    /// updates the descriptions without saving.
    /// </summary>
    public void SetPermissionsState(int permissions)
    {
        if (toggles_permission[permissions].isOn == false) return;

        // Restores the save button's normal black or white tint after an earlier red or green
        // result, keeping its alpha.
        Image_btSavePerms.color = AppearanceManager.SetColor(new Color(0, 0, 0, Image_btSavePerms.color.a), new Color(1, 1, 1, Image_btSavePerms.color.a));
        IF_Password.text = String.Empty;
        txt_Error.text = String.Empty;
        txt_Success.enabled = false;
        toggles_permission[permissions].isOn = true;

        // For basic the password description is left as it was, because the password field is
        // hidden below.
        if (permissions == (int)AccountManager.PermissionState.basic)
        {
            txt_permissions_description.text = LanguageManager.SetText("Zugriff auf allgemeine Funktionen der App", "Access to general features of SchoolApp");
            tempSelectedPermissions = AccountManager.PermissionState.basic;
        }
        else if (permissions == (int)AccountManager.PermissionState.school)
        {
            txt_permissions_description.text = LanguageManager.SetText("Zugriff auf den Vertretungsplan", "Access to the Vertretungsplan");
            txt_permissions_password_description.text = LanguageManager.SetText("Das normale Vertretungsplan - Passwort", "The normal password of the Vertretungsplan");
            tempSelectedPermissions = AccountManager.PermissionState.school;
        }
        else if (permissions == (int)AccountManager.PermissionState.klasse)
        {
            txt_permissions_description.text = LanguageManager.SetText("Zugriff auf den SchulKalender", "Access to the SchoolCalendar");
            txt_permissions_password_description.text = LanguageManager.SetText("Das klasseninterne Passwort", "The class intern password");
            tempSelectedPermissions = AccountManager.PermissionState.klasse;
        }

        // The password field shows only for a level above basic that is also above the stored one.
        // With school stored, picking klasse shows it, and picking school or basic hides it.
        IF_Password.gameObject.SetActive(permissions > (int)AccountManager.PermissionState.basic);
        if (permissions <= (int)AccountManager.settings.userdata.permissionState) IF_Password.gameObject.SetActive(false);
    }

    /// <summary>
    /// Commits the staged level. Upgrades need a password; downgrades and unchanged levels skip the
    /// check.
    /// </summary>
    public async void SavePermissionsState()
    {
        txt_Error.text = LanguageManager.SetText(String.Empty, String.Empty);
        txt_Success.enabled = false;

        // For an upgrade the expected value is fetched from the server for the target level. The
        // entered text, passed through Password.EncodeSha256, must equal that value.
        if (tempSelectedPermissions > AccountManager.settings.userdata.permissionState)
        {
            string password = String.Empty;
            if (tempSelectedPermissions == AccountManager.PermissionState.school)
            {
                (HttpRequest, string) response = await WebManager.GetString(Password.UrlVertretungsplan);
                password = response.Item2;
            }
            else if (tempSelectedPermissions == AccountManager.PermissionState.klasse)
            {
                (HttpRequest, string) response = await WebManager.GetString(Password.UrlSchoolCalendar);
                password = response.Item2;
            }

            // On a mismatch nothing is saved, the button turns red and the error text is shown.
            if (Password.EncodeSha256(IF_Password.text) != password)
            {
                txt_Error.text = LanguageManager.SetText("Falsches Passwort", "Wrong password");
                Image_btSavePerms.color = new Color(1, 0, 0, Image_btSavePerms.color.a);
                return;
            }
        }

        // The green tint and success text appear only when the level actually changes. An
        // unchanged level is still saved and sent below.
        if (tempSelectedPermissions != AccountManager.settings.userdata.permissionState)
        {
            Image_btSavePerms.color = new Color(0, 1, 0, Image_btSavePerms.color.a);
            txt_Success.enabled = true;
        }

        // Resets all three labels to the theme's text color, then highlights the committed level.
        txt_permissions_basic.color = AppearanceManager.SetColor(Color.black, Color.white);
        txt_permissions_school.color = AppearanceManager.SetColor(Color.black, Color.white);
        txt_permissions_class.color = AppearanceManager.SetColor(Color.black, Color.white);
        if (tempSelectedPermissions == AccountManager.PermissionState.basic) txt_permissions_basic.color = colorSelected;
        else if (tempSelectedPermissions == AccountManager.PermissionState.school) txt_permissions_school.color = colorSelected;
        else if (tempSelectedPermissions == AccountManager.PermissionState.klasse) txt_permissions_class.color = colorSelected;

        IF_Password.text = String.Empty;
        // Saved locally first. The main menu buttons are then refreshed to match the new level.
        AccountManager.settings.userdata.permissionState = tempSelectedPermissions;
        AccountManager.Settings.Save(AccountManager.Settings.Type.userdata);
        SetMainMenuButtons();

        // The server receives the level as its integer enum value in string form.
        await WebManager.ModifyUserRequest(visible: true, showException: true, new ModifyUserRequestParameter(WebManager.ModifyUserRequestParameterName.permission, ((int)tempSelectedPermissions).ToString()));
    }

    /// <summary>
    /// Creates or deletes a shortcut in the user's Startup folder through the Windows Script Host
    /// COM library, so this needs Windows.
    /// </summary>
    public void SaveAutostart(bool autostart)
    {
        if (autostart && !File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Startup), "SchoolApp.lnk")))
        {
            IWshRuntimeLibrary.WshShell wsh = new IWshRuntimeLibrary.WshShellClass();
            IWshRuntimeLibrary.IWshShortcut shortcut = wsh.CreateShortcut(Environment.GetFolderPath(Environment.SpecialFolder.Startup) + "\\" + Application.productName + ".lnk") as IWshRuntimeLibrary.IWshShortcut;
            // The target is the executable next to the data folder, found by replacing the data
            // folder name in Application.dataPath.
            shortcut.TargetPath = Application.dataPath.Replace("SchoolApp_Data", Application.productName + ".exe");
            shortcut.Description = "Automatically launches SchoolApp when you start your computer to save you some clicks";
            shortcut.IconLocation = Path.Combine(Application.dataPath, "ApplicationLogo.ico");
            shortcut.WorkingDirectory = Directory.GetParent(Application.dataPath).FullName;
            shortcut.Save();
        }
        else
        {
            if (!autostart && File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Startup), Application.productName + ".lnk"))) File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Startup), "SchoolApp.lnk"));
        }

        // The stored flag is updated whether or not a shortcut was created or removed.
        AccountManager.settings.userdata.autoStart = autostart;
        AccountManager.Settings.Save(AccountManager.Settings.Type.userdata);
    }

    /// <summary>
    /// Stores the show-yesterday option for the school calendar.
    /// </summary>
    public void SaveShowYesterday(bool showYesterday)
    {
        // Setting lastRefresh to DateTime.MinValue means any elapsed-time check against it sees
        // the calendar as long overdue. The next three handlers do the same.
        CalendarManager.lastRefresh = DateTime.MinValue;
        AccountManager.settings.schoolCalendar.showYesterday = showYesterday;
        AccountManager.Settings.Save(AccountManager.Settings.Type.schoolcalendar);
    }

    public void SaveShowToday(bool showToday)
    {
        CalendarManager.lastRefresh = DateTime.MinValue;
        AccountManager.settings.schoolCalendar.showToday = showToday;
        AccountManager.Settings.Save(AccountManager.Settings.Type.schoolcalendar);
    }

    public void SaveCompactMode(bool compactMode)
    {
        CalendarManager.lastRefresh = DateTime.MinValue;
        AccountManager.settings.schoolCalendar.compactMode = compactMode;
        AccountManager.Settings.Save(AccountManager.Settings.Type.schoolcalendar);
    }

    /// <summary>
    /// Stores the most days the calendar shows.
    /// </summary>
    public void SaveMaxDays(float maxdays)
    {
        txt_maxDays.text = maxdays.ToString();
        CalendarManager.lastRefresh = DateTime.MinValue;
        // The slider's float is shown as is but stored as the integer that Result gives.
        AccountManager.settings.schoolCalendar.maxDays = new Result(maxdays).i;
        AccountManager.Settings.Save(AccountManager.Settings.Type.schoolcalendar);
    }

    public void SaveMaxEvents(float maxevents)
    {
        txt_maxEvents.text = maxevents.ToString();
        CalendarManager.lastRefresh = DateTime.MinValue;
        AccountManager.settings.schoolCalendar.maxEvents = new Result(maxevents).i;
        AccountManager.Settings.Save(AccountManager.Settings.Type.schoolcalendar);
    }

    /// <summary>
    /// Unlike the other calendar handlers, this one leaves lastRefresh unchanged.
    /// </summary>
    public void SaveRefreshTime(float time)
    {
        txt_refreshTimespan.text = time.ToString();
        AccountManager.settings.schoolCalendar.calendarRefreshTimeSpan = new Result(time).i;
        AccountManager.Settings.Save(AccountManager.Settings.Type.schoolcalendar);
    }

    /// <summary>
    /// Resets the loaded flag, so the plan is not treated as loaded under the old option.
    /// </summary>
    public void SaveFullVersion(bool fullVersion)
    {
        VertretungsplanManager.vertretungsplanIsLoaded = false;
        AccountManager.settings.vertretungsplan.fullVersion = fullVersion;
        AccountManager.Settings.Save(AccountManager.Settings.Type.vertretungsplan);
    }

    /// <summary>
    /// Fullscreen always uses 1920x1080 and windowed mode always 960x540, whatever the display.
    /// </summary>
    public void SaveFullScreen(bool fullscreen)
    {
        if (fullscreen)
        {
            // The date-time panel and the exit button are shown only in fullscreen.
            Screen.SetResolution(1920, 1080, true);

            datetimeSubScreenScreen.SetActive(true);
            exitButton.SetActive(true);
        }
        else
        {
            Screen.SetResolution(960, 540, false);

            datetimeSubScreenScreen.SetActive(false);
            exitButton.SetActive(false);
        }
        AccountManager.settings.userdata.fullScreen = fullscreen;
        AccountManager.Settings.Save(AccountManager.Settings.Type.userdata);
    }

    public void SaveCalculator_AutoCompletion(bool value)
    {
        AccountManager.settings.calculator.autoCompletion = value;
        AccountManager.Settings.Save(AccountManager.Settings.Type.calculator);
    }

    public void SaveCalculator_InsertVariables(bool value)
    {
        AccountManager.settings.calculator.insertVariables = value;
        AccountManager.Settings.Save(AccountManager.Settings.Type.calculator);
    }

    /// <summary>
    /// The label uses Result's s form and the stored setting uses its i form, both built from the
    /// same slider value.
    /// </summary>
    public void SaveCalculator_Decimals(float value)
    {
        txt_decimals.text = new Result(value).s;
        AccountManager.settings.calculator.decimals = new Result(value).i;
        AccountManager.Settings.Save(AccountManager.Settings.Type.calculator);
    }
    #endregion

    #region RightSettings
    /// <summary>
    /// While the settings screen is active, rectangleScreen follows the window's width-to-height
    /// ratio each frame. For example, 1280x720 gives about 1.78.
    /// </summary>
    void Update()
    {
        if (settingsScreen.activeSelf)
            rectangleScreen.aspectRatio = new Result(Screen.width).f / new Result(Screen.height).f;
    }

    /// <summary>
    /// Keeps the current width and sets a 16:9 windowed height. For example, width 1280 gives 1280
    /// / 1.777 ≈ 720.3, which rounds to 720.
    /// </summary>
    public void SetAscpectRatio()
    {
        Screen.SetResolution(new Result(Mathf.Round(Screen.width)).i,
                             new Result(Mathf.Round(Screen.width / 1.777f)).i, false);
    }

    /// <summary>
    /// Only updates the label while the slider moves; Screen_SaveZoom applies the value.
    /// </summary>
    public void Screen_SetZoom(float value)
    {
        txt_zoom.text = value.ToString();
    }

    /// <summary>
    /// Applies the zoom slider to the canvas and stores the slider value, not the derived factor.
    /// </summary>
    public void Screen_SaveZoom()
    {
        // x equals 100 divided by the slider value, so the slider reads as a percentage. 125 gives
        // x = 0.8 and a reference resolution of 1536x864, which draws the UI larger; 100 keeps
        // 1920x1080.
        float x = 10000 / slider_Zoom.value / 100;
        canvas.referenceResolution = new Vector2(1920 * x , 1080 * x);
        AccountManager.settings.userdata.zoom = slider_Zoom.value;
        AccountManager.Settings.Save(AccountManager.Settings.Type.userdata);
    }
    #endregion

    #region Subscreens
    /// <summary>
    /// A coroutine that checks each frame for a Return key press, then commits the staged
    /// permission level.
    /// </summary>
    private IEnumerator WaitForEnter()
    {
        yield return new UnityEngine.WaitUntil(() => UnityEngine.Input.GetKeyDown(KeyCode.Return));
        SavePermissionsState();
    }
    #endregion
}
