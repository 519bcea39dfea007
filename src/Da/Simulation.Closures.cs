using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Da
{
    public static partial class Simulation
    {
        /// <summary>An activity's rank in the structure's as-late-as-possible order.</summary>
        [Serializable]
        internal sealed class AlapRank : FSharpFunc<int, int>
        {
            public ScheduleStructure.StructureTree structure;

            internal AlapRank(ScheduleStructure.StructureTree structure)
            {
                this.structure = structure;
            }

            public override int Invoke(int actId) => structure.alapRanks[actId];
        }

        internal sealed partial class ProgressMatches
        {
            /// <summary>
            /// A progress from the second run matches when the first run has one for the same
            /// activity with the same amount and impact flag.
            /// </summary>
            public override bool Invoke(OutOfSequenceActivityProgress progress2)
            {
                var found = UtilFs.General.__neced109b72586d28fcac4bd5(progresses1ByActId, progress2.activityId);
                return found.IsSome && found.Item.Item1 == progress2.progressAmount && found.Item.Item2 == progress2.hasImpact;
            }
        }

        /// <summary>
        /// An actual from the second run matches when the first run has one for the same activity
        /// with the same forecast, delta and flags.
        /// </summary>
        [Serializable]
        internal sealed class ActualMatches : FSharpFunc<ActualRecovery, bool>
        {
            public Dictionary<int, ValueTuple<int, int, bool, bool, bool>> actuals1ByActId;

            internal ActualMatches(Dictionary<int, ValueTuple<int, int, bool, bool, bool>> actuals1ByActId)
            {
                this.actuals1ByActId = actuals1ByActId;
            }

            public override bool Invoke(ActualRecovery actual2)
            {
                var found = UtilFs.General.__neced109b72586d28fcac4bd5(actuals1ByActId, actual2.activityId);
                return found.IsSome && found.Item.Equals((actual2.forecast, actual2.workingTimeDelta, actual2.isStart, actual2.forcedStart, actual2.hasImpact));
            }
        }

        /// <summary>
        /// Two events are equivalent when they leave the same activity statuses, make the same start
        /// and finish jumps and show the same recovery details. The dictionaries are scratch space
        /// shared by every pair, refilled here from the first event.
        /// </summary>
        [Serializable]
        internal sealed class SimEventsEquivalent : FSharpFunc<Tuple<SimulationEvent, SimulationEvent>, bool>
        {
            public Dictionary<int, ValueTuple<IntervalStatus, Criticality>> actStatuses1ByActId;
            public Dictionary<int, ValueTuple<bool, bool>> actStarts1ByActId;
            public Dictionary<int, ValueTuple<bool, bool>> actFinishes1ByActId;
            public Dictionary<int, ValueTuple<int, int, bool, bool, bool>> actuals1ByActId;
            public Dictionary<int, ValueTuple<short, bool>> progresses1ByActId;

            internal SimEventsEquivalent(Dictionary<int, ValueTuple<IntervalStatus, Criticality>> actStatuses1ByActId,
                Dictionary<int, ValueTuple<bool, bool>> actStarts1ByActId, Dictionary<int, ValueTuple<bool, bool>> actFinishes1ByActId,
                Dictionary<int, ValueTuple<int, int, bool, bool, bool>> actuals1ByActId, Dictionary<int, ValueTuple<short, bool>> progresses1ByActId)
            {
                this.actStatuses1ByActId = actStatuses1ByActId;
                this.actStarts1ByActId = actStarts1ByActId;
                this.actFinishes1ByActId = actFinishes1ByActId;
                this.actuals1ByActId = actuals1ByActId;
                this.progresses1ByActId = progresses1ByActId;
            }

            public override bool Invoke(Tuple<SimulationEvent, SimulationEvent> pair)
            {
                var (simEvent1, simEvent2) = pair;
                if (simEvent1.activityStatuses.Length != simEvent2.activityStatuses.Length
                    || simEvent1.startJumps.Length != simEvent2.startJumps.Length
                    || simEvent1.finishJumps.Length != simEvent2.finishJumps.Length)
                    return false;
                actStatuses1ByActId.Clear();
                foreach (var (actId, status, criticality) in simEvent1.activityStatuses)
                    actStatuses1ByActId.Add(actId, (status, criticality));
                foreach (var (actId, status, criticality) in simEvent2.activityStatuses)
                {
                    if (!actStatuses1ByActId.TryGetValue(actId, out var status1) || !status1.Equals((status, criticality)))
                        return false;
                }
                actStarts1ByActId.Clear();
                foreach (var jump in simEvent1.startJumps)
                    actStarts1ByActId.Add(jump.activityId, (jump.isPostponement, jump.isPartialDriver));
                actFinishes1ByActId.Clear();
                foreach (var jump in simEvent1.finishJumps)
                    actFinishes1ByActId.Add(jump.activityId, (jump.isPostponement, jump.isPartialDriver));
                return ArrayModule.ForAll(new StartJumpMatches(actStarts1ByActId), simEvent2.startJumps)
                    && ArrayModule.ForAll(new FinishJumpMatches(actFinishes1ByActId), simEvent2.finishJumps)
                    && areRecoveryDetailsEquivalent(actuals1ByActId, progresses1ByActId, simEvent2.recoveryDetails, simEvent1.recoveryDetails, null);
            }
        }

        /// <summary>
        /// Chunking predicate: an event joins the chunk of the event before it when it changes no
        /// activity's status from what the map records. The map carries the statuses of every event
        /// seen so far.
        /// </summary>
        [Serializable]
        internal sealed class StatusesUnchanged : FSharpFunc<SimulationEvent, FSharpFunc<SimulationEvent, bool>>
        {
            public Dictionary<int, ValueTuple<IntervalStatus, Criticality>> actStatusesByActId;

            internal StatusesUnchanged(Dictionary<int, ValueTuple<IntervalStatus, Criticality>> actStatusesByActId)
            {
                this.actStatusesByActId = actStatusesByActId;
            }

            public override FSharpFunc<SimulationEvent, bool> Invoke(SimulationEvent previous)
            {
                foreach (var (actId, status, criticality) in previous.activityStatuses)
                    actStatusesByActId[actId] = (status, criticality);
                return FuncConvert.FromFunc<SimulationEvent, bool>(current => current.activityStatuses.All(s =>
                    actStatusesByActId.TryGetValue(s.Item1, out var recorded) && recorded.Equals((s.Item2, s.Item3))));
            }
        }

        /// <summary>
        /// Collapses a chunk into one event: the first event's step and activity, the last event's
        /// target finish and driving paths, the summed impact, each activity's last status and jumps,
        /// and all recovery details.
        /// </summary>
        [Serializable]
        internal sealed class CollapseChunk : OptimizedClosures.FSharpFunc<int, SimulationEvent[], SimulationEvent>
        {
            internal static readonly CollapseChunk Instance = new CollapseChunk();

            public override SimulationEvent Invoke(int chunkIdx, SimulationEvent[] chunk)
            {
                var first = chunk[0];
                var last = chunk[chunk.Length - 1];
                return new SimulationEvent(first.simulationStep, first.activityId, last.targetFinish, chunk.Sum(e => e.impact), last.drivingPathsId,
                    chunk.SelectMany(e => e.activityStatuses).GroupBy(s => s.Item1).Select(g => g.Last()).ToArray(),
                    chunk.SelectMany(e => e.startJumps).GroupBy(j => j.activityId).Select(g => g.Last()).ToArray(),
                    chunk.SelectMany(e => e.finishJumps).GroupBy(j => j.activityId).Select(g => g.Last()).ToArray(),
                    new RecoveryDetails(chunk.SelectMany(e => e.recoveryDetails.oosProgresses).ToArray(), chunk.SelectMany(e => e.recoveryDetails.actualRecoveries).ToArray()));
            }
        }

        /// <summary>Every field but goEvents, through the comparer, as hashCachedGo hashes them.</summary>
        internal static bool cachedGoEqualsExceptGoEvents(CachedGo @this, CachedGo other, System.Collections.IEqualityComparer comp, Unit unitVar)
        {
            return @this._goEventsFirstIdx == other._goEventsFirstIdx
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this._drivingPaths, other._drivingPaths)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this._drivingPathsSequence, other._drivingPathsSequence)
                && @this._currTargetFinish == other._currTargetFinish
                && @this._maxProjectFinish == other._maxProjectFinish
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this._consumptionIntervals, other._consumptionIntervals)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this._oosConsumptionInstants, other._oosConsumptionInstants)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this._syntheticActualStarts, other._syntheticActualStarts)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this._syntheticActualFinishes, other._syntheticActualFinishes);
        }

        /// <summary>All ten fields with F# equivalence-relation equality.</summary>
        internal static bool cachedGoEquals(CachedGo @this, CachedGo other, Unit unitVar)
        {
            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this._goEvents, other._goEvents)
                && cachedGoEqualsExceptGoEvents(@this, other, LanguagePrimitives.GenericEqualityERComparer, null);
        }
    }
}
