/*
 * Drives the screens of a Unity math app: a free-form calculator, right-triangle and circle
 * solvers, linear and quadratic function screens, and a unit converter, all working on TextMeshPro
 * input fields. Every read of a field goes through GetValue, which resets the static errorInIF
 * flag and hands non-empty text to Calculator.Calculate; later steps read that flag to decide
 * between errorText and a result. Triangle and circle fields are created at runtime by
 * BuildCalculationInputGroup through CalculationBuilder, after which Calculate and Clear dispatch
 * on the static currentCalculationType, and MarkGivenValues remembers which fields the user filled
 * so repeated solves start from those only. The converter keeps each side's unrounded value and
 * shows it rounded to the digits setting, while Update adds Ctrl+C, Ctrl+V and Ctrl+Delete for the
 * input field under the mouse.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using Math = System.Math;
using Alqua;

/// <summary>
/// Public fields are serialized by Unity and assigned outside this class; the private triangle and
/// circle fields and toggles stay null until BuildCalculationInputGroup creates them, so
/// calculating or clearing those types needs a build first.
/// </summary>
public class CalculationManager : MonoBehaviour
{
    /// <summary>
    /// The int values matter: BuildCalculationInputGroup receives a plain int and compares it with
    /// these members cast to int, so None is 0, Dreieck 1, Kreis 2, LinFunktionen 3 and
    /// QuadrFunktion 4; reordering changes which screen a given int opens.
    /// </summary>
    public enum CalculationTypes
    {
        None,
        Dreieck,
        Kreis,
        LinFunktionen,
        QuadrFunktion,
    }
    [Header("Screens")]
    public GameObject unitConverterScreen;
    public GameObject calculatorScreen;
    public GameObject mainScreen;
    public GameObject calculationScreen;
    public GameObject linFunktionenScreen;
    public GameObject quadrFunktionScreen;

    [Header("Calculation")]
    public TMP_InputField calculationInputPrefab;
    public Transform calculationInputGroup;
    public TextMeshProUGUI calculationScreenTitle;


    /// <summary>
    /// Assigned anew on each triangle build; DreieckInputs lists all eleven in the order ClearIF,
    /// MarkGivenValues and the error recheck walk them.
    /// </summary>
    [Header("Dreieck")]
    private TMP_InputField IF_Dreieck_Seite_a;
    private TMP_InputField IF_Dreieck_Seite_b;
    private TMP_InputField IF_Dreieck_Seite_c;
    private TMP_InputField IF_Dreieck_Alpha;
    private TMP_InputField IF_Dreieck_Beta;
    private TMP_InputField IF_Dreieck_Gamma;
    private TMP_InputField IF_Dreieck_Höhe;
    private TMP_InputField IF_Dreieck_Umfang;
    private TMP_InputField IF_Dreieck_Flaeche;
    private TMP_InputField IF_Dreieck_HypAbs_q;
    private TMP_InputField IF_Dreieck_HypAbs_p;

    /// <summary>
    /// Found by the suffix a, b or c of each toggle's GameObject name inside the instantiated
    /// group; a toggle whose name ends in none of these is not assigned.
    /// </summary>
    private Toggle toggleDreieck_Hyp_a, toggleDreieck_Hyp_b, toggleDreieck_Hyp_c;
    private ToggleGroup toggleGroup_Dreieck_Hypothenuse;
    /// <summary>
    /// Copied into the input grid on every triangle build; its child toggles choose which side is
    /// the hypotenuse.
    /// </summary>
    public ToggleGroup toggleGroupPrefab_Dreieck_Hypothenuse;


    /// <summary>
    /// Filled by the circle build; KreisInputs returns these eight in a fixed-size array.
    /// </summary>
    [Header("Kreis")]
    private TMP_InputField IF_Kreis_Radius;
    private TMP_InputField IF_Kreis_Durchmesser;
    private TMP_InputField IF_Kreis_Umfang;
    private TMP_InputField IF_Kreis_Flaecheninhalt;
    private TMP_InputField IF_Kreis_Kreisbogen;
    private TMP_InputField IF_Kreis_Kreisausschnitt;
    private TMP_InputField IF_Kreis_Zentriwinkel;
    private TMP_InputField IF_Kreis_Bogenmaß;

    [Header("Umrechner")]
    public TMP_Dropdown drop_Einheiten_Kategorien;
    public TMP_Dropdown drop_Einheit_links;
    public TMP_Dropdown drop_Einheit_rechts;

    public TMP_InputField IF_Einheiten_links;
    public TMP_InputField IF_Einheiten_rechts;

    public TextMeshProUGUI txt_digits;
    public Slider slider_digits;
    public int digits;

    /// <summary>
    /// Chooses which converter and which unit names apply; set by SetupUnitConverterScreen and
    /// switchUnitTypeCategory, and the field setOptionsList switches on.
    /// </summary>
    private UnitConverter.UnitCategories current_unit_type_category;
    private UnitConverter.Weg current_weg_unity;
    /// <summary>
    /// Dropdown indices of the left and right unit, changed only through setFrom_Number and
    /// setTo_Number and cast to the category's unit enum in ConvertUnits; left-to-right conversion
    /// goes valueFrom to valueTo, right-to-left the reverse.
    /// </summary>
    private int valueFrom = 0, valueTo = 0;

    /// <summary>
    /// Static and shared by every caller: GetValue sets it to false before each parse, so it
    /// describes only the field read most recently unless a method recomputes it over all fields,
    /// as CalculateDreieck and CalculateKreis do.
    /// </summary>
    public static bool errorInIF = false; // errorInInputfield
    /// <summary>
    /// Unrounded values behind the left and right converter fields; the fields show these rounded
    /// to digits, so changing digits or swapping re-renders without losing precision.
    /// </summary>
    private double UnitConverterResult1, UnitConverterResult2;

    /// <summary>
    /// Written into fields on failure; GetValue treats a field holding exactly this text like an
    /// empty one, so a later run reads it as missing rather than as a bad expression.
    /// </summary>
    private string errorText = "Error";

    [Header("Calculator")]
    public TMP_InputField IF_CalculatorInput;
    public TextMeshProUGUI txt_CalculatorResult, txt_CalculatorMode;

    [Header("Lin Funktionen")]
    public TMP_InputField IF_anstieg;
    public TMP_InputField IF_achsenabschnitt;
    public TMP_InputField IF_nullstelleLinF;
    public TextMeshProUGUI txt_monotonie;
    public TMP_InputField IF_x1LinF;
    public TMP_InputField IF_y1LinF;
    public TMP_InputField IF_x2LinF;
    public TMP_InputField IF_y2LinF;

    [Header("Quadratische Funktionen")]
    public TMP_InputField IF_StreckungQuadrAllg;
    public TMP_InputField IF_bQuadr;
    public TMP_InputField IF_cQuadr;
    public TMP_InputField IF_StreckungQuadrScheitelpunkt;
    public TMP_InputField IF_dQuadr;
    public TMP_InputField IF_eQuadr;
    public TMP_InputField IF_Nullstelle1Quadr;
    public TMP_InputField IF_Nullstelle2Quadr;
    public TextMeshProUGUI txt_montonieQuadr;
    public TMP_InputField IF_x1QuadrF;
    public TMP_InputField IF_y1QuadrF;
    public TMP_InputField IF_x2QuadrF;
    public TMP_InputField IF_y2QuadrF;
    public TMP_InputField IF_x3QuadrF;
    public TMP_InputField IF_y3QuadrF;

    [Header("Graph")]
    public ScrollRect test_img;

    /// <summary>
    /// Holds the .f member of the latest evaluation of the calculator input, taken whether or not
    /// errorInIF was set.
    /// </summary>
    private float lastValidCalculatorResult = 0;
    /// <summary>
    /// Calculation type of the last MarkGivenValues call; a different type there discards the
    /// remembered given fields.
    /// </summary>
    private CalculationTypes lastCalculation = CalculationTypes.None;
    /// <summary>
    /// Static, so every instance shares it; set by BuildCalculationInputGroup for the triangle and
    /// circle and by SetupLinFunktionenScreen and SetupQuadrFunktionenScreen for the function
    /// screens.
    /// </summary>
    public static CalculationTypes currentCalculationType;


    public EventSystem eventSystem;
    /// <summary>
    /// Reused by every Raycast call instead of allocating a new list per key press.
    /// </summary>
    private List<RaycastResult> gameobjectsHit = new List<RaycastResult>();

    #region Setup

    /// <summary>
    /// Only the main screen starts visible; the converter's dropdowns and digits slider are filled
    /// only when account settings exist, since SetupUnitConverterScreen reads the saved decimals
    /// from them.
    /// </summary>
    private void Start()
    {
        mainScreen.SetActive(true);
        unitConverterScreen.SetActive(false);
        calculatorScreen.SetActive(false);
        calculationScreen.SetActive(false);
        linFunktionenScreen.SetActive(false);
        quadrFunktionScreen.SetActive(false);

        if (AccountManager.Settings.Exist())
            SetupUnitConverterScreen();
    }
    #endregion

    #region Update
    /// <summary>
    /// Left Control must be held and C, V or Delete pressed in this frame; the codes 0, 1 and 2
    /// passed to Raycast mean copy, paste and clear.
    /// </summary>
    private void Update()
    {
        if (Input.GetKey(KeyCode.LeftControl))
        {
            if (Input.GetKeyDown(KeyCode.C))
                Raycast(0);
            else if (Input.GetKeyDown(KeyCode.V))
                Raycast(1);
            else if (Input.GetKeyDown(KeyCode.Delete))
                Raycast(2);
        }
    }
    /// <summary>
    /// Hits every UI element under the mouse and acts on each one carrying a TMP_InputField, so
    /// overlapping fields are all visited in the order RaycastAll returns them; for a copy each
    /// later field overwrites the clipboard.
    /// </summary>
    private void Raycast(int action)
    {
        PointerEventData pointerEventData = new PointerEventData(eventSystem);

        pointerEventData.position = Input.mousePosition;

        EventSystem.current.RaycastAll(pointerEventData, gameobjectsHit);

        if (gameobjectsHit.Count < 1)
            return;

        foreach (RaycastResult gameObj in gameobjectsHit)
        {
            if (gameObj.gameObject.TryGetComponent(out TMP_InputField IF))
            {
                // Copy takes any field under the cursor; paste needs the field to be the selected
                // one and editable; clear needs only an editable field, selected or not.
                if (action == 0)
                    Calculator.zwischenablage = new Result(IF.text);
                else if (action == 1 && isIFSelected(IF) && IF.interactable && !IF.readOnly)
                    IF.text = Calculator.zwischenablage.s;
                else if (action == 2 && IF.interactable && !IF.readOnly)
                    IF.text = string.Empty;
            }
        }
    }
    #endregion


    #region Input Methods
    /// <summary>
    /// Empty text and errorText both yield new Result(null) without calling the parser, so
    /// errorInIF stays false for them; anything else is evaluated as an expression by
    /// Calculator.Calculate.
    /// </summary>
    private Result GetValue(TMP_InputField IF)
    {
        errorInIF = false;
        if (IF.text.Length == 0 || IF.text == errorText)
        {
            return new Result(null);
        }
        else
            return Calculator.Calculate(IF.text);
    }

    /// <summary>
    /// Uses errorInIF as it stands at call time, not anything in the given Result, so after a
    /// failed read every SetText call until the next GetValue writes errorText.
    /// </summary>
    private void SetText(TMP_InputField IF, Result value) => IF.text = errorInIF ? errorText : value.s;

    /// <summary>
    /// Undoes MarkGivenValues: fields become empty and editable again and givenValues is emptied,
    /// so the next Calculate records a fresh set of given fields. Called with no fields, the list
    /// is left as it is.
    /// </summary>
    private void ClearIF(params TMP_InputField[] IField)
    {
        foreach (TMP_InputField IF in IField)
        {
            IF.text = string.Empty;
            IF.interactable = true;
            givenValues.Clear();
        }
    }

    #endregion

    #region Calculator
    /// <summary>
    /// Previous text of the calculator field; comparing it with the new text finds where a
    /// character was typed or deleted.
    /// </summary>
    string lastInput = string.Empty;
    /// <summary>
    /// Runs on every change of the calculator field: with autoCompletion on it closes brackets and
    /// appends argument templates, then re-evaluates the input and updates the result label and its
    /// colour.
    /// </summary>
    public void CalculatorInput_OnValueChanged(string str)
    {
        char[] newChars = str.ToCharArray();
        char[] lastChars = lastInput.ToCharArray();

        bool breakcondition = false;
        string insertVariables = string.Empty;

        if (AccountManager.settings.calculator.autoCompletion)
        {
            // Text grew: once at least one character matched, the first differing position marks
            // where typing happened. The loop covers only the old length, so a character added at
            // the end is handled by the EndsWith checks below instead.
            if (newChars.Length > lastChars.Length)
            {
                for (int i = 0; i < lastChars.Length; i++)
                {
                    if (newChars[i] != lastChars[i])
                    {
                        // A "(" inserted mid-text with the caret at its index gets a ")" right
                        // after it; lastInput is set to the final text first so that, if the
                        // assignment raises this handler again, that call finds nothing new to
                        // complete.
                        if (newChars[i] == Convert.ToChar("(") && IF_CalculatorInput.caretPosition == i)
                        {
                            lastInput = IF_CalculatorInput.text.Insert(i + 1, ")");
                            IF_CalculatorInput.text = IF_CalculatorInput.text.Insert(i + 1, ")");
                            break;
                        }
                        else if (breakcondition)
                        { break; }
                    }
                    else breakcondition = true;
                }
                // Typing a function name appends a bracket template. With insertVariables on,
                // "pow" becomes "pow(x;n)" and the caret is set before the ";", which puts it
                // right after "pow(x". With "()" it stands between the brackets.
                if (str.EndsWith("pow"))
                {
                    insertVariables = AccountManager.settings.calculator.insertVariables ? "(x;n)" : "()";

                    IF_CalculatorInput.text += insertVariables;
                    IF_CalculatorInput.caretPosition = IF_CalculatorInput.text.Length - (insertVariables == "()" ? 1 : insertVariables.Length - insertVariables.IndexOf(';'));
                }
                else if (str.EndsWith("log"))
                {
                    // Same caret rule as pow: "(base;value)" has length 12 and ";" at index 5, so
                    // the caret goes 7 places from the end, right after "log(base".
                    insertVariables = AccountManager.settings.calculator.insertVariables ? "(base;value)" : "()";

                    IF_CalculatorInput.text += insertVariables;
                    IF_CalculatorInput.caretPosition = IF_CalculatorInput.text.Length - (insertVariables == "()" ? 1 : insertVariables.Length - insertVariables.IndexOf(';'));
                }
                else if (StringEndsWith(str, "rand", "random", "rnd", "rndm"))
                {
                    // For "(min;max)", length 9 minus index 4 puts the caret 5 from the end, right
                    // after "(min"; "rand" and "rnd" wait for "random" and "rndm" through
                    // StringEndsWith.
                    insertVariables = AccountManager.settings.calculator.insertVariables ? "(min;max)" : "()";

                    IF_CalculatorInput.text += insertVariables;
                    IF_CalculatorInput.caretPosition = IF_CalculatorInput.text.Length - (insertVariables == "()" ? 1 : insertVariables.Length - insertVariables.IndexOf(';'));
                }
                else if (StringEndsWith(str, "round", "≈"))
                {
                    // "≈" gets the same two-argument template as round.
                    insertVariables = AccountManager.settings.calculator.insertVariables ? "(x;decimals)" : "()";

                    IF_CalculatorInput.text += insertVariables;
                    IF_CalculatorInput.caretPosition = IF_CalculatorInput.text.Length - (insertVariables == "()" ? 1 : insertVariables.Length - insertVariables.IndexOf(';'));
                }
                else if (StringEndsWith(str, "sin", "cos", "tan", "sqrt", "rt", "wurzel", "squareroot", "root", "√", "sq", "square", "quad", "quadtrat", "^"))
                {
                    // Single-argument template: with "(x)" the offset is 0 and the caret ends
                    // after ")", with "()" it sits between the brackets. Names that begin longer
                    // listed ones wait for them, such as "sq" for "sqrt", "square" for
                    // "squareroot" and "quad" for "quadtrat".
                    insertVariables = AccountManager.settings.calculator.insertVariables ? "(x)" : "()";

                    IF_CalculatorInput.text += insertVariables;
                    IF_CalculatorInput.caretPosition = IF_CalculatorInput.text.Length - (insertVariables == "()" ? 1 : 0);
                }
                else if (str.EndsWith("("))
                    IF_CalculatorInput.text += ")";
            }
            else
            {
                // Text shrank or kept its length: if the first differing position held "(" and now
                // holds ")", deleting "(" broke an empty pair, so the leftover ")" is removed too,
                // again updating lastInput first. Example: backspace after "(" in "sin()" gives
                // "sin)", index 3 changes from "(" to ")", and "sin" remains.
                for (int i = 0; i < newChars.Length; i++)
                {
                    if (newChars[i] != lastChars[i])
                    {
                        if (lastChars[i] == Convert.ToChar("("))
                        {
                            if (newChars[i] == Convert.ToChar(")"))
                            {
                                lastInput = IF_CalculatorInput.text.Remove(i, 1);
                                IF_CalculatorInput.text = IF_CalculatorInput.text.Remove(i, 1);
                                break;
                            }
                        }
                        if (breakcondition)
                        { break; }
                    }
                    else breakcondition = true;
                }
            }
        }

        // Stores the text after any completions so the next change is compared against it.
        lastInput = IF_CalculatorInput.text;
        lastValidCalculatorResult = GetValue(IF_CalculatorInput).f;
        // If new Result(value / π).i is non-zero, the label shows the value as a multiple of π,
        // for example "2π" for a quotient of 2, and plain "π" or "-π" for exactly 1 or -1; a
        // quotient of 0 writes nothing here.
        if (new Result(lastValidCalculatorResult / Mathf.PI).i != 0)
        {
            float piMultiple = lastValidCalculatorResult / Mathf.PI;
            // Writes the quotient to the Unity console on every such change.
            print(piMultiple);
            if (piMultiple > 0)
                txt_CalculatorResult.text = piMultiple == 1 ? "π" : piMultiple.ToString() + "π";
            else if (piMultiple < 0)
                txt_CalculatorResult.text = piMultiple == -1 ? "-π" : piMultiple.ToString() + "π";
        }
        // On success the numeric result, unless shown as a multiple of π, is written in the theme
        // colour. On error the last text stays but turns red.
        if (!errorInIF)
        {
            // Same test as above, so the plain number is written only when the π form was not.
            if (new Result(lastValidCalculatorResult / Mathf.PI).i == 0) txt_CalculatorResult.text = lastValidCalculatorResult.ToString();
            txt_CalculatorResult.color = AppearanceManager.SetColor(Color.black, Color.white);
        }
        else
            txt_CalculatorResult.color = Color.red;

        // An empty field also empties the label, whichever branch ran above.
        if (IF_CalculatorInput.text.Length == 0)
            txt_CalculatorResult.text = string.Empty;
    }
    /// <summary>
    /// Example with the random names: "xrnd" returns false because "rndm" begins with "rnd", while
    /// "xrndm" returns true.
    /// </summary>
    private bool StringEndsWith(string compare, params string[] strings)
    {
        // A name that begins a longer listed name waits for it, so "rand" still becomes "random".
        foreach (string str in strings)
            if (compare.EndsWith(str) && !Array.Exists(strings, longer => longer.Length > str.Length && longer.StartsWith(str)))
                return true;
        return false;
    }


    /// <summary>
    /// Inserts a button's expression at the caret, or deletes the character before it for
    /// "backspace", then refocuses the field.
    /// </summary>
    public void InsertExpression(string exp)
    {
        // Any expression containing "rand" is replaced by the text of a value from
        // Calculator.Random, so a concrete number is inserted rather than a function name.
        if (exp.Contains("rand"))
            exp = Calculator.Random(1, 0, false).s;
        // Inserts the text of Calculator.Ans, which Calculator_OnEquals sets.
        if (exp == "ans")
            exp = Calculator.Ans.s;

        if (exp == "backspace")
        {
            // At caret 0 there is nothing before the caret to delete.
            if (IF_CalculatorInput.caretPosition == 0)
                return;
            int caret = IF_CalculatorInput.caretPosition;
            IF_CalculatorInput.text = IF_CalculatorInput.text.Remove(caret - 1, 1);
            IF_CalculatorInput.caretPosition = caret - 1;
        }
        else
        {
            // Example: text "12", caret 1 and exp "+" give "1+2", and the caret moves by the
            // inserted length to sit after "+".
            IF_CalculatorInput.text = IF_CalculatorInput.text.Insert(IF_CalculatorInput.caretPosition, exp);
            IF_CalculatorInput.caretPosition = IF_CalculatorInput.caretPosition + exp.Length;
        }

        // Keeps the field focused so further buttons and typing continue at the caret;
        // ForceLabelUpdate redraws the text at once.
        IF_CalculatorInput.ActivateInputField();
        IF_CalculatorInput.ForceLabelUpdate();
    }

    /// <summary>
    /// Fires the animator's "Play" trigger and refocuses the calculator field so input continues
    /// there.
    /// </summary>
    public void PlayCalculatorIFAnimation(Animator anim)
    {
        anim.SetTrigger("Play");
        IF_CalculatorInput.ActivateInputField();
    }
    /// <summary>
    /// Moves the shown result into the input, which also becomes Calculator.Ans; a π form such as
    /// "2π" is copied as that text, and the label is emptied after the copy.
    /// </summary>
    public void Calculator_OnEquals()
    {
        IF_CalculatorInput.text = txt_CalculatorResult.text;
        txt_CalculatorResult.text = string.Empty;

        Calculator.Ans = new Result(IF_CalculatorInput.text);
    }
    /// <summary>
    /// Flips between radians and degrees and re-evaluates the current input, so the shown result
    /// follows the new mode at once.
    /// </summary>
    public void SetCalculatorMode()
    {
        Calculator.modeRadian = !Calculator.modeRadian;
        txt_CalculatorMode.text = Calculator.modeRadian ? "RAD" : "DEG";
        CalculatorInput_OnValueChanged(IF_CalculatorInput.text);
    }

    /// <summary>
    /// Moves the caret one place, never before 0 or past the text length.
    /// </summary>
    public void CalculatorInputMove(bool left)
    {
        if (left && IF_CalculatorInput.caretPosition > 0)
            IF_CalculatorInput.caretPosition = IF_CalculatorInput.caretPosition - 1;
        else if (!left && IF_CalculatorInput.caretPosition < IF_CalculatorInput.text.Length)
            IF_CalculatorInput.caretPosition = IF_CalculatorInput.caretPosition + 1;

        IF_CalculatorInput.ActivateInputField();
        IF_CalculatorInput.ForceLabelUpdate();
    }
    #endregion

    #region Calculation

    /// <summary>
    /// The screen is shown before the type check, so reopening the type already built keeps its
    /// fields and values; another triangle or circle request builds a new set through a fresh
    /// CalculationBuilder. The function screens build nothing here and are set up by
    /// SetupLinFunktionenScreen and SetupQuadrFunktionenScreen.
    /// </summary>
    public void BuildCalculationInputGroup(int type)
    {
        CalculationBuilder cb = new CalculationBuilder(calculationInputPrefab, calculationInputGroup, calculationScreenTitle, this);
        calculationScreen.SetActive(true);

        if (type == (int)currentCalculationType)
            return;

        switch (type)
        {
            case (int)CalculationTypes.Dreieck:
                currentCalculationType = CalculationTypes.Dreieck;
                cb.screenTitle = LanguageManager.SetText("Dreieck", "Triangle");
                cb.spacing = new Vector2(150f, 75f);
                cb.columns = 3;

                cb.SetUpScreen();

                IF_Dreieck_Seite_a = cb.InstantiateInput("<sm><size=30>Seite</size></sm> a", "<sm><size=30>Side</size></sm> a", 45f, "");
                IF_Dreieck_Seite_b = cb.InstantiateInput("<sm><size=30>Seite</size></sm> b", "<sm><size=30>Side</size></sm> b", 45f, "");
                IF_Dreieck_Seite_c = cb.InstantiateInput("<sm><size=30>Seite</size></sm> c", "<sm><size=30>Side</size></sm> c", 45f, "");
                IF_Dreieck_Alpha = cb.InstantiateInput("<sm><size=30>Winkel</size></sm> α", "<sm><size=30>Angel</size></sm> α", 50f, "");
                IF_Dreieck_Beta = cb.InstantiateInput("<sm><size=30>Winkel</size><voffset=.2em></sm> β", "<sm><size=30>Angel</size><voffset=.2em></sm> β", 60f, "");
                IF_Dreieck_Gamma = cb.InstantiateInput("<sm><size=30>Winkel</size><voffset=.2em></sm> γ", "<sm><size=30>Angel</size><voffset=.2em></sm> γ", 60f, "90");

                IF_Dreieck_Höhe = cb.InstantiateInput("<sm><size=30>Höhe</size></sm> h", "<sm><size=30>Altitude</size></sm> h", 45f, "");
                IF_Dreieck_Flaeche = cb.InstantiateInput("<sm><size=30>Flächeninhalt</size></sm> A", "<sm><size=30>Area</size></sm> A", 45f, "");
                IF_Dreieck_Umfang = cb.InstantiateInput("<sm><size=30>Umfang</size></sm> u", "<sm><size=30>Perimeter</size></sm> u", 45f, "");

                IF_Dreieck_HypAbs_q = cb.InstantiateInput("<sm><line-height=35%><size=20>Linker\nHypothenusenAbschnitt</size><voffset=.1em></sm> q", "<sm><line-height=35%><size=20>Left\nHypotenuse segment</size><voffset=.1em></sm> q", 45f, "");
                IF_Dreieck_HypAbs_p = cb.InstantiateInput("<sm><line-height=35%><size=20>Rechter\nHypothenusenAbschnitt</size><voffset=.1em></sm> p", "<sm><line-height=35%><size=20>Right\nHypotenuse segment</size><voffset=.1em></sm> p", 45f, "");

                // The toggle group is copied into the same input group, and every child toggle is
                // routed to DreieckToggleHypothenuse_OnValueChanged, which reads the group's
                // active toggle rather than the bool passed.
                toggleGroup_Dreieck_Hypothenuse = cb.InstantiateGameobject(toggleGroupPrefab_Dreieck_Hypothenuse.gameObject).GetComponent<ToggleGroup>();
                foreach (Toggle toggle in toggleGroup_Dreieck_Hypothenuse.GetComponentsInChildren<Toggle>())
                {
                    toggle.onValueChanged.AddListener((bool a) => { DreieckToggleHypothenuse_OnValueChanged(); });

                    if (toggle.gameObject.name.EndsWith("a"))
                        toggleDreieck_Hyp_a = toggle;
                    if (toggle.gameObject.name.EndsWith("b"))
                        toggleDreieck_Hyp_b = toggle;
                    if (toggle.gameObject.name.EndsWith("c"))
                        toggleDreieck_Hyp_c = toggle;
                }


                // Typing exactly "90" into an angle makes its side the hypotenuse; the toggle
                // handler then writes "90" into that same angle, and setting a Unity Toggle to the
                // value it already has raises no event, so the two handlers stop there.
                IF_Dreieck_Alpha.onValueChanged.AddListener((string a) => { DreieckWinkelInput_OnValueChanged("a"); });
                IF_Dreieck_Beta.onValueChanged.AddListener((string a) => { DreieckWinkelInput_OnValueChanged("b"); });
                IF_Dreieck_Gamma.onValueChanged.AddListener((string a) => { DreieckWinkelInput_OnValueChanged("c"); });

                ClearIF(DreieckInputs());
                // The clear also empties gamma, so the default hypotenuse's 90 is set again.
                DreieckToggleHypothenuse_OnValueChanged();
                break;

            case (int)CalculationTypes.Kreis:
                currentCalculationType = CalculationTypes.Kreis;
                cb.screenTitle = LanguageManager.SetText("Kreis", "Circle");
                cb.spacing = new Vector2(400f, 75f);
                cb.columns = 2;

                cb.SetUpScreen();

                IF_Kreis_Radius = cb.InstantiateInput("<sm><size=30>Radius</size></sm> r", "<sm><size=30>Radius</size></sm> r", 45f, "");
                IF_Kreis_Durchmesser = cb.InstantiateInput("<sm><size=30>Durchmesser</size></sm> d", "<sm><size=30>Diameter</size></sm> d", 45f, "");
                IF_Kreis_Umfang = cb.InstantiateInput("<sm><size=30>Umfang</size></sm> u", "<sm><size=30>Perimeter</size></sm> u", 45f, "");
                IF_Kreis_Flaecheninhalt = cb.InstantiateInput("<sm><size=30>Flächeninhalt</size></sm> A", "<sm><size=30>Area</size></sm> A", 45f, "");
                IF_Kreis_Zentriwinkel = cb.InstantiateInput("<sm><size=30>Zentriwinkel</size></sm> α", "<sm><size=30>Central angle</size></sm> α", 50f, "");
                IF_Kreis_Kreisausschnitt = cb.InstantiateInput("<sm><size=30>Kreisausschnitt</size></sm> A<sub>α", "<sm><size=30>Sector</size></sm> A<sub>α", 50f, "");
                IF_Kreis_Kreisbogen = cb.InstantiateInput("<sm><size=30>Kreisbogen</size></sm> b<sub>α", "<sm><size=30>Arc</size></sm> b<sub>α", 50f, "");
                IF_Kreis_Bogenmaß = cb.InstantiateInput("<sm><size=30>Bogenmaß</size></sm> x", "<sm><size=30>Radian</size></sm> x", 45f, "");

                // Leaves the eight circle fields empty and editable, with no remembered given
                // values.
                ClearIF(KreisInputs());
                break;

            // currentCalculationType is not changed for the function screens in this method.
            case (int)CalculationTypes.LinFunktionen:
                break;

            case (int)CalculationTypes.QuadrFunktion:
                break;
        }
    }

    /// <summary>
    /// Runs the solver of the active type; with None nothing happens.
    /// </summary>
    public void Calculate()
    {
        if (currentCalculationType == CalculationTypes.Dreieck)
            CalculateDreieck();
        else if (currentCalculationType == CalculationTypes.Kreis)
            CalculateKreis();
        else if (currentCalculationType == CalculationTypes.LinFunktionen)
            CalculateLineareFunktion();
        else if (currentCalculationType == CalculationTypes.QuadrFunktion)
            CalculateQuadratischeFunktion();
    }
    /// <summary>
    /// Empties and unlocks the fields of the active type; with None nothing happens.
    /// </summary>
    public void Clear()
    {
        if (currentCalculationType == CalculationTypes.Dreieck)
            ClearIF(DreieckInputs());
        else if (currentCalculationType == CalculationTypes.Kreis)
            ClearIF(KreisInputs());
        else if (currentCalculationType == CalculationTypes.LinFunktionen)
            ClearIF(LinFunktionenInputs());
        else if (currentCalculationType == CalculationTypes.QuadrFunktion)
            ClearIF(QuadrFunktionenInputs());
    }

    /// <summary>
    /// Fields that held text when a calculation first ran; they count as the user's inputs, and
    /// every other field of that calculation counts as an output.
    /// </summary>
    List<TMP_InputField> givenValues = new List<TMP_InputField>();

    /// <summary>
    /// True when Unity's current selection is this field's GameObject; used to tell which side or
    /// point field the user is editing.
    /// </summary>
    public bool isIFSelected(TMP_InputField IF) => EventSystem.current.currentSelectedGameObject == IF.gameObject;

    /// <summary>
    /// First run (list empty): non-empty fields are recorded as given and empty ones become
    /// non-editable, as they receive results. Later runs empty every unrecorded field, so old
    /// results are not read back as inputs. Example: a triangle with a=3, b=4 and gamma 90 records
    /// those three, and the next Calculate empties the computed c, A and others before reading. If
    /// all fields are empty, nothing is recorded and all are locked, so the first-run branch
    /// repeats until ClearIF.
    /// </summary>
    public void MarkGivenValues(CalculationTypes calculation, params TMP_InputField[] IFs)
    {
        // A different calculation type invalidates the list, since its fields belong to another
        // screen.
        if (calculation != lastCalculation)
        {
            givenValues.Clear();
        }

        lastCalculation = calculation;

        if (givenValues.Count > 0)
        {
            foreach (TMP_InputField IF in IFs)
                if (!givenValues.Contains(IF))
                    IF.text = string.Empty;
        }
        else
        {
            foreach (TMP_InputField IF in IFs)
            {
                if (IF.text.Length > 0)
                    givenValues.Add(IF);
                else IF.interactable = false;
            }
        }
    }

    /// <summary>
    /// Marks given values, reads the triangle inputs into a Dreieck, applies the chosen hypotenuse
    /// and writes the solution back into all eleven fields.
    /// </summary>
    private void CalculateDreieck()
    {
        // Must come before the reads: on repeat runs it empties the computed fields so only the
        // given ones reach the solver.
        MarkGivenValues(CalculationTypes.Dreieck, DreieckInputs());

        Dreieck dreieck = new Dreieck
        {
            a = GetValue(IF_Dreieck_Seite_a).f,
            b = GetValue(IF_Dreieck_Seite_b).f,
            c = GetValue(IF_Dreieck_Seite_c).f,

            alpha = GetValue(IF_Dreieck_Alpha).f,
            beta = GetValue(IF_Dreieck_Beta).f,
            gamma = GetValue(IF_Dreieck_Gamma).f,

            p = GetValue(IF_Dreieck_HypAbs_p).f,
            q = GetValue(IF_Dreieck_HypAbs_q).f,
        };
        // An error in any field, not only the last one read, shows in the results.
        errorInIF = Array.Exists(DreieckInputs(), IF => { GetValue(IF); return errorInIF; });

        // With no hypotenuse toggle on, Hypotenuse keeps whatever the new Dreieck had.
        if (toggleDreieck_Hyp_a.isOn)
            dreieck.Hypotenuse = Dreieck.HypotenusenSeite.a;
        else if (toggleDreieck_Hyp_b.isOn)
            dreieck.Hypotenuse = Dreieck.HypotenusenSeite.b;
        else if (toggleDreieck_Hyp_c.isOn)
            dreieck.Hypotenuse = Dreieck.HypotenusenSeite.c;

        // The solution is a separate Dreieck; each of its values is wrapped in a Result only for
        // display.
        Dreieck dreieckLösung = dreieck.CalculateRectangulareTriangle(dreieck);

        // If errorInIF is set, every field below receives errorText, given inputs included.
        SetText(IF_Dreieck_Seite_a, new Result(dreieckLösung.a));
        SetText(IF_Dreieck_Seite_b, new Result(dreieckLösung.b));
        SetText(IF_Dreieck_Seite_c, new Result(dreieckLösung.c));

        SetText(IF_Dreieck_Alpha, new Result(dreieckLösung.alpha));
        SetText(IF_Dreieck_Beta, new Result(dreieckLösung.beta));
        SetText(IF_Dreieck_Gamma, new Result(dreieckLösung.gamma));

        SetText(IF_Dreieck_Flaeche, new Result(dreieckLösung.A));
        SetText(IF_Dreieck_Höhe, new Result(dreieckLösung.h));
        SetText(IF_Dreieck_Umfang, new Result(dreieckLösung.u));

        SetText(IF_Dreieck_HypAbs_p, new Result(dreieckLösung.p));
        SetText(IF_Dreieck_HypAbs_q, new Result(dreieckLösung.q));
    }

    /// <summary>
    /// Same steps as the triangle without a hypotenuse: mark given fields, read all eight,
    /// recompute errorInIF over all of them, solve and write back.
    /// </summary>
    private void CalculateKreis()
    {
        MarkGivenValues(CalculationTypes.Kreis, KreisInputs());

        Kreis kreis = new Kreis
        {
            r = GetValue(IF_Kreis_Radius).f,
            d = GetValue(IF_Kreis_Durchmesser).f,
            u = GetValue(IF_Kreis_Umfang).f,
            A = GetValue(IF_Kreis_Flaecheninhalt).f,
            balpha = GetValue(IF_Kreis_Kreisbogen).f,
            Aalpha = GetValue(IF_Kreis_Kreisausschnitt).f,
            alpha = GetValue(IF_Kreis_Zentriwinkel).f,
            x = GetValue(IF_Kreis_Bogenmaß).f,
        };
        // Checks every circle field again, since otherwise the last read alone would decide
        // errorInIF.
        errorInIF = Array.Exists(KreisInputs(), IF => { GetValue(IF); return errorInIF; });

        Kreis kreisLösung = kreis.CalculateCircle(kreis);

        SetText(IF_Kreis_Radius, new Result(kreisLösung.r));
        SetText(IF_Kreis_Durchmesser, new Result(kreisLösung.d));
        SetText(IF_Kreis_Umfang, new Result(kreisLösung.u));
        SetText(IF_Kreis_Kreisbogen, new Result(kreisLösung.balpha));
        SetText(IF_Kreis_Flaecheninhalt, new Result(kreisLösung.A));
        SetText(IF_Kreis_Kreisausschnitt, new Result(kreisLösung.Aalpha));
        SetText(IF_Kreis_Zentriwinkel, new Result(kreisLösung.alpha));
        SetText(IF_Kreis_Bogenmaß, new Result(kreisLösung.x));
    }

    /// <summary>
    /// Keeps one right angle: the angle opposite the active hypotenuse side gets "90", and any
    /// other angle still exactly "90" is emptied. Because it reads the group's active toggle, the
    /// result is the same whichever toggle raised the change.
    /// </summary>
    public void DreieckToggleHypothenuse_OnValueChanged()
    {
        if (toggleGroup_Dreieck_Hypothenuse.GetFirstActiveToggle().gameObject.name.EndsWith("a"))
        {
            IF_Dreieck_Alpha.text = "90";

            if (IF_Dreieck_Beta.text == "90")
                IF_Dreieck_Beta.text = string.Empty;

            if (IF_Dreieck_Gamma.text == "90")
                IF_Dreieck_Gamma.text = string.Empty;
        }
        else if (toggleGroup_Dreieck_Hypothenuse.GetFirstActiveToggle().gameObject.name.EndsWith("b"))
        {
            IF_Dreieck_Beta.text = "90";

            if (IF_Dreieck_Alpha.text == "90")
                IF_Dreieck_Alpha.text = string.Empty;

            if (IF_Dreieck_Gamma.text == "90")
                IF_Dreieck_Gamma.text = string.Empty;
        }
        else if (toggleGroup_Dreieck_Hypothenuse.GetFirstActiveToggle().gameObject.name.EndsWith("c"))
        {
            IF_Dreieck_Gamma.text = "90";

            if (IF_Dreieck_Alpha.text == "90")
                IF_Dreieck_Alpha.text = string.Empty;

            if (IF_Dreieck_Beta.text == "90")
                IF_Dreieck_Beta.text = string.Empty;
        }
    }
    /// <summary>
    /// Only the exact text "90" counts, so "90.0" does not move the hypotenuse. Turning a toggle on
    /// lets the ToggleGroup switch the others off, and the toggle handler that follows clears a
    /// previous "90" in another angle.
    /// </summary>
    public void DreieckWinkelInput_OnValueChanged(string winkel)
    {
        if (winkel == "a" && IF_Dreieck_Alpha.text == "90")
            toggleDreieck_Hyp_a.isOn = true;

        if (winkel == "b" && IF_Dreieck_Beta.text == "90")
            toggleDreieck_Hyp_b.isOn = true;

        if (winkel == "c" && IF_Dreieck_Gamma.text == "90")
            toggleDreieck_Hyp_c.isOn = true;
    }

    /// <summary>
    /// Passes slope, intercept, zero and both points to LineareFunktion as Result objects, with no
    /// given-field tracking, and shows what it reports.
    /// </summary>
    public void CalculateLineareFunktion()
    {
        LineareFunktion lineareFunktion = new LineareFunktion
        {
            m = GetValue(IF_anstieg),
            n = GetValue(IF_achsenabschnitt),
            xo = GetValue(IF_nullstelleLinF),
            punkt1 = new Punkt(GetValue(IF_x1LinF), GetValue(IF_y1LinF)),
            punkt2 = new Punkt(GetValue(IF_x2LinF), GetValue(IF_y2LinF))
        };

        lineareFunktion.CalculateLineareFunktion();

        // Missing values show "-"; zero, slope and intercept are written unrounded, and the point
        // fields are not written back here.
        IF_nullstelleLinF.text = lineareFunktion.xo.hasValue ? lineareFunktion.xo.d.ToString() : "-";
        // The label reads "steigend" only for a steigend monotonie with a known slope; every other
        // case, an unknown slope included, shows "fallend".
        if (lineareFunktion.monotonie == LineareFunktion.Monotonie.steigend && lineareFunktion.m.hasValue)
            txt_monotonie.SetText("steigend");
        else
            txt_monotonie.SetText("fallend");
        IF_anstieg.text = lineareFunktion.m.hasValue ? lineareFunktion.m.d.ToString() : "-";
        IF_achsenabschnitt.text = lineareFunktion.n.hasValue ? lineareFunktion.n.d.ToString() : "-";
    }

    /// <summary>
    /// Fills the partner coordinate of the focused point field once slope and intercept are known;
    /// both points are computed but only the one being edited is written, and with no point field
    /// focused nothing changes. The bool passed to CalculateKoordinate is true for x to y and false
    /// for y to x.
    /// </summary>
    public void CalculateKoordinateLineareFunktion()
    {
        LineareFunktion lineareFunktion = new LineareFunktion
        {
            m = GetValue(IF_anstieg),
            n = GetValue(IF_achsenabschnitt),
            xo = GetValue(IF_nullstelleLinF)
        };

        if (lineareFunktion.m.hasValue && lineareFunktion.n.hasValue && (isIFSelected(IF_x1LinF) || isIFSelected(IF_x2LinF)))
        {
            Result result1 = lineareFunktion.CalculateKoordinate(GetValue(IF_x1LinF), true);
            Result result2 = lineareFunktion.CalculateKoordinate(GetValue(IF_x2LinF), true);

            if (isIFSelected(IF_x1LinF) && result1.hasValue)
                SetText(IF_y1LinF, result1);
            else if (isIFSelected(IF_x2LinF) && result2.hasValue)
                SetText(IF_y2LinF, result2);
        }
        if (lineareFunktion.m.hasValue && lineareFunktion.n.hasValue && (isIFSelected(IF_y1LinF) || isIFSelected(IF_y2LinF)))
        {
            Result result1 = lineareFunktion.CalculateKoordinate(GetValue(IF_y1LinF), false);
            Result result2 = lineareFunktion.CalculateKoordinate(GetValue(IF_y2LinF), false);

            if (isIFSelected(IF_y1LinF) && result1.hasValue)
                SetText(IF_x1LinF, result1);
            else if (isIFSelected(IF_y2LinF) && result2.hasValue)
                SetText(IF_x2LinF, result2);
        }

    }

    /// <summary>
    /// The stretch factor comes from the general-form field when it holds a value, otherwise from
    /// the vertex-form field, so either form can supply it.
    /// </summary>
    public void CalculateQuadratischeFunktion()
    {
        QuadratischeFunktion quadratischeFunktion = new QuadratischeFunktion();

        if (GetValue(IF_StreckungQuadrAllg).hasValue)
            quadratischeFunktion.a = GetValue(IF_StreckungQuadrAllg);
        else
            quadratischeFunktion.a = GetValue(IF_StreckungQuadrScheitelpunkt);

        quadratischeFunktion.b = GetValue(IF_bQuadr);
        quadratischeFunktion.c = GetValue(IF_cQuadr);
        quadratischeFunktion.d = GetValue(IF_dQuadr);
        quadratischeFunktion.e = GetValue(IF_eQuadr);

        quadratischeFunktion.xo1 = GetValue(IF_Nullstelle1Quadr);
        quadratischeFunktion.xo2 = GetValue(IF_Nullstelle2Quadr);

        quadratischeFunktion.CalculateQuadratischeFunktion();

        // Both stretch fields get the same a, keeping the two forms in step. Any value without a
        // result shows errorText, which GetValue later reads as empty, so a rerun treats it as
        // unknown rather than as a failed parse.
        IF_StreckungQuadrAllg.text = quadratischeFunktion.a.hasValue ? quadratischeFunktion.a.s : errorText;
        IF_StreckungQuadrScheitelpunkt.text = quadratischeFunktion.a.hasValue ? quadratischeFunktion.a.s : errorText;

        IF_dQuadr.text = quadratischeFunktion.d.hasValue ? quadratischeFunktion.d.s : errorText;
        IF_eQuadr.text = quadratischeFunktion.e.hasValue ? quadratischeFunktion.e.s : errorText;
        IF_bQuadr.text = quadratischeFunktion.b.hasValue ? quadratischeFunktion.b.s : errorText;
        IF_cQuadr.text = quadratischeFunktion.c.hasValue ? quadratischeFunktion.c.s : errorText;

        IF_Nullstelle1Quadr.text = quadratischeFunktion.xo1.hasValue ? quadratischeFunktion.xo1.s : errorText;
        IF_Nullstelle2Quadr.text = quadratischeFunktion.xo2.hasValue ? quadratischeFunktion.xo2.s : errorText;

        // The monotony label changes only when Extrempunkt holds exactly one entry; otherwise it
        // keeps its previous text.
        bool tiefpunkt = quadratischeFunktion.Extrempunkt.ContainsKey(QuadratischeFunktion.Extrema.Tiefpunkt);

        if (tiefpunkt && quadratischeFunktion.Extrempunkt.Count == 1)
        {
            quadratischeFunktion.Extrempunkt.TryGetValue(QuadratischeFunktion.Extrema.Tiefpunkt, out Punkt p);
            // The boundary shown is the negated X of the stored point, used as both the upper
            // bound of the left interval and the lower bound of the right one.
            double xExtrem = -p.X.d;
            txt_montonieQuadr.text = string.Format("für <b>x < {0}</b> m.f.\nfür <b>x > {1}</b> m.s.", xExtrem, xExtrem);
        }
        if (!tiefpunkt && quadratischeFunktion.Extrempunkt.Count == 1)
        {
            // The one entry is looked up as Hochpunkt, and the two interval labels are the reverse
            // of the Tiefpunkt case.
            quadratischeFunktion.Extrempunkt.TryGetValue(QuadratischeFunktion.Extrema.Hochpunkt, out Punkt p);
            double xExtrem = -p.X.d;
            txt_montonieQuadr.text = string.Format("für <b>x < {0}</b> m.s.\nfür <b>x > {1}</b> m.f.", xExtrem, xExtrem);
        }
    }

    /// <summary>
    /// Like the linear version but with three points and the general form only: a, b and c must all
    /// have values, and a comes from the general-form field alone.
    /// </summary>
    public void CalculateKoordinateQuadratischeFunktion()
    {
        QuadratischeFunktion quadratischeFunktion = new QuadratischeFunktion();

        quadratischeFunktion.a = GetValue(IF_StreckungQuadrAllg);
        quadratischeFunktion.b = GetValue(IF_bQuadr);
        quadratischeFunktion.c = GetValue(IF_cQuadr);

        if (quadratischeFunktion.a.hasValue && quadratischeFunktion.b.hasValue && quadratischeFunktion.c.hasValue && (isIFSelected(IF_x1QuadrF) || isIFSelected(IF_x2QuadrF) || isIFSelected(IF_x3QuadrF)))
        {
            (Result, Result) y1 = quadratischeFunktion.CalculateKoordinate(GetValue(IF_x1QuadrF), true);
            (Result, Result) y2 = quadratischeFunktion.CalculateKoordinate(GetValue(IF_x2QuadrF), true);
            (Result, Result) y3 = quadratischeFunktion.CalculateKoordinate(GetValue(IF_x3QuadrF), true);

            // For x to y only Item1 of the returned pair is used.
            if (isIFSelected(IF_x1QuadrF) && y1.Item1.hasValue)
                SetText(IF_y1QuadrF, y1.Item1);
            else if (isIFSelected(IF_x2QuadrF) && y2.Item1.hasValue)
                SetText(IF_y2QuadrF, y2.Item1);
            else if (isIFSelected(IF_x3QuadrF) && y3.Item1.hasValue)
                SetText(IF_y3QuadrF, y3.Item1);
        }

        if (quadratischeFunktion.a.hasValue && quadratischeFunktion.b.hasValue && quadratischeFunktion.c.hasValue && (isIFSelected(IF_y1QuadrF) || isIFSelected(IF_y2QuadrF) || isIFSelected(IF_y3QuadrF)))
        {
            (Result, Result) x1 = quadratischeFunktion.CalculateKoordinate(GetValue(IF_y1QuadrF), false);
            (Result, Result) x2 = quadratischeFunktion.CalculateKoordinate(GetValue(IF_y2QuadrF), false);
            (Result, Result) x3 = quadratischeFunktion.CalculateKoordinate(GetValue(IF_y3QuadrF), false);

            // For y to x, Item1 and Item2 are written into one field, joined by "; ", as a single
            // text Result.
            if (isIFSelected(IF_y1QuadrF) && x1.Item1.hasValue)
                SetText(IF_x1QuadrF, new Result(x1.Item1.s + "; " + x1.Item2.s));
            else if (isIFSelected(IF_y2QuadrF) && x2.Item1.hasValue)
                SetText(IF_x2QuadrF, new Result(x2.Item1.s + "; " + x2.Item2.s));
            else if (isIFSelected(IF_y3QuadrF) && x3.Item1.hasValue)
                SetText(IF_x3QuadrF, new Result(x3.Item1.s + "; " + x3.Item2.s));
        }
    }

    /// <summary>
    /// Fixed-order field lists per screen, shared by ClearIF, MarkGivenValues and the error
    /// recheck; the triangle and circle entries are null before their build.
    /// </summary>
    public TMP_InputField[] KreisInputs() => new TMP_InputField[8] { IF_Kreis_Radius, IF_Kreis_Durchmesser, IF_Kreis_Umfang, IF_Kreis_Kreisbogen, IF_Kreis_Flaecheninhalt, IF_Kreis_Kreisausschnitt, IF_Kreis_Zentriwinkel, IF_Kreis_Bogenmaß };
    public TMP_InputField[] DreieckInputs() => new TMP_InputField[] { IF_Dreieck_Seite_a, IF_Dreieck_Seite_b, IF_Dreieck_Seite_c, IF_Dreieck_Alpha, IF_Dreieck_Beta, IF_Dreieck_Gamma, IF_Dreieck_Flaeche, IF_Dreieck_Höhe, IF_Dreieck_Umfang, IF_Dreieck_HypAbs_q, IF_Dreieck_HypAbs_p };
    public TMP_InputField[] LinFunktionenInputs() => new TMP_InputField[] { IF_anstieg, IF_achsenabschnitt, IF_nullstelleLinF, IF_x1LinF, IF_x2LinF, IF_y1LinF, IF_y2LinF };
    /// <summary>
    /// Holds only the stretch, coefficient and zero fields; the point fields x1 to y3 are not in
    /// it, so Clear leaves their text.
    /// </summary>
    public TMP_InputField[] QuadrFunktionenInputs() => new TMP_InputField[] { IF_StreckungQuadrAllg, IF_StreckungQuadrScheitelpunkt, IF_bQuadr, IF_dQuadr, IF_cQuadr, IF_eQuadr, IF_Nullstelle1Quadr, IF_Nullstelle2Quadr };
    #endregion

    #region Umrechner
    /// <summary>
    /// Prepares the converter: distance units in both unit dropdowns, all categories in the
    /// category dropdown, the saved decimals on the slider, and empty value fields.
    /// </summary>
    public void SetupUnitConverterScreen()
    {
        // setOptionsList switches on this field, so it is set before that call.
        current_unit_type_category = UnitConverter.UnitCategories.Strecke;
        setOptionsList(UnitConverter.UnitCategories.Strecke);

        List<TMP_Dropdown.OptionData> dropdownOptions = new List<TMP_Dropdown.OptionData>();
        dropdownOptions.Clear();
        foreach (string option in UnitConverter.UnitCategories_string_array)
        {
            dropdownOptions.Add(new TMP_Dropdown.OptionData() { text = option });
        }
        drop_Einheiten_Kategorien.ClearOptions();
        drop_Einheiten_Kategorien.AddOptions(dropdownOptions);

        // Setting the slider value can raise its change event, which writes into the value fields;
        // they are emptied afterwards so the screen starts blank.
        slider_digits.value = AccountManager.settings.calculator.decimals;
        txt_digits.text = AccountManager.settings.calculator.decimals.ToString();

        IF_Einheiten_links.text = string.Empty;
        IF_Einheiten_rechts.text = string.Empty;
    }

    /// <summary>
    /// changedIF tells which field raised the event, true for the left and false for the right. The
    /// left branch runs when the left field is selected and changed, or whenever forceConvert is
    /// set, since &amp;&amp; binds tighter than ||; otherwise the right branch converts back with
    /// valueTo and valueFrom swapped.
    /// </summary>
    public void ConvertUnits(bool changedIF, bool forceConvert = false)
    {
        double input = 0;

        if (isIFSelected(IF_Einheiten_links) && changedIF || forceConvert)
        {
            // Only a focused field's stored value is refreshed from its text. Forced without
            // focus, the stored value stays but the conversion still reads the shown, rounded
            // text: with digits 2 and a stored 1.23456, the input is 1.23.
            if (IF_Einheiten_links.isFocused)
                UnitConverterResult1 = GetValue(IF_Einheiten_links).d;

            input = GetValue(IF_Einheiten_links).d;
            // A zero input is answered directly with "0" on the other side, without calling a
            // converter; an invalid one, which also reads as 0, shows the error there instead.
            if (input == 0 && !errorInIF)
            {
                UnitConverterResult2 = 0;
                IF_Einheiten_rechts.text = "0";
                return;
            }

            // A category without a case leaves the stored result unchanged.
            switch (current_unit_type_category)
            {
                case UnitConverter.UnitCategories.Strecke:
                    UnitConverterResult2 = UnitConverter.WegConverter(input, (UnitConverter.Weg)valueFrom, (UnitConverter.Weg)valueTo);
                    break;
                case UnitConverter.UnitCategories.Flaeche:
                    UnitConverterResult2 = UnitConverter.FlaechenConverter(input, (UnitConverter.Flaeche)valueFrom, (UnitConverter.Flaeche)valueTo);
                    break;
                case UnitConverter.UnitCategories.Volumen:
                    UnitConverterResult2 = UnitConverter.VolumenConverter(input, (UnitConverter.Volumen)valueFrom, (UnitConverter.Volumen)valueTo);
                    break;
                case UnitConverter.UnitCategories.Geschwindigkeit:
                    UnitConverterResult2 = UnitConverter.GeschwindigkeitConverter(input, (UnitConverter.Geschwindigkeit)valueFrom, (UnitConverter.Geschwindigkeit)valueTo);
                    break;
                default:
                    break;
            }
            // On a parse error the other side shows errorText and InsertResultIntoIF is skipped
            // below.
            if (errorInIF)
                IF_Einheiten_rechts.text = errorText;
        }
        else if (isIFSelected(IF_Einheiten_rechts) && !changedIF)
        {
            // Mirror of the left branch: the right value is converted from the right unit back to
            // the left unit.
            if (IF_Einheiten_rechts.isFocused)
                UnitConverterResult2 = GetValue(IF_Einheiten_rechts).d;

            input = GetValue(IF_Einheiten_rechts).d;
            if (input == 0 && !errorInIF)
            {
                UnitConverterResult1 = 0;
                IF_Einheiten_links.text = "0";
                return;
            }

            switch (current_unit_type_category)
            {
                case UnitConverter.UnitCategories.Strecke:
                    UnitConverterResult1 = UnitConverter.WegConverter(input, (UnitConverter.Weg)valueTo, (UnitConverter.Weg)valueFrom);
                    break;
                case UnitConverter.UnitCategories.Flaeche:
                    UnitConverterResult1 = UnitConverter.FlaechenConverter(input, (UnitConverter.Flaeche)valueTo, (UnitConverter.Flaeche)valueFrom);
                    break;
                case UnitConverter.UnitCategories.Volumen:
                    UnitConverterResult1 = UnitConverter.VolumenConverter(input, (UnitConverter.Volumen)valueTo, (UnitConverter.Volumen)valueFrom);
                    break;
                case UnitConverter.UnitCategories.Geschwindigkeit:
                    UnitConverterResult1 = UnitConverter.GeschwindigkeitConverter(input, (UnitConverter.Geschwindigkeit)valueTo, (UnitConverter.Geschwindigkeit)valueFrom);
                    break;
                default:
                    break;
            }
            if (errorInIF)
                IF_Einheiten_links.text = errorText;
        }

        // Results are written into the field the user is not typing in, so the text being typed is
        // not overwritten; after an invalid input the error text stays instead.
        if (!errorInIF) InsertResultIntoIF();
    }

    /// <summary>
    /// Fills both unit dropdowns with the same names for the current category and selects index 0
    /// on the left and 1 on the right; valueFrom and valueTo are not set here.
    /// </summary>
    private void setOptionsList(UnitConverter.UnitCategories current_unit_category)
    {
        List<TMP_Dropdown.OptionData> dropdownOptions = new List<TMP_Dropdown.OptionData>();
        dropdownOptions.Clear();

        switch (current_unit_type_category)
        {
            case UnitConverter.UnitCategories.Strecke:
                foreach (string option in UnitConverter.weg_string_array)
                {
                    dropdownOptions.Add(new TMP_Dropdown.OptionData() { text = option });
                }
                break;
            case UnitConverter.UnitCategories.Flaeche:
                foreach (string option in UnitConverter.flaeche_string_array)
                {
                    dropdownOptions.Add(new TMP_Dropdown.OptionData() { text = option });
                }
                break;
            case UnitConverter.UnitCategories.Volumen:
                foreach (string option in UnitConverter.volumen_string_array)
                {
                    dropdownOptions.Add(new TMP_Dropdown.OptionData() { text = option });
                }
                break;
            case UnitConverter.UnitCategories.Geschwindigkeit:
                foreach (string option in UnitConverter.geschwindigkeit_string_array)
                {
                    dropdownOptions.Add(new TMP_Dropdown.OptionData() { text = option });
                }
                break;
            default:
                break;
        }
        drop_Einheit_links.ClearOptions();
        drop_Einheit_links.AddOptions(dropdownOptions);
        drop_Einheit_links.value = 0;

        drop_Einheit_rechts.ClearOptions();
        drop_Einheit_rechts.AddOptions(dropdownOptions);
        drop_Einheit_rechts.value = 1;
    }

    /// <summary>
    /// Recomputes the right side from the left after a unit change, whichever field has focus.
    /// </summary>
    public void SwitchUnit()
        => ConvertUnits(true, true);

    /// <summary>
    /// Swaps the stored values and the dropdown selections together so each value stays with its
    /// unit: left 1000 in unit A and right 1 in unit B become left 1 in B and right 1000 in A.
    /// </summary>
    public void SwapUnits()
    {
        double swapHelper = UnitConverterResult2;

        UnitConverterResult2 = UnitConverterResult1;
        UnitConverterResult1 = swapHelper;

        // Texts are rounded to digits; the stored values keep full precision.
        IF_Einheiten_links.text = Math.Round(UnitConverterResult1, digits).ToString();
        IF_Einheiten_rechts.text = Math.Round(UnitConverterResult2, digits).ToString();

        int swapHelperDrop = drop_Einheit_rechts.value;
        int swapHelperDropLinks = drop_Einheit_links.value;

        drop_Einheit_links.value = swapHelperDrop;
        drop_Einheit_rechts.value = swapHelperDropLinks;
    }

    /// <summary>
    /// Converts with the new category before the dropdowns and options are reset, so this run uses
    /// the unit indices left from the previous category; setOptionsList then rebuilds both lists
    /// and again selects 0 and 1.
    /// </summary>
    public void switchUnitTypeCategory(int drop_value)
    {
        current_unit_type_category = (UnitConverter.UnitCategories)drop_value;
        ConvertUnits(true, true);   // change IF_links

        drop_Einheit_links.value = 0;
        drop_Einheit_rechts.value = 1;

        setOptionsList(current_unit_type_category);
    }
    #endregion

    /// <summary>
    /// Entry point for both value fields' change events; the bool says which field raised it.
    /// </summary>
    public void IF_OnValueChanged(bool changedIF) => ConvertUnits(changedIF);

    /// <summary>
    /// Reads the slider itself, stores the digit count in the account settings and re-renders both
    /// sides from their stored values, so raising the digits again brings hidden decimals back:
    /// 0.123456 shows as 0.12 at 2 and 0.1235 at 4.
    /// </summary>
    public void SliderDigits_OnValueChanged(float value)
    {
        digits = (int)slider_digits.value;
        txt_digits.text = digits.ToString();
        AccountManager.settings.calculator.decimals = digits;

        InsertResultIntoIF();
    }

    //dropdown Einheiten
    public void setTo_Number(int to_number) => valueTo = to_number;
    /// <summary>
    /// Receive dropdown indices that ConvertUnits casts to the category's unit enum; nothing else
    /// in this class assigns them.
    /// </summary>
    public void setFrom_Number(int from_number) => valueFrom = from_number;


    /// <summary>
    /// Skips a focused field so the text being typed stays as it is. Math.Round accepts only 0 to
    /// 15 digits, so digits must stay in that range.
    /// </summary>
    private void InsertResultIntoIF()
    {
        if (!IF_Einheiten_links.isFocused)
            IF_Einheiten_links.text = Math.Round(UnitConverterResult1, digits).ToString();

        if (!IF_Einheiten_rechts.isFocused)
            IF_Einheiten_rechts.text = Math.Round(UnitConverterResult2, digits).ToString();
    }

    #region Apperance
    /// <summary>
    /// Selects the linear-function type and empties and unlocks its fields; since
    /// currentCalculationType changes, a later BuildCalculationInputGroup call for the triangle or
    /// circle builds new fields.
    /// </summary>
    public void SetupLinFunktionenScreen()
    {
        currentCalculationType = CalculationTypes.LinFunktionen;
        Clear();
    }
    /// <summary>
    /// Same for the quadratic screen; its point fields are not in QuadrFunktionenInputs and keep
    /// their text.
    /// </summary>
    public void SetupQuadrFunktionenScreen()
    {
        currentCalculationType = CalculationTypes.QuadrFunktion;
        Clear();
    }
    #endregion
}
