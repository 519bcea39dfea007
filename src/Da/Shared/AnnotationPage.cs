using System;

namespace Da.Shared
{
    /// <summary>The delay annotations of one simulated period.</summary>
    [Serializable]
    public sealed class AnnotationPage
    {
        public AnnotationPage(int period)
        {
            this.period = period;
        }

        public int period { get; }
    }
}
