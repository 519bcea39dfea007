using Microsoft.FSharp.Core;
using static Primavera.Scheduling.Engine;

namespace Da.Annotations
{
    /// <summary>
    /// The analysis settings the window lets the user change. The near-critical limit is in hours
    /// here; the analysis takes it in minutes.
    /// </summary>
    public sealed class SimulationSettings
    {
        public SimulationSettings(BackwardPassTarget backwardPassTarget, FSharpValueOption<int> selfSufficientGroup,
            double changeInFocusMagnitude, double nearCriticalMaxHours)
        {
            this.backwardPassTarget = backwardPassTarget;
            this.selfSufficientGroup = selfSufficientGroup;
            this.changeInFocusMagnitude = changeInFocusMagnitude;
            this.nearCriticalMaxHours = nearCriticalMaxHours;
        }

        public BackwardPassTarget backwardPassTarget { get; }
        /// <summary>The id of the group analysed on its own, if one is chosen.</summary>
        public FSharpValueOption<int> selfSufficientGroup { get; }
        public double changeInFocusMagnitude { get; }
        public double nearCriticalMaxHours { get; }
    }
}
