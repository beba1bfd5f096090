/*
 * Pairs two Result coordinates; hasValue is true only when both X and Y report a value.
 */
using UnityEngine;

namespace Alqua
{
    class Punkt
    {
        public Punkt(Result X, Result Y)
        {
            this.X = X;
            this.Y = Y;
        }

        public Result X { get; set; }
        public Result Y { get; set; }

        public bool hasValue()
        {
            if (X.hasValue && Y.hasValue)
                return true;
            else
                return false;
        }
    }
}
