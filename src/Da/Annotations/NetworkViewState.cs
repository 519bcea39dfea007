/*
 * Carries the settings for drawing the network chart, plus its annotation state, as read-only
 * properties that the constructor sets once and that never change afterwards.
 */
namespace Da.Annotations
{
    /// <summary>How the network chart is drawn, and its annotation state.</summary>
    public sealed class NetworkViewState
    {
        /// <summary>
        /// Stores every argument as given, without checks. The two color arrays are kept by
        /// reference, so any later change a caller makes to those arrays shows through the
        /// properties.
        /// </summary>
        public NetworkViewState(int prNetworks, double prNodeBasedPointRadiusPixels, double prNodeBasedHairlineWidth,
            AnnotationState stAnnotationState, string[] stNodeBasedStrokeColors, string[] stNodeBasedFillColors,
            bool stNodeBasedMinScheduleDirection)
        {
            this.prNetworks = prNetworks;
            this.prNodeBasedPointRadiusPixels = prNodeBasedPointRadiusPixels;
            this.prNodeBasedHairlineWidth = prNodeBasedHairlineWidth;
            this.stAnnotationState = stAnnotationState;
            this.stNodeBasedStrokeColors = stNodeBasedStrokeColors;
            this.stNodeBasedFillColors = stNodeBasedFillColors;
            this.stNodeBasedMinScheduleDirection = stNodeBasedMinScheduleDirection;
        }

        /// <summary>The number of networks drawn: one per simulated period.</summary>
        public int prNetworks { get; }
        public double prNodeBasedPointRadiusPixels { get; }
        public double prNodeBasedHairlineWidth { get; }
        public AnnotationState stAnnotationState { get; }
        public string[] stNodeBasedStrokeColors { get; }
        public string[] stNodeBasedFillColors { get; }
        public bool stNodeBasedMinScheduleDirection { get; }
    }
}
