/*
 * Completes a, b, c, d and e from whichever are known, along with zeros xo1, xo2 and an extreme
 * point. The links used are b = −2·a·d and d = −b/(2·a), with c and e derived from each other
 * through a, d and Calculator.Sq. A missing or zero a is replaced by 1 and the whole calculation
 * reruns. CalculateKoordinate then works from a, b and c.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Alqua
{
    class QuadratischeFunktion
    {
        public Result a { get; set; }
        public Result b { get; set; }
        public Result c { get; set; }
        public Result d { get; set; }
        public Result e { get; set; }

        public Result xo1 { get; set; }
        public Result xo2 { get; set; }

        public Punkt Punkt1 { get; set; }
        public Punkt Punkt2 { get; set; }
        public Punkt Punkt3 { get; set; }

        public Dictionary<Extrema, Punkt> Extrempunkt { get; set; }

        public enum Extrema
        {
            Hochpunkt,
            Tiefpunkt
        }

        public QuadratischeFunktion()
        {

        }

        /// <summary>
        /// The empty constructor sets nothing, so a to e must be assigned before this is called.
        /// </summary>
        public QuadratischeFunktion CalculateQuadratischeFunktion()
        {
            int counter = 0;
            Extrempunkt = new Dictionary<Extrema, Punkt>();

            // At most two passes run. Values found late in pass one, such as d from a and b, feed
            // the earlier rules in pass two. Example: a = 1 and b = −4 give d = 2.
            while (!a.hasValue || !b.hasValue || !c.hasValue || !this.d.hasValue || !this.e.hasValue)
            {
                counter++;
                if (counter > 2)
                    break;

                if (a.hasValue && d.hasValue && !b.hasValue)
                    b = new Result(-2 * a.d * d.d);

                if (a.hasValue && d.hasValue && e.hasValue && !c.hasValue)
                    c = new Result(a.d * Calculator.Sq(d.f).d + e.d);

                if (a.hasValue && b.hasValue && !d.hasValue)
                    d = new Result(-b.d / (2 * a.d));

                if (a.hasValue && c.hasValue && d.hasValue && !e.hasValue)
                    e = new Result(c.d - a.d * Calculator.Sq(d.f).d);

                // Zeros are set only when −e/a is not negative: e ≤ 0 with a > 0 here, and e ≥ 0
                // with a < 0 below.
                if (e.hasValue && e.d <= 0 && a.hasValue && a.d > 0 && d.hasValue)
                {
                    xo1 = new Result(Calculator.Sqrt(-e.f / a.f).d + d.d);
                    xo2 = new Result(-Calculator.Sqrt(-e.f / a.f).d + d.d);
                }

                if (e.hasValue && e.d >= 0 && a.hasValue && a.d < 0 && d.hasValue)
                {
                    xo1 = new Result(Calculator.Sqrt(-e.f / a.f).d + d.d);
                    xo2 = new Result(-Calculator.Sqrt(-e.f / a.f).d + d.d);
                }

                // Set by key, so the second pass replaces the entry of the first.
                if (e.hasValue && d.hasValue && a.d > 0)
                    Extrempunkt[Extrema.Tiefpunkt] = new Punkt(new Result(-d.d), e);

                if (e.hasValue && d.hasValue && a.d < 0)
                    Extrempunkt[Extrema.Hochpunkt] = new Punkt(new Result(-d.d), e);
            }

            // The recursive call starts with a = 1, so it cannot recurse again. It also replaces
            // Extrempunkt with a fresh dictionary.
            if (!a.hasValue || a.d == 0)
            {
                a = new Result(1);
                CalculateQuadratischeFunktion();
            }

            return this;
        }

        /// <summary>
        /// With x true, returns a·Sq(wert) + b·wert + c and an empty second Result. With x false,
        /// returns −b/(2a) minus and plus the Sqrt of the radicand, each passed to Calculator.Round
        /// with 3.
        /// </summary>
        public (Result, Result) CalculateKoordinate(Result wert, bool x)
        {
            if (x && wert.hasValue)
            {
                return (new Result((a.d * Calculator.Sq(wert.f).d) + (b.d * wert.d) + c.d), new Result());
            }
            else if (!x && wert.hasValue)
            {
                Result scheitelX = new Result(-b.d / (2 * a.d));
                Result radikand = new Result(Calculator.Sq(b.f / (2 * a.f)).d + (wert.d / a.d - c.d / a.d));
                Result wurzel = Calculator.Sqrt(radikand.f);
                return (Calculator.Round(scheitelX.f - wurzel.f, 3), Calculator.Round(scheitelX.f + wurzel.f, 3));
            }
            else
                return (new Result(), new Result());
        }
    }
}
