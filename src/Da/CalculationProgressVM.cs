namespace Da
{
    /// <summary>The progress view: the last stage the calculation reported.</summary>
    public sealed class CalculationProgressVM
    {
        internal DelayCalculation.CalculationProgress progress;
    }
}
