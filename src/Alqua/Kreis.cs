/*
 * Fills in eight float properties, with zero marking a value still unknown. CalculateCircle works
 * on and returns the object itself. Each pass first derives r from any known combination, then
 * derives d, u, A, balpha, Aalpha, alpha and x from r, so values found late in a pass feed the
 * next pass. Passes repeat until all eight are non-zero or 51 passes have run. Errors in a pass
 * are logged through ExceptionHandler and the loop goes on.
 */
using UnityEngine;

namespace Alqua
{
    class Kreis
    {
        /// <summary>
        /// Because 0 means unknown, a real value of 0 cannot be told apart from a missing one and
        /// keeps the loop running.
        /// </summary>
        public float r { get; set; }
        public float d { get; set; }
        public float u { get; set; }
        public float A { get; set; }
        public float balpha { get; set; }
        public float Aalpha { get; set; }
        public float alpha { get; set; }
        public float x { get; set; }

        public Kreis CalculateCircle(Kreis cir)
        {
            int counter = 0;

            // The loop ends early only when all eight are non-zero. If the inputs never yield
            // alpha, balpha, Aalpha or x, it runs to the cap. Example: d = 4 and alpha = 90 finish
            // in one pass with r = 2, u = A = 4π, balpha = Aalpha = π and x = π/2.
            while (r == 0 || d == 0 || u == 0 || A == 0 || balpha == 0 || Aalpha == 0 || alpha == 0 || x == 0)
            {
                // counter goes from 1 to 51 before the break, so at most 51 passes run.
                if (counter > 50)
                    break;
                else
                    counter++;

                try
                {
                    //r berechnen
                    if (r == 0)
                    {
                        Debug.Log(u);

                        if (u != 0)
                            r = u / (2 * Mathf.PI);

                        if (d != 0)
                            r = d / 2;

                        if (balpha != 0 && alpha != 0)
                            r = (180 * balpha) / (alpha * Mathf.PI);

                        if (A != 0)
                            r = Mathf.Sqrt(A / Mathf.PI);

                        if (Aalpha != 0 && alpha != 0)
                            r = Mathf.Sqrt((360 * Aalpha) / (alpha * Mathf.PI));

                        if (Aalpha != 0 && balpha != 0)
                            r = 2 * Aalpha / balpha;

                        if (x != 0 && balpha != 0)
                            r = balpha / x;

                        Debug.Log(r);
                    }

                    //d berechnen
                    if (d == 0 && r != 0)
                        d = 2 * r;

                    //u berechnen
                    if (u == 0 && r != 0)
                        u = 2 * Mathf.PI * r;

                    if (u == 0 && d != 0)
                        u = Mathf.PI * r;

                    //A berechnen
                    if (A == 0 && r != 0)
                        A = Mathf.PI * r * r;

                    //balpha
                    if (balpha == 0 && r != 0 && alpha != 0)
                        balpha = (r * (Mathf.PI * alpha)) / 180;

                    if (balpha == 0 && r != 0 && x != 0)
                        balpha = x * r;

                    if (alpha == 0 && Aalpha == 0 && balpha == 0)
                        balpha = 0;

                    //Aalpha
                    if (Aalpha == 0 && balpha != 0 && r != 0)
                        Aalpha = balpha * r / 2;

                    if (Aalpha == 0 && r != 0 && alpha != 0)
                        Aalpha = Mathf.PI * r * r * (alpha / 360);

                    if (alpha == 0 && Aalpha == 0 && balpha == 0)
                        Aalpha = 0;

                    //alpha
                    if (alpha == 0 && balpha != 0 && r != 0)
                        alpha = (180 * balpha) / (r * Mathf.PI);

                    if (alpha == 0 && Aalpha != 0 && r != 0)
                        alpha = (360 * Aalpha) / (Mathf.PI * r * r);

                    if (alpha == 0 && Aalpha == 0 && balpha == 0)
                        alpha = 0;

                    //x
                    if (x == 0 && balpha != 0 && r != 0)
                        x = balpha / r;

                    if (x == 0 && balpha == 0 && r == 0)
                        x = 0;
                }
                catch (System.Exception ex)
                {
                    var exceptionData = new ExceptionData()
                    {
                        exceptionMessage = ex.Message,
                        exceptionStackTrace = ex.StackTrace,
                        infoTitle = "Error while calculating Circle",
                    };

                    ExceptionHandler.ThrowLogError(exceptionData);
                }
            }

            return this;
        }
    }
}
