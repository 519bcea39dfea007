/*
 * Holds the value types that a schedule simulation produces or takes as input, and gives each one
 * its equality, hashing, ordering and text form. PostprocessedDrivingPathsInterval and CachedGo
 * compare field by field, and CachedGo passes its hash and most of its equality to the helpers
 * hashCachedGo, cachedGoEquals and cachedGoEqualsExceptGoEvents. SimulationParameters orders
 * instances by target first and then by nearCriticalMax. DiffSimulation gathers the full result of
 * a simulation run and keeps identity equality. The small FSharpFunc subclasses are predicates
 * that F# code can call as ordinary functions: one filters events by union case, and two check
 * start and finish jumps against per-activity flags held in a dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Core;

namespace Da
{
    using Customization;
    using static Primavera.Scheduling.Engine;
    using UtilFs.Collections;

    public static partial class Simulation
    {
        public sealed partial class PostprocessedDrivingPathsInterval : IEquatable<PostprocessedDrivingPathsInterval>
        {
            public bool Equals(PostprocessedDrivingPathsInterval obj)
            {
                // A null argument returns false instead of throwing, so calling x.Equals(null) on
                // any instance just gives false.
                if (obj == null)
                {
                    return false;
                }
                // delayFraction and pathsId go through F# ER equality, under which NaN equals NaN and structural
                // values compare by content. The remaining fields use plain ==. Adding a field
                // without adding it here makes unequal intervals compare equal.
                return intervalIndex == obj.intervalIndex
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(delayFraction, obj.delayFraction)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(pathsId, obj.pathsId)
                    && firstEventIndex == obj.firstEventIndex
                    && lastEventIndex == obj.lastEventIndex
                    && withinProgress == obj.withinProgress;
            }

            /// <summary>
            /// The `as` cast yields null for null and for any other type, and both of those return
            /// false. A real interval goes on to the typed overload, so both paths use a single
            /// field list.
            /// </summary>
            public override bool Equals(object obj)
            {
                var other = obj as PostprocessedDrivingPathsInterval;
                return other != null && Equals(other);
            }
        }

        /// <summary>
        /// Every field is internal and none is readonly, so code in the same assembly can reassign
        /// a field after construction. Hashing and equality read the current field values, so an
        /// instance changed while it sits in a hashed collection can no longer be found.
        /// </summary>
        [Serializable]
        public sealed class CachedGo : IEquatable<CachedGo>, IStructuralEquatable
        {
            /// <summary>
            /// The constructor assigns each of these arrays as passed and copies nothing, so the
            /// caller and this instance share the same array objects.
            /// </summary>
            internal SimulationEvent[] _goEvents;
            internal int _goEventsFirstIdx;
            internal TypedIndexArray<int[]> _drivingPaths;
            internal DrivingPathsInterval[] _drivingPathsSequence;
            internal int _currTargetFinish;
            internal int _maxProjectFinish;
            internal DurationConsumptionInterval[] _consumptionIntervals;
            internal OutOfSequenceDurationConsumptionInstant[] _oosConsumptionInstants;
            internal ActivityStartedEvent[] _syntheticActualStarts;
            internal ActivityFinishedEvent[] _syntheticActualFinishes;

            public SimulationEvent[] goEvents => _goEvents;
            public int goEventsFirstIdx => _goEventsFirstIdx;
            public TypedIndexArray<int[]> drivingPaths => _drivingPaths;
            public DrivingPathsInterval[] drivingPathsSequence => _drivingPathsSequence;
            public int currTargetFinish => _currTargetFinish;
            public int maxProjectFinish => _maxProjectFinish;
            public DurationConsumptionInterval[] consumptionIntervals => _consumptionIntervals;
            public OutOfSequenceDurationConsumptionInstant[] oosConsumptionInstants => _oosConsumptionInstants;
            public ActivityStartedEvent[] syntheticActualStarts => _syntheticActualStarts;
            public ActivityFinishedEvent[] syntheticActualFinishes => _syntheticActualFinishes;

            /// <summary>
            /// No argument is checked here, so null arrays or indices that do not fit the arrays
            /// are stored as given.
            /// </summary>
            public CachedGo(SimulationEvent[] goEvents, int goEventsFirstIdx, TypedIndexArray<int[]> drivingPaths,
                DrivingPathsInterval[] drivingPathsSequence, int currTargetFinish, int maxProjectFinish,
                DurationConsumptionInterval[] consumptionIntervals, OutOfSequenceDurationConsumptionInstant[] oosConsumptionInstants,
                ActivityStartedEvent[] syntheticActualStarts, ActivityFinishedEvent[] syntheticActualFinishes)
            {
                _goEvents = goEvents;
                _goEventsFirstIdx = goEventsFirstIdx;
                _drivingPaths = drivingPaths;
                _drivingPathsSequence = drivingPathsSequence;
                _currTargetFinish = currTargetFinish;
                _maxProjectFinish = maxProjectFinish;
                _consumptionIntervals = consumptionIntervals;
                _oosConsumptionInstants = oosConsumptionInstants;
                _syntheticActualStarts = syntheticActualStarts;
                _syntheticActualFinishes = syntheticActualFinishes;
            }

            /// <summary>
            /// The F# printf format "%+A" is built and applied to this instance, which returns F#'s
            /// structured text form of the record with its public properties.
            /// </summary>
            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<CachedGo, string>>(
                    new PrintfFormat<FSharpFunc<CachedGo, string>, Unit, string, string, CachedGo>("%+A")).Invoke(this);
            }

            /// <summary>
            /// The hash is delegated to hashCachedGo with the given comparer. Any field that hashCachedGo reads has
            /// to be compared in Equals as well, so that equal instances hash alike.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                return hashCachedGo(comp, this, null);
            }

            /// <summary>
            /// Uses F#'s GenericEqualityComparer, so the plain hash equals the comparer-based hash
            /// taken under the default F# comparer.
            /// </summary>
            public override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                // An object of any other type, or null, is unequal and needs no comparer call.
                var other = obj as CachedGo;
                if (other == null)
                {
                    return false;
                }
                // goEvents is checked first with the supplied comparer, which compares the array
                // element by element, and the rest is passed to cachedGoEqualsExceptGoEvents. Both sides must be matched by
                // GetHashCode(comp) via hashCachedGo, or hashed collections break.
                return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, _goEvents, other._goEvents)
                    && cachedGoEqualsExceptGoEvents(this, other, comp, null);
            }

            public bool Equals(CachedGo obj)
            {
                // Returns false for null before cachedGoEquals runs, so that helper is only ever
                // called with two non-null instances.
                if (obj == null)
                {
                    return false;
                }
                // The IEquatable path goes through cachedGoEquals and never touches the comparer. It has to
                // stay consistent with the comparer-based overload above.
                return cachedGoEquals(this, obj, null);
            }

            /// <summary>
            /// Non-CachedGo arguments become null through `as` and return false. All other
            /// arguments go to the IEquatable overload.
            /// </summary>
            public override bool Equals(object obj)
            {
                var other = obj as CachedGo;
                return other != null && Equals(other);
            }
        }

        /// <summary>
        /// Instances order by target, with nearCriticalMax only breaking ties. Equality and hashing
        /// both use the same two fields.
        /// </summary>
        [Serializable]
        public sealed class SimulationParameters : IEquatable<SimulationParameters>, IStructuralEquatable,
            IComparable<SimulationParameters>, IComparable, IStructuralComparable
        {
            internal BackwardPassTarget _target;
            internal int _nearCriticalMax;

            public BackwardPassTarget target => _target;
            public int nearCriticalMax => _nearCriticalMax;

            public SimulationParameters(BackwardPassTarget target, int nearCriticalMax)
            {
                _target = target;
                _nearCriticalMax = nearCriticalMax;
            }

            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SimulationParameters, string>>(
                    new PrintfFormat<FSharpFunc<SimulationParameters, string>, Unit, string, string, SimulationParameters>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Uses F#'s GenericComparer, so target is compared the same way it is in the
            /// comparer-taking overload.
            /// </summary>
            public int CompareTo(SimulationParameters obj)
            {
                return CompareTo(obj, LanguagePrimitives.GenericComparer);
            }

            public int CompareTo(object obj)
            {
                // A direct cast is used, so an argument of another type throws
                // InvalidCastException. A null argument casts to null and then returns 1, which
                // puts null before every instance.
                return CompareTo((SimulationParameters)obj);
            }

            public int CompareTo(object obj, IComparer comp)
            {
                // Same cast rule as the overload above: a wrong type throws, and null reaches the
                // private overload and gives 1.
                var other = (SimulationParameters)obj;
                return CompareTo(other, comp);
            }

            private int CompareTo(SimulationParameters other, IComparer comp)
            {
                if (other == null)
                {
                    return 1;
                }
                // target decides first. For example, if targets A and B differ and A.CompareTo(B,
                // comp) returns -1, the result is -1 whatever the nearCriticalMax values are.
                int result = _target.CompareTo(other._target, comp);
                if (result != 0)
                {
                    return result;
                }
                // Only reached when the targets tie. With nearCriticalMax values 5 and 3,
                // int.CompareTo returns a positive value, so the instance with 5 sorts after the
                // one with 3.
                return _nearCriticalMax.CompareTo(other._nearCriticalMax);
            }

            public int GetHashCode(IEqualityComparer comp)
            {
                // The hash starts at 0 and takes nearCriticalMax first, then target. The order
                // changes the hash value but not which instances are equal.
                int hash = 0;
                // With hash 0, both shifted terms are 0, so this step gives -1640531527 +
                // nearCriticalMax. For nearCriticalMax 10 the result is -1640531517. The right
                // shift on int keeps the sign.
                hash = -1640531527 + (_nearCriticalMax + ((hash << 6) + (hash >> 2)));
                // Mixes the previous hash, shifted left by 6 and right by 2, with the hash of
                // target under the same comparer that Equals(object, comp) passes to target.
                hash = -1640531527 + (_target.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                return hash;
            }

            public override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// target is compared with the supplied comparer and nearCriticalMax with ==. This
            /// matches GetHashCode(comp), so two instances equal here hash alike.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                var other = obj as SimulationParameters;
                if (other == null)
                {
                    return false;
                }
                return _target.Equals(other._target, comp) && _nearCriticalMax == other._nearCriticalMax;
            }

            public bool Equals(SimulationParameters obj)
            {
                if (obj == null)
                {
                    return false;
                }
                // This path calls target.Equals without a comparer, so it relies on target's own
                // equality agreeing with its comparer-based form.
                return _target.Equals(obj._target) && _nearCriticalMax == obj._nearCriticalMax;
            }

            public override bool Equals(object obj)
            {
                var other = obj as SimulationParameters;
                return other != null && Equals(other);
            }
        }

        /// <summary>
        /// No Equals or GetHashCode override is declared, so two instances are equal only when they
        /// are the same object, even if every field matches.
        /// </summary>
        [Serializable]
        [ReferenceEquality]
        public sealed class DiffSimulation
        {
            /// <summary>
            /// As in CachedGo, the constructor stores every reference-type field as passed, so the
            /// arrays, the HashSet and the diff are shared with the caller.
            /// </summary>
            internal CustomizedDiff _diff;
            internal SimulationParameters _parameters;
            internal TypedIndexArray<SimulationEvent> _events;
            internal int _firstGoEventIdx;
            internal int _numGoEvents;
            internal ValueTuple<int, ScheduleRevisionBatch>[] _scheduleRevisionEvents;
            internal TypedIndexArray<int[]> _drivingPaths;
            internal DrivingPathsInterval[] _drivingPathsSequence;
            internal PostprocessedDrivingPathsInterval[] _postprocessedDrivingPathsSequence;
            /// <summary>
            /// A HashSet is mutable, so any holder of the allDrivingPathActivities property can add
            /// or remove activity ids, and that change shows in this instance.
            /// </summary>
            internal HashSet<int> _allDrivingPathActivities;
            internal ActivityStartedEvent[] _syntheticActualStarts;
            internal ActivityFinishedEvent[] _syntheticActualFinishes;
            internal int _switchToSDAModeEventIdx;
            internal int _switchToP6ModeEventIdx;
            internal int _initialTargetFinish;
            internal int _targetFinishAfterGo;
            internal int _finalTargetFinish;
            internal int _totalNumRevisions;
            internal int _revisionImpact;
            internal int _maxProjectFinish;
            internal int _maxActivityFloat;
            internal DurationConsumptionInterval[] _consumptionIntervals;
            internal OutOfSequenceDurationConsumptionInstant[] _oosConsumptionInstants;

            public CustomizedDiff diff => _diff;
            public SimulationParameters parameters => _parameters;
            public TypedIndexArray<SimulationEvent> events => _events;
            public int firstGoEventIdx => _firstGoEventIdx;
            public int numGoEvents => _numGoEvents;
            public ValueTuple<int, ScheduleRevisionBatch>[] scheduleRevisionEvents => _scheduleRevisionEvents;
            public TypedIndexArray<int[]> drivingPaths => _drivingPaths;
            public DrivingPathsInterval[] drivingPathsSequence => _drivingPathsSequence;
            public PostprocessedDrivingPathsInterval[] postprocessedDrivingPathsSequence => _postprocessedDrivingPathsSequence;
            public HashSet<int> allDrivingPathActivities => _allDrivingPathActivities;
            public ActivityStartedEvent[] syntheticActualStarts => _syntheticActualStarts;
            public ActivityFinishedEvent[] syntheticActualFinishes => _syntheticActualFinishes;
            public int switchToSDAModeEventIdx => _switchToSDAModeEventIdx;
            public int switchToP6ModeEventIdx => _switchToP6ModeEventIdx;
            public int initialTargetFinish => _initialTargetFinish;
            public int targetFinishAfterGo => _targetFinishAfterGo;
            public int finalTargetFinish => _finalTargetFinish;
            public int totalNumRevisions => _totalNumRevisions;
            public int revisionImpact => _revisionImpact;
            public int maxProjectFinish => _maxProjectFinish;
            public int maxActivityFloat => _maxActivityFloat;
            public DurationConsumptionInterval[] consumptionIntervals => _consumptionIntervals;
            public OutOfSequenceDurationConsumptionInstant[] oosConsumptionInstants => _oosConsumptionInstants;

            /// <summary>
            /// The constructor does not check that the indices and counts fit inside events or that
            /// the arrays agree in length. It only copies the values into the fields.
            /// </summary>
            public DiffSimulation(CustomizedDiff diff, SimulationParameters parameters, TypedIndexArray<SimulationEvent> events,
                int firstGoEventIdx, int numGoEvents, ValueTuple<int, ScheduleRevisionBatch>[] scheduleRevisionEvents,
                TypedIndexArray<int[]> drivingPaths, DrivingPathsInterval[] drivingPathsSequence,
                PostprocessedDrivingPathsInterval[] postprocessedDrivingPathsSequence, HashSet<int> allDrivingPathActivities,
                ActivityStartedEvent[] syntheticActualStarts, ActivityFinishedEvent[] syntheticActualFinishes,
                int switchToSDAModeEventIdx, int switchToP6ModeEventIdx, int initialTargetFinish, int targetFinishAfterGo,
                int finalTargetFinish, int totalNumRevisions, int revisionImpact, int maxProjectFinish, int maxActivityFloat,
                DurationConsumptionInterval[] consumptionIntervals, OutOfSequenceDurationConsumptionInstant[] oosConsumptionInstants)
            {
                _diff = diff;
                _parameters = parameters;
                _events = events;
                _firstGoEventIdx = firstGoEventIdx;
                _numGoEvents = numGoEvents;
                _scheduleRevisionEvents = scheduleRevisionEvents;
                _drivingPaths = drivingPaths;
                _drivingPathsSequence = drivingPathsSequence;
                _postprocessedDrivingPathsSequence = postprocessedDrivingPathsSequence;
                _allDrivingPathActivities = allDrivingPathActivities;
                _syntheticActualStarts = syntheticActualStarts;
                _syntheticActualFinishes = syntheticActualFinishes;
                _switchToSDAModeEventIdx = switchToSDAModeEventIdx;
                _switchToP6ModeEventIdx = switchToP6ModeEventIdx;
                _initialTargetFinish = initialTargetFinish;
                _targetFinishAfterGo = targetFinishAfterGo;
                _finalTargetFinish = finalTargetFinish;
                _totalNumRevisions = totalNumRevisions;
                _revisionImpact = revisionImpact;
                _maxProjectFinish = maxProjectFinish;
                _maxActivityFloat = maxActivityFloat;
                _consumptionIntervals = consumptionIntervals;
                _oosConsumptionInstants = oosConsumptionInstants;
            }

            /// <summary>
            /// Uses the same "%+A" structured formatting as the other records in this class.
            /// </summary>
            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<DiffSimulation, string>>(
                    new PrintfFormat<FSharpFunc<DiffSimulation, string>, Unit, string, string, DiffSimulation>("%+A")).Invoke(this);
            }
        }

        /// <summary>
        /// Subclassing FSharpFunc lets F# code call this as a plain SimulationEvent -&gt; bool
        /// function. It holds no state, so the one shared Instance is reused.
        /// </summary>
        [Serializable]
        internal sealed class GoEventFilter : FSharpFunc<SimulationEvent, bool>
        {
            internal GoEventFilter()
            {
            }

            public override bool Invoke(SimulationEvent evt)
            {
                // The event is dropped when its simulationStep union case tag is 4 or 5, and every other case
                // is kept. Reordering the union cases changes which events pass this filter.
                int tag = evt.simulationStep.Tag;
                // Compares raw tag numbers, not named cases, so the kept set depends on the
                // position of each case in the simulationStep union.
                return tag != 4 && tag != 5;
            }

            /// <summary>
            /// Built once when the class is initialized. Callers use this instance instead of
            /// creating new ones.
            /// </summary>
            internal static readonly GoEventFilter Instance = new GoEventFilter();
        }

        /// <summary>
        /// Captures a dictionary that maps activity id to a pair of flags, isPostponement then
        /// isPartialDriver. It tests whether a StartJump has exactly the flags recorded for its
        /// activity.
        /// </summary>
        [Serializable]
        internal sealed class StartJumpMatches : FSharpFunc<StartJump, bool>
        {
            /// <summary>
            /// The field is public and assignable, and it is read on every call, so replacing or
            /// changing the dictionary changes what later calls return.
            /// </summary>
            public Dictionary<int, ValueTuple<bool, bool>> startJumps1ByActId;

            internal StartJumpMatches(Dictionary<int, ValueTuple<bool, bool>> startJumps1ByActId)
            {
                this.startJumps1ByActId = startJumps1ByActId;
            }

            public override bool Invoke(StartJump jump2)
            {
                // The lookup returns an F# value option. None means the activity id has no entry
                // in the dictionary.
                FSharpValueOption<ValueTuple<bool, bool>> found =
                    UtilFs.General.__neced109b72586d28fcac4bd5<int, ValueTuple<bool, bool>>(startJumps1ByActId, jump2.activityId);
                if (found.IsNone)
                {
                    // A jump whose activity has no recorded flags never matches.
                    return false;
                }
                bool isPostponement = found.Item.Item1;
                bool isPartialDriver = found.Item.Item2;
                // Both flags must be equal. For example, if the dictionary holds {7: (true,
                // false)}, a jump for activity 7 with isPostponement true and isPartialDriver
                // false matches. The same jump with isPartialDriver true does not match, and any
                // jump for activity 8 returns false at the None check.
                return jump2.isPostponement == isPostponement && jump2.isPartialDriver == isPartialDriver;
            }
        }

        /// <summary>
        /// Mirrors StartJumpMatches for FinishJump values, using the same per-activity pair of
        /// isPostponement and isPartialDriver flags and the same lookup.
        /// </summary>
        [Serializable]
        internal sealed class FinishJumpMatches : FSharpFunc<FinishJump, bool>
        {
            public Dictionary<int, ValueTuple<bool, bool>> finishJumps1ByActId;

            internal FinishJumpMatches(Dictionary<int, ValueTuple<bool, bool>> finishJumps1ByActId)
            {
                this.finishJumps1ByActId = finishJumps1ByActId;
            }

            public override bool Invoke(FinishJump jump2)
            {
                FSharpValueOption<ValueTuple<bool, bool>> found =
                    UtilFs.General.__neced109b72586d28fcac4bd5<int, ValueTuple<bool, bool>>(finishJumps1ByActId, jump2.activityId);
                if (found.IsNone)
                {
                    // An activity id with no entry in finishJumps1ByActId gives false.
                    return false;
                }
                bool isPostponement = found.Item.Item1;
                bool isPartialDriver = found.Item.Item2;
                // Matches only when both flags agree. For example, with {3: (false, true)} stored,
                // a finish jump for activity 3 that is not a postponement and is a partial driver
                // returns true.
                return jump2.isPostponement == isPostponement && jump2.isPartialDriver == isPartialDriver;
            }
        }

        [Serializable]
        internal sealed partial class ProgressMatches : FSharpFunc<OutOfSequenceActivityProgress, bool>
        {
            /// <summary>
            /// Maps activity id to a pair made of a short and a bool. Like the jump predicates, the
            /// field is public and assignable.
            /// </summary>
            public Dictionary<int, ValueTuple<short, bool>> progresses1ByActId;

            /// <summary>
            /// The dictionary is stored by reference without copying, so later changes the caller
            /// makes to it are seen by this instance.
            /// </summary>
            internal ProgressMatches(Dictionary<int, ValueTuple<short, bool>> progresses1ByActId)
            {
                this.progresses1ByActId = progresses1ByActId;
            }
        }
    }
}
