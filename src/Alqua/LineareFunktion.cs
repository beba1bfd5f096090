/*
 * Solves y = m·x + n with zero xo = −n/m from whichever of m, n, xo or two points are known, then
 * answers coordinate queries. The five-argument constructor stores its inputs and runs
 * CalculateLineareFunktion at once. With the empty constructor, all properties must be set before
 * calling it.
 */
namespace Alqua
{
    class LineareFunktion
    {
        public Graph graph;
        public Result m { get; set; }

        public Result n { get; set; }

        public Result xo { get; set; }

        public Punkt punkt1 { get; set; }

        public Punkt punkt2 { get; set; }

        public Monotonie monotonie { get; set; }

        public enum Monotonie
        {
            steigend,
            fallend
        }

        public LineareFunktion()
        {

        }

        public LineareFunktion(Result m, Result n, Result xo, Punkt p1, Punkt p2)
        {
            this.m = m;
            this.n = n;
            this.xo = xo;

            this.punkt1 = p1;
            this.punkt2 = p2;

            this.CalculateLineareFunktion();
        }

        public LineareFunktion CalculateLineareFunktion()
        {
            int counter = 0;

            // At most two passes run. The two-point rule comes last, so an xo that depends on
            // those points is only found in pass two. Example: points (1,3) and (3,7) give m = 2
            // and n = 1 in pass one, then xo = −0.5 in pass two.
            while ((!this.m.hasValue || !this.n.hasValue) || !this.xo.hasValue)
            {
                counter++;
                if (counter > 2)
                    break;

                if (n.hasValue && m.hasValue)
                {
                    xo = new Result(-n.d / m.d);
                }

                if (m.hasValue && xo.hasValue && !n.hasValue)
                {
                    n = new Result(-m.d * xo.d);
                }

                if (xo.hasValue && n.hasValue && !m.hasValue)
                {
                    m = new Result(-n.d / xo.d);
                }

                if (punkt1.hasValue() && punkt2.hasValue() && !m.hasValue && !n.hasValue)
                {
                    var diffX = new Result(punkt1.X.d - punkt2.X.d);
                    var diffY = new Result(punkt1.Y.d - punkt2.Y.d);

                    m = new Result(diffY.d / diffX.d);
                    n = new Result(punkt1.Y.d - m.d * punkt1.X.d);
                }
            }

            // A slope of exactly 0 counts as fallend.
            if (m.d > 0)
                monotonie = Monotonie.steigend;
            else
                monotonie = Monotonie.fallend;

            return this;
        }

        /// <summary>
        /// With x true, wert is an x and m·wert + n is returned. With x false, wert is a y and is
        /// solved for x. A wert without a value gives an empty Result.
        /// </summary>
        public Result CalculateKoordinate(Result wert, bool x)
        {
            if (x && wert.hasValue)
            {
                return new Result((m.d * wert.d) + n.d);
            }
            else if (!x && wert.hasValue)
            {
                return new Result((wert.d - n.d) / m.d);
            }
            else
                return new Result();
        }
    }
}
