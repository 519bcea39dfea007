using System;

namespace Da.Customization
{
    /// <summary>
    /// One period's diff (snapshotsDiff, between snapshots periodId and periodId + 1 of the analysis) with its synthetic
    /// events (events) in the order they are replayed.
    /// </summary>
    [Serializable]
    public sealed class CustomizedDiff
    {
        internal int periodId;
        internal DiffedSnapshots snapshotsDiff;
        internal SyntheticEvent[] events;

        public CustomizedDiff(int periodId, DiffedSnapshots diff, SyntheticEvent[] events)
        {
            this.periodId = periodId;
            snapshotsDiff = diff;
            this.events = events;
        }
    }
}
