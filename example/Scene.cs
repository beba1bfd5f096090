// The start: SchoolApp.exe builds in code what the Unity scene held, wires it as the scene's
// persistent calls would, and hands it to the stand-in's player with its console.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        // Scene.Build runs first: it prepares the player for a new scene, builds and wires every
        // object and loads them with Player.Load. Only then does Player.Run read from standard
        // input. Build's returned Manager object is not used here.
        Scene.Build();
        Player.Run(Console.In);
    }
}

public static class Scene
{
    /// <summary>
    /// All of these scripts go onto the single Manager object. The order matters in two places:
    /// Fill runs in this order, and the first script that resolves a field name decides where that
    /// shared object sits and which script owns it.
    /// </summary>
    static readonly Type[] managerScripts =
    {
        typeof(MainManager), typeof(AccountManager), typeof(SettingsManager), typeof(ExceptionHandler), typeof(CalculationManager),
        typeof(VertretungsplanManager), typeof(CreditsManager), typeof(PDFManager), typeof(UiAnimationManager), typeof(LanguageManager), typeof(AppearanceManager)
    };

    /// <summary>Where a field's object lives, by script and inspector header; a field's own name wins.</summary>
    static readonly Dictionary<string, string> parents = new Dictionary<string, string>
    {
        ["MainManager"] = "canvas", ["MainManager:SchoolCalendarScreens"] = "schoolcalendarScreen", ["MainManager:ErrorScreen"] = "errorScreen",
        ["MainManager:CreditScreen"] = "creditsScreen", ["MainManager:Buttons"] = "mainMenuScreen", ["MainManager:Toogle"] = "settingsScreen",
        ["MainManager:Slider"] = "settingsScreen", ["txt_datetime"] = "datetimeSubScreenScreen", ["txt_updateState"] = "autoUpdateScreen",
        ["AccountManager"] = "settingsScreen", ["welcomeScreenTitleAnimator"] = "welcomeScreen", ["AccountManager.IF_Username"] = "welcomeScreen",
        ["SettingsManager"] = "settingsScreen", ["SettingsManager:Buttons"] = "mainMenuScreen",
        ["CalculationManager"] = "mathsScreen", ["CalculationManager:Calculation"] = "calculationScreen", ["CalculationManager:Umrechner"] = "unitConverterScreen",
        ["CalculationManager:Calculator"] = "calculatorScreen", ["CalculationManager:Lin Funktionen"] = "linFunktionenScreen",
        ["CalculationManager:Quadratische Funktionen"] = "quadrFunktionScreen", ["CalculationManager:Graph"] = "linFunktionenScreen",
        ["VertretungsplanManager"] = "vertretungsplanScreen", ["CreditsManager"] = "creditsScreen", ["txt_credits"] = "CreditsScreen",
        ["ConfirmSubScreen"] = "settingsScreen", ["ScrollScreen"] = "creditsScreen", ["CreditsScreen"] = "creditsScreen",
        ["DatenschutzerklärungScreen"] = "creditsScreen", ["vertretungsplanTemplates"] = "vertretungsplanScreen",
        ["txt_vertretungsplan_subtitle"] = "vertretungsplanTemplates", ["txt_vertretungsplan_informationen"] = "vertretungsplanTemplates",
        ["txt_vertretungsplan_keineänderungen"] = "vertretungsplanTemplates", ["calculatorScreen"] = "mathsScreen",
    };

    /// <summary>
    /// Array fields named here get one element per name of the enum, ordered by the enum's values,
    /// so element i carries the i-th name. Any other component array gets a single element,
    /// suffixed "_0".
    /// </summary>
    static readonly Dictionary<string, Type> arrayEnums = new Dictionary<string, Type>
    {
        ["toggles_permission"] = typeof(AccountManager.PermissionState), ["toggles_appearance"] = typeof(AccountManager.AppearanceMode),
        ["toggles_language"] = typeof(AccountManager.Languages),
    };

    /// <summary>
    /// Objects are keyed by field name or screen name. Register and Resolve fill this table; Named,
    /// Button and Wire look things up in it. It is emptied on each Build.
    /// </summary>
    static Dictionary<string, GameObject> objects;
    /// <summary>
    /// Records which script first made the object for each field name. Resolve uses it to tell
    /// names that differ only in case within one script from the same name in another script.
    /// </summary>
    static Dictionary<string, Type> owners;
    /// <summary>
    /// The Manager object is never put into objects, so no field name or screen name can resolve to
    /// it.
    /// </summary>
    static GameObject manager;

    /// <summary>Builds the scene, loads it into the player and returns its Manager object.</summary>
    public static GameObject Build()
    {
        // The two lookup tables are reset after the player is prepared, so a second Build does not
        // reuse objects from the first.
        Player.NewScene();
        objects = new Dictionary<string, GameObject>();
        owners = new Dictionary<string, Type>();
        // The EventSystem is registered like a screen but is handed to Player.Load on its own.
        var eventSystem = Register("eventSystem", new GameObject("EventSystem")).AddComponent<EventSystem>().gameObject;
        manager = new GameObject("Manager");
        // The canvas must be registered before any call to Named. Named("canvas") asks Parent for
        // the canvas's parent, gets "canvas" back, and would recurse forever if the canvas were
        // not already in objects.
        var canvas = Register("canvas", new GameObject("Canvas"));
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<CanvasScaler>();
        // The maths screen is made up front and set inactive, so it starts hidden. Everything
        // later parented to "mathsScreen" finds this object through objects.
        Register("mathsScreen", Child("mathsScreen", canvas)).SetActive(false);
        // Every script is added before any is filled. Fill's first branch looks up a field's
        // script type on the Manager. With a single loop, a field typed as a later script would
        // get a new object carrying a second copy of that script.
        foreach (Type script in managerScripts) manager.AddComponent(script);
        foreach (Type script in managerScripts) Fill(manager.GetComponent(script));
        // Prefabs runs after Fill because Fill skips the prefab fields (IsPrefab) and leaves them
        // for Prefabs to set.
        Prefabs();
        // Wire comes last because it reads fields that Fill and Prefabs have set.
        Wire();
        Player.Load(eventSystem, manager, canvas);
        return manager;
    }

    static GameObject Register(string name, GameObject g) { objects[name] = g; return g; }

    /// <summary>
    /// Passing a null parent makes a root object. Each listed type is added only when the object
    /// has none yet.
    /// </summary>
    static GameObject Child(string name, GameObject parent, params Type[] components)
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent?.transform);
        foreach (Type c in components) if (g.GetComponent(c) == null) g.AddComponent(c);
        return g;
    }

    /// <summary>Every public Unity-typed field gets an object: one per name, child of the screen it belongs to.</summary>
    static void Fill(Component script)
    {
        Type type = script.GetType();
        // The header carries over from field to field. A field without its own Header attribute
        // keeps the last one seen, so it belongs to the group above it.
        string header = null;
        foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
        {
            header = field.GetCustomAttribute<HeaderAttribute>()?.header ?? header;
            Type fieldType = field.FieldType;
            // Prefab fields are left unset here; Prefabs assigns them afterwards.
            if (IsPrefab(field.Name)) continue;
            // A field typed as one of the Manager's scripts gets that existing component, not a
            // new object.
            if (typeof(MonoBehaviour).IsAssignableFrom(fieldType) && manager.GetComponent(fieldType) != null)
                field.SetValue(script, manager.GetComponent(fieldType));
            else if (fieldType == typeof(Sprite))
                field.SetValue(script, new Sprite { name = field.Name });
            else if (fieldType.IsArray && typeof(Component).IsAssignableFrom(fieldType.GetElementType()))
                field.SetValue(script, Array(field, Resolve(type, header, field.Name, typeof(GameObject))));
            else if (typeof(UnityEngine.Object).IsAssignableFrom(fieldType))
            {
                GameObject g = Resolve(type, header, field.Name, fieldType);
                // A GameObject field gets the object itself. A component field gets the object's
                // component of that type, or a new one. The new one is needed when a shared name
                // was first made by another script for a different type.
                field.SetValue(script, fieldType == typeof(GameObject) ? g : (object)(g.GetComponent(fieldType) ?? g.AddComponent(fieldType)));
            }
        }
    }

    /// <summary>
    /// Fields named alike in several scripts share one object; within one script names that differ
    /// in case are two objects. The welcome screen's and the settings' name fields are two as well.
    /// </summary>
    static GameObject Resolve(Type script, string header, string name, Type fieldType)
    {
        // Only SettingsManager.IF_Username counts as "own". It skips every lookup and is never
        // stored, so it always gets a fresh object. For example, AccountManager.IF_Username
        // resolves through its "AccountManager.IF_Username" key to welcomeScreen, while
        // SettingsManager's field falls through to the "SettingsManager" key and lands under
        // settingsScreen.
        bool own = script.Name + "." + name == "SettingsManager.IF_Username";
        // An exact name match returns the existing object whichever script made it. This includes
        // screens that Named registered.
        if (!own && objects.TryGetValue(name, out GameObject shared)) return shared;
        // A name that matches only when case is ignored, owned by a different script, returns that
        // script's object. For example, "txt_Name" made by one script is reused for "txt_name" in
        // another. Within the same script, the two names stay separate objects.
        string alike = own ? null : owners.Keys.FirstOrDefault(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase) && owners[k] != script);
        if (alike != null) return objects[alike];
        // The calculationInputGroup field's object is named "Group_Inputs" but registered under
        // the field name. Named builds the whole parent chain that Parent chooses.
        GameObject g = Child(name == "calculationInputGroup" ? "Group_Inputs" : name, Named(Parent(script.Name, header, name, fieldType)));
        // Transform is left out because every GameObject already has one. Any other component type
        // is added here, so the caller's GetComponent finds it.
        if (typeof(Component).IsAssignableFrom(fieldType) && fieldType != typeof(Transform)) g.AddComponent(fieldType);
        if (fieldType == typeof(Button) || name == "exitButton") g.AddComponent<Image>().gameObject.AddComponent<Button>();
        if (fieldType == typeof(Transform)) g.AddComponent<GridLayoutGroup>();
        // The "own" object is not registered, so later lookups of "IF_Username" still find
        // AccountManager's object.
        if (own) return g;
        owners[name] = script;
        return objects[name] = g;
    }

    static string Parent(string script, string header, string name, Type fieldType = null)
    {
        // Lookups go in this order: "Script.field", the field name alone, the screen rule,
        // "Script:Header", the script name, and finally canvas. For example, CreditsManager's
        // txt_credits matches its own name key and goes under "CreditsScreen".
        if (parents.TryGetValue(script + "." + name, out string p) || parents.TryGetValue(name, out p)) return p;
        // The && binds tighter than ||, so exitButton matches whatever its type. A GameObject
        // field ending in "Screen" goes under schoolcalendarScreen when it starts with
        // "calendar_", otherwise under mathsScreen for CalculationManager, otherwise under canvas.
        // For example, CalculationManager's unitConverterScreen goes under mathsScreen.
        if (fieldType == typeof(GameObject) && name.EndsWith("Screen") || name == "exitButton") return name.StartsWith("calendar_") ? "schoolcalendarScreen" : script == "CalculationManager" ? "mathsScreen" : "canvas";
        // For example, a MainManager field under the "Slider" header with no other key goes under
        // settingsScreen. Calls from Named pass an empty script and null header, which match no
        // key and give canvas.
        return parents.TryGetValue(script + ":" + header, out p) || parents.TryGetValue(script, out p) ? p : "canvas";
    }

    /// <summary>
    /// Any name added here must also be assigned in Prefabs, since Fill leaves it unset.
    /// </summary>
    static bool IsPrefab(string name) => new[] { "popUpScreen", "descriptionScreen", "informationPopUp", "calculationInputPrefab", "toggleGroupPrefab_Dreieck_Hypothenuse", "field_Änderungen", "scrollviewLayoutGroupPrefab_vertretungsplan" }.Contains(name);

    /// <summary>The object of that name, made as a child of the canvas when no field has made it yet.</summary>
    static GameObject Named(string name)
    {
        if (objects.TryGetValue(name, out GameObject g)) return g;
        // The parent is made first, recursively. For example, "vertretungsplanTemplates" maps to
        // vertretungsplanScreen, which ends in "Screen" and so goes under canvas, giving the chain
        // canvas → vertretungsplanScreen → vertretungsplanTemplates.
        string parent = Parent("", null, name, typeof(GameObject));
        return Register(name, Child(name, Named(parent)));
    }

    static Array Array(FieldInfo field, GameObject group)
    {
        Type element = field.FieldType.GetElementType();
        // For example, toggles_language gets one toggle per name of AccountManager.Languages,
        // while txt_Credits_Replacements gets only its "_0" element.
        string[] names = arrayEnums.TryGetValue(field.Name, out Type e) ? Enum.GetNames(e) : new[] { "0" };
        // Toggle arrays share one ToggleGroup on the group object. Other element types get no
        // group.
        ToggleGroup toggleGroup = element == typeof(Toggle) ? group.AddComponent<ToggleGroup>() : null;
        Array array = System.Array.CreateInstance(element, names.Length);
        for (int i = 0; i < names.Length; i++)
        {
            // Each element is created with its own component type, so GetComponent returns it.
            // Element names are the field name plus the enum name.
            Component c = Child(field.Name + "_" + names[i], group, element).GetComponent(element);
            // Each toggle joins the group and gets a Checkmark child holding an Image.
            if (c is Toggle t) { t.group = toggleGroup; Child("Checkmark", t.gameObject, typeof(Image)); }
            array.SetValue(c, i);
        }
        return array;
    }

    #region Prefabs
    /// <summary>The prefabs with the children their scripts look up; they stay outside the scene.</summary>
    static void Prefabs()
    {
        var main = manager.GetComponent<MainManager>();
        // popUpScreen is the full window form. informationPopUp is the short form, and only it
        // gets an Animator.
        main.popUpScreen = PopUpPrefab("popUpScreen").gameObject;
        main.informationPopUp = PopUpPrefab("informationPopUp", false);
        main.informationPopUp.gameObject.AddComponent<Animator>();

        main.descriptionScreen = new GameObject("descriptionScreen");
        main.descriptionScreen.AddComponent<GameobjectDescriptionDestroyHandler>();
        Child("txt_description", main.descriptionScreen, typeof(TextMeshProUGUI));

        var calc = manager.GetComponent<CalculationManager>();
        calc.calculationInputPrefab = new GameObject("calculationInputPrefab").AddComponent<TMP_InputField>();
        Child("label", calc.calculationInputPrefab.gameObject, typeof(TextMeshProUGUI));
        // Three toggles, a, b and c, share one group, and only c starts on.
        calc.toggleGroupPrefab_Dreieck_Hypothenuse = new GameObject("toggleGroupPrefab_Dreieck_Hypothenuse").AddComponent<ToggleGroup>();
        foreach (string side in new[] { "a", "b", "c" })
        {
            var toggle = Child("toggle_Hypothenuse_" + side, calc.toggleGroupPrefab_Dreieck_Hypothenuse.gameObject, typeof(Toggle)).GetComponent<Toggle>();
            toggle.group = calc.toggleGroupPrefab_Dreieck_Hypothenuse;
            toggle.isOn = side == "c";
        }

        var plan = manager.GetComponent<VertretungsplanManager>();
        plan.field_Änderungen = new GameObject("field_Änderungen");
        // Each row template gets one text child per column, named by the column.
        foreach (string label in new[] { "klasse", "stunde", "fach", "lehrer", "raum", "info" })
            Child(label, plan.field_Änderungen, typeof(TextMeshProUGUI));
        plan.scrollviewLayoutGroupPrefab_vertretungsplan = new GameObject("scrollviewLayoutGroupPrefab_vertretungsplan").AddComponent<VerticalLayoutGroup>();
    }

    static PopUp PopUpPrefab(string name, bool window = true)
    {
        var popUp = new GameObject(name).AddComponent<PopUp>();
        GameObject g = popUp.gameObject;
        popUp.frame = Child("frame", g, typeof(Image)).GetComponent<Image>();
        popUp.txt_infoTitle = Child("txt_infoTitle", g, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        popUp.txt_infoMessage = Child("txt_infoMessage", g, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        // In the short form only the frame, title and message are set; the exception text, both
        // buttons, their labels and the trigger stay null.
        if (!window) return popUp;
        popUp.txt_exceptionMessage = Child("txt_exceptionMessage", g, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        popUp.bt_actionLeft = Child("bt_actionLeft", g, typeof(Button), typeof(Image)).GetComponent<Button>();
        popUp.txt_buttonLeft = Child("txt_buttonLeft", popUp.bt_actionLeft.gameObject, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        popUp.bt_actionRight = Child("bt_actionRight", g, typeof(Button), typeof(Image)).GetComponent<Button>();
        popUp.txt_buttonRight = Child("txt_buttonRight", popUp.bt_actionRight.gameObject, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        popUp.trigger = Child("trigger", g, typeof(Button), typeof(Image)).GetComponent<Button>();
        return popUp;
    }
    #endregion

    #region Persistent calls
    static Button Button(string name, string parent, UnityAction call, string label = null)
    {
        // An existing object is reused only when it already sits under the requested parent.
        // Otherwise a new child is made, which is why each screen gets its own "bt_back". Buttons
        // made here are not registered, so a second call with the same name and parent makes
        // another one.
        GameObject g = objects.TryGetValue(name, out GameObject existing) && existing.transform.parent?.gameObject == Named(parent) ? existing : Child(name, Named(parent), typeof(Button), typeof(Image));
        // A reused object from Fill may lack a Button, so one is added.
        if (g.GetComponent<Button>() == null) g.AddComponent<Button>();
        // Each call with a label adds another "label" child.
        if (label != null) Child("label", g, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>().text = label;
        // Listeners accumulate, so wiring a reused button adds to whatever it already calls.
        g.GetComponent<Button>().onClick.AddListener(call);
        return g.GetComponent<Button>();
    }

    static TextMeshProUGUI Label(string name, string parent, string deutsch, string english)
    {
        var text = Child(name, Named(parent), typeof(Language), typeof(Appearance_Text)).GetComponent<TextMeshProUGUI>();
        var language = text.GetComponent<Language>();
        language.deutsch = deutsch;
        language.englisch = english;
        // The text starts in English. The German text is stored on the Language component.
        text.text = english;
        return text;
    }

    /// <summary>A screen's button shows it and hides the menu it sits on; the screen's back button does the reverse.</summary>
    static Button Navigation(string button, string from, string screen, UnityAction also = null)
    {
        // The screens are looked up by name when the button is clicked, not when it is wired. For
        // example, for bt_settings, clicking shows settingsScreen, hides mainMenuScreen and then
        // runs SetUpSettingsScreen; that screen's bt_back reverses the switch.
        Button("bt_back", screen, () => { Named(screen).SetActive(false); Named(from).SetActive(true); });
        return Button(button, from, () => { Named(screen).SetActive(true); Named(from).SetActive(false); also?.Invoke(); });
    }

    static void Wire()
    {
        var main = manager.GetComponent<MainManager>();
        var account = manager.GetComponent<AccountManager>();
        var settings = manager.GetComponent<SettingsManager>();
        var calc = manager.GetComponent<CalculationManager>();
        var plan = manager.GetComponent<VertretungsplanManager>();
        var credits = manager.GetComponent<CreditsManager>();
        var animations = manager.GetComponent<UiAnimationManager>();
        var pdf = manager.GetComponent<PDFManager>();
        // The green channel is 186/255, about 0.73, so the colour is (0, 186, 255) in bytes.
        settings.colorSelected = new Color(0, 186f / 255f, 1f);
        settings.txt_Success.text = "Saved";
        settings.txt_permissions_basic.text = "Basic";
        settings.txt_permissions_school.text = "School";
        settings.txt_permissions_class.text = "Class";

        // Labels that follow language and appearance, and the other appearance components
        Label("txt_title", "mainMenuScreen", "Hauptmenü", "Main menu");
        Label("txt_settingsTitle", "settingsScreen", "Einstellungen", "Settings");
        Label("txt_welcomeTitle", "welcomeScreen", "Willkommen bei SchoolApp", "Welcome to SchoolApp");
        // The background is a child of the canvas but is not registered, so no name lookup finds
        // it.
        Child("img_background", objects["canvas"], typeof(Appearance_Image));
        settings.toggle_advancedInformation.gameObject.AddComponent<Appearance_Toggle>();
        Child("Checkmark", settings.toggle_advancedInformation.gameObject, typeof(Image));
        settings.IF_Klasse.gameObject.AddComponent<Appearance_InputField>();
        settings.slider_Zoom.gameObject.AddComponent<Appearance_Slider>();
        calc.drop_Einheiten_Kategorien.gameObject.AddComponent<Appearance_Dropdown>();
        Child("scrollbar_vertretungsplan", plan.ScrollView_Vertretungsplan.gameObject, typeof(Appearance_Scrollbar));
        Child("scrollbar_credits", Named("ScrollScreen"), typeof(Appearance_Scrollbar));
        foreach (TMP_InputField field in new[] { settings.txt_Id, settings.txt_SignedUp, settings.txt_Version, settings.txt_Connection, settings.txt_OS }) field.readOnly = true;

        // Main menu
        Navigation("bt_calculator", "mainMenuScreen", "mathsScreen");
        Navigation("bt_vertretungsplan", "mainMenuScreen", "vertretungsplanScreen", () => plan.LoadVertretungsplan(false));
        Navigation("bt_schoolcalendar", "mainMenuScreen", "schoolcalendarScreen");
        Navigation("bt_settings", "mainMenuScreen", "settingsScreen", settings.SetUpSettingsScreen).gameObject.AddComponent<Appearance_Button>();
        Navigation("bt_credits", "mainMenuScreen", "creditsScreen");
        // Only this button gets the "AvailableSoon" tag.
        Navigation("bt_oberstufenBerater", "mainMenuScreen", "oberstufenBeraterScreen").tag = "AvailableSoon";
        // exitButton already sits under the canvas from Fill, so Button reuses it.
        Button("exitButton", "canvas", main.Quit);

        // Welcome screen
        Button("bt_create", "welcomeScreen", account.CreateAccount, "Create");

        // Settings
        Button("bt_reset", "settingsScreen", account.ShowResetAccountConfirmationScreen);
        // Each reset button passes its own fixed section number, from 1 for userdata to 4 for
        // calculator. The foreach variable is captured fresh on each pass.
        foreach (var (type, index) in new[] { ("userdata", 1), ("schoolcalendar", 2), ("vertretungsplan", 3), ("calculator", 4) })
            Button("bt_reset_" + type, "settingsScreen", () => account.DeleteSettings(index));
        settings.IF_Username.onValueChanged.AddListener(settings.SetUsername);
        settings.IF_Username.onEndEdit.AddListener(settings.SaveUsername);
        settings.IF_Klasse.onValueChanged.AddListener(settings.SetKlasse);
        settings.IF_Klasse.onEndEdit.AddListener(settings.SaveKlasse);
        // i is copied to n so each listener keeps its own index, and the toggle's bool is
        // discarded. For example, toggles_language[2] calls SetLanguage(2); the index follows the
        // order of the enum names used in Array.
        void EachToggle(Toggle[] toggles, UnityAction<int> call) { for (int i = 0; i < toggles.Length; i++) { int n = i; toggles[i].onValueChanged.AddListener(_ => call(n)); } }
        EachToggle(settings.toggles_permission, settings.SetPermissionsState);
        EachToggle(settings.toggles_appearance, settings.SetAppearanceMode);
        EachToggle(settings.toggles_language, settings.SetLanguage);
        Button("bt_savePermissions", "settingsScreen", settings.SavePermissionsState);
        // The animators are made once and captured, so each click drives the same Animator. The
        // save listener runs before the animation because it was added first.
        var autostartAnimator = main.toggle_autostart.gameObject.AddComponent<Animator>();
        var fullScreenAnimator = main.toggle_fullScreen.gameObject.AddComponent<Animator>();
        main.toggle_autostart.onValueChanged.AddListener(settings.SaveAutostart);
        main.toggle_autostart.onValueChanged.AddListener(_ => animations.ToggleAutostart_SwitchOn(autostartAnimator));
        main.toggle_showyesterday.onValueChanged.AddListener(settings.SaveShowYesterday);
        main.toggle_showtoday.onValueChanged.AddListener(settings.SaveShowToday);
        main.toggle_compactMode.onValueChanged.AddListener(settings.SaveCompactMode);
        main.toggle_fullVersion.onValueChanged.AddListener(settings.SaveFullVersion);
        main.toggle_fullScreen.onValueChanged.AddListener(settings.SaveFullScreen);
        main.toggle_fullScreen.onValueChanged.AddListener(_ => animations.ToggleFullscren_SwitchOn(fullScreenAnimator));
        main.toggle_autoCompletion.onValueChanged.AddListener(settings.SaveCalculator_AutoCompletion);
        main.toggle_insertVariables.onValueChanged.AddListener(settings.SaveCalculator_InsertVariables);
        main.slider_maxDays.onValueChanged.AddListener(settings.SaveMaxDays);
        main.slider_maxEvents.onValueChanged.AddListener(settings.SaveMaxEvents);
        main.slider_refreshTime.onValueChanged.AddListener(settings.SaveRefreshTime);
        main.slider_decimals.onValueChanged.AddListener(settings.SaveCalculator_Decimals);
        main.slider_zoom.onValueChanged.AddListener(settings.Screen_SetZoom);
        Button("bt_saveZoom", "settingsScreen", settings.Screen_SaveZoom);
        Button("bt_aspectRatio", "settingsScreen", settings.SetAscpectRatio);
        settings.toggle_advancedInformation.onValueChanged.AddListener(settings.SetAdvancedInformation);
        foreach (string tab in new[] { "tab_profile", "tab_permissions", "tab_appearance", "tab_options" })
        {
            // The four tabs are children of settingsScreen and share one ToggleGroup kept on the
            // settingsTabs object.
            var toggle = Child(tab, Named("settingsScreen"), typeof(Toggle), typeof(Animator), typeof(TabSelectHandler)).GetComponent<Toggle>();
            toggle.group = Named("settingsTabs").GetComponent<ToggleGroup>() ?? Named("settingsTabs").AddComponent<ToggleGroup>();
        }
        // Named first makes settingsTabs under canvas, since its name matches no key and does not
        // end in "Screen", so it is moved under settingsScreen here.
        Named("settingsTabs").transform.SetParent(Named("settingsScreen").transform);

        // Maths: the hub (mainScreen) opens each tool; each tool's hub button goes back
        void Tool(string button, string screen, UnityAction setUp)
        {
            // The setup runs before the tool's screen is shown and the hub is hidden.
            Button(button, "mainScreen", () => { setUp?.Invoke(); Named(screen).SetActive(true); Named("mainScreen").SetActive(false); });
            // calculationScreen is opened by two hub buttons. Because Button does not register
            // what it makes, this scan keeps a second bt_hub from being added to that screen.
            if (Named(screen).transform.Cast<Transform>().All(t => t.name != "bt_hub"))
                Button("bt_hub", screen, () => { Named(screen).SetActive(false); Named("mainScreen").SetActive(true); });
        }
        Tool("bt_open_calculator", "calculatorScreen", null);
        Tool("bt_open_unitConverter", "unitConverterScreen", calc.SetupUnitConverterScreen);
        // The triangle and circle tools share calculationScreen and differ only in the number
        // passed, 1 or 2.
        Tool("bt_open_dreieck", "calculationScreen", () => calc.BuildCalculationInputGroup(1));
        Tool("bt_open_kreis", "calculationScreen", () => calc.BuildCalculationInputGroup(2));
        Tool("bt_open_linFunktionen", "linFunktionenScreen", calc.SetupLinFunktionenScreen);
        Tool("bt_open_quadrFunktionen", "quadrFunktionScreen", calc.SetupQuadrFunktionenScreen);
        Button("bt_pdf_dreieck", "mainScreen", () => pdf.showPDF(0));
        Button("bt_pdf_linFunktionen", "mainScreen", () => pdf.showPDF(1));
        // "mainScreen" is the maths hub. This back button leaves the whole maths area for the main
        // menu.
        Button("bt_back", "mathsScreen", () => { Named("mathsScreen").SetActive(false); Named("mainMenuScreen").SetActive(true); });

        calc.IF_CalculatorInput.onValueChanged.AddListener(calc.CalculatorInput_OnValueChanged);
        var inputAnimator = calc.IF_CalculatorInput.gameObject.AddComponent<Animator>();
        // A Button on the input field's own object lets a click on the field play its animation.
        calc.IF_CalculatorInput.gameObject.AddComponent<Button>().onClick.AddListener(() => calc.PlayCalculatorIFAnimation(inputAnimator));
        foreach (string key in "0 1 2 3 4 5 6 7 8 9 + - * / ( ) . ; pi sqrt pow log round rand ans backspace".Split(' '))
            Button("key_" + key, "calculatorScreen", () => calc.InsertExpression("sqrt pow log round".Split(' ').Contains(key) ? key + "(" : key), key);
        Button("bt_equals", "calculatorScreen", calc.Calculator_OnEquals, "=");
        Button("bt_mode", "calculatorScreen", calc.SetCalculatorMode, "DEG");
        Button("bt_left", "calculatorScreen", () => calc.CalculatorInputMove(true), "<");
        Button("bt_right", "calculatorScreen", () => calc.CalculatorInputMove(false), ">");
        // The mode text starts as "DEG", matching the mode button's label.
        calc.txt_CalculatorMode.text = "DEG";

        foreach (string screen in new[] { "calculationScreen", "linFunktionenScreen", "quadrFunktionScreen" })
        {
            // Each of the three screens gets its own calculate and clear buttons, and all of them
            // call the same two methods.
            Button("bt_calculate", screen, calc.Calculate);
            Button("bt_clear", screen, calc.Clear);
        }
        foreach (TMP_InputField field in new[] { calc.IF_x1LinF, calc.IF_y1LinF, calc.IF_x2LinF, calc.IF_y2LinF })
            field.onValueChanged.AddListener(_ => calc.CalculateKoordinateLineareFunktion());
        foreach (TMP_InputField field in new[] { calc.IF_x1QuadrF, calc.IF_y1QuadrF, calc.IF_x2QuadrF, calc.IF_y2QuadrF, calc.IF_x3QuadrF, calc.IF_y3QuadrF })
            field.onValueChanged.AddListener(_ => calc.CalculateKoordinateQuadratischeFunktion());
        calc.test_img.gameObject.AddComponent<UI>();

        calc.drop_Einheiten_Kategorien.onValueChanged.AddListener(calc.switchUnitTypeCategory);
        // The index is stored before SwitchUnit runs, so the switch sees the new choice.
        calc.drop_Einheit_links.onValueChanged.AddListener(n => { calc.setFrom_Number(n); calc.SwitchUnit(); });
        calc.drop_Einheit_rechts.onValueChanged.AddListener(n => { calc.setTo_Number(n); calc.SwitchUnit(); });
        // true marks the left field and false the right one.
        calc.IF_Einheiten_links.onValueChanged.AddListener(_ => calc.IF_OnValueChanged(true));
        calc.IF_Einheiten_rechts.onValueChanged.AddListener(_ => calc.IF_OnValueChanged(false));
        Button("bt_swap", "unitConverterScreen", calc.SwapUnits);
        calc.slider_digits.onValueChanged.AddListener(calc.SliderDigits_OnValueChanged);

        // Vertretungsplan
        Button("bt_reload", "vertretungsplanScreen", () => plan.LoadVertretungsplan(true));
        Button("bt_openInWeb", "vertretungsplanScreen", plan.OpenVertretungsplanInWeb);
        plan.txt_vertretungsplan_keineänderungen.text = "Keine Änderungen";
        Named("vertretungsplanTemplates").SetActive(false);

        // Credits
        credits.txt_Credits_Replacements[0].text = "SchoolApp {version}";
        Button("bt_unity", "creditsScreen", credits.OpenCreditsUnity);
        Button("bt_blender", "creditsScreen", credits.OpenCreditsBlender);
        Button("bt_canva", "creditsScreen", credits.OpenCreditsCanva);
        Button("bt_discord", "creditsScreen", credits.OpenCreditsDiscord);
        Button("bt_website", "creditsScreen", credits.OpenCreditsWebsite);
        Button("bt_link", "creditsScreen", () => credits.OpenLink(QuaroLia.invitationLink));
        Button("bt_contact", "creditsScreen", () => credits.ContactDeveloper("DevAlpha"));
        Button("bt_ministerium", "creditsScreen", credits.ContactDiscordMinisterium);
        Button("bt_join", "creditsScreen", credits.JoinQuaroLia);
        // One Animator on ScrollScreen is captured, and every scroll click plays it.
        var scrollAnimator = Named("ScrollScreen").AddComponent<Animator>();
        Button("bt_scroll", "creditsScreen", () => animations.PlayCreditsScreenScroll(scrollAnimator));
    }
    #endregion
}
