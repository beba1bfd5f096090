/*
 * Tests for popups, the tooltip, several screens and a few library pieces. PopupTests call
 * ExceptionHandler.ShowPopUp directly and check the text, the colour, the button actions, the
 * reports the server logs and the error.txt written for logged errors. ScreenTests drive the
 * credits, the worksheet links, hover tooltips, zoom and the tab and toggle animators.
 * LibraryTests call the TMP input validators and CalendarEvent.NewEvent without building a scene.
 */
using System;
using System.IO;
using System.Linq;
using Google.Apis.Calendar.v3.Data;
using TMPro;
using UnityEngine;
using Xunit;

public class PopupTests
{
    [Fact]
    public void WindowButtonsAndTriggerRunTheirActions()
    {
        App.WithAccount();
        int left = 0, right = 0;
        // The counters record which action each click runs. /n in the message text becomes a real
        // newline.
        ExceptionHandler.ShowPopUp(new PopUpData("Title", "one/ntwo", PopUpData.Type.blue, "Left", () => left++, true, "Right", () => right++));
        Player.Frame();
        PopUp popUp = App.Popups().Last();
        Assert.Equal("one\ntwo", popUp.txt_infoMessage.text);
        // The blue type colours the frame with RGB 0, 186, 255.
        Assert.Equal(new Color(0, 186f / 255f, 1f), popUp.frame.color);
        // Left runs the left action once. Trigger and the right button each run the right action,
        // so the result is (1, 2).
        App.Do("click bt_actionLeft", "click trigger", "click bt_actionRight");
        Assert.Equal((1, 2), (left, right));

        ExceptionHandler.ShowPopUp(new PopUpData("Only left", "", PopUpData.Type.yellow, "Left", () => left++, false));
        // With no right action given, trigger runs the left one.
        App.Do("click trigger");
        Assert.Equal(2, left);

        ExceptionHandler.ShowPopUp(new PopUpData("Plain", "text", PopUpData.Type.red, "details"));
        // Showing the trigger reveals the exception text. Clicking it then closes the popup.
        App.Do("show trigger");
        Assert.Equal("details", App.Popups().Last().txt_exceptionMessage.text);
        App.Do("click trigger");
        Assert.DoesNotContain(App.Popups(), p => p.txt_infoTitle.text == "Plain");
    }

    [Fact]
    public void InformationPopupClosesAfterItsTimeOrWhenPressed()
    {
        App.Start();
        var main = App.Script<MainManager>();
        PopUp timed = UnityEngine.Object.Instantiate(main.informationPopUp, main.canvas.transform);
        // The timed popup should exit after 1 second. The pressed one (true) exits only when
        // clicked.
        timed.DisplayInformation(new InformationData("Tipp:", "soon gone", false, 1));
        PopUp pressed = UnityEngine.Object.Instantiate(main.informationPopUp, main.canvas.transform);
        pressed.DisplayInformation(new InformationData("Fun fact:", "pressed", true));
        Player.Wait(0.2);
        // At 0.2 s the exit trigger has not fired yet.
        Assert.Empty(timed.GetComponent<Animator>().triggers);

        App.Do("click informationPopUp(Clone)", "wait 1.2");
        Assert.Equal(new[] { "exit" }, timed.GetComponent<Animator>().triggers);
        Assert.Equal(new[] { "exit" }, pressed.GetComponent<Animator>().triggers);
        App.Do("wait 2.2");
        // Unity's == null is true once the objects are destroyed after their exit.
        Assert.True(timed == null && pressed == null);
    }

    [Fact]
    public void ErrorsAreReportedAndLogErrorsShowThePopupAndErrorTxt()
    {
        App.WithAccount();
        ExceptionHandler.ShowPopUp(new PopUpData("Oops", "", PopUpData.Type.red), new ExceptionData("Reported title", "Reported message"));
        ExceptionHandler.ShowPopUp(new PopUpData("Oops", "", PopUpData.Type.red), new ExceptionData("Second title", "Reported message"));
        Player.Settle();
        string[] log = File.ReadAllLines(Path.Combine(App.ServerFolder, "errorreports.log"));
        // Both reports reach the server log, together with the account's username.
        Assert.Contains(log, r => r.Contains("Reported title") && r.Contains("\"username\":\"Tom\""));
        Assert.Contains(log, r => r.Contains("Second title"));

        // A direct post of an empty JSON object to the report endpoint makes the server send a
        // webhook whose embed title is checked.
        App.Await(new HttpRequest(App.Server.Url + "Request/ExceptionHandler.php", false, false).PostRequest("{}"));
        Player.Settle();
        Assert.Equal("Automated Error Report", Newtonsoft.Json.Linq.JObject.Parse(App.Server.WebhookMessages.Last())["embeds"][0]["title"]);

        // The app turns a logged error into the unknown-error popup and writes the message to
        // error.txt in Documents.
        Debug.LogError("Something broke");
        Player.Settle();
        Assert.Equal("An unknown error occured", App.Popups().Last().txt_infoTitle.text);
        Assert.StartsWith("Something broke", File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "error.txt")));
    }

    [Fact]
    public void NoNetworkOffersARetry()
    {
        App.WithAccount();
        int retries = 0;
        try
        {
            Application.internetReachability = NetworkReachability.NotReachable;
            // With no network, the check returns false and shows a popup whose left button runs
            // the retry action once.
            Assert.False(ExceptionHandler.InternetAvailability(() => retries++));
            Player.Frame();
            Assert.Equal("Connection failed", App.Popups().Last().txt_infoTitle.text);
            App.Do("click bt_actionLeft");
            Assert.Equal(1, retries);
        }
        finally { Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
    }
}

public class ScreenTests
{
    [Fact]
    public void CreditsShowTheServersTextAndTheVersion()
    {
        App.WithAccount();
        // The credits text comes from the server, and the version placeholder is filled with
        // v1.0.0.0.
        App.Do("click bt_credits", "click bt_scroll");
        Assert.StartsWith("<b><smallcaps><size=50>SchoolApp</b></smallcaps></size>\n<b><cspace=-2><size=28>Credits</b></cspace></size>", App.Text("txt_credits"));
        Assert.Contains("<uppercase>SchoolApp</uppercase>", App.Text("txt_credits"));
        Assert.Equal("SchoolApp v1.0.0.0", App.Text("txt_Credits_Replacements_0"));
        Animator scroll = App.Find("ScrollScreen").GetComponent<Animator>();
        Assert.Equal("Scroll", scroll.state);
        // Return speeds the scroll animator up to 100.
        App.Do("key Return");
        Assert.Equal(100, scroll.speed);
    }

    [Fact]
    public void WorksheetsOpenTheirPdf()
    {
        App.WithAccount();
        App.Do("click bt_calculator", "click bt_pdf_dreieck");
        // Worksheet buttons open PDFs from the PDF folder under the data folder.
        Assert.Equal(Application.dataPath + "/PDF/DreieckPDF.pdf", Player.LastOpenedUrl);
        App.Do("click bt_pdf_linFunktionen");
        Assert.Equal(Application.dataPath + "/PDF/LineareFunktionen.pdf", Player.LastOpenedUrl);
    }

    [Fact]
    public void TooltipAppearsOnHoverAndGoes()
    {
        App.WithAccount();
        // A hover shows the description. Hovering a button without one removes the tooltip.
        App.Do("hover bt_oberstufenBerater");
        Assert.Equal("Available soon", App.Text("txt_description"));
        App.Do("hover bt_credits");
        Assert.Null(App.Find("descriptionScreen(Clone)"));

        // After switching to German the text is German, and two hovers leave a single tooltip.
        App.Do("click bt_settings", "click toggles_language_deutsch", "click bt_back", "hover bt_oberstufenBerater", "hover bt_oberstufenBerater");
        Assert.Single(UnityEngine.Object.FindObjectOfType<Canvas>().GetComponentsInChildren<GameobjectDescriptionDestroyHandler>());
        Assert.Equal("Bald verfügbar", App.Text("txt_description"));
        App.Do("click descriptionScreen(Clone)");
        Assert.Null(App.Find("descriptionScreen(Clone)"));
    }

    [Fact]
    public void ZoomGrowsAndShrinksWithinItsBounds()
    {
        App.WithAccount();
        // Each scroll step adds 0.1 to the scale (3 → 1.3). The scale is clamped to the range 1 to
        // 10.
        App.Do("click bt_calculator", "click bt_open_linFunktionen", "scroll test_img 3");
        Assert.Equal(1.3f, App.Find("test_img").transform.localScale.x, 4);
        App.Do("scroll test_img -50");
        Assert.Equal(1f, App.Find("test_img").transform.localScale.x);
        App.Do("scroll test_img 500");
        Assert.Equal(10f, App.Find("test_img").transform.localScale.y);
    }

    [Fact]
    public void TabsAndSwitchesSetTheirAnimators()
    {
        App.WithAccount();
        // A second click on the active tab keeps it on, and the profile tab's animator turns off.
        App.Do("click bt_settings", "click tab_profile", "click tab_options", "click tab_options");
        Assert.False(App.Find("tab_profile").GetComponent<Animator>().GetBool("Tab"));
        Assert.True(App.Find("tab_options").GetComponent<UnityEngine.UI.Toggle>().isOn);
        Assert.True(App.Find("tab_options").GetComponent<Animator>().GetBool("Tab"));
        // Each click flips the toggle's animator bool on.
        App.Do("click toggle_fullScreen");
        Assert.True(App.Find("toggle_fullScreen").GetComponent<Animator>().GetBool("on"));
        App.Do("click toggle_fullScreen");
        Assert.False(App.Find("toggle_fullScreen").GetComponent<Animator>().GetBool("on"));
    }
}

public class LibraryTests
{
    [Fact]
    public void DigitValidatorAppendsDigitsOnly()
    {
        var validator = ScriptableObject.CreateInstance<TMP_DigitValidator>();
        string text = "12"; int pos = 0;
        // The digit is appended to the end of the text, whatever pos says, and pos moves forward
        // by one. A non-digit returns 0 and leaves the text as it was.
        Assert.Equal('3', validator.Validate(ref text, ref pos, '3'));
        Assert.Equal(("123", 1), (text, pos));
        Assert.Equal((char)0, validator.Validate(ref text, ref pos, 'a'));
        Assert.Equal("123", text);
    }

    [Fact]
    public void PhoneValidatorFormatsTheNumber()
    {
        var validator = ScriptableObject.CreateInstance<TMP_PhoneNumberValidator>();
        string text = ""; int pos = 0;
        // Ten digits give (555) 123-4567 with the caret at 14. A typed dash is rejected.
        foreach (char c in "5551234567") validator.Validate(ref text, ref pos, c);
        Assert.Equal(("(555) 123-4567", 14), (text, pos));
        Assert.Equal((char)0, validator.Validate(ref text, ref pos, '-'));

        text = "(555"; pos = 4;
        // The next digit after a three-digit area code adds ") " before itself.
        validator.Validate(ref text, ref pos, '1');
        Assert.Equal(("(555) 1", 7), (text, pos));
    }

    [Fact]
    public void NewEventTakesDatesOrTimes()
    {
        var creator = new Event.CreatorData { Email = "teacher@school.example" };
        // Date strings give start and end with hasTime false. With no display name, the creator's
        // name comes from the part of the email before @.
        EventData day = CalendarEvent.NewEvent("1", "Sports day", "", "5", "2026-12-18", null, "2026-12-19", null, creator, null, null, null);
        Assert.Equal(new DateTime(2026, 12, 18), day.start);
        Assert.Equal(new DateTime(2026, 12, 19), day.end);
        Assert.False(day.hasTime);
        Assert.Equal("teacher", day.creator.DisplayName);

        var start = new DateTime(2026, 12, 18, 8, 0, 0);
        // DateTime values set hasTime, and a display name that is given is kept.
        EventData lesson = CalendarEvent.NewEvent("2", "Maths", "", "1", null, start, null, start.AddHours(1), new Event.CreatorData { DisplayName = "Ms Hof", Email = "h@x" }, null, null, null);
        Assert.True(lesson.hasTime);
        Assert.Equal(start.AddHours(1), lesson.end);
        Assert.Equal("Ms Hof", lesson.creator.DisplayName);
    }
}
