using System;
using System.Text.RegularExpressions;
using NCalc;
using UnityEngine;

public class Result
{
    public int i { get; set; }
    public float f { get; set; }
    public double d { get; set; }
    public decimal dec { get; set; }
    public string s { get; set; }
    public object o { get; set; }
    public bool hasValue { get; set; }
    public Result(object result = null)
    {
        if ( result != null )
        {
            // Every field is parsed from the same ToString text; a field whose parse fails stays
            // 0, so a non-numeric result keeps only s and o.
            i = int.TryParse(result.ToString(), out int i1) ? i1 : 0;
            // Parsing uses the current culture, so a decimal comma versus dot in ToString output
            // decides whether f, d and dec get a value.
            f = float.TryParse(result.ToString(), out float f1) ? f1 : 0;
            d = double.TryParse(result.ToString(), out double d1) ? d1 : .0;
            dec = decimal.TryParse(result.ToString(), out decimal dec1) ? dec1 : 0;
            s = result.ToString();
            o = result;
            hasValue = true;
        }
        else hasValue = false;
    }
}
public class Calculator
{
    public static Boolean modeRadian = false;
    /// <summary>
    /// Seeded with 0 so that "ans" in a term has a string to substitute before any result has been
    /// stored.
    /// </summary>
    public static Result Ans = new Result(0);
    public static Result zwischenablage = new Result(0);
    public static Result Calculate(string term)
    {
        // A null term yields a zero result instead of throwing.
        if ( term == null ) return new Result(0);
        // normalize the string (any to lower form, set multiplication fe)
        // Constants go in brackets, so a number beside them is multiplied: "2pi" becomes "2*(3.141593)".
        term = Regex.Replace(term.ToLower().Replace("pi", "(" + Mathf.PI + ")"), "(?<![a-z])e(?![a-z])", "(" + Math.E + ")").Replace("ans", "(" + Ans.s + ")").Replace("π", "(" + Mathf.PI + ")").Replace(")(", ")*(");  // Number replacements
        // Comma input becomes a dot so that a typed decimal comma is read as a decimal point; a
        // real argument separator must be typed as ";".
        term = ToPoint(term);
        // Runs after ToPoint, so ";" becomes the only comma left and acts as the function argument
        // separator.
        term = term.Replace(";", ",");
        // Set start and end points to show end of brackets
        term = term.Insert(0, "0+") + "+0";
        // Add multiplication after number device bracket
        for ( Int32 i = 0; i < term.Length; i++ )
        {
            if ( Char.IsDigit(term[i]) )
            {
                // Implicit multiplication: "2(3)" becomes "2*(3)".
                if ( i + 1 < term.Length && term[i + 1] == '(' ) term = term.Insert(i + 1, "*");
                // Implicit multiplication: "(3)2" becomes "(3)*2"; the insert moves the digit to
                // i+1, and the next pass sees it again, but its left neighbour is now "*".
                if ( i > 0 && term[i - 1] == ')' ) term = term.Insert(i, "*");
            }
        }
        try
        {
            Expression expression = new Expression(term);
            // Define all functions
            expression.EvaluateFunction += delegate (String name, FunctionArgs args)
            {
                // Arguments go through Result.f, so every value is narrowed to float before the
                // function runs.
                if ( Contains(name, "sin") ) args.Result = Calculator.Sin(new Result(args.Parameters[0].Evaluate()).f, modeRadian).s;
                if ( Contains(name, "asin") ) args.Result = Calculator.Asin(new Result(args.Parameters[0].Evaluate()).f, modeRadian).s;
                if ( Contains(name, "cos") ) args.Result = Calculator.Cos(new Result(args.Parameters[0].Evaluate()).f, modeRadian).s;
                if ( Contains(name, "acos") ) args.Result = Calculator.Acos(new Result(args.Parameters[0].Evaluate()).f, modeRadian).s;
                if ( Contains(name, "tan") ) args.Result = Calculator.Tan(new Result(args.Parameters[0].Evaluate()).f, modeRadian).s;
                if ( Contains(name, "atan") ) args.Result = Calculator.Atan(new Result(args.Parameters[0].Evaluate()).f, modeRadian).s;
                if ( Contains(name, "sqrt", "rt", "wurzel", "squareroot", "root", "√") )
                {
                    if ( args.Parameters.Length == 1 ) args.Result = Calculator.Sqrt(new Result(args.Parameters[0].Evaluate()).f).s;
                    else args.Result = Calculator.Pow(new Result(args.Parameters[0].Evaluate()).f, (1 / (new Result(args.Parameters[1].Evaluate()).f))).s;
                }
                if ( Contains(name, "sq", "square", "quad", "quadtrat", "^") ) args.Result = Calculator.Sq(new Result(args.Parameters[0].Evaluate()).f).s;
                if ( Contains(name, "pow") ) args.Result = Calculator.Pow(new Result(args.Parameters[0].Evaluate()).f, (new Result(args.Parameters[1].Evaluate()).f)).s;
                // First argument is the base, second the value: log(2;8) = 3.
                if ( Contains(name, "log") ) args.Result = Calculator.Log((new Result(args.Parameters[0].Evaluate()).f), (new Result(args.Parameters[1].Evaluate()).f)).s;
                if ( Contains(name, "round", "≈") ) args.Result = Calculator.Round(new Result(args.Parameters[0].Evaluate()).f, new Result(args.Parameters[1].Evaluate()).i).s;
                if ( Contains(name, "abs", "absolute") ) args.Result = Calculator.Abs(new Result(args.Parameters[0].Evaluate()).f).s;
                // Parameters are passed swapped: the first argument is min and the second max, and
                // Next excludes max, e.g. rand(1;6) gives 1 to 5.
                if ( Contains(name, "rand", "random", "rnd", "rndm", "zufall") ) args.Result = Calculator.Random(new Result(args.Parameters[1].Evaluate()).i, new Result(args.Parameters[0].Evaluate()).i).s;
                if ( Contains(name, "fac", "factorial") ) args.Result = Calculator.Factorial(new Result(args.Parameters[0].Evaluate()).i).s;
                if ( Contains(name, "ncr", "comb", "combination") ) args.Result = Calculator.Combination(new Result(args.Parameters[0].Evaluate()).i, new Result(args.Parameters[1].Evaluate()).i).s;
                if ( Contains(name, "npr", "perm", "permutation") ) args.Result = Calculator.Permutation(new Result(args.Parameters[0].Evaluate()).i, new Result(args.Parameters[1].Evaluate()).i).s;
            }; return new Result(expression.Evaluate());
        }
        catch
        {
            // Any parse or evaluation error sets the flag and gives 0, so callers must check
            // errorInIF to tell an error from a real zero.
            CalculationManager.errorInIF = true;
            return new Result(0);
        }
    }
    public static Boolean Contains(string a, params string[] b)
    {
        // Only exact, case-sensitive matches count; substrings do not.
        return Array.Exists(b, x => x == a);
    }
    static string Remove(string origin, params string[] strings)
    {
        foreach ( var item in strings )
        {
            origin = origin.Replace(item, string.Empty);
        }
        return origin;
    }
    /// <inheritdoc> 
    /// <returns>Converted string to use the dot instead of the comma</returns>  
    /// <param name="term"> The string to convert</param>  
    /// </inheritdoc>  
    public static string ToPoint(string term)
    {
        return term.Replace(",", ".");
    }
    /// <inheritdoc>
    /// <returns>The new set mode</returns>  
    /// <param name="radian">Should the calculator calculate trigonometric functions in Radians?</param>
    /// </inheritdoc>  
    public static Boolean SetMode(bool radian)
    {
        // Static state: the mode applies to every later Calculate call until it is changed again.
        modeRadian = radian;
        return modeRadian;
    }
    #region Function

    // TRIGONIMETRIC FUNCTION

    /// <inheritdoc>
    /// <returns> The sin of an <c>angle</c> based on <c>radian</c>(not radian) returns a <c>Result</c> that contains in most commen types the result.</returns>
    /// <param name="angle">The angle for which the sin is calculated.</param>
    /// <param name="radian">Is the <c>angle</c> given in radians?</param>
    /// </inheritdoc>
    public static Result Sin(float angle, bool radian = false)
    {
        // In degree mode the angle is scaled by pi/180 first, e.g. 30 becomes 0.5236 rad, giving
        // sin 0.5.
        if ( radian == true ) return new Result(Math.Sin(angle));
        else return new Result(Math.Sin(angle * (Math.PI / 180)));
    }
    /// <inheritdoc>
    /// <returns> The inverse sin of an <c>angle</c> based on <c>radian</c>(not radian) returns a <c>Result</c> that contains in most commen types the result.</returns>
    /// <param name="angle">The angle for which the arcsin is calculated.</param>
    /// <param name="radian">Is the <c>angle</c> given in radians?</param>
    /// </inheritdoc>
    public static Result Asin(float angle, bool radian = false)
    {
        if ( radian == true ) return new Result(Math.Asin(angle));
        else return new Result(Math.Asin(angle) * (180 / Math.PI));

    }
    /// <inheritdoc>
    /// <returns> The cosin of an <c>angle</c> based on <c>radian</c>(not radian) returns a <c>Result</c> that contains in most commen types the result.</returns>
    /// <param name="angle">The angle for which the cosin is calculated.</param>
    /// <param name="radian">Is the <c>angle</c> given in radians?</param>
    /// </inheritdoc>
    public static Result Cos(float angle, bool radian = false)
    {
        if ( radian == true ) return new Result(Math.Cos(angle));
        else return new Result(Math.Cos(angle * (Math.PI / 180)));
    }
    /// <inheritdoc>
    /// <returns> The inverse cos of an <c>angle</c> based on <c>radian</c>(not radian) returns a <c>Result</c> that contains in most commen types the result.</returns>
    /// <param name="angle">The angle for which the arccos is calculated.</param>
    /// <param name="radian">Is the <c>angle</c> given in radians?</param>
    /// </inheritdoc>
    public static Result Acos(float angle, bool radian = false)
    {
        if ( radian == true ) return new Result(Math.Acos(angle));
        else return new Result(Math.Acos(angle) * (180 / Math.PI));
    }
    /// <inheritdoc>
    /// <returns> The tan of an <c>angle</c> based on <c>radian</c>(not radian) returns a <c>Result</c> that contains in most commen types the result.</returns>
    /// <param name="angle">The angle for which the tan is calculated.</param>
    /// <param name="radian">Is the <c>angle</c> given in radians?</param>
    /// </inheritdoc>
    public static Result Tan(float angle, bool radian = false)
    {
        if ( radian == true ) return new Result(Math.Tan(angle));
        else return new Result(Math.Tan(angle * (Math.PI / 180)));
    }
    /// <inheritdoc>
    /// <returns> The inverse tan of an <c>angle</c> based on <c>radian</c>(not radian) returns a <c>Result</c> that contains in most commen types the result.</returns>
    /// <param name="angle">The angle for which the arctan is calculated.</param>
    /// <param name="radian">Is the <c>angle</c> given in radians?</param>
    /// </inheritdoc>
    public static Result Atan(float angle, bool radian = false)
    {
        if ( radian == true ) return new Result(Math.Atan(angle));
        else return new Result(Math.Atan(angle) * (180 / Math.PI));
    }

    // ALGEBRAIC FUNCTION

    /// <inheritdoc>
    /// <returns> <c>value</c> <b>to the power of</b> <c>exponent</c>.</returns>
    /// <param name="value">The value for which the exponent gets calculated.</param>
    /// <param name="exponent">The exponent the value gets calculated with.</param>
    /// </inheritdoc>
    public static Result Pow(float value, float exponent) => new Result(Math.Pow(value, exponent));
    /// <inheritdoc>
    /// <returns> The root of an <c>value</c>.</returns>
    /// <param name="value">The value for which the root is calculated.</param>
    /// </inheritdoc>
    public static Result Sqrt(float value) => new Result(Math.Sqrt(value));
    /// <inheritdoc>
    /// <returns> <c>value</c> <b>to the power of 2</b>.</returns>
    /// <param name="value">The value that gets squared.</param>
    /// </inheritdoc>
    public static Result Sq(float value) => new Result(value * value);
    /// <inheritdoc>
    /// <returns> <c>log<sub>basis</sub>value</c>. </returns>
    /// <param name="basis">The basis of the logarithm.</param>
    /// <param name="value">The the logarithm gets calculated for.</param>
    /// </inheritdoc>
    public static Result Log(float basis, float value) => new Result(Math.Log(value, basis));
    /// <inheritdoc>
    /// <returns> <c>value(decimals)</c> - the floating point representation of <c>value</c> rounded to the number specified in <c>decimals</c> after the decimal symbol.</returns>
    /// <param name="value">The value that gets rounded.</param>
    /// <param name="decimals">Amount of digits after the decimal point.</param>
    /// </inheritdoc>
    public static Result Round(float value, int decimals) => new Result(Math.Round(new Result(value).f, decimals));
    /// <inheritdoc>
    /// <returns> if <c>value</c> is negative, -value; otherwise value.</returns>
    /// <param name="value">The value for which the absolute is calculated.</param>
    /// </inheritdoc>
    public static Result Abs(float value) => new Result(Math.Abs(value));
    /// <inheritdoc>
    /// <returns> A random number (int/float) between the <c>min</c> and <c>max</c> all contained inside of <c>Result</c>.</returns>
    /// <param name="max">The maximum value for the calculator to get as a random value.</param> 
    /// <param name="min">The minimum value for the calculator to get as a random value.</param> 
    /// </inheritdoc>
    public static Result Random(int max, int min = 0, Boolean ints = true)
    {
        // A new generator is created on each call, seeded apart from the clock so that calls in
        // quick succession differ.
        System.Random randomNumberGenerator = new System.Random(Guid.NewGuid().GetHashCode());

        // ints chooses between an integer from Next and a 0..1 double from NextDouble, which
        // ignores min and max.
        if ( ints == true ) return new Result(randomNumberGenerator.Next(min, max));
        else return new Result(randomNumberGenerator.NextDouble().ToString());
    }
    /// <inheritdoc>
    /// <returns> the product of all values from 1 to the given value.</returns>
    /// <param name="value">The value that gets factorialized.</param>
    /// </inheritdoc>
    public static Result Factorial(int value)
    {
        // Values of 0 or less skip the loop and give 1.
        long res = 1;
        for ( int i = 1; i <= value; i++ )
        {
            // long arithmetic holds every factorial up to 20!.
            res = res * i;
        }
        return new Result(res);
    }
    /// <inheritdoc>
    /// <returns> the number of possible subsets of size r that can be chosen from a set of n elements where order does not matter.</returns>
    /// <param name="n">The amount of elements in the set.</param>
    /// <param name="r">The amount of elements in the subset.</param>
    /// </inheritdoc>
    public static Result Combination(int n, int r) => new Result(Factorial(n).f / (Factorial(r).f * Factorial(n - r).f));
    /// <inheritdoc>
    /// <returns> the number of possible orderings when selecting a subset of size r from a set of n elements where order does matter.</returns>
    /// <param name="n">The amount of elements in the set.</param>
    /// <param name="r">The amount of elements in the subset.</param>
    /// </inheritdoc>
    public static Result Permutation(int n, int r) => new Result(Factorial(n).f / Factorial(n - r).f);
    #endregion
}
