/*
 * Defines the immutable records that the later delay-calculation stages produce. Each record keeps
 * references to the earlier stage records it was built from, together with its own results and the
 * TimeSpan its stage took. Fields are set once by the constructor and read through matching
 * properties. Equality and hashing follow the F# conventions: the comparer overloads compare and
 * hash field by field through the F# HashCompare intrinsics, and GetHashCode without arguments
 * passes the F# generic comparer. CombineHash folds the field hashes together, and FormatRecord
 * supplies the text for ToString. CustomizedDataset declares no equality members of its own.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;
using UtilFs.Collections;
using Da.Shared;
using Primavera.Scheduling.Calendars;

namespace Da
{
    public static partial class DelayCalculation
    {
        /// <summary>
        /// Shared by the GetHashCode(IEqualityComparer) overloads below. Each of them starts from 0
        /// and folds in one field hash per call, so a record's hash is the result of this chain of
        /// calls.
        /// </summary>
        private static int CombineHash(int hash, int valueHash)
        {
            // Mixes one field hash into the running hash; the arithmetic wraps silently on
            // overflow. From hash 0 with valueHash 5 the result is -1640531527 + 5 = -1640531522.
            // The result depends on the order of calls, so field hashes must always be combined in
            // the same order.
            return -1640531527 + (valueHash + ((hash << 6) + (hash >> 2)));
        }

        /// <summary>
        /// T is the calling record's own type, so both the format and the printing are typed to
        /// that record.
        /// </summary>
        private static string FormatRecord<T>(T value)
        {
            // Builds an F# "%+A" format for T and applies it, so ToString shows the record
            // structure instead of the type name.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<T, string>>(
                new PrintfFormat<FSharpFunc<T, string>, Unit, string, string, T>("%+A")).Invoke(value);
        }

        public sealed partial class DiffedDataset : IEquatable<DiffedDataset>, IStructuralEquatable
        {
            /// <summary>
            /// Compares _unified first, through its comparer-aware Equals, then _diffs and _time
            /// through F# generic equality with comp. The &amp;&amp; chain stops at the first
            /// mismatch, and a null _unified throws here.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                return obj is DiffedDataset other
                    && _unified.Equals(other._unified, comp)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, _diffs, other._diffs)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, _time, other._time);
            }

            public bool Equals(DiffedDataset obj)
            {
                // The typed overload uses ER semantics, so NaN equals NaN. The comparer overload
                // above leaves that choice to comp.
                return obj != null
                    && _unified.Equals(obj._unified)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(_diffs, obj._diffs)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(_time, obj._time);
            }

            public override bool Equals(object obj)
            {
                // The pattern test rejects null and other types before the typed overload runs.
                return obj is DiffedDataset other && Equals(other);
            }
        }

        /// <summary>
        /// Result of structure analysis: the diffed and unified records it started from, two arrays
        /// of structure trees, and the time the stage took. Through IStructuralEquatable it joins
        /// F# structural equality, so records with equal field values are equal.
        /// </summary>
        [Serializable]
        public sealed class StructureAnalyzedDataset : IEquatable<StructureAnalyzedDataset>, IStructuralEquatable
        {
            /// <summary>
            /// The fields are internal and not readonly, so code in the same assembly can replace
            /// them after construction. Replacing one after the record has been hashed, or stored
            /// in a hash-based collection, changes its hash code.
            /// </summary>
            internal DiffedDataset _diffed;
            internal UnifiedDataset _unified;
            internal TypedIndexArray<ScheduleStructure.StructureTree> _structures;
            internal TypedIndexArray<ScheduleStructure.StructureTree> _structuresByProject;
            /// <summary>
            /// The first field folded in by GetHashCode(IEqualityComparer).
            /// </summary>
            internal TimeSpan _time;

            public DiffedDataset diffed => _diffed;
            public UnifiedDataset unified => _unified;
            public TypedIndexArray<ScheduleStructure.StructureTree> structures => _structures;
            public TypedIndexArray<ScheduleStructure.StructureTree> structuresByProject => _structuresByProject;
            public TimeSpan time => _time;

            /// <summary>
            /// Stores the references as given; nothing is copied or checked, so the arrays stay
            /// shared with whoever built them.
            /// </summary>
            public StructureAnalyzedDataset(DiffedDataset diffed, UnifiedDataset unified, TypedIndexArray<ScheduleStructure.StructureTree> structures, TypedIndexArray<ScheduleStructure.StructureTree> structuresByProject, TimeSpan time)
            {
                _diffed = diffed;
                _unified = unified;
                _structures = structures;
                _structuresByProject = structuresByProject;
                _time = time;
            }

            public override string ToString()
            {
                return FormatRecord(this);
            }

            public int GetHashCode(IEqualityComparer comp)
            {
                // Starting from a fixed 0 means the result depends only on the field hashes and
                // the order they are folded in.
                int hash = 0;
                // Fields are hashed in reverse declaration order. The set of fields must match the
                // fields compared in Equals, or equal objects could hash differently.
                hash = CombineHash(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, _time));
                hash = CombineHash(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, _structuresByProject));
                hash = CombineHash(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, _structures));
                // _unified and _diffed are dereferenced without a null check, so a dataset built
                // with either one null throws here and in Equals.
                hash = CombineHash(hash, _unified.GetHashCode(comp));
                hash = CombineHash(hash, _diffed.GetHashCode(comp));
                return hash;
            }

            public override int GetHashCode()
            {
                // Uses the F# generic comparer so that plain hashing agrees with structural
                // hashing through IStructuralEquatable.
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                // _time takes part in equality, so two runs with identical results but different
                // durations are never equal. _diffed and _unified are compared here even though
                // _analyzed holds them too.
                return obj is StructureAnalyzedDataset other
                    && _diffed.Equals(other._diffed, comp)
                    && _unified.Equals(other._unified, comp)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, _structures, other._structures)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, _structuresByProject, other._structuresByProject)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, _time, other._time);
            }

            /// <summary>
            /// Checks the same fields in the same order as the comparer overload, but uses the
            /// parameterless Equals on the stage records. A null argument gives false rather than
            /// throwing.
            /// </summary>
            public bool Equals(StructureAnalyzedDataset obj)
            {
                return obj != null
                    && _diffed.Equals(obj._diffed)
                    && _unified.Equals(obj._unified)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(_structures, obj._structures)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(_structuresByProject, obj._structuresByProject)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(_time, obj._time);
            }

            public override bool Equals(object obj)
            {
                return obj is StructureAnalyzedDataset other && Equals(other);
            }
        }

        /// <summary>
        /// Result of customization. It keeps the structure-analysed, diffed and unified records,
        /// the snapshots and per-period structures that inputs are rewound to, and the customized
        /// diffs that simulate runs one by one. It implements neither IEquatable nor
        /// IStructuralEquatable, so Equals and GetHashCode are those inherited from object.
        /// </summary>
        [Serializable]
        public sealed class CustomizedDataset
        {
            internal StructureAnalyzedDataset _analyzed;
            internal DiffedDataset _diffed;
            internal UnifiedDataset _unified;
            /// <summary>
            /// Indexed by period id: rewindScheduleInputs reads entry periodId, and
            /// createScheduleInputs sizes the calendar arrays from entry 0. It must therefore hold
            /// at least one snapshot whenever inputs are built.
            /// </summary>
            internal TypedIndexArray<Types.ScheduleSnapshot> _snapshots;
            /// <summary>
            /// Also indexed by period id. A period's entry supplies the structure index and the
            /// topological activity order that rewound inputs take over.
            /// </summary>
            internal TypedIndexArray<ScheduleStructure.StructureTree> _structuresByProject;
            /// <summary>
            /// simulate maps each entry to one DiffSimulation, keeping the same order, and the
            /// entry count sets each period's share of progress. Each entry carries its own
            /// periodId, which is used for rewinding and for cache keys.
            /// </summary>
            internal TypedIndexArray<Customization.CustomizedDiff> _diffs;
            internal TimeSpan _time;

            public StructureAnalyzedDataset analyzed => _analyzed;
            public DiffedDataset diffed => _diffed;
            public UnifiedDataset unified => _unified;
            public TypedIndexArray<Types.ScheduleSnapshot> snapshots => _snapshots;
            public TypedIndexArray<ScheduleStructure.StructureTree> structuresByProject => _structuresByProject;
            public TypedIndexArray<Customization.CustomizedDiff> diffs => _diffs;
            public TimeSpan time => _time;

            public CustomizedDataset(StructureAnalyzedDataset analyzed, DiffedDataset diffed, UnifiedDataset unified, TypedIndexArray<Types.ScheduleSnapshot> snapshots, TypedIndexArray<ScheduleStructure.StructureTree> structuresByProject, TypedIndexArray<Customization.CustomizedDiff> diffs, TimeSpan time)
            {
                _analyzed = analyzed;
                _diffed = diffed;
                _unified = unified;
                _snapshots = snapshots;
                _structuresByProject = structuresByProject;
                _diffs = diffs;
                _time = time;
            }

            public override string ToString()
            {
                return FormatRecord(this);
            }
        }

        /// <summary>
        /// Result of simulation: one DiffSimulation per customized diff, the parameters they ran
        /// with, the per-activity driving-path flags and the time simulate took, plus every earlier
        /// stage record.
        /// </summary>
        [Serializable]
        public sealed class SimulatedDataset : IEquatable<SimulatedDataset>, IStructuralEquatable
        {
            internal CustomizedDataset _customized;
            internal StructureAnalyzedDataset _analyzed;
            internal DiffedDataset _diffed;
            internal UnifiedDataset _unified;
            /// <summary>
            /// A resimulation with other parameters builds a new record through simulate; it does
            /// not change this field.
            /// </summary>
            internal Simulation.SimulationParameters _simulationParameters;
            /// <summary>
            /// Same order as the customized diffs, so entry k is the simulation of diffs[k];
            /// partition derives one period delay from each entry.
            /// </summary>
            internal TypedIndexArray<Simulation.DiffSimulation> _simulations;
            /// <summary>
            /// Indexed by activity. A true value marks an activity found on at least one driving
            /// path during simulation.
            /// </summary>
            internal TypedIndexArray<bool> _isActInAnyDrivingPath;
            /// <summary>
            /// Measured by simulate from before the first period until this record is constructed,
            /// so it includes the driving-path marking.
            /// </summary>
            internal TimeSpan _time;

            public CustomizedDataset customized => _customized;
            public StructureAnalyzedDataset analyzed => _analyzed;
            public DiffedDataset diffed => _diffed;
            public UnifiedDataset unified => _unified;
            public Simulation.SimulationParameters simulationParameters => _simulationParameters;
            public TypedIndexArray<Simulation.DiffSimulation> simulations => _simulations;
            public TypedIndexArray<bool> isActInAnyDrivingPath => _isActInAnyDrivingPath;
            public TimeSpan time => _time;

            public SimulatedDataset(CustomizedDataset customized, StructureAnalyzedDataset analyzed, DiffedDataset diffed, UnifiedDataset unified, Simulation.SimulationParameters simulationParameters, TypedIndexArray<Simulation.DiffSimulation> simulations, TypedIndexArray<bool> isActInAnyDrivingPath, TimeSpan time)
            {
                _customized = customized;
                _analyzed = analyzed;
                _diffed = diffed;
                _unified = unified;
                _simulationParameters = simulationParameters;
                _simulations = simulations;
                _isActInAnyDrivingPath = isActInAnyDrivingPath;
                _time = time;
            }

            public override string ToString()
            {
                return FormatRecord(this);
            }

            public int GetHashCode(IEqualityComparer comp)
            {
                // Fields are folded in reverse declaration order, ending with _customized.
                // _simulationParameters and the stage records _unified, _diffed and _analyzed are
                // dereferenced, so none of them may be null.
                int hash = 0;
                hash = CombineHash(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, _time));
                hash = CombineHash(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, _isActInAnyDrivingPath));
                hash = CombineHash(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, _simulations));
                hash = CombineHash(hash, _simulationParameters.GetHashCode(comp));
                hash = CombineHash(hash, _unified.GetHashCode(comp));
                hash = CombineHash(hash, _diffed.GetHashCode(comp));
                hash = CombineHash(hash, _analyzed.GetHashCode(comp));
                // CustomizedDataset overrides neither Equals nor GetHashCode, so this hash and the
                // matching equality checks compare it by reference. Two SimulatedDatasets are
                // equal only if they hold the same CustomizedDataset instance.
                hash = CombineHash(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, _customized));
                return hash;
            }

            public override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                // _customized goes through generic equality, which accepts null. The other stage
                // fields are dereferenced directly, so they must be non-null here and in the other
                // argument.
                return obj is SimulatedDataset other
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, _customized, other._customized)
                    && _analyzed.Equals(other._analyzed, comp)
                    && _diffed.Equals(other._diffed, comp)
                    && _unified.Equals(other._unified, comp)
                    && _simulationParameters.Equals(other._simulationParameters, comp)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, _simulations, other._simulations)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, _isActInAnyDrivingPath, other._isActInAnyDrivingPath)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, _time, other._time);
            }

            /// <summary>
            /// Mirrors the comparer overload field for field and in the same order. The first
            /// mismatch ends the chain, and a null argument gives false.
            /// </summary>
            public bool Equals(SimulatedDataset obj)
            {
                return obj != null
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(_customized, obj._customized)
                    && _analyzed.Equals(obj._analyzed)
                    && _diffed.Equals(obj._diffed)
                    && _unified.Equals(obj._unified)
                    && _simulationParameters.Equals(obj._simulationParameters)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(_simulations, obj._simulations)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(_isActInAnyDrivingPath, obj._isActInAnyDrivingPath)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(_time, obj._time);
            }

            public override bool Equals(object obj)
            {
                return obj is SimulatedDataset other && Equals(other);
            }
        }

        [Serializable]
        public sealed partial class PartitionedDataset : IEquatable<PartitionedDataset>, IStructuralEquatable
        {
            /// <summary>
            /// Result of partitioning and the last record of the chain. It keeps every earlier
            /// stage, the timeline it was partitioned over, the aggregated intervals and instants,
            /// each calendar's working intervals, and the time the stage took.
            /// </summary>
            internal SimulatedDataset _simulated;
            internal CustomizedDataset _customized;
            internal StructureAnalyzedDataset _analyzed;
            internal DiffedDataset _diffed;
            internal UnifiedDataset _unified;
            /// <summary>
            /// Built by createTimeline from the unified snapshots' data dates, so it holds one data
            /// date per snapshot.
            /// </summary>
            internal Timeline _timeline;
            /// <summary>
            /// Returned by TimelineAggregation.aggregate, which receives the data dates, one delay
            /// per simulated period, the partition scheme and the timeline unit.
            /// </summary>
            internal TimelineAggregation.TimelineIntervalsAndInstants _timelineIntervalsAndInstants;
            /// <summary>
            /// Each entry is a read-only slice of working intervals for one calendar.
            /// </summary>
            internal TypedIndexArray<ReadOnlyMemory<CalendarWorkingInterval>> _calendarWorkingIntervals;
            /// <summary>
            /// Measured by partition only; each earlier stage keeps its own time.
            /// </summary>
            internal TimeSpan _time;

            public SimulatedDataset simulated => _simulated;
            public CustomizedDataset customized => _customized;
            public StructureAnalyzedDataset analyzed => _analyzed;
            public DiffedDataset diffed => _diffed;
            public UnifiedDataset unified => _unified;
            public Timeline timeline => _timeline;
            public TimelineAggregation.TimelineIntervalsAndInstants timelineIntervalsAndInstants => _timelineIntervalsAndInstants;
            public TypedIndexArray<ReadOnlyMemory<CalendarWorkingInterval>> calendarWorkingIntervals => _calendarWorkingIntervals;
            public TimeSpan time => _time;

            /// <summary>
            /// Stores every reference as given. partition passes the earlier stage records straight
            /// from the simulated dataset, so they are shared rather than copied.
            /// </summary>
            public PartitionedDataset(SimulatedDataset simulated, CustomizedDataset customized, StructureAnalyzedDataset analyzed, DiffedDataset diffed, UnifiedDataset unified, Timeline timeline, TimelineAggregation.TimelineIntervalsAndInstants timelineIntervalsAndInstants, TypedIndexArray<ReadOnlyMemory<CalendarWorkingInterval>> calendarWorkingIntervals, TimeSpan time)
            {
                _simulated = simulated;
                _customized = customized;
                _analyzed = analyzed;
                _diffed = diffed;
                _unified = unified;
                _timeline = timeline;
                _timelineIntervalsAndInstants = timelineIntervalsAndInstants;
                _calendarWorkingIntervals = calendarWorkingIntervals;
                _time = time;
            }
        }
    }
}
