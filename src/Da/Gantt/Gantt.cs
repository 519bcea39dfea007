/*
 * Holds shared static Gantt state: a fixed activity sort-field order, a queue pooling
 * critical-interval lists, a reference-identity visited set and a counter.
 */
using Da.Shared;

using global::System.Collections.Generic;

namespace Da.Gantt;

static class Gantt
{
    #region Constants

    internal static readonly ActivitySortField[] ActivitySortOrder =
    {
        ActivitySortField.ActivityId, ActivitySortField.RemainingEarlyStart, ActivitySortField.RemainingEarlyFinish
    };

    internal static readonly Queue<List<CriticalInterval>> CriticalIntervalListPool = new();
    /// <summary>
    /// Uses reference identity, so distinct objects that compare equal by value are tracked
    /// separately.
    /// </summary>
    internal static readonly HashSet<object> VisitedObjects = new(ReferenceEqualityComparer.Instance);
    internal static int Counter;

    #endregion
}
