/*
 * Models the partition choice as two shared cases with tag-based equality and hashing. IsByPeriod
 * and IsByUnits test the tag, and every equality overload ends in the typed Equals. Because of
 * that, an instance built elsewhere in the assembly with the same tag is still equal to the shared
 * case.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace Da.Shared
{
    /// <summary>
    /// How the timeline is cut into partitions: one per period between two snapshots (tag 0), or
    /// one per fixed number of timeline units (tag 1).
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class TimelinePartitionScheme : IEquatable<TimelinePartitionScheme>, IStructuralEquatable
    {
        internal readonly int _tag;
        internal static readonly TimelinePartitionScheme _unique_ByPeriod = new TimelinePartitionScheme(0);
        internal static readonly TimelinePartitionScheme _unique_ByUnits = new TimelinePartitionScheme(1);

        internal TimelinePartitionScheme(int tag)
        {
            _tag = tag;
        }

        public static TimelinePartitionScheme ByPeriod => _unique_ByPeriod;
        public bool IsByPeriod => Tag == 0;
        public static TimelinePartitionScheme ByUnits => _unique_ByUnits;
        public bool IsByUnits => Tag == 1;
        public int Tag => _tag;

        public int GetHashCode(IEqualityComparer comp) => _tag;
        /// <summary>
        /// Matches the comparer overload, so ByPeriod hashes to 0 and ByUnits to 1.
        /// </summary>
        public override int GetHashCode() => _tag;
        /// <summary>
        /// The comparer is ignored. Null, or an object of any other type, becomes null through the
        /// as-cast and compares unequal.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as TimelinePartitionScheme);
        /// <summary>
        /// Compares tags rather than references; null is never equal.
        /// </summary>
        public bool Equals(TimelinePartitionScheme obj) => obj != null && _tag == obj._tag;
        public override bool Equals(object obj) => Equals(obj as TimelinePartitionScheme);
    }
}
