/*
 * Keeps the app's account and settings in the static settings field and mirrors each of its five
 * parts to its own JSON file in a Settings folder under Application.dataPath. Settings.Create
 * fills in defaults, gets a new identity or reuses the stored one, registers the user through
 * WebManager and then saves everything. Delete reports a reset to the server and then removes the
 * local files, keeping identity.json. Default, Save and Delete take a Type, so one part can be
 * reset and rewritten while the others stay as they are in memory. The MonoBehaviour side checks
 * the username typed on the welcome screen, drives these calls from UI buttons and switches
 * between the welcome, main menu and settings screens.
 */
using System;
using System.IO;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using System.Threading.Tasks;
using System.ComponentModel;
using TMPro;
using System.Net.Http;
using Microsoft.Win32;
using System.Security.Policy;
using File = System.IO.File;
using SearchOption = System.IO.SearchOption;
using System.Net.NetworkInformation;
using System.Net.Mime;
using IWshRuntimeLibrary;

public class AccountManager : MonoBehaviour
{
    // Enums
    public enum AppearanceMode { lightmode, darkmode, obenmode, discordmode }
    public enum PermissionState { basic, school, klasse }
    public enum Languages { deutsch, english }

    // Variables
    public static Settings settings;

    public MainManager mainManager;

    public Animator welcomeScreenTitleAnimator;

    public GameObject mainMenuScreen;
    public GameObject welcomeScreen;
    public GameObject settingsScreen;

    public Button bt_PermissionsBasic;
    public Button bt_PermissionsSchool;
    public Button bt_PermissionsClass;
    public Button bt_lightmode;
    public Button bt_darkmode;

    public TMP_InputField IF_HypAbs_permissionsSchoolPassword;
    public TMP_InputField IF_HypAbs_permissionsClassPassword;
    public TMP_InputField IF_class;
    public TMP_InputField IF_Username;

    public TextMeshProUGUI txt_error;

    public GameObject scroll_view_content;

    public TextMeshProUGUI txt_subtitle_class;

    public static string permissionSchoolPassword = "<school-password>";
    public static string permissionClassPassword = "<class-password>";


    // SchoolApp Color Codes:
    // Yellow: #FFFF00
    // Green: #00FF00
    // Red: #FF0000
    public static Color[] PermissionColors = new Color[]
    {
        Color.yellow,
        Color.green,
        Color.red
    };

    /// <summary>
    /// Holds one in-memory copy of every settings part; its static methods work on
    /// AccountManager.settings rather than on an instance, so that field must already be set before
    /// Default with a single part, Save or CreateIdentity runs.
    /// </summary>
    public class Settings
    {
        // Variables
        public Identity identity;
        public UserData userdata;
        public SchoolCalendar schoolCalendar;
        public Vertretungsplan vertretungsplan;
        public Calculator calculator;

        #region Functions

        /// <summary>
        /// Function deletes settings files.
        /// </summary>
        /// <param name="type">Type of setting files which would be deleted. (all, userdata, schoolcalendar)</param>
        /// <returns>If an error happens, exceptionOccured is true.</returns>
        public static async Task<ExceptionHandledData> Delete(Type type = Type.all)
        {
            // A full reset first reports the reset and updates the user on the server, and only
            // then touches local files.
            if (type == Type.all)
            {
                await DiscordWebhook.SendLogMessage("Account has been reseted", AccountManager.settings.userdata.username, AccountManager.settings.identity.id, Application.platform.ToString(), "15156224");

                // Sends the username field without a value and sets permission to "0"; if this
                // request fails the method returns before any file is deleted, so the local
                // account stays intact.
                HttpRequest action = await WebManager.ModifyUserRequest(true, true, new(WebManager.ModifyUserRequestParameterName.username), new(WebManager.ModifyUserRequestParameterName.lastonline, WebManager.FormatDatetime()), new(WebManager.ModifyUserRequestParameterName.os, SettingsManager.GetOperatingSystem()), new(WebManager.ModifyUserRequestParameterName.permission, "0"));

                if (!action.status.requestSuccess)
                    return new ExceptionHandledData(true);

                if (Directory.Exists(Path.Combine(Application.dataPath.Remove(Application.dataPath.LastIndexOf("/")), "SchoolCalendarData.json")))
                    Directory.Delete(Path.Combine(Application.dataPath.Remove(Application.dataPath.LastIndexOf("/")), "SchoolCalendarData.json"), true);

                // Directory.GetFiles lists only the top level of the Settings folder, so
                // subfolders are left in place; identity.json is skipped so a later Create finds
                // it and reuses the same id.
                foreach (string file in Directory.GetFiles(AccountManager.FpSettings()))
                {
                    if (!file.EndsWith("identity.json"))
                        File.Delete(file);
                }
            }
            else if (type == Type.userdata)
            {
                // Each single-part branch swaps in defaults for that part through Default and
                // rewrites only that part's file; the other parts keep their current in-memory
                // values.
                AccountManager.settings = Default(Type.userdata);
                AccountManager.Settings.Save(Type.userdata);
            }
            else if (type == Type.schoolcalendar)
            {
                // The calendar branch also removes the SchoolCalendar subfolder before resetting
                // and saving the calendar settings.
                if (Directory.Exists(AccountManager.FPSchoolCalendarOAuth2()))
                    Directory.Delete(AccountManager.FPSchoolCalendarOAuth2(), true);

                AccountManager.settings = Default(Type.schoolcalendar);
                AccountManager.Settings.Save(Type.schoolcalendar);
            }
            else if (type == Type.vertretungsplan)
            {
                AccountManager.settings = Default(Type.vertretungsplan);
                AccountManager.Settings.Save(Type.vertretungsplan);
            }
            else if (type == Type.calculator)
            {
                AccountManager.settings = Default(Type.calculator);
                AccountManager.Settings.Save(Type.calculator);
            }

            // Also reports success for a type value that matches no branch, in which case nothing
            // is changed.
            return new ExceptionHandledData(false);
        }

        /// <summary>
        /// Function resets a saved settings file back to default values.
        /// </summary>
        /// <param name="type">Type of setting file which will be reset. (all, userdata, schoolcalendar)</param>
        /// <returns>Once finished, the function returns with the default settings.</returns>
        public static Settings Default(Type type = Type.all)
        {
            // Fresh default objects are built on every call, so the returned Settings never shares
            // these parts with an earlier result.
            AccountManager.Settings.UserData userDataAsset = new();
            userDataAsset.username = "";
            userDataAsset.permissionState = AccountManager.PermissionState.basic;
            userDataAsset.appearance = AccountManager.AppearanceMode.lightmode;
            userDataAsset.klasse = "";
            userDataAsset.language = AccountManager.Languages.english;
            userDataAsset.fullScreen = false;
            userDataAsset.autoStart = false;
            userDataAsset.zoom = 100f;
            userDataAsset.openedNews = Array.Empty<string>();

            AccountManager.Settings.SchoolCalendar schoolCalendarAsset = new();
            schoolCalendarAsset.calendarEventsDone = new List<string>();
            schoolCalendarAsset.calendarRefreshTimeSpan = 5;
            schoolCalendarAsset.compactMode = false;
            schoolCalendarAsset.showToday = true;
            schoolCalendarAsset.showYesterday = false;
            schoolCalendarAsset.maxDays = 30;
            schoolCalendarAsset.maxEvents = 50;

            AccountManager.Settings.Vertretungsplan vertretungsplanAsset = new();
            vertretungsplanAsset.fullVersion = false;

            AccountManager.Settings.Calculator calculatorAsset = new();
            calculatorAsset.decimals = 2;
            calculatorAsset.autoCompletion = true;
            calculatorAsset.insertVariables = false;

            // For Type.all the identity is left null; Create fills it in afterwards from
            // CreateIdentity or from the stored identity file.
            if (type == Type.all)
                return new Settings()
                {
                    userdata = userDataAsset,
                    schoolCalendar = schoolCalendarAsset,
                    vertretungsplan = vertretungsplanAsset,
                    calculator = calculatorAsset
                };
            else if (type == Type.userdata)
                return new Settings()
                {
                    identity = AccountManager.settings.identity,
                    userdata = userDataAsset,
                    schoolCalendar = AccountManager.settings.schoolCalendar,
                    vertretungsplan = AccountManager.settings.vertretungsplan,
                    calculator = AccountManager.settings.calculator
                };
            else if (type == Type.schoolcalendar)
                return new Settings()
                {
                    identity = AccountManager.settings.identity,
                    userdata = AccountManager.settings.userdata,
                    schoolCalendar = schoolCalendarAsset,
                    vertretungsplan = AccountManager.settings.vertretungsplan,
                    calculator = AccountManager.settings.calculator
                };
            else if (type == Type.vertretungsplan)
                return new Settings()
                {
                    identity = AccountManager.settings.identity,
                    userdata = AccountManager.settings.userdata,
                    schoolCalendar = AccountManager.settings.schoolCalendar,
                    vertretungsplan = vertretungsplanAsset,
                    calculator = AccountManager.settings.calculator
                };
            else if (type == Type.calculator)
                return new Settings()
                {
                    identity = AccountManager.settings.identity,
                    userdata = AccountManager.settings.userdata,
                    schoolCalendar = AccountManager.settings.schoolCalendar,
                    vertretungsplan = AccountManager.settings.vertretungsplan,
                    calculator = calculatorAsset
                };
            else
                return null;
        }

        /// <summary>
        /// This function saves the settings file according to the typ which is defined.
        /// </summary>
        /// <param name="type">Defines the type of setting file which will be saved.</param>
        /// <param name="reload">Function loads the settings file again after savig it.</param>
        public static void Save(Type type = Type.all, bool reload = false)
        {
            // Each part is written as indented JSON and overwrites its file; File.WriteAllText
            // does not create folders, so the Settings folder must already exist, which Create
            // ensures.
            if (type == Type.all)
            {
                File.WriteAllText(AccountManager.FpIdentity(), JsonUtility.ToJson(AccountManager.settings.identity, true));
                File.WriteAllText(AccountManager.FpUserData(), JsonUtility.ToJson(AccountManager.settings.userdata, true));
                File.WriteAllText(AccountManager.FpSchoolCalendar(), JsonUtility.ToJson(AccountManager.settings.schoolCalendar, true));
                File.WriteAllText(AccountManager.FpVertretungsplan(), JsonUtility.ToJson(AccountManager.settings.vertretungsplan, true));
                File.WriteAllText(AccountManager.FpCalculator(), JsonUtility.ToJson(AccountManager.settings.calculator, true));
            }
            else if (type == Type.userdata)
                File.WriteAllText(AccountManager.FpUserData(), JsonUtility.ToJson(AccountManager.settings.userdata, true));
            else if (type == Type.schoolcalendar)
                File.WriteAllText(AccountManager.FpSchoolCalendar(), JsonUtility.ToJson(AccountManager.settings.schoolCalendar, true));
            else if (type == Type.vertretungsplan)
                File.WriteAllText(AccountManager.FpVertretungsplan(), JsonUtility.ToJson(AccountManager.settings.vertretungsplan, true));
            else if (type == Type.calculator)
                File.WriteAllText(AccountManager.FpCalculator(), JsonUtility.ToJson(AccountManager.settings.calculator, true));

            // With reload set, the files just written are read back through MainManager once
            // saving is done.
            if (reload)
                Load();
        }

        /// <summary>
        /// Needs a scene object named "Manager" that carries a MainManager component; without it
        /// Find returns null and the call throws.
        /// </summary>
        public static void Load() => GameObject.Find("Manager").GetComponent<MainManager>().LoadSettings();

        /// <summary>
        /// This function gets the setting files.
        /// </summary>
        /// <returns>All settings files in identity, userdata, schoolcalendar, vertretungsplan, calculator.</returns>
        public static Settings Get()
        {
            // Gives three outcomes: all parts from disk when userdata.json exists, only the
            // identity when just identity.json exists (the other parts stay null), or full
            // defaults with a null identity when neither exists.
            if (!Exist())
                if (Registered())
                    return new()
                    {
                        identity = JsonUtility.FromJson<Identity>(File.ReadAllText(AccountManager.FpIdentity()))
                    };
                else
                    return Default(Type.all);

            // Only userdata.json was checked, so if any other part file is missing, ReadAllText
            // throws here.
            return new()
            {
                identity = JsonUtility.FromJson<Identity>(File.ReadAllText(AccountManager.FpIdentity())),
                userdata = JsonUtility.FromJson<UserData>(File.ReadAllText(AccountManager.FpUserData())),
                schoolCalendar = JsonUtility.FromJson<SchoolCalendar>(File.ReadAllText(AccountManager.FpSchoolCalendar())),
                vertretungsplan = JsonUtility.FromJson<Vertretungsplan>(File.ReadAllText(AccountManager.FpVertretungsplan())),
                calculator = JsonUtility.FromJson<Calculator>(File.ReadAllText(AccountManager.FpCalculator()))
            };
        }

        /// <summary>
        /// This function generate a new account with default values.
        /// </summary>
        /// <param name="username">Defines the username of the user.</param>
        /// <returns>If an error happens, exceptionOccured is true.</returns>
        public static async Task<ExceptionHandledData> Create(string username = null)
        {
            // Starts from full defaults, which replaces any settings currently held in memory and
            // leaves the identity null until one of the branches below sets it.
            AccountManager.settings = Default();

            if (username != null)
                AccountManager.settings.userdata.username = username;

            // With no identity file a new id is drawn and the user is added on the server;
            // otherwise the stored identity is reused and only the username is updated.
            if (!File.Exists(AccountManager.FpIdentity()))
            {
                var res = await CreateIdentity();

                if (res.exceptionOccured)
                    return new ExceptionHandledData(true);

                HttpRequest webAction = await WebManager.AddUserRequest();

                if (!webAction.status.requestSuccess)
                    return new ExceptionHandledData(true);

                // Runs after CreateIdentity because the log message reads settings.identity.id.
                await DiscordWebhook.SendLogMessage("Account has been created", AccountManager.settings.userdata.username, AccountManager.settings.identity.id, Application.platform.ToString(), "65280");

            }
            else
            {
                AccountManager.settings.identity = JsonUtility.FromJson<Identity>(File.ReadAllText(AccountManager.FpIdentity()));
                HttpRequest action = await WebManager.ModifyUserRequest(true, true, new ModifyUserRequestParameter(WebManager.ModifyUserRequestParameterName.username, username));

                if (!action.status.requestSuccess)
                    return new ExceptionHandledData(true);
            }

            // The folder must exist before the save below writes into it.
            if (!Directory.Exists(AccountManager.FpSettings()))
                Directory.CreateDirectory(AccountManager.FpSettings());


            // Writes all five parts, including the identity, and then reloads them through
            // MainManager.
            AccountManager.Settings.Save(reload: true);

            return new ExceptionHandledData(false);
        }

        /// <summary>
        /// This function generate the identity file.
        /// </summary>
        public static async Task<ExceptionHandledData> CreateIdentity()
        {
            HttpRequest requ;
            string id;

            // Keeps drawing eight-digit ids while the second entry of the ApproveId response is
            // "true"; a failed request ends the loop and reports an error.
            do
            {
                id = NextRandomInt(10000000, 100000000).ToString();
                requ = await WebManager.ApproveId(id);

                if (!requ.status.requestSuccess)
                    return new ExceptionHandledData(true);
            } while (requ.content.ToStringArray()[1] == "true");

            // Replaces the identity on the current settings; nothing is written to disk here, so
            // Create's later Save is what stores it.
            AccountManager.settings.identity = new Identity()
            {
                id = id,
                signedUp = WebManager.FormatDatetime()
            };

            // The token header is added to the shared client only after the new identity has been
            // assigned above.
            WebManager.client.DefaultRequestHeaders.Add("token", WebManager.GenerateToken());

            return new ExceptionHandledData(false);
        }

        private static int NextRandomInt(int minValue, int maxValue)
        {
            // For the range 10000000 to 100000000, range is 90000000; uint.MaxValue 4294967295
            // leaves remainder 64967295, so limit is 4230000000, exactly 47 full copies of the
            // range.
            uint range = (uint)(maxValue - minValue);
            uint limit = uint.MaxValue - (uint.MaxValue % range);
            byte[] buffer = new byte[4];
            using (var rng = System.Security.Cryptography.RandomNumberGenerator.Create())
            {
                uint value;
                // Draws that are at or above the limit are thrown away, so every remainder below
                // is equally likely rather than the low values being favoured.
                do
                {
                    rng.GetBytes(buffer);
                    value = BitConverter.ToUInt32(buffer, 0);
                } while (value >= limit);
                // Adds the remainder to minValue, so the result lies in [minValue, maxValue - 1],
                // here 10000000 to 99999999.
                return (int)(minValue + value % range);
            }
        }


        /// <summary>
        /// This function checks if the is a settings existing. 
        /// </summary>
        /// <returns>If the settings exist, it will return as true. Otherwise, it will return as false.</returns>
        public static bool Exist()
        {
            // Only userdata.json is checked, so Get treats the settings as present even when other
            // part files are missing.
            return File.Exists(AccountManager.FpUserData());
        }

        /// <summary>
        /// This function checks if the identity file exists.
        /// </summary>
        /// <returns>If identity file exists, it will return as true. Otherwise, it will return as false. </returns>
        public static bool Registered()
        {
            // Counts as registered whenever identity.json exists, even after a full reset, which
            // keeps that file.
            return File.Exists(AccountManager.FpIdentity());
        }

        #endregion

        public class Identity
        {
            public string id;
            public string signedUp;
        }

        public class UserData
        {
            public string username;
            public AccountManager.PermissionState permissionState;
            public AccountManager.AppearanceMode appearance;
            public string klasse;
            public AccountManager.Languages language;
            public bool fullScreen;
            public bool autoStart;
            public float zoom;
            public string[] openedNews;
        }

        public class SchoolCalendar
        {
            public List<string> calendarEventsDone;
            public int calendarRefreshTimeSpan;
            public bool showYesterday;
            public bool showToday;
            public bool compactMode;
            public int maxDays;
            public int maxEvents;
        }

        public class Vertretungsplan
        {
            public bool fullVersion;
        }

        public class Calculator
        {
            public int decimals;
            public bool autoCompletion;
            public bool insertVariables;
        }

        public enum AccountState { none, identity, settings }
        public enum Type { all, userdata, schoolcalendar, vertretungsplan, calculator }
    }


    // Functions
    #region FilePaths
    public static string FpSettings()
    {
        // Every other path is built on this one, so all settings files and the SchoolCalendar
        // folder live together under Application.dataPath.
        return Path.Combine(Application.dataPath, "Settings");
    }
    public static string FpIdentity()
    {
        return Path.Combine(FpSettings(), "identity.json");
    }
    public static string FpUserData()
    {
        return Path.Combine(FpSettings(), "userdata.json");
    }
    public static string FpSchoolCalendar()
    {
        return Path.Combine(FpSettings(), "schoolcalendar.json");
    }
    public static string FpVertretungsplan()
    {
        return Path.Combine(FpSettings(), "vertretungsplan.json");
    }
    public static string FpCalculator()
    {
        return Path.Combine(FpSettings(), "calculator.json");
    }
    public static string FPSchoolCalendarOAuth2()
    {
        // Returns a folder rather than a JSON file; Delete removes it recursively when the
        // calendar settings are reset.
        return Path.Combine(FpSettings(), "SchoolCalendar");
    }
    #endregion

    #region Identity & Settings Functions

    public async void CreateAccount()
    {
        // The empty check trims whitespace, but the text is passed on to Create as typed.
        if (IF_Username.text.Trim().Length < 1)
        {
            ExceptionHandler.ShowPopUp(new PopUpData(LanguageManager.SetText("Ungültiger Benutzername", "Invalid username"), LanguageManager.SetText("Bitte gib einen Benutzernamen ein", "Please enter a username"), PopUpData.Type.red));
            return;
        }

        if (SettingsManager.ContainsIllegalChars(IF_Username.text))
        {
            ExceptionHandler.ShowPopUp(new PopUpData(LanguageManager.SetText("Ungültiger Benutzername", "Invalid username"), LanguageManager.SetText("Dein Benutzername enthält ungültige Zeichen", "Your username contains invalid characters"), PopUpData.Type.red));
            return;
        }

        // On failure the user stays on the welcome screen with an error pop-up, and no shortcut is
        // made.
        var action = await Settings.Create(IF_Username.text);
        if (action.exceptionOccured)
        {
            ExceptionHandler.ShowPopUp(new PopUpData(LanguageManager.SetText("Account konnte nicht erstellt werden", "Account could not be created"), LanguageManager.SetText(ExceptionHandler.ErrorMessages.connectionError + ". " + ExceptionHandler.ErrorMessages.contactDevelopers + ".", ExceptionHandler.ErrorMessages.connectionError + ". " + ExceptionHandler.ErrorMessages.contactDevelopers + "."), PopUpData.Type.red));
            return;
        }

        // Uses the Windows Script Host COM library to make a desktop .lnk named after the product;
        // an existing shortcut is left as it is.
        WshShell wshShell = new WshShell();
        IWshShortcut shortcut = (IWshShortcut)wshShell.CreateShortcut(Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\" + Application.productName + ".lnk");

        if (!File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\" + Application.productName + ".lnk"))
        {
            // The target is built by replacing "SchoolApp_Data" in the data path with the
            // executable name, so with product name SchoolApp, ".../SchoolApp_Data" becomes
            // ".../SchoolApp.exe".
            shortcut.TargetPath = Application.dataPath.Replace("SchoolApp_Data", Application.productName + ".exe"); ;
            shortcut.Description = "Link to the SchoolApp";
            shortcut.Save();
        }

        welcomeScreen.SetActive(false);
        mainMenuScreen.SetActive(true);

        await WebManager.HandleNews();
    }

    /// <summary>
    /// Takes an int so a UI event can pass it; it is cast to Settings.Type, where 0 is all, 1
    /// userdata, 2 schoolcalendar, 3 vertretungsplan and 4 calculator.
    /// </summary>
    public async void DeleteSettings(int type)
    {
        var action = await Settings.Delete((Settings.Type)type);

        if (action.exceptionOccured)
            return;

        // Only a full reset leaves the settings screen and goes back to the welcome screen;
        // partial resets keep the user where they are.
        if ((Settings.Type)type == Settings.Type.all)
        {
            settingsScreen.SetActive(false);

            SetUpWelcomeScreen();
        }
    }

    public void SetUpWelcomeScreen()
    {
        // Clears the username field and restarts the title animation so a new account can be
        // entered.
        welcomeScreen.SetActive(true);
        IF_Username.text = string.Empty;
        welcomeScreenTitleAnimator.SetTrigger("Play");
    }

    public void ShowResetAccountConfirmationScreen()
    {
        // Nothing is deleted until the user confirms; the confirm button's callback runs a full
        // reset through DeleteSettings.
        ExceptionHandler.ShowPopUp(new PopUpData(LanguageManager.SetText("Bestätigen", "Confirm"), LanguageManager.SetText("Bist du sicher, dass du deinen Account zurücksetzen willst?/nDieser Vorgang kann nicht rückgängig gemacht werden!", "Are you sure you want to reset your account?/nThis action cannot be undone!"), PopUpData.Type.red, LanguageManager.SetText("Bestätigen", "Confirm"), () => DeleteSettings((int)Settings.Type.all), true, LanguageManager.SetText("Abbrechen", "Cancel")));
    }
    #endregion
}
