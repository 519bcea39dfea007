using System;

namespace Da.Customization
{
    /// <summary>
    /// One period's diff (dgb, between snapshots dga and dga + 1 of the analysis) with its synthetic
    /// events (dgc) in the order they are replayed.
    /// </summary>
    [Serializable]
    public sealed class CustomizedDiff
    {
        internal int dga;
        internal DiffedSnapshots dgb;
        internal SyntheticEvent[] dgc;

        public CustomizedDiff(int periodId, DiffedSnapshots diff, SyntheticEvent[] events)
        {
            dga = periodId;
            dgb = diff;
            dgc = events;
        }
    }
}
