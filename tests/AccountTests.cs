/*
 * Runs the app end to end through App helpers. Each test begins with App.Start or App.WithAccount,
 * feeds input as commands such as type, click and set on named objects, and then checks screens,
 * texts, colors, the JSON settings files and what the test server recorded. Several tests read
 * settings again after App.Restart, so the values written before the restart are the ones being
 * checked. Tests that stop the server or overwrite shared text files undo this in a finally block,
 * so later tests still see the normal setup.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class AccountTests
{
    [Fact]
    public void FirstRunShowsWelcomeAndCreatedAccountShowsMainMenu()
    {
        App.Start();
        Assert.True(App.Find("welcomeScreen"));
        // The welcome title's Animator must have received the Play trigger.
        Assert.Contains("Play", App.Find("welcomeScreenTitleAnimator").GetComponent<Animator>().triggers);

        App.Do("type IF_Username Tom", "click bt_create");

        Assert.Null(App.Find("welcomeScreen"));
        Assert.True(App.Find("mainMenuScreen"));
        // The id must be eight digits with no leading zero: 10000000 passes, 01234567 fails.
        Assert.Matches("^[1-9][0-9]{7}$", AccountManager.settings.identity.id);
        // Exactly these five files must exist; the names are sorted so the order GetFiles returns
        // doesn't matter.
        Assert.Equal(new[] { "calculator.json", "identity.json", "schoolcalendar.json", "userdata.json", "vertretungsplan.json" },
            Directory.GetFiles(AccountManager.FpSettings()).Select(Path.GetFileName).OrderBy(n => n));
        Assert.Equal("Tom", App.ServerUser().username);
        // The signed-up stamp stored on the server must equal the local one.
        Assert.Equal(AccountManager.settings.identity.signedUp, App.ServerUser().signedup);
        Assert.Contains(App.Server.WebhookMessages, m => m.Contains("Account has been created") && m.Contains(AccountManager.settings.identity.id));
        Assert.True(File.Exists(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop), "SchoolApp.lnk")));
        // Exactly two news popups must be open after the first run.
        Assert.Equal(2, App.Popups().Count(p => p.txt_infoTitle.text == "Hey, there are some news for you!"));
    }

    [Fact]
    public void WithoutTheServerTheFirstRunShowsWelcomeAndSettles()
    {
        // The server is started and then stopped, so the account request must fail. The finally
        // block starts it again for the other tests.
        App.StartServer();
        App.Server.Stop();
        try
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            App.Start();
            Assert.True(App.Find("welcomeScreen"));
            App.Do("type IF_Username Tom", "click bt_create");
            // Ten seconds is the bound for the failing request; a request that hangs would break
            // it.
            Assert.True(watch.Elapsed.TotalSeconds < 10);
            Assert.Contains(App.Popups(), p => p.txt_infoTitle.text == "Account could not be created");
            // A failed creation must leave no settings on disk.
            Assert.False(AccountManager.Settings.Exist());
        }
        finally { App.Server.Start(); }
    }

    [Fact]
    public void EmptyOrIllegalNamesAreRefused()
    {
        App.Start();
        // A name made only of spaces counts as empty.
        App.Do("type IF_Username    ", "click bt_create");
        Assert.Equal("Please enter a username", App.Popups().Last().txt_infoMessage.text);
        // A single brace is enough to make the name invalid.
        App.Do("type IF_Username Tom{", "click bt_create");
        Assert.Equal("Your username contains invalid characters", App.Popups().Last().txt_infoMessage.text);
        Assert.False(AccountManager.Settings.Exist());
        Assert.True(App.Find("welcomeScreen"));
    }

    [Fact]
    public void StoredSettingsTakeTheServersNameAndPermission()
    {
        App.WithAccount();
        // The server's copy of the user gets permission 1 and a new name. After the restart, the
        // stored settings must take both; permission 1 maps to PermissionState.school.
        App.Await(WebManager.ModifyUserRequest(false, false, new ModifyUserRequestParameter(WebManager.ModifyUserRequestParameterName.permission, "1"),
            new ModifyUserRequestParameter(WebManager.ModifyUserRequestParameterName.username, "Server name")));

        App.Restart();
        Assert.True(App.Find("mainMenuScreen"));
        Assert.Equal(AccountManager.PermissionState.school, AccountManager.settings.userdata.permissionState);
        Assert.Equal("Server name", App.Script<SettingsManager>().txt_username.text);
        Assert.True(App.Script<SettingsManager>().bt_vertretungsplan.enabled);
        Assert.True(App.Find("informationPopUp(Clone)"));
        Assert.DoesNotContain(App.Popups(), p => p.txt_infoTitle.text == "Hey, there are some news for you!");

        // Texts of only blank entries show no tip or fun fact.
        string[] texts = Directory.GetFiles(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "www", "assets", "texts"), "1-*.txt", SearchOption.AllDirectories);
        string[] kept = texts.Select(File.ReadAllText).ToArray();
        try
        {
            // Each matching file is overwritten with blank entries. The finally block writes the
            // kept originals back even when an assertion fails.
            foreach (string file in texts) File.WriteAllText(file, " ; ");
            App.Restart();
            Assert.True(App.Find("mainMenuScreen"));
            Assert.Null(App.Find("informationPopUp(Clone)"));
        }
        finally { for (int i = 0; i < texts.Length; i++) File.WriteAllText(texts[i], kept[i]); }
    }

    [Fact]
    public void FailedCheckFallsBackToBasic()
    {
        App.WithAccount();
        // The correct password first raises the permission to school, so there is a higher level
        // to fall back from.
        App.Do("click bt_settings", "click toggles_permission_school", "type IF_Password schule2026", "click bt_savePermissions");
        File.WriteAllText(AccountManager.FpIdentity(), "{\"id\":\"00000001\",\"signedUp\":\"x\"}");

        App.Restart();
        Assert.Equal(AccountManager.PermissionState.basic, AccountManager.settings.userdata.permissionState);
        Assert.Contains(App.Popups(), p => p.txt_infoTitle.text == "Connection failed");
        // The error report sent to the server must carry the broken id.
        Assert.Contains(App.Server.ErrorReports, r => r.Contains("\"id\":\"00000001\""));
    }

    [Fact]
    public void FullResetTellsTheServerAndKeepsTheIdentity()
    {
        App.WithAccount();
        string id = AccountManager.settings.identity.id;
        // bt_actionLeft confirms the reset dialog.
        App.Do("click bt_settings", "click bt_reset", "click bt_actionLeft");

        // Only identity.json may be left after a full reset.
        Assert.Equal(new[] { "identity.json" }, Directory.GetFiles(AccountManager.FpSettings()).Select(Path.GetFileName));
        Assert.True(App.Find("welcomeScreen"));
        RequestedUserData user = App.ServerUser();
        Assert.Null(user.username);
        Assert.Equal(0, user.permission);
        // The server's lastonline must be four digits followed by five underscore-separated pairs
        // of digits.
        Assert.Matches("^[0-9]{4}(_[0-9]{2}){5}$", user.lastonline);

        App.Do("type IF_Username Tim", "click bt_create");
        // Creating the account again must reuse the kept id, not generate a new one.
        Assert.Equal(id, AccountManager.settings.identity.id);
        Assert.Equal("Tim", App.ServerUser().username);
    }

    [Fact]
    public void PartialResetRestoresOneSection()
    {
        App.WithAccount();
        // Decimals are set to 5 and then the calculator section is reset. Decimals must be back at
        // 2, while the calendar and user sections keep their values.
        App.Do("click bt_settings", "set slider_decimals 5", "set toggle_showyesterday on", "click bt_reset_calculator");
        Assert.Contains("\"decimals\": 2", App.Setting("calculator"));
        Assert.Contains("\"showYesterday\": true", App.Setting("schoolcalendar"));
        Assert.Contains("\"username\": \"Tom\"", App.Setting("userdata"));

        // Quitting must write identity.json again.
        App.Do("quit");
        Assert.Contains(AccountManager.settings.identity.id, App.Setting("identity"));
    }

    [Fact]
    public void UsernameIsSavedAndArrivesWhole()
    {
        App.WithAccount();
        // The ampersand here, and the hash below, are characters with special meaning in URLs; the
        // server must still receive the full name.
        App.Do("click bt_settings", "type IF_Username Tom & Jerry");
        Assert.Contains("\"username\": \"Tom & Jerry\"", App.Setting("userdata"));
        Assert.Equal("Tom & Jerry", App.ServerUser().username);
        Assert.Equal("Tom & Jerry", App.Text("txt_username"));

        App.Do("type IF_Username #1");
        Assert.Equal("#1", App.ServerUser().username);
        // An invalid name is refused with a message, and the last valid name, #1, stays saved.
        App.Do("type IF_Username a{b");
        Assert.Equal("Username contains invalid characters", App.Text("txt_username_description"));
        Assert.Equal("#1", AccountManager.settings.userdata.username);

        App.Do("type IF_Klasse 8b");
        Assert.Contains("\"klasse\": \"8b\"", App.Setting("userdata"));
        // The saved class becomes the input field's placeholder text.
        Assert.Equal("8b", App.Text("IF_Klasse_Placeholder"));
    }

    [Fact]
    public void HigherPermissionNeedsTheServersPassword()
    {
        App.WithAccount();
        var settings = App.Script<SettingsManager>();
        // A wrong password turns the save button red and leaves the permission at basic.
        App.Do("click bt_settings", "click toggles_permission_school", "type IF_Password wrong", "click bt_savePermissions");
        Assert.Equal("Wrong password", App.Text("txt_error"));
        Assert.Equal(new Color(1, 0, 0), settings.Image_btSavePerms.color);
        Assert.Equal(AccountManager.PermissionState.basic, AccountManager.settings.userdata.permissionState);
        Assert.False(settings.bt_vertretungsplan.enabled);

        App.Do("type IF_Password schule2026", "click bt_savePermissions");
        Assert.Equal(AccountManager.PermissionState.school, AccountManager.settings.userdata.permissionState);
        Assert.True(settings.bt_vertretungsplan.enabled);
        // At school level the substitution-plan button is enabled, but the school-calendar button
        // stays disabled.
        Assert.False(settings.bt_schoolcalendar.enabled);
        Assert.Equal(1, App.ServerUser().permission);

        // Dropping back to basic needs no password.
        App.Do("click toggles_permission_basic", "click bt_savePermissions");
        Assert.Equal(AccountManager.PermissionState.basic, AccountManager.settings.userdata.permissionState);
        Assert.False(settings.bt_vertretungsplan.enabled);
    }

    [Fact]
    public void AppearanceAndLanguageChangeTheLabels()
    {
        App.WithAccount();
        App.Do("click bt_settings", "click toggles_appearance_darkmode", "click toggles_language_deutsch");
        var settings = App.Script<SettingsManager>();
        Assert.Equal(Color.white, App.Find("txt_settingsTitle").GetComponent<TMPro.TextMeshProUGUI>().color);
        // bt_darkMode is a sprite; in dark mode the calculator button must show it.
        Assert.Equal(settings.bt_darkMode, settings.bt_calculator.image.sprite);
        Assert.Equal(new Color(1, 1, 1, 1), settings.toggle_advancedInformation.colors.normalColor);
        // Every Scrollbar, found anywhere, must use white at 0.2 alpha.
        Assert.All(Resources.FindObjectsOfTypeAll<UnityEngine.UI.Scrollbar>(), s => Assert.Equal(new Color(1, 1, 1, 0.2f), s.colors.normalColor));
        Assert.Equal("Einstellungen", App.Text("txt_settingsTitle"));
        // With German chosen, SetText returns its first argument.
        Assert.Equal("Bestätigen", LanguageManager.SetText("Bestätigen", "Confirm"));
        // Dark mode is stored as appearance 1.
        Assert.Contains("\"appearance\": 1", App.Setting("userdata"));

        App.Restart();
        // Language and dark mode must both survive a restart.
        Assert.Equal("Hauptmenü", App.Text("txt_title"));
        Assert.Equal(Color.white, App.Find("txt_title").GetComponent<TMPro.TextMeshProUGUI>().color);
    }

    [Fact]
    public void OptionsAreSavedAndApplied()
    {
        App.WithAccount();
        App.Do("click bt_settings", "set toggle_fullScreen on", "set slider_zoom 200", "click bt_saveZoom", "set slider_maxDays 10",
            "set slider_maxEvents 20", "set slider_refreshTime 15", "set toggle_fullVersion on", "set toggle_compactMode on", "set toggle_showtoday off", "set toggle_autoCompletion off");
        Assert.True(App.Find("exitButton") && App.Find("datetimeSubScreenScreen"));
        Assert.True(Screen.fullScreen);
        // 960 is half the stub's default reference width of 1920, which matches a zoom of 200.
        Assert.Equal(960, App.Find("Canvas").GetComponent<UnityEngine.UI.CanvasScaler>().referenceResolution.x);
        Assert.Contains("\"fullScreen\": true", App.Setting("userdata"));
        Assert.Contains("\"zoom\": 200.0", App.Setting("userdata"));
        Assert.Contains("\"maxDays\": 10", App.Setting("schoolcalendar"));
        Assert.Contains("\"maxEvents\": 20", App.Setting("schoolcalendar"));
        Assert.Contains("\"calendarRefreshTimeSpan\": 15", App.Setting("schoolcalendar"));
        Assert.Contains("\"compactMode\": true", App.Setting("schoolcalendar"));
        Assert.Contains("\"fullVersion\": true", App.Setting("vertretungsplan"));
        Assert.Contains("\"autoCompletion\": false", App.Setting("calculator"));

        // From a 1600 by 1200 fullscreen window, the aspect-ratio button must give 1600 × 9 / 16 =
        // 900 in height, windowed.
        Screen.SetResolution(1600, 1200, true);
        App.Do("click bt_aspectRatio");
        Assert.Equal((900, false), (Screen.height, Screen.fullScreen));
        App.Restart();
        Assert.True(App.Find("exitButton"));
        // The zoom slider must get 200 back from the saved settings.
        Assert.Equal(200, App.Script<MainManager>().slider_zoom.value);
    }

    [Fact]
    public void AdvancedInformationShowsTheAccountAndClient()
    {
        App.WithAccount();
        App.Do("click bt_settings", "click toggle_advancedInformation");
        Assert.Equal(AccountManager.settings.identity.id, App.Text("txt_Id"));
        Assert.Equal(AccountManager.settings.identity.signedUp, App.Text("txt_SignedUp"));
        Assert.Equal("v1.0.0.0", App.Text("txt_Version"));
        // The OS text must end with the runtime platform name, here LinuxPlayer.
        Assert.EndsWith("LinuxPlayer", App.Text("txt_OS"));
        Assert.NotEqual("", App.Text("txt_Connection"));
    }

    [Fact]
    public void QuitSavesTheSettingsAndSendsLastOnline()
    {
        App.WithAccount();
        App.Restart();
        // The class is changed only in memory, so the assertion below shows that exiting writes
        // the settings.
        AccountManager.settings.userdata.klasse = "10c";
        string before = App.ServerUser().lastonline;
        // lastonline is stamped to the second, so waiting over one second ensures the new stamp
        // differs.
        System.Threading.Thread.Sleep(1100);
        App.Do("click bt_settings", "set toggle_fullScreen on", "click exitButton");
        // Player.HasQuit shows that the exit button really quit the player.
        Assert.True(Player.HasQuit);
        Assert.Contains("\"klasse\": \"10c\"", App.Setting("userdata"));
        Assert.NotEqual(before, App.ServerUser().lastonline);
    }
}
