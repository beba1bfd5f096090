/*
 * Completes a right triangle from whichever sides, angles, height, hypotenuse sections, area and
 * perimeter are already set, treating any field equal to 0 as unknown. The input is first mapped
 * into a frame built around the side named by Hypotenuse: a hypotenuse, two legs, two acute angles
 * and two sections. A bounded loop then applies right-triangle formulas until no frame value is 0
 * or the pass limit is hit. The frame is mapped back into a new Dreieck, and the input object is
 * left unchanged. Angles are in degrees, because every Calculator trigonometric call here leaves
 * the radian flag at its default of false.
 */
using System;
using UnityEngine;
/// <summary>
/// The Dreieck (triangle) class without possible algebraic conditions.
/// </summary>
class Dreieck
{
    #region Variables
    /// <summary>
    /// Angle in degree between side b and c
    /// </summary>
    public float alpha { get; set; }
    /// <summary>
    /// Angle in degree between side c and a
    /// </summary>
    public float beta { get; set; }
    /// <summary>
    /// Angle in degree between side a and b
    /// </summary>
    public float gamma { get; set; }
    /// <summary>
    /// Side Length of the opposite side relative to <paramref name="alpha"/>
    /// </summary>
    public float a { get; set; }
    /// <summary>
    /// Side Length of the opposite side relative to <paramref name="beta"/>
    /// </summary>
    public float b { get; set; }
    /// <summary>
    /// Side Length of the opposite side relative to <paramref name="gamma"/>
    /// </summary>
    public float c { get; set; }
    /// <summary>
    /// Section of hypotenuse caused by height (from a to q)
    /// </summary>
    public float q { get; set; }
    /// <summary>
    /// Section of hypotenuse caused by height (from c to p)
    /// </summary>
    public float p { get; set; }
    /// <summary>
    /// The height perpendiculared to the point of alpha and beta (on c)
    /// </summary>
    public float h { get; set; }
    /// <summary>
    /// Area of this triangle
    /// </summary>
    public float A { get; set; }
    /// <summary>
    /// Circumference of this triangle
    /// </summary>
    public float u { get; set; }
    /// <summary>
    /// The side that is the hypotenuse (opposite the right angle)
    /// </summary>
    public HypotenusenSeite Hypotenuse { get; set; }
    #endregion
    #region Methods
    /// <summary>
    /// Fills in missing Triangle information 
    /// </summary>
    /// <param name="tri"> The Triangle of which the missing information should be calculated</param>
    public Dreieck CalculateRectangulareTriangle(Dreieck tri)
    {
        // Every frame value starts at 0, meaning unknown, so a value the caller really wants as 0
        // can never count as given. The initial 90 for rightAngle is replaced by the switch below.
        float hypotenuse = 0; float firstSection = tri.q; float secondSection = tri.p; float firstRelevantLeg = 0; float secondRelevantLeg = 0; float height = tri.h; float area = tri.A; float circumference = tri.u; float firstUnkownAngle = 0; float secondUnkownAngle = 0; float rightAngle = 90;  // prepare variables
        HypotenusenSeite hyp = tri.Hypotenuse;
        #region rearrange variable into the legs for the hypotenuse
        // Each case picks the legs and angles so that the same formulas work for any hypotenuse.
        // firstUnkownAngle lies next to firstRelevantLeg and opposite secondRelevantLeg, and
        // firstSection is the part of the hypotenuse that firstRelevantLeg projects onto.
        switch ( hyp )
        {
            case HypotenusenSeite.a:
                // Hypotenuse a: b is the leg opposite beta, so it is the second leg, and c is the
                // first.
                hypotenuse = tri.a; firstRelevantLeg = tri.c; secondRelevantLeg = tri.b; firstUnkownAngle = tri.beta; secondUnkownAngle = tri.gamma; rightAngle = tri.alpha;
                break;
            case HypotenusenSeite.b:
                // Hypotenuse b: c is opposite gamma, so it is the second leg, and a is the first.
                hypotenuse = tri.b; firstRelevantLeg = tri.a; secondRelevantLeg = tri.c; firstUnkownAngle = tri.gamma; secondUnkownAngle = tri.alpha; rightAngle = tri.beta;
                break;
            case HypotenusenSeite.c:
                // Hypotenuse c: a is opposite alpha, so a is the second leg, and b is the first
                // leg next to alpha.
                hypotenuse = tri.c; firstRelevantLeg = tri.b; secondRelevantLeg = tri.a; firstUnkownAngle = tri.alpha; secondUnkownAngle = tri.beta; rightAngle = tri.gamma;
                break;
        }
        #endregion
        // Calculate the triangle until every unknown parameter is filled
        int maxIterations = 0;
        // Continues while any of the eleven frame values is still 0. A NaN, for example from the
        // square root of a negative difference, is not equal to 0, so it counts as known and ends
        // the search for that value.
        while ( hypotenuse == 0 || firstSection == 0 || secondSection == 0 || firstRelevantLeg == 0 || secondRelevantLeg == 0 || height == 0 || area == 0 || circumference == 0 || firstUnkownAngle == 0 || secondUnkownAngle == 0 ||
            rightAngle == 0 ) // stop the calculation if no unknowns are left
        {
            // The counter is checked before it is incremented, so at most 51 passes run. Input
            // that cannot fill every value reaches this limit and returns with some fields still
            // 0.
            if ( maxIterations > 50 ) // if too many itterations were used, break
            {
                break;
            }
            else
            {
                maxIterations++; // Increase number of used itterations 
            }
            // Within one pass the rules run in order, and each one can use values found earlier in
            // the same pass. The loop only repeats when a value needs something that is found
            // later, such as a leg found from an angle that the last block fills in.
            try // try to calculate as many unknowns as possible
            {
                #region Calculation
                #region Parameter length without Parameter values
                // Example with hypotenuse c, a = 3 and b = 4: the Pythagorean rule gives 5, and
                // the later rules in the same pass give area 6, perimeter 12, height 2.4, sections
                // 3.2 and 1.8, and angles about 36.87 and 53.13 degrees.
                if ( hypotenuse == 0 && firstRelevantLeg != 0 && secondRelevantLeg != 0 )
                    hypotenuse = Mathf.Sqrt((firstRelevantLeg * firstRelevantLeg) + (secondRelevantLeg * secondRelevantLeg));
                // The second leg is opposite the first angle, so hypotenuse = opposite / sin. The
                // next rule uses the adjacent leg with cos instead.
                if ( hypotenuse == 0 && secondRelevantLeg != 0 && firstUnkownAngle != 0 )
                    hypotenuse = secondRelevantLeg / Calculator.Sin(firstUnkownAngle).f;
                if ( hypotenuse == 0 && firstRelevantLeg != 0 && firstUnkownAngle != 0 )
                    hypotenuse = firstRelevantLeg / Calculator.Cos(firstUnkownAngle).f;
                if ( hypotenuse == 0 && firstRelevantLeg != 0 && secondUnkownAngle != 0 )
                    hypotenuse = firstRelevantLeg / Calculator.Sin(secondUnkownAngle).f;
                if ( hypotenuse == 0 && secondRelevantLeg != 0 && secondUnkownAngle != 0 )
                    hypotenuse = secondRelevantLeg / Calculator.Cos(secondUnkownAngle).f;
                // Uses A = hypotenuse × height / 2, since the height stands on the hypotenuse.
                if ( hypotenuse == 0 && area != 0 && height != 0 )
                    hypotenuse = 2 * area / height;
                if ( hypotenuse == 0 && circumference != 0 && firstRelevantLeg != 0 && secondRelevantLeg != 0 )
                    hypotenuse = circumference - firstRelevantLeg - secondRelevantLeg;
                // Euclid's leg theorem, leg² = hypotenuse × adjacent section.
                if ( hypotenuse == 0 && firstSection != 0 && firstRelevantLeg != 0 )
                    hypotenuse = (firstRelevantLeg * firstRelevantLeg) / firstSection;
                if ( hypotenuse == 0 && secondSection != 0 && secondRelevantLeg != 0 )
                    hypotenuse = (secondRelevantLeg * secondRelevantLeg) / secondSection;

                // The legs are tried from the Pythagorean rule first, then area, then section and
                // height, then the angles, then the perimeter.
                if ( firstRelevantLeg == 0 && hypotenuse != 0 && secondRelevantLeg != 0 )
                    firstRelevantLeg = Mathf.Sqrt((hypotenuse * hypotenuse) - (secondRelevantLeg * secondRelevantLeg));
                if ( firstRelevantLeg == 0 && area != 0 && secondRelevantLeg != 0 )
                    firstRelevantLeg = 2 * area / secondRelevantLeg;
                if ( firstRelevantLeg == 0 && firstSection != 0 && height != 0 )
                    firstRelevantLeg = Mathf.Sqrt((firstSection * firstSection) + (height * height));
                if ( firstRelevantLeg == 0 && hypotenuse != 0 && firstUnkownAngle != 0 )
                    firstRelevantLeg = Calculator.Cos(firstUnkownAngle).f * hypotenuse;
                if ( firstRelevantLeg == 0 && secondRelevantLeg != 0 && firstUnkownAngle != 0 )
                    firstRelevantLeg = secondRelevantLeg / Calculator.Tan(firstUnkownAngle).f;
                if ( firstRelevantLeg == 0 && hypotenuse != 0 && secondUnkownAngle != 0 )
                    firstRelevantLeg = Calculator.Sin(secondUnkownAngle).f * hypotenuse;
                if ( firstRelevantLeg == 0 && secondRelevantLeg != 0 && secondUnkownAngle != 0 )
                    firstRelevantLeg = Calculator.Tan(secondUnkownAngle).f * secondRelevantLeg;
                if ( firstRelevantLeg == 0 && circumference != 0 && hypotenuse != 0 && secondRelevantLeg != 0 )
                    firstRelevantLeg = circumference - hypotenuse - secondRelevantLeg;
                // Inverse of the leg theorem used for the hypotenuse.
                if ( firstRelevantLeg == 0 && hypotenuse != 0 && firstSection != 0 )
                    firstRelevantLeg = Mathf.Sqrt(hypotenuse * firstSection);

                if ( secondRelevantLeg == 0 && hypotenuse != 0 && firstRelevantLeg != 0 )
                    secondRelevantLeg = Mathf.Sqrt((hypotenuse * hypotenuse) - (firstRelevantLeg * firstRelevantLeg));
                if ( secondRelevantLeg == 0 && area != 0 && firstRelevantLeg != 0 )
                    secondRelevantLeg = 2 * area / firstRelevantLeg;
                if ( secondRelevantLeg == 0 && secondSection != 0 && height != 0 )
                    secondRelevantLeg = Mathf.Sqrt((secondSection * secondSection) + (height * height));
                if ( secondRelevantLeg == 0 && hypotenuse != 0 && secondUnkownAngle != 0 )
                    secondRelevantLeg = Calculator.Cos(secondUnkownAngle).f * hypotenuse;
                if ( secondRelevantLeg == 0 && firstRelevantLeg != 0 && secondUnkownAngle != 0 )
                    secondRelevantLeg = firstRelevantLeg / Calculator.Tan(secondUnkownAngle).f;
                if ( secondRelevantLeg == 0 && hypotenuse != 0 && firstUnkownAngle != 0 )
                    secondRelevantLeg = Calculator.Sin(firstUnkownAngle).f * hypotenuse;
                if ( secondRelevantLeg == 0 && firstRelevantLeg != 0 && firstUnkownAngle != 0 )
                    secondRelevantLeg = Calculator.Tan(firstUnkownAngle).f * firstRelevantLeg;
                if ( secondRelevantLeg == 0 && circumference != 0 && hypotenuse != 0 && firstRelevantLeg != 0 )
                    secondRelevantLeg = circumference - hypotenuse - firstRelevantLeg;
                if ( secondRelevantLeg == 0 && hypotenuse != 0 && secondSection != 0 )
                    secondRelevantLeg = Mathf.Sqrt(hypotenuse * secondSection);

                // Tries the height on the hypotenuse first, then half the product of the legs.
                if ( area == 0 && hypotenuse != 0 && height != 0 )
                    area = hypotenuse * height / 2;
                if ( area == 0 && firstRelevantLeg != 0 && secondRelevantLeg != 0 )
                    area = firstRelevantLeg * secondRelevantLeg / 2;

                if ( circumference == 0 && hypotenuse != 0 && firstRelevantLeg != 0 && secondRelevantLeg != 0 )
                    circumference = hypotenuse + firstRelevantLeg + secondRelevantLeg;

                // The height comes from the area, then from a leg and its own section, then from
                // the altitude theorem h² = firstSection × secondSection.
                if ( height == 0 && hypotenuse != 0 && area != 0 )
                    height = 2 * area / hypotenuse;
                if ( height == 0 && secondRelevantLeg != 0 && secondSection != 0 )
                    height = Mathf.Sqrt((secondRelevantLeg * secondRelevantLeg) - (secondSection * secondSection));
                if ( height == 0 && firstRelevantLeg != 0 && firstSection != 0 )
                    height = Mathf.Sqrt((firstRelevantLeg * firstRelevantLeg) - (firstSection * firstSection));
                if ( height == 0 && firstSection != 0 && secondSection != 0 )
                    height = Mathf.Sqrt(firstSection * secondSection);

                // With leg 4 and height 2.4: sqrt(16 − 5.76) = 3.2. The other rules use the
                // remainder of the hypotenuse, the altitude theorem, or leg² / hypotenuse.
                if ( firstSection == 0 && firstRelevantLeg != 0 && height != 0 )
                    firstSection = Mathf.Sqrt((firstRelevantLeg * firstRelevantLeg) - (height * height));
                if ( firstSection == 0 && hypotenuse != 0 && secondSection != 0 )
                    firstSection = hypotenuse - secondSection;
                if ( firstSection == 0 && height != 0 && secondSection != 0 )
                    firstSection = height * height / secondSection;
                if ( firstSection == 0 && firstRelevantLeg != 0 && hypotenuse != 0 )
                    firstSection = firstRelevantLeg * firstRelevantLeg / hypotenuse;

                if ( secondSection == 0 && secondRelevantLeg != 0 && height != 0 )
                    secondSection = Mathf.Sqrt((secondRelevantLeg * secondRelevantLeg) - (height * height));
                if ( secondSection == 0 && hypotenuse != 0 && firstSection != 0 )
                    secondSection = hypotenuse - firstSection;
                if ( secondSection == 0 && height != 0 && firstSection != 0 )
                    secondSection = height * height / firstSection;
                if ( secondSection == 0 && secondRelevantLeg != 0 && hypotenuse != 0 )
                    secondSection = secondRelevantLeg * secondRelevantLeg / hypotenuse;

                #endregion
                #region Parameter value without lengths
                // The two acute angles sum to 90 degrees, so one known angle gives the other
                // before any inverse trigonometry is used.
                if ( firstUnkownAngle == 0 && secondUnkownAngle != 0 )
                    firstUnkownAngle = 90 - secondUnkownAngle;

                // Calculator.Asin, Acos and Atan return degrees here. With legs 4 and 3 and
                // hypotenuse 5: asin(3/5) ≈ 36.87.
                if ( firstUnkownAngle == 0 && secondRelevantLeg != 0 && hypotenuse != 0 )
                    firstUnkownAngle = Calculator.Asin(secondRelevantLeg / hypotenuse).f;
                if ( firstUnkownAngle == 0 && firstRelevantLeg != 0 && hypotenuse != 0 )
                    firstUnkownAngle = Calculator.Acos(firstRelevantLeg / hypotenuse).f;
                if ( firstUnkownAngle == 0 && secondRelevantLeg != 0 && firstRelevantLeg != 0 )
                    firstUnkownAngle = Calculator.Atan(secondRelevantLeg / firstRelevantLeg).f;
                if ( secondUnkownAngle == 0 && firstUnkownAngle != 0 )
                    secondUnkownAngle = 90 - firstUnkownAngle;

                if ( secondUnkownAngle == 0 && firstRelevantLeg != 0 && hypotenuse != 0 )
                    secondUnkownAngle = Calculator.Asin(firstRelevantLeg / hypotenuse).f;
                if ( secondUnkownAngle == 0 && secondRelevantLeg != 0 && hypotenuse != 0 )
                    secondUnkownAngle = Calculator.Acos(secondRelevantLeg / hypotenuse).f;
                if ( secondUnkownAngle == 0 && firstRelevantLeg != 0 && secondRelevantLeg != 0 )
                    secondUnkownAngle = Calculator.Atan(firstRelevantLeg / secondRelevantLeg).f;
                // The angle at the hypotenuse's opposite vertex is always set to 90, whatever the
                // caller passed.
                if ( !(rightAngle == 90) )
                    rightAngle = 90;
                #endregion
                #endregion
            }
            catch ( Exception e ) // Calculation wasn't successfully -> set error log
            {
                // An exception is reported through ExceptionHandler and the loop continues, so
                // later passes still run against the pass limit.
                ExceptionData data = new ExceptionData
                {
                    exceptionMessage = e.Message,
                    exceptionStackTrace = e.StackTrace,
                    infoTitle = "Error while calculating Triangle"
                };
                ExceptionHandler.ThrowLogError(data);
            }

        }
        // Reconvert the right triangle to the triangle the user wanted
        float convAlpha = 0, convBeta = 0, convGamma = 0, convA = 0, convB = 0, convC = 0;
        // This reverses the rearrangement switch exactly, so each side and angle returns to the
        // letter it came from. Area, perimeter, height and the sections are copied unchanged.
        switch ( hyp ) // Reconvert triangle into rearranged triangle
        {
            // Mirrors the Hypotenuse c mapping above: a was the second leg and alpha was the first
            // angle.
            case HypotenusenSeite.c: // c = hypotenuse
                convA = secondRelevantLeg;       // a = second leg
                convB = firstRelevantLeg;        // b = first leg
                convC = hypotenuse;        // set known c
                convAlpha = firstUnkownAngle;    // Originally first unknown angle is alpha
                convBeta = secondUnkownAngle;    // Originally second unknown angel is beta
                convGamma = rightAngle;        // Originally known angle gamma
                break;
            case HypotenusenSeite.b: // b = hypotenuse
                convA = firstRelevantLeg;
                convB = hypotenuse;
                convC = secondRelevantLeg;
                convAlpha = secondUnkownAngle;
                convBeta = rightAngle;
                convGamma = firstUnkownAngle;
                break;
            case HypotenusenSeite.a:
                convA = hypotenuse;
                convB = secondRelevantLeg;
                convC = firstRelevantLeg;
                convAlpha = rightAngle;
                convBeta = firstUnkownAngle;
                convGamma = secondUnkownAngle;
                break;
        }
        // return new triangle
        return new Dreieck
        {
            a = convA,
            b = convB,
            c = convC,
            alpha = convAlpha,
            beta = convBeta,
            gamma = convGamma,
            A = area,
            u = circumference,
            h = height,
            q = firstSection,
            p = secondSection,
            Hypotenuse = hyp
        };
    }

    /// <summary>
    /// Names the side opposite the right angle. Its value selects the frame mapping in both
    /// switches of CalculateRectangulareTriangle.
    /// </summary>
    public enum HypotenusenSeite
    {
        a, b, c
    }
    #endregion
}
