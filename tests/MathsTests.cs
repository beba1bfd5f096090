/*
 * End-to-end checks of the maths screens. Each test creates an account through App.WithAccount,
 * moves through the screens with Player commands and reads back the fields the app fills in.
 * CalculatorTests cover expression results, error colouring, auto completion, caret editing and
 * clipboard keys. GeometryTests, FunctionTests and UnitConverterTests cover the triangle and
 * circle solvers, the linear and quadratic function screens and the unit converter, with a few
 * direct converter calls at the end. The expected strings are the app's own formatted output, so
 * any change in rounding or formatting fails here.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class CalculatorTests
{
    /// <summary>
    /// Opens the calculator from the hub. It returns the manager component so that tests can read
    /// its fields directly instead of looking them up by name.
    /// </summary>
    static CalculationManager OpenCalculator()
    {
        App.WithAccount();
        App.Do("click bt_calculator", "click bt_open_calculator");
        return App.Script<CalculationManager>();
    }

    [Fact]
    public void CalculatorShowsResultsAnsAndModes()
    {
        var calc = OpenCalculator();
        App.Do("type IF_CalculatorInput 2(3)+sqrt(16)");
        // 2(3) is read as 2·3, so 6 + sqrt(16) = 6 + 4 = 10.
        Assert.Equal("10", App.Text("txt_CalculatorResult"));
        // A type command with no text empties the field before the next expression. Arguments are
        // separated by ';'.
        App.Do("type IF_CalculatorInput", "type IF_CalculatorInput wurzel(16)+square(3)+absolute(-3)+perm(5;2)+fac(13)/1000000000");
        // 4 + 9 + 3 + perm(5;2)=20 gives 36. 13! / 10^9 = 6.2270208. The total, 42.2270208, is
        // shown to seven significant digits.
        Assert.Equal("42.22702", App.Text("txt_CalculatorResult"));
        App.Do("type IF_CalculatorInput", "type IF_CalculatorInput 2*e+2,5");
        // The comma is a decimal separator: 2·2.718282 + 2.5 = 7.936563.
        Assert.Equal("7.936563", App.Text("txt_CalculatorResult"));
        App.Do("type IF_CalculatorInput 2pi");
        // A multiple of pi is shown as a π term, not as a number.
        Assert.Equal("2π", App.Text("txt_CalculatorResult"));

        // bt_equals stores the result 6 in Ans, so ans*2 gives 12.
        App.Do("type IF_CalculatorInput 2*3", "click bt_equals", "type IF_CalculatorInput ans*2");
        Assert.Equal("12", App.Text("txt_CalculatorResult"));

        App.Do("type IF_CalculatorInput sin(90)");
        // Degree mode is the default, so sin(90°) = 1.
        Assert.Equal("1", App.Text("txt_CalculatorResult"));
        App.Do("click bt_mode");
        Assert.Equal("RAD", App.Text("txt_CalculatorMode"));
        // Switching to RAD recomputes the same input: sin(90 rad) ≈ 0.8939967.
        Assert.Equal("0.8939967", App.Text("txt_CalculatorResult"));
    }

    [Fact]
    public void ErrorTurnsTheLastResultRed()
    {
        var calc = OpenCalculator();
        App.Do("type IF_CalculatorInput 2*3", "type IF_CalculatorInput 2++*");
        // An invalid expression keeps the last valid result (6) on screen, turns it red and sets
        // the static errorInIF flag. The next valid input turns it black again.
        Assert.Equal("6", calc.txt_CalculatorResult.text);
        Assert.Equal(Color.red, calc.txt_CalculatorResult.color);
        Assert.True(CalculationManager.errorInIF);
        App.Do("type IF_CalculatorInput 2*4");
        Assert.Equal(Color.black, calc.txt_CalculatorResult.color);
    }

    [Fact]
    public void AutoCompletionFollowsInsertVariables()
    {
        var calc = OpenCalculator();
        App.Do("type IF_CalculatorInput", "type IF_CalculatorInput 1+(");
        // Typing an opening parenthesis also inserts its closing one.
        Assert.Equal("1+()", calc.IF_CalculatorInput.text);
        // pow expands to pow() with the caret inside, and the keys insert at the caret.
        App.Do("type IF_CalculatorInput", "type IF_CalculatorInput pow", "click key_2", "click key_;", "click key_3");
        Assert.Equal("pow(2;3)", calc.IF_CalculatorInput.text);
        App.Do("click bt_equals");
        // Equals replaces the input with the value: 2^3 = 8.
        Assert.Equal("8", calc.IF_CalculatorInput.text);
        App.Do("type IF_CalculatorInput", "type IF_CalculatorInput sqrt", "click key_9");
        Assert.Equal("sqrt(9)", calc.IF_CalculatorInput.text);
        // key_sqrt inserts sqrt() with the caret between the parentheses.
        App.Do("type IF_CalculatorInput", "click key_sqrt", "click key_1", "click key_6");
        Assert.Equal("sqrt(16)", calc.IF_CalculatorInput.text);
        App.Do("type IF_CalculatorInput", "type IF_CalculatorInput rand");
        // A prefix such as rand is left as typed. Only the full name random is completed, to
        // random().
        Assert.Equal("rand", calc.IF_CalculatorInput.text);
        App.Do("type IF_CalculatorInput random");
        Assert.Equal("random()", calc.IF_CalculatorInput.text);

        // Turns on insertVariables in the settings and comes back to the calculator.
        App.Do("click bt_hub", "click bt_back", "click bt_settings", "set toggle_insertVariables on", "click bt_back", "click bt_calculator", "click bt_open_calculator");
        App.Do("type IF_CalculatorInput", "type IF_CalculatorInput pow");
        Assert.Equal("pow(x;n)", calc.IF_CalculatorInput.text);
        // The caret lands after the first placeholder: pow(x is 5 characters. For log(base;value),
        // log(base is 8.
        Assert.Equal(5, calc.IF_CalculatorInput.caretPosition);
        App.Do("type IF_CalculatorInput", "type IF_CalculatorInput log");
        Assert.Equal(("log(base;value)", 8), (calc.IF_CalculatorInput.text, calc.IF_CalculatorInput.caretPosition));
        // The option is written to calculator.json in the account's settings folder, so it
        // persists.
        Assert.Contains("\"insertVariables\": true", App.Setting("calculator"));
    }

    [Fact]
    public void BackspaceAndCaretMoves()
    {
        var calc = OpenCalculator();
        App.Do("type IF_CalculatorInput 12345", "click bt_left", "click bt_left", "click key_backspace", "click key_9");
        // Two lefts put the caret between 3 and 4. Backspace removes the 3 and 9 goes in its
        // place, giving 12945.
        Assert.Equal("12945", calc.IF_CalculatorInput.text);
        App.Do("click bt_left", "click bt_left", "click bt_left", "click bt_left", "click key_backspace", "click key_5");
        // The caret was at 3. Four lefts stop at 0, backspace at 0 deletes nothing, and 5 is
        // inserted at the front.
        Assert.Equal("512945", calc.IF_CalculatorInput.text);
        App.Do("click bt_right", "click key_pi");
        // Right moves the caret from 1 to 2. key_pi inserts the text pi, not a number.
        Assert.Equal("51pi2945", calc.IF_CalculatorInput.text);
    }

    [Fact]
    public void CopyPasteAndDeleteOnHoveredFields()
    {
        App.WithAccount();
        App.Do("click bt_calculator", "click bt_open_linFunktionen", "type IF_anstieg 2", "type IF_achsenabschnitt 5");
        // Copy and paste act on the hovered field, not the selected one. The paste goes back into
        // IF_anstieg, and the selected x1 field stays empty.
        App.Do("hover IF_anstieg", "key LeftControl+C", "select IF_x1LinF", "key LeftControl+V");
        Assert.Equal("2", Calculator.zwischenablage.s);
        Assert.Equal("", App.Text("IF_x1LinF"));

        App.Do("hover IF_x1LinF", "key LeftControl+V");
        Assert.Equal("2", App.Text("IF_x1LinF"));
        // Pasting 2 into x1 fills y1 from y = 2x + 5, which is 9.
        Assert.Equal("9", App.Text("IF_y1LinF"));

        // Ctrl+Delete clears the hovered field.
        App.Do("hover IF_achsenabschnitt", "key LeftControl+Delete");
        Assert.Equal("", App.Text("IF_achsenabschnitt"));
    }
}

public class GeometryTests
{
    /// <summary>
    /// Field texts in hierarchy order, which is the order given in the comments of the tests.
    /// </summary>
    static string[] Fields() => App.Find("Group_Inputs").GetComponentsInChildren<TMP_InputField>().Select(f => f.text).ToArray();

    [Fact]
    public void TriangleFromTwoLegs()
    {
        App.WithAccount();
        // For legs 3 and 4 with γ = 90: c = 5, α = atan(3/4) = 36.8699°, h = 3·4/5 = 2.4, A = 6, u
        // = 12, q = 4²/5 = 3.2 and p = 3²/5 = 1.8.
        App.Do("click bt_calculator", "click bt_open_dreieck", "type calculationInputPrefab(Clone)[0] 3", "type calculationInputPrefab(Clone)[1] 4", "click bt_calculate");
        // a, b, c, α, β, γ, h, A, u, q, p
        Assert.Equal(new[] { "3", "4", "5", "36.8699", "53.1301", "90", "2.4", "6", "12", "3.2", "1.8" }, Fields());

        // Changing a and calculating again updates c to sqrt(36 + 16) = 7.211102. The computed c
        // field becomes non-interactable.
        App.Do("type calculationInputPrefab(Clone)[0] 6", "click bt_calculate");
        Assert.Equal(new[] { "6", "4", "7.211102" }, Fields().Take(3));
        Assert.False(App.Find("calculationInputPrefab(Clone)[2]").GetComponent<TMP_InputField>().interactable);

        // An invalid entry in one field shows Error in the computed c.
        App.Do("click bt_clear", "type calculationInputPrefab(Clone)[0] 3", "type calculationInputPrefab(Clone)[1] 4+*", "click bt_calculate");
        Assert.Equal("Error", Fields()[2]);
    }

    [Fact]
    public void TriangleWithAOrBAsHypotenuse()
    {
        App.WithAccount();
        // With a as hypotenuse, b = 3 and c = 4 give a = 5, and the right angle moves to α.
        App.Do("click bt_calculator", "click bt_open_dreieck", "click toggle_Hypothenuse_a", "type calculationInputPrefab(Clone)[1] 3", "type calculationInputPrefab(Clone)[2] 4", "click bt_calculate");
        Assert.Equal(new[] { "5", "3", "4", "90" }, Fields().Take(4));

        // With b as hypotenuse, a = 3 and c = 4 give b = 5, and β (index 4) is 90.
        App.Do("click bt_clear", "click toggle_Hypothenuse_b", "type calculationInputPrefab(Clone)[0] 3", "type calculationInputPrefab(Clone)[2] 4", "click bt_calculate");
        Assert.Equal(new[] { "3", "5", "4" }, Fields().Take(3));
        Assert.Equal("90", Fields()[4]);
    }

    [Fact]
    public void CircleFromRadiusAndAngle()
    {
        App.WithAccount();
        // For r = 2: d = 4, u = 2π·2 = 12.56637 and A = π·2² = 12.56637.
        App.Do("click bt_calculator", "click bt_open_kreis", "type calculationInputPrefab(Clone)[0] 2", "click bt_calculate");
        // r, d, u, A, α, Aα, bα, x
        Assert.Equal(new[] { "2", "4", "12.56637", "12.56637" }, Fields().Take(4));

        App.Do("click bt_clear", "type calculationInputPrefab(Clone)[0] 2", "type calculationInputPrefab(Clone)[4] 90", "click bt_calculate");
        // α = 90 is a quarter circle, so Aα = 12.56637/4 = 3.141593 and bα = 12.56637/4 =
        // 3.141593. The last field is 1.570796.
        Assert.Equal(new[] { "90", "3.141593", "3.141593", "1.570796" }, Fields().Skip(4));
    }
}

public class FunctionTests
{
    [Fact]
    public void LinearFunctionFromSlopeOrPoints()
    {
        App.WithAccount();
        // For y = 2x − 4 the zero is at x = 2, and a positive slope is reported as steigend.
        App.Do("click bt_calculator", "click bt_open_linFunktionen", "type IF_anstieg 2", "type IF_achsenabschnitt -4", "click bt_calculate");
        Assert.Equal("2", App.Text("IF_nullstelleLinF"));
        Assert.Equal("steigend", App.Text("txt_monotonie"));

        // From the points (1,3) and (3,7): slope = 4/2 = 2 and intercept = 3 − 2·1 = 1.
        App.Do("click bt_clear", "type IF_x1LinF 1", "type IF_y1LinF 3", "type IF_x2LinF 3", "type IF_y2LinF 7", "click bt_calculate");
        Assert.Equal("2", App.Text("IF_anstieg"));
        Assert.Equal("1", App.Text("IF_achsenabschnitt"));

        // Editing a point recomputes its partner on the line found: 2·5 + 1 = 11.
        App.Do("type IF_x1LinF 5");
        Assert.Equal("11", App.Text("IF_y1LinF"));
        // Solving for x: (9 − 1)/2 = 4.
        App.Do("type IF_y2LinF 9");
        Assert.Equal("4", App.Text("IF_x2LinF"));
    }

    [Fact]
    public void QuadraticFunctionInGeneralForm()
    {
        App.WithAccount();
        // For x² − 6x + 5 the roots are 5 and 1, and the vertex is (3, 9 − 18 + 5 = −4). The
        // function falls left of x = 3 and rises right of it.
        App.Do("click bt_calculator", "click bt_open_quadrFunktionen", "type IF_StreckungQuadrAllg 1", "type IF_bQuadr -6", "type IF_cQuadr 5", "click bt_calculate");
        Assert.Equal("5", App.Text("IF_Nullstelle1Quadr"));
        Assert.Equal("1", App.Text("IF_Nullstelle2Quadr"));
        Assert.Equal("3", App.Text("IF_dQuadr"));
        Assert.Equal("-4", App.Text("IF_eQuadr"));
        Assert.Equal("für <b>x < 3</b> m.f.\nfür <b>x > 3</b> m.s.", App.Text("txt_montonieQuadr"));

        // Entering x = 0 gives y = c = 5. Entering y = 0 gives both roots, in ascending order and
        // joined by "; ".
        App.Do("type IF_x1QuadrF 0");
        Assert.Equal("5", App.Text("IF_y1QuadrF"));
        App.Do("type IF_y2QuadrF 0");
        Assert.Equal("1; 5", App.Text("IF_x2QuadrF"));
    }

    [Fact]
    public void QuadraticFunctionFromVertexFormOrPartlyGiven()
    {
        App.WithAccount();
        // 2(x − 1)² + 3 expands to 2x² − 4x + 5. Its vertex lies above the axis with a > 0, so
        // there is no real root and Error is shown.
        App.Do("click bt_calculator", "click bt_open_quadrFunktionen", "type IF_StreckungQuadrScheitelpunkt 2", "type IF_dQuadr 1", "type IF_eQuadr 3", "click bt_calculate");
        Assert.Equal("-4", App.Text("IF_bQuadr"));
        Assert.Equal("5", App.Text("IF_cQuadr"));
        Assert.Equal("Error", App.Text("IF_Nullstelle1Quadr"));

        // For −x² + 4x the vertex is at x = 2: the function rises before it and falls after it.
        App.Do("click bt_clear", "type IF_StreckungQuadrAllg -1", "type IF_bQuadr 4", "type IF_cQuadr 0", "click bt_calculate");
        Assert.Equal("für <b>x < 2</b> m.s.\nfür <b>x > 2</b> m.f.", App.Text("txt_montonieQuadr"));
    }
}

public class UnitConverterTests
{
    [Fact]
    public void ConverterScreenConvertsBothWaysSwapsAndSwitches()
    {
        App.WithAccount();
        // For the default units, left to right divides by 10 (1234 → 123.4) and right to left
        // multiplies by 10 (5 → 50).
        App.Do("click bt_calculator", "click bt_open_unitConverter", "type IF_Einheiten_links 1234");
        Assert.Equal("123.4", App.Text("IF_Einheiten_rechts"));
        App.Do("type IF_Einheiten_rechts 5");
        Assert.Equal("50", App.Text("IF_Einheiten_links"));

        // Swap exchanges both the values and the unit dropdowns, so the left unit's index becomes
        // 1.
        App.Do("click bt_swap");
        Assert.Equal("5", App.Text("IF_Einheiten_links"));
        Assert.Equal(1, App.Script<CalculationManager>().drop_Einheit_links.value);

        // The slider sets the shown digits: 1.23456·10 = 12.3456 is shown as 12.3.
        App.Do("type IF_Einheiten_links 1.23456", "set slider_digits 1");
        Assert.Equal("12.3", App.Text("IF_Einheiten_rechts"));

        // In category 3 the factor is 3.6 (36 → 10), and 0 converts to 0.
        App.Do("set drop_Einheiten_Kategorien 3", "type IF_Einheiten_links 36");
        Assert.Equal("10", App.Text("IF_Einheiten_rechts"));
        App.Do("type IF_Einheiten_links 0");
        Assert.Equal("0", App.Text("IF_Einheiten_rechts"));
        // An invalid entry shows Error in the other field and keeps the typed text in its own
        // field.
        App.Do("type IF_Einheiten_links 2++");
        Assert.Equal("Error", App.Text("IF_Einheiten_rechts"));
        App.Do("type IF_Einheiten_rechts 3**");
        Assert.Equal(("Error", "3**"), (App.Text("IF_Einheiten_links"), App.Text("IF_Einheiten_rechts")));
        // Direct calls to the static converters, compared with the given number of decimal places.
        Assert.Equal(2000000, UnitConverter.WegConverter(2, UnitConverter.Weg.km, UnitConverter.Weg.mm), 6);
        Assert.Equal(0.0001, UnitConverter.FlaechenConverter(1, UnitConverter.Flaeche.Scm, UnitConverter.Flaeche.Sm), 10);
        Assert.Equal(1000, UnitConverter.VolumenConverter(1, UnitConverter.Volumen.Cm, UnitConverter.Volumen.l), 6);
    }
}
