namespace Alqua
{
    /// <summary>
    /// Empty placeholder type.
    /// </summary>
    class CalculatorContext
    {

    }
}
