/*
 * Tests for the substitution plan screen and the self-update. The plan tests grant school
 * permission in the settings and compare the rows the screen builds with the XML plan file for
 * tomorrow's weekday under the test www folder. The update tests write the published version file
 * in that folder and restart the app, then check which popup it shows and what an install leaves
 * on disk. The tests change files that later tests read, so each one puts them back in a finally
 * block.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using TMPro;
using UnityEngine;
using Xunit;

public class VertretungsplanTests
{
    static void WithSchoolPermission(string klasse)
    {
        App.WithAccount();
        // The password unlocks school permission, and Klasse sets the class whose rows the screen
        // filters for.
        App.Do("click bt_settings", "click toggles_permission_school", "type IF_Password schule2026", "click bt_savePermissions", "type IF_Klasse " + klasse, "click bt_back");
    }

    /// <summary>Tomorrow's plan file; a weekend picks Monday's.</summary>
    static string TomorrowsPlanFile()
    {
        // Example: if tomorrow is Wednesday, (int)Wednesday = 3 picks Mi and the file is pMi.xml.
        // Saturday and Sunday map to Mo before the array is used, so its empty slot 0 (Sunday) is
        // never used.
        DayOfWeek day = DateTime.Today.AddDays(1).DayOfWeek;
        string code = day == DayOfWeek.Saturday || day == DayOfWeek.Sunday ? "Mo" : new[] { "", "Mo", "Di", "Mi", "Do", "Fr" }[(int)day];
        return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "www", "fileadmin", "_special", "gruppen", "837", "Vertretungsplan", "p" + code + ".xml");
    }

    static XmlDocument TomorrowsPlan()
    {
        var doc = new XmlDocument();
        doc.Load(TomorrowsPlanFile());
        return doc;
    }

    /// <summary>
    /// One string per field_Änderungen clone, made of its texts joined by spaces in hierarchy
    /// order.
    /// </summary>
    static string[] Rows() => App.Find("ScrollView_Vertretungsplan").GetComponentsInChildren<Transform>().Where(t => t.name == "field_Änderungen(Clone)")
        .Select(t => string.Join(" ", t.GetComponentsInChildren<TMP_Text>().Select(x => x.text))).ToArray();

    [Fact]
    public void PlanForTheClassAndInFullVersion()
    {
        WithSchoolPermission("7a");
        XmlDocument plan = TomorrowsPlan();
        string title = plan.SelectSingleNode("//titel").InnerText;
        // The expected rows use the screen's format: empty fields other than info become ----.
        var rows = plan.SelectNodes("//haupt/*").Cast<XmlNode>()
            .Select(r => string.Join(" ", r.ChildNodes.Cast<XmlNode>().Select(f => f.InnerText.Length == 0 && f.Name != "info" ? "----" : f.InnerText))).ToArray();

        App.Do("click bt_vertretungsplan");
        Assert.Equal("7a - " + title, App.Text("txt_VetretungsplanSpecification"));
        // Only rows starting with the class appear, and the title is prefixed with the class name.
        Assert.Equal(rows.Where(r => r.StartsWith("7a")), Rows());
        Assert.Contains(App.Find("ScrollView_Vertretungsplan").GetComponentsInChildren<TMP_Text>(), t => t.text == "Aufsicht in der Pause: Frau Hof.\n");

        // Opening the screen a second time shows the same rows, not a second copy of them.
        App.Do("click bt_back", "click bt_vertretungsplan");
        Assert.Equal(rows.Where(r => r.StartsWith("7a")), Rows());

        // The full version drops the class filter and the title prefix, and shows every row,
        // including ones with empty fields.
        App.Do("click bt_back", "click bt_settings", "set toggle_fullVersion on", "click bt_back", "click bt_vertretungsplan");
        Assert.Equal(title, App.Text("txt_VetretungsplanSpecification"));
        Assert.Equal(rows, Rows());
        Assert.Contains(Rows(), r => r.Contains("----"));
    }

    [Fact]
    public void ClassWithoutRowsShowsNoChanges()
    {
        // A class with no rows gets the no-changes placeholder instead of rows.
        WithSchoolPermission("5z");
        App.Do("click bt_vertretungsplan");
        Assert.Empty(Rows());
        Assert.True(App.Find("txt_vertretungsplan_keineänderungen(Clone)"));

        string plan = File.ReadAllText(TomorrowsPlanFile());
        try
        {
            // Non-XML plan content makes the reload fail. The result is an error popup, no loading
            // screen left behind and no Vertretungsplan.xml saved in the data folder.
            File.WriteAllText(TomorrowsPlanFile(), "<html><body>Wartung");
            App.Do("click bt_reload");
            Assert.Contains(App.Popups(), p => p.txt_infoTitle.text == "Vertertungsplan could not be loaded");
            Assert.Null(App.Find("loadingScreen"));
            Assert.False(File.Exists(Path.Combine(Application.dataPath, "Vertretungsplan.xml")));
        }
        finally { File.WriteAllText(TomorrowsPlanFile(), plan); }
    }
}

public class UpdateTests
{
    /// <summary>
    /// The version file the app reads as the published version. The finally blocks set it back to
    /// 1.0.0.0.
    /// </summary>
    static readonly string versionFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "www", "SchoolApp", "Data", "version.txt");

    static void Publish(string version) => File.WriteAllText(versionFile, version);

    [Fact]
    public void VersionsCompareElementByElement()
    {
        // Compare returns which side is newer and the first element that differs, checked from
        // major to revision.
        var current = new UpdateManager.Version("1.2.3.4");
        Assert.Equal((UpdateManager.Version.Difference.older, UpdateManager.Version.Elements.major), current.Compare(new UpdateManager.Version("2.0.0.0")));
        Assert.Equal((UpdateManager.Version.Difference.older, UpdateManager.Version.Elements.minor), current.Compare(new UpdateManager.Version("1.3.0.0")));
        Assert.Equal((UpdateManager.Version.Difference.later, UpdateManager.Version.Elements.build), current.Compare(new UpdateManager.Version("1.2.2.9")));
        Assert.Equal((UpdateManager.Version.Difference.older, UpdateManager.Version.Elements.revision), current.Compare(new UpdateManager.Version("1.2.3.5")));
        // Surrounding whitespace in the version string is ignored.
        Assert.Equal((UpdateManager.Version.Difference.equal, UpdateManager.Version.Elements.none), current.Compare(new UpdateManager.Version(" 1.2.3.4\n")));
    }

    [Fact]
    public void BuildChangeForcesAndRevisionChangeOffersTheUpdate()
    {
        try
        {
            App.WithAccount();
            Publish("1.0.1.0");
            App.Restart();
            PopUp forced = App.Popups().Single(p => p.txt_infoTitle.text == "Update available");
            Assert.StartsWith("Good news!", forced.txt_infoMessage.text);
            Assert.Equal("Ok", forced.txt_buttonRight.text);

            // A revision change only offers the update, with an Ignore button.
            Publish("1.0.0.1");
            App.Restart();
            PopUp optional = App.Popups().Single(p => p.txt_infoTitle.text == "Update available");
            Assert.Equal("Ignore", optional.txt_buttonRight.text);

            // A reply that is no version, then no reply: the update fails with its popup.
            Publish("1.0");
            optional.bt_actionLeft.onClick.Invoke();
            Player.Settle();
            File.Delete(versionFile);
            optional.bt_actionLeft.onClick.Invoke();
            Player.Settle();
            // Each of the two failed attempts adds its own Updating failed popup. The auto-update
            // screen is hidden again, and the failure text is written to error.txt in Documents.
            Assert.Equal(2, App.Popups().Count(p => p.txt_infoTitle.text == "Updating failed"));
            Assert.False(App.Script<MainManager>().autoUpdateScreen.activeSelf);
            Assert.StartsWith("The published version could not be read", File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "error.txt")));

            // An unreadable published version at start-up does not show the unknown-error popup.
            Publish("1.0");
            App.Restart();
            Assert.DoesNotContain(App.Popups(), p => p.txt_infoTitle.text == "An unknown error occured");
        }
        finally { Publish("1.0.0.0"); }
    }

    [Fact]
    public void UpdateInstallsBesideTheOldVersionWhichTheNewOneRemoves()
    {
        try
        {
            App.WithAccount();
            string old = Path.GetDirectoryName(Application.dataPath);
            Directory.CreateDirectory(Path.Combine(App.Root, "SchoolApp-1.0.0.1"));
            Publish("1.0.0.1");
            // Copies the test assembly as the update's SchoolApp.exe, so the install has a file to
            // copy.
            File.Copy(typeof(Scene).Assembly.Location, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "www", "update", "SchoolApp-Data", "SchoolApp.exe"), true);
            App.Restart();
            App.Do("click bt_actionLeft");

            string installed = Path.Combine(App.Root, "SchoolApp-1.0.0.1 (2)");
            // The new install records the old app folder in new.txt. The user's settings move
            // there and leave the old folder, and the desktop shortcut is pointed at the new exe.
            Assert.Equal(old, File.ReadAllText(Path.Combine(installed, "new.txt")));
            Assert.True(File.Exists(Path.Combine(installed, "SchoolApp_Data", "Settings", "userdata.json")));
            Assert.True(File.Exists(Path.Combine(installed, "SchoolApp_Data", "readme.txt")));
            Assert.True(File.Exists(Path.Combine(installed, "SchoolApp.exe")));
            Assert.False(Directory.Exists(Path.Combine(old, "SchoolApp_Data", "Settings")));
            Assert.Contains("TargetPath=" + Path.Combine(installed, "SchoolApp.exe"), File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "SchoolApp.lnk")));
            Assert.Equal(new[] { "Quit", "Start" }, new[] { App.Popups().Last().txt_buttonLeft.text, App.Popups().Last().txt_buttonRight.text });

            // Starting from the new folder deletes the old app folder and new.txt.
            Application.dataPath = Path.Combine(installed, "SchoolApp_Data");
            App.Restart();
            Assert.False(Directory.Exists(old));
            Assert.False(File.Exists(Path.Combine(installed, "new.txt")));
            Assert.True(App.Find("mainMenuScreen"));
            Assert.DoesNotContain(App.Popups(), p => p.txt_infoTitle.text == "Update available");
        }
        finally { Publish("1.0.0.0"); }
    }
}
