/*
 * Immutable holders for the results of each stage of a delay calculation: why snapshots failed to
 * load, the loaded per-project data, the unified schedule with its snapshots, and the diffs built
 * from that. DiffedDataset embeds a whole UnifiedDataset, so a diffed result carries the unified
 * data it came from. Each holder only stores what its constructor receives and exposes it through
 * read-only properties. Every shown holder gets field-by-field structural equality and hashing
 * through the F# core equality helpers, and text output through F# "%+A" formatting.
 */
namespace Da;

using Types;
using Primavera;
using Primavera.Scheduling.Calendars;
using System;
using UtilFs.Collections;

public static partial class DelayCalculation {

    /// <summary>A union of possible error that can occur before a calcuation result can 
    /// be produced.</summary>
    public abstract partial class LoadFailure : IEquatable<LoadFailure>, System.Collections.IStructuralEquatable {
        public partial class UsesUnsupportedFeatures : LoadFailure {
            /// <summary>
            /// Returns the feature statistics from the XER parser that caused this failure; the
            /// getter just hands back the stored value.
            /// </summary>
            public Primavera.XerParser.AdvancedScheduleFeatureStats Item { get { return this.item; } }
        }

        /// <summary>
        /// Failure case for a schedule whose activities form a cycle; Item holds the activities
        /// involved, as an array.
        /// </summary>
        [Serializable]
        public class HasCycle : LoadFailure {
            internal readonly Activity[] item;

            /// <summary>
            /// The constructor is internal, so only this assembly can create the case; the array
            /// reference is stored without copying, so later changes to that array show through
            /// Item.
            /// </summary>
            internal HasCycle(Activity[] item) { this.item = item; }

            public Activity[] Item { get { return this.item; } }
        }

        /// <summary>
        /// Both proxy classes declare no members here.
        /// </summary>
        internal sealed class ParseErrorDebugTypeProxy { }

        internal sealed class UsesUnsupportedFeaturesDebugTypeProxy { }
    }

    /// <summary>A data structure holding the load failures found for each snapshot.</summary>
    [Serializable]
    public sealed class LoadFailureInfo : IEquatable<LoadFailureInfo>, System.Collections.IStructuralEquatable {
        /// <summary>
        /// One tuple per reported problem, pairing the snapshot that was to be loaded with its
        /// failure; nothing here removes duplicates or rejects an empty array.
        /// </summary>
        internal Tuple<SnapshotToLoad, LoadFailure>[] _problemsByProject;

        public Tuple<SnapshotToLoad, LoadFailure>[] problemsByProject { get { return this._problemsByProject; } }

        /// <summary>
        /// Stores the array reference as given; null is not rejected.
        /// </summary>
        public LoadFailureInfo(Tuple<SnapshotToLoad, LoadFailure>[] problemsByProject) {
            this._problemsByProject = problemsByProject;
        }

        /// <summary>
        /// Builds the text through F# sprintf with "%+A", the structured format that also prints
        /// field names, rather than through any custom layout.
        /// </summary>
        public override string ToString() {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<LoadFailureInfo, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<LoadFailureInfo, string>, global::Microsoft.FSharp.Core.Unit, string, string, LoadFailureInfo>("%+A")).Invoke(this);
        }

        /// <summary>
        /// The hash is built from the single array field, hashed element by element with the given
        /// comparer; starting from 0, the shift term adds nothing, so a field hash of 10 gives
        /// -1640531527 + 10 = -1640531517.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp) {
            if ((this != null)) {
                int hash = 0;
                hash = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Tuple<SnapshotToLoad, LoadFailure>[]>(comp, this._problemsByProject)) + (((hash << 6) + (hash >> 2))));
                return hash;
            }
            else {
                return 0;
            }
        }
        /// <summary>
        /// Uses the F# generic equality comparer as the default, so callers without a comparer get
        /// the same structural hash as GetHashCode(comp).
        /// </summary>
        public sealed override int GetHashCode() {
            return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Compares the two arrays structurally with the supplied comparer, element by element, so
        /// separate arrays holding equal tuples count as equal; any object that is not a
        /// LoadFailureInfo gives false.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
            if ((this != null)) {
                LoadFailureInfo other = obj as LoadFailureInfo;
                if ((other != null)) {
                    return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Tuple<SnapshotToLoad, LoadFailure>[]>(comp, this._problemsByProject, other._problemsByProject);
                }
                else {
                    return false;
                }
            }
            else {
                return (obj == null);
            }
        }

        /// <summary>
        /// Uses the F# equivalence-relation form of generic equality, which needs no comparer; a
        /// null argument gives false.
        /// </summary>
        public bool Equals(LoadFailureInfo obj) {
            if ((this != null)) {
                if ((obj != null)) {
                    return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Tuple<SnapshotToLoad, LoadFailure>[]>(this._problemsByProject, obj._problemsByProject);
                }
                else {
                    return false;
                }
            }
            else {
                return (obj == null);
            }
        }
        /// <summary>
        /// The "as" cast turns null and objects of other types into false before the typed Equals
        /// overload is reached.
        /// </summary>
        public sealed override bool Equals(object obj) {
            LoadFailureInfo other = obj as LoadFailureInfo;
            if ((other != null)) {
                return Equals(other);
            }
            else {
                return false;
            }
        }
    }
    
    /// <summary>Data structure containing result of loading project data into a de-facto
    /// dataset (data that was validated, i.e. checked for validity, ex. no cycles).</summary>
    [Serializable]
    public sealed class LoadedDataset : IEquatable<LoadedDataset>, System.Collections.IStructuralEquatable {
        /// <summary>
        /// All six fields are set once in the constructor and never reassigned in the shown code;
        /// each takes part in both hashing and equality.
        /// </summary>
        internal TypedIndexArray<ProjectInfoSDA> _projectInfos;
        internal TypedIndexArray<Primavera.Schedule> _schedules;
        internal TypedIndexArray<Guid> _snapshotIds;
        internal DateTime _baseDate;
        /// <summary>
        /// May be null: hashing counts a null string as 0, and string.Equals treats two nulls as
        /// equal.
        /// </summary>
        internal string _datasetIdForCalloutPersistence;
        internal TimeSpan _time;

        public TypedIndexArray<ProjectInfoSDA> projectInfos { get { return this._projectInfos; } }
        public TypedIndexArray<Primavera.Schedule> schedules { get { return this._schedules; } }
        public TypedIndexArray<Guid> snapshotIds { get { return this._snapshotIds; } }
        public DateTime baseDate { get { return this._baseDate; } }
        public string datasetIdForCalloutPersistence { get { return this._datasetIdForCalloutPersistence; } }
        public TimeSpan time { get { return this._time; } }

        /// <summary>
        /// Stores every argument unchanged and validates none of them.
        /// </summary>
        public LoadedDataset(TypedIndexArray<ProjectInfoSDA> projectInfos, TypedIndexArray<Primavera.Schedule> schedules, TypedIndexArray<Guid> snapshotIds, DateTime baseDate, string datasetIdForCalloutPersistence, TimeSpan time) {
            this._projectInfos = projectInfos;
            this._schedules = schedules;
            this._snapshotIds = snapshotIds;
            this._baseDate = baseDate;
            this._datasetIdForCalloutPersistence = datasetIdForCalloutPersistence;
            this._time = time;
        }
        public override string ToString() {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<LoadedDataset, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<LoadedDataset, string>, global::Microsoft.FSharp.Core.Unit, string, string, LoadedDataset>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Folds the fields in from _time to _projectInfos, the reverse of declaration order; each
        /// step adds the constant, the field hash and (previous &lt;&lt; 6) + (previous &gt;&gt;
        /// 2), wrapping on overflow in the default unchecked context. For example, if the _time
        /// step gives 8, the next step adds 512 + 2 = 514. Because each step mixes in the previous
        /// result, changing the order would change every hash value.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp) {
            if ((this != null)) {
                int hash = 0;
                hash = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.TimeSpan>(comp, this._time)) + (((hash << 6) + (hash >> 2))));
                // The string is hashed with its own GetHashCode, not with comp, so a custom
                // comparer has no effect on this field.
                hash = ((-1640531527 + ((this._datasetIdForCalloutPersistence == null) ? 0 : this._datasetIdForCalloutPersistence.GetHashCode())) + (((hash << 6) + (hash >> 2))));
                hash = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.DateTime>(comp, this._baseDate)) + (((hash << 6) + (hash >> 2))));
                hash = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<UtilFs.Collections.TypedIndexArray<global::System.Guid>>(comp, this._snapshotIds)) + (((hash << 6) + (hash >> 2))));
                hash = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<UtilFs.Collections.TypedIndexArray<global::Primavera.Schedule>>(comp, this._schedules)) + (((hash << 6) + (hash >> 2))));
                hash = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<UtilFs.Collections.TypedIndexArray<ProjectInfoSDA>>(comp, this._projectInfos)) + (((hash << 6) + (hash >> 2))));
                return hash;
            }
            else {
                return 0;
            }
        }
        public sealed override int GetHashCode() {
            return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks the fields in declaration order and returns false at the first mismatch; the
        /// three typed index arrays go through the supplied comparer, while the date and string use
        /// their own equality.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
            if ((this != null)) {
                LoadedDataset other = obj as LoadedDataset;
                if ((other != null)) {
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<UtilFs.Collections.TypedIndexArray<ProjectInfoSDA>>(comp, this._projectInfos, other._projectInfos)) {
                        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<UtilFs.Collections.TypedIndexArray<global::Primavera.Schedule>>(comp, this._schedules, other._schedules)) {
                            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<UtilFs.Collections.TypedIndexArray<global::System.Guid>>(comp, this._snapshotIds, other._snapshotIds)) {
                                // DateTime.Equals compares ticks only, so two values that differ
                                // only in Kind count as equal.
                                if (global::System.DateTime.Equals(this._baseDate, other._baseDate)) {
                                    // string.Equals here is ordinal and case-sensitive.
                                    if (string.Equals(this._datasetIdForCalloutPersistence, other._datasetIdForCalloutPersistence)) {
                                        return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.TimeSpan>(comp, this._time, other._time);
                                    }
                                    else {
                                        return false;
                                    }
                                }
                                else {
                                    return false;
                                }
                            }
                            else {
                                return false;
                            }
                        }
                        else {
                            return false;
                        }
                    }
                    else {
                        return false;
                    }
                }
                else {
                    return false;
                }
            }
            else {
                return (obj == null);
            }
        }

        /// <summary>
        /// Same field order and early exit as the comparer overload, but the arrays and _time use
        /// F# equivalence-relation equality instead of a passed comparer.
        /// </summary>
        public bool Equals(LoadedDataset obj) {
            if ((this != null)) {
                if ((obj != null)) {
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<UtilFs.Collections.TypedIndexArray<ProjectInfoSDA>>(this._projectInfos, obj._projectInfos)) {
                        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<UtilFs.Collections.TypedIndexArray<global::Primavera.Schedule>>(this._schedules, obj._schedules)) {
                            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<UtilFs.Collections.TypedIndexArray<global::System.Guid>>(this._snapshotIds, obj._snapshotIds)) {
                                if (global::System.DateTime.Equals(this._baseDate, obj._baseDate)) {
                                    if (string.Equals(this._datasetIdForCalloutPersistence, obj._datasetIdForCalloutPersistence)) {
                                        return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.TimeSpan>(this._time, obj._time);
                                    }
                                    else {
                                        return false;
                                    }
                                }
                                else {
                                    return false;
                                }
                            }
                            else {
                                return false;
                            }
                        }
                        else {
                            return false;
                        }
                    }
                    else {
                        return false;
                    }
                }
                else {
                    return false;
                }
            }
            else {
                return (obj == null);
            }
        }
        /// <summary>
        /// Null and other types give false; only a LoadedDataset reaches the typed overload.
        /// </summary>
        public sealed override bool Equals(object obj) {
            LoadedDataset other = obj as LoadedDataset;
            if ((other != null)) {
                return Equals(other);
            }
            else {
                return false;
            }
        }

    }

    /// <summary>Data structure contain result of converting schedule data from loading step to the unified schedule.</summary>
    [Serializable]
    public sealed class UnifiedDataset : IEquatable<UnifiedDataset>, System.Collections.IStructuralEquatable {
        /// <summary>
        /// The schedule is typed over ProcessedCalendar. _activityIdMappings holds one inner int
        /// array per outer slot, and all four fields take part in equality and hashing.
        /// </summary>
        internal UnifiedSchedule<ProcessedCalendar> _schedule;
        internal TypedIndexArray<ScheduleSnapshot> _snapshots;
        internal TypedIndexArray<TypedIndexArray<int>> _activityIdMappings;
        internal TimeSpan _time;

        public UnifiedSchedule<ProcessedCalendar> schedule { get { return this._schedule; } }
        public TypedIndexArray<ScheduleSnapshot> snapshots { get { return this._snapshots; } }
        public TypedIndexArray<TypedIndexArray<int>> activityIdMappings { get { return this._activityIdMappings; } }
        public TimeSpan time { get { return this._time; } }

        /// <summary>
        /// Stores every argument unchanged; none is checked for null or for matching lengths.
        /// </summary>
        public UnifiedDataset(UnifiedSchedule<ProcessedCalendar> schedule, TypedIndexArray<ScheduleSnapshot> snapshots, TypedIndexArray<TypedIndexArray<int>> activityIdMappings, TimeSpan time) {
            this._schedule = schedule;
            this._snapshots = snapshots;
            this._activityIdMappings = activityIdMappings;
            this._time = time;
        }
        public override string ToString() {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<UnifiedDataset, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<UnifiedDataset, string>, global::Microsoft.FSharp.Core.Unit, string, string, UnifiedDataset>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Same fold as the other holders: _time first and _schedule last, with the schedule hashed
        /// by its own GetHashCode(comp).
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp) {
            if ((this != null)) {
                int hash = 0;
                hash = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.TimeSpan>(comp, this._time)) + (((hash << 6) + (hash >> 2))));
                hash = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<UtilFs.Collections.TypedIndexArray<UtilFs.Collections.TypedIndexArray<int>>>(comp, this._activityIdMappings)) + (((hash << 6) + (hash >> 2))));
                hash = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<UtilFs.Collections.TypedIndexArray<Types.ScheduleSnapshot>>(comp, this._snapshots)) + (((hash << 6) + (hash >> 2))));
                // The call is made directly on _schedule, so hashing needs a non-null schedule; a
                // null one throws NullReferenceException.
                hash = ((-1640531527 + this._schedule.GetHashCode(comp)) + (((hash << 6) + (hash >> 2))));
                return hash;
            }
            else {
                return 0;
            }
        }
        public sealed override int GetHashCode() {
            return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// The schedule is compared first through its own comparer-taking Equals, so the cheaper
        /// array comparisons run only after the schedules match.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
            if ((this != null)) {
                UnifiedDataset other = obj as UnifiedDataset;
                if ((other != null)) {
                    UnifiedSchedule<ProcessedCalendar> left = this._schedule;
                    UnifiedSchedule<ProcessedCalendar> right = other._schedule;
                    if (left.Equals(right, comp)) {
                        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<UtilFs.Collections.TypedIndexArray<Types.ScheduleSnapshot>>(comp, this._snapshots, other._snapshots)) {
                            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<UtilFs.Collections.TypedIndexArray<UtilFs.Collections.TypedIndexArray<int>>>(comp, this._activityIdMappings, other._activityIdMappings)) {
                                return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.TimeSpan>(comp, this._time, other._time);
                            }
                            else {
                                return false;
                            }
                        }
                        else {
                            return false;
                        }
                    }
                    else {
                        return false;
                    }
                }
                else {
                    return false;
                }
            }
            else {
                return (obj == null);
            }
        }

        public bool Equals(UnifiedDataset obj) {
            if ((this != null)) {
                if ((obj != null)) {
                    // Calls Equals directly on this schedule, so a null _schedule on this side
                    // throws instead of returning false.
                    if (this._schedule.Equals(obj._schedule)) {
                        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<UtilFs.Collections.TypedIndexArray<Types.ScheduleSnapshot>>(this._snapshots, obj._snapshots)) {
                            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<UtilFs.Collections.TypedIndexArray<UtilFs.Collections.TypedIndexArray<int>>>(this._activityIdMappings, obj._activityIdMappings)) {
                                return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.TimeSpan>(this._time, obj._time);
                            }
                            else {
                                return false;
                            }
                        }
                        else {
                            return false;
                        }
                    }
                    else {
                        return false;
                    }
                }
                else {
                    return false;
                }
            }
            else {
                return (obj == null);
            }
        }
        /// <summary>
        /// Null and other types give false; only a UnifiedDataset reaches the typed overload.
        /// </summary>
        public sealed override bool Equals(object obj) {
            UnifiedDataset other = obj as UnifiedDataset;
            if ((other != null)) {
                return Equals(other);
            }
            else {
                return false;
            }
        }

    }

    /// <summary>Data structure containing result of diffing the unified schedule.</summary>
    [Serializable]
    public sealed partial class DiffedDataset : IEquatable<DiffedDataset>, System.Collections.IStructuralEquatable {
        /// <summary>
        /// Keeps the whole unified dataset next to the diffs, so a DiffedDataset's equality and
        /// hash depend on the unified schedule and its snapshots as well.
        /// </summary>
        internal UnifiedDataset _unified;
        internal TypedIndexArray<DiffedSnapshots> _diffs;
        internal TimeSpan _time;

        public UnifiedDataset unified { get { return this._unified; } }
        public TypedIndexArray<DiffedSnapshots> diffs { get { return this._diffs; } }
        public TimeSpan time { get { return this._time; } }

        /// <summary>
        /// Stores the arguments unchanged; _unified must be non-null for GetHashCode(comp) below to
        /// succeed.
        /// </summary>
        public DiffedDataset(UnifiedDataset unified, TypedIndexArray<DiffedSnapshots> diffs, TimeSpan time) {
            this._unified = unified;
            this._diffs = diffs;
            this._time = time;
        }

        /// <summary>
        /// Formatting "%+A" walks into the nested UnifiedDataset too, so the output includes the
        /// whole unified schedule.
        /// </summary>
        public override string ToString() {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<DiffedDataset, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<DiffedDataset, string>, global::Microsoft.FSharp.Core.Unit, string, string, DiffedDataset>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Hashes _time, then _diffs, then the nested dataset through
        /// UnifiedDataset.GetHashCode(comp), which itself hashes its schedule; a change anywhere in
        /// that chain changes this hash.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp) {
            if ((this != null)) {
                int hash = 0;
                hash = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.TimeSpan>(comp, this._time)) + (((hash << 6) + (hash >> 2))));
                hash = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<UtilFs.Collections.TypedIndexArray<DiffedSnapshots>>(comp, this._diffs)) + (((hash << 6) + (hash >> 2))));
                hash = ((-1640531527 + this._unified.GetHashCode(comp)) + (((hash << 6) + (hash >> 2))));
                return hash;
            }
            else {
                return 0;
            }
        }
        /// <summary>
        /// Uses the F# generic equality comparer as the default, so callers without a comparer get
        /// the same hash as GetHashCode(comp).
        /// </summary>
        public sealed override int GetHashCode() {
            return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }
    }
}
