/*
 * Names the Gantt sort keys as three shared instances that differ only by an integer tag.
 */
using System;
using System.Collections;

namespace Da.Shared
{
    /// <summary>The field the Gantt chart sorts its activities by.</summary>
    [Serializable]
    public sealed class ActivitySortField
    {
        /// <summary>
        /// Holds 0 for ActivityId, 1 for RemainingEarlyStart and 2 for RemainingEarlyFinish.
        /// </summary>
        internal readonly int _tag;
        internal static readonly ActivitySortField _unique_ActivityId = new ActivitySortField(0);
        internal static readonly ActivitySortField _unique_RemainingEarlyStart = new ActivitySortField(1);
        internal static readonly ActivitySortField _unique_RemainingEarlyFinish = new ActivitySortField(2);

        internal ActivitySortField(int tag)
        {
            _tag = tag;
        }

        public static ActivitySortField ActivityId => _unique_ActivityId;
        public static ActivitySortField RemainingEarlyStart => _unique_RemainingEarlyStart;
        public static ActivitySortField RemainingEarlyFinish => _unique_RemainingEarlyFinish;

        /// <summary>
        /// The hash is the tag alone, whatever comparer is passed. Equals is not overridden here,
        /// so two instances are equal only when they are the same object.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) => _tag;
    }
}
