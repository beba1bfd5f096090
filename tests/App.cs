/*
 * Runs the app in-process for the xUnit tests and gives them helpers to drive and read it.
 * StartServer starts one local server for the whole test run on a free loopback port and puts its
 * URL in an environment variable. Start gives each test a new temporary data folder. Restart
 * resets the static state the app's managers keep, builds the scene and lets Player settle it. Do,
 * Await, Find, Text and Popups then drive the running app and read it back. Parallel tests are
 * turned off because all of this state is static and shared.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using SchoolAppServer;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The app as a user starts it: the stand-in server in-process, a data folder of its own, the scene built as SchoolApp.exe builds it.</summary>
static class App
{
    /// <summary>
    /// Set once and kept for the rest of the process, so every test talks to the same server and
    /// the same server folder.
    /// </summary>
    public static Server Server { get; private set; }
    public static string ServerFolder { get; private set; }
    /// <summary>
    /// Temporary folder holding the current test's app folder. Start sets it and Restart keeps it,
    /// so a restart sees the same files.
    /// </summary>
    public static string Root { get; private set; }

    public static void StartServer()
    {
        // Restart calls this on every start, and this guard makes the first call the only one that
        // creates a server.
        if (Server != null) return;
        // Binding to port 0 lets the OS pick a free port. The listener is stopped at once so that
        // the server can bind that same port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        // A new GUID-named folder, so server-side files such as errorreports.log start empty in
        // each test run.
        Server = new Server(port, ServerFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "schoolapp-server-" + Guid.NewGuid().ToString("N"))).FullName);
        Server.Start();
        // Set before any scene is built, so the URL is already in place when the app starts.
        Environment.SetEnvironmentVariable("SCHOOLAPP_SERVER", Server.Url);
    }

    /// <summary>Starts the app on an empty data folder of its own and runs its start.</summary>
    public static GameObject Start()
    {
        Root = Path.Combine(Path.GetTempPath(), "schoolapp-" + Guid.NewGuid().ToString("N"));
        // Gives the layout Root/SchoolApp/SchoolApp_Data. The update test relies on the data
        // folder's parent being the app folder and on Root holding sibling version folders.
        Application.dataPath = Path.Combine(Root, "SchoolApp", "SchoolApp_Data");
        Directory.CreateDirectory(Application.dataPath);
        return Restart();
    }

    /// <summary>Starts the app again on the data folder it has.</summary>
    public static GameObject Restart()
    {
        StartServer();
        // These statics outlive a scene in this process. Each one is reset so that the last test's
        // settings, appearance mode, loaded plan, angle mode, Ans and toggles do not reach the
        // next test.
        AccountManager.settings = null;
        AppearanceManager.selectedAppearanceMode = AccountManager.AppearanceMode.lightmode;
        VertretungsplanManager.vertretungsplanIsLoaded = false;
        CalculationManager.currentCalculationType = CalculationManager.CalculationTypes.None;
        Calculator.modeRadian = false;
        Calculator.Ans = new Result(0);
        UiAnimationManager.ToggleFullscreen_Switch_is_on = UiAnimationManager.ToggleAutostart_is_on = false;
        Screen.SetResolution(1920, 1080, false);
        // The shared HTTP client would otherwise still send the previous account's token.
        WebManager.client.DefaultRequestHeaders.Remove("token");
        GameObject manager = Scene.Build();
        Player.Settle();
        return manager;
    }

    /// <summary>A started app with an account created through the welcome screen.</summary>
    public static GameObject WithAccount(string name = "Tom")
    {
        GameObject manager = Start();
        // Types the name into the welcome screen and creates the account.
        Do("type IF_Username " + name, "click bt_create");
        // Removes the popups left from account creation, so tests that read Popups().Last() only
        // see popups they caused.
        DestroyPopups();
        return manager;
    }

    /// <summary>Runs frames until the task is done, as the player does.</summary>
    public static T Await<T>(System.Threading.Tasks.Task<T> task)
    {
        // Keeps running frames for up to 30 seconds, because the app's async work only moves
        // forward on frames. If the task is still not done, reading Result blocks until it is.
        for (DateTime end = DateTime.Now.AddSeconds(30); !task.IsCompleted && DateTime.Now < end;) Player.Frame();
        return task.Result;
    }

    public static string Setting(string file) => File.ReadAllText(Path.Combine(AccountManager.FpSettings(), file + ".json"));

    public static RequestedUserData ServerUser() => Await(WebManager.GetUserRequest()).json;

    public static void Do(params string[] commands)
    {
        Player.Out = TextWriter.Null;
        foreach (string command in commands) Player.Execute(command);
    }

    public static T Script<T>() where T : Component => GameObject.Find("Manager").GetComponent<T>();
    public static GameObject Find(string name) => Player.Find(name);
    /// <summary>
    /// Reads a TMP_Text if the object has one, and otherwise reads its input field's text.
    /// </summary>
    public static string Text(string name) => Find(name).GetComponent<TMP_Text>()?.text ?? Find(name).GetComponent<TMP_InputField>().text;

    /// <summary>
    /// Only popups under the first Canvas found are returned.
    /// </summary>
    public static PopUp[] Popups() => UnityEngine.Object.FindObjectOfType<Canvas>().GetComponentsInChildren<PopUp>();

    public static void DestroyPopups()
    {
        foreach (PopUp popUp in Popups()) UnityEngine.Object.Destroy(popUp.gameObject);
        // Unity's Destroy takes effect at the end of the frame, so one frame is run before callers
        // look again.
        Player.Frame();
    }
}
