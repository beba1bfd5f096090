/*
 * Declares an empty class; LineareFunktion keeps one in its graph field.
 */
using UnityEngine;

namespace Alqua
{
    class Graph
    {

    }
}
