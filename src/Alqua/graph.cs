using UnityEngine;
using CalcContext = Alqua.CalculatorContext;

namespace Alqua
{
    /// <summary>
    /// Empty placeholder type.
    /// </summary>
    class Graph
    {

    }
}
