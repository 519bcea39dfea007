using System;
using System.Collections;
using System.Linq;
using Microsoft.FSharp.Core;

namespace Da
{
    public static class TimelineAggregation
    {
        /// <summary>
        /// The partitions of the timeline, each (start, finish, delay of the target finish within
        /// it), and the instants of the timeline (the snapshots' data dates).
        /// </summary>
        [Serializable]
        public sealed class TimelineIntervalsAndInstants : IEquatable<TimelineIntervalsAndInstants>, IStructuralEquatable
        {
            internal (int start, int finish, int delay)[] intervals;
            internal int[] instants;

            public TimelineIntervalsAndInstants((int start, int finish, int delay)[] intervals, int[] instants)
            {
                this.intervals = intervals;
                this.instants = instants;
            }

            public int GetHashCode(IEqualityComparer comp)
            {
                int num = 0;
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, instants) + ((num << 6) + (num >> 2)));
                return -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, intervals) + ((num << 6) + (num >> 2)));
            }

            public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

            public bool Equals(object obj, IEqualityComparer comp) => obj is TimelineIntervalsAndInstants other
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, intervals, other.intervals)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, instants, other.instants);

            public bool Equals(TimelineIntervalsAndInstants obj) => Equals(obj, LanguagePrimitives.GenericEqualityERComparer);

            public override bool Equals(object obj) => Equals(obj as TimelineIntervalsAndInstants);
        }

        /// <summary>
        /// Cuts the span of the data dates into partitions: one per period under ByPeriod, one per
        /// unitsPerPartition timeline units under ByUnits, or a single one when not partitioned.
        /// A period's delay counts in the partition its later data date falls in.
        /// </summary>
        internal static TimelineIntervalsAndInstants aggregate(int[] dataDates, int[] periodDelays, Shared.TimelinePartitionScheme scheme,
            bool partitioned, int unitsPerPartition, int unitMinutes)
        {
            var first = dataDates[0];
            var last = dataDates[dataDates.Length - 1];
            int[] bounds;
            if (!partitioned)
                bounds = new[] { first, last };
            else if (scheme.IsByPeriod)
                bounds = dataDates;
            else
            {
                var step = Math.Max(1, unitsPerPartition) * unitMinutes;
                var count = Math.Max(1, (last - first + step - 1) / step);
                bounds = Enumerable.Range(0, count + 1).Select(i => first + i * step).ToArray();
            }
            var intervals = new (int start, int finish, int delay)[Math.Max(1, bounds.Length - 1)];
            for (var i = 0; i < intervals.Length; i++)
                intervals[i] = (bounds[i], bounds[Math.Min(i + 1, bounds.Length - 1)], 0);
            for (var p = 0; p < periodDelays.Length; p++)
            {
                var i = 0;
                while (i < intervals.Length - 1 && dataDates[p + 1] > intervals[i].finish)
                    i++;
                intervals[i].delay += periodDelays[p];
            }
            return new TimelineIntervalsAndInstants(intervals, dataDates);
        }
    }
}
