using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Primavera;
using UtilFs.Collections;

namespace Da.Types
{
    /// <summary>A calendar slot of a snapshot: the processed calendar (calendar) and calendar version (version) it holds.</summary>
    [Serializable]
    public sealed class SnapshotCalendar : IStructuralEquatable
    {
        internal int calendar;
        internal int version;

        public SnapshotCalendar(int calendar, int version)
        {
            this.calendar = calendar;
            this.version = version;
        }

        public int GetHashCode(IEqualityComparer comp) => calendar * 31 + version;
        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        public bool Equals(object obj, IEqualityComparer comp) => obj is SnapshotCalendar other && calendar == other.calendar && version == other.version;
        public override bool Equals(object obj) => Equals(obj, LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// One snapshot expressed in the unified schedule's ids and minutes: its index (index) and data
    /// date (dataDate); per WBS node whether it exists (wbsNodeExists) and its name id (wbsNodeNames); per calendar slot its
    /// calendar (calendars); per activity whether it exists (activityExists), its calendar slot (activityCalendars), type (activityTypes),
    /// constraint (activityConstraints), original (originalDurations) and remaining (remainingDurations) duration, actual start (actualStarts) and finish
    /// (actualFinishes), int.MaxValue when none, WBS node (activityWbsNodes) and name id (activityNames); the suspended activities
    /// with their suspend and resume dates (suspendResumes, int.MinValue when not resumed); per relationship
    /// whether it exists (relExists) and its lag (relLags).
    /// </summary>
    [Serializable]
    public sealed class ScheduleSnapshot
    {
        internal int index;
        internal int dataDate;
        internal TypedIndexArray<bool> wbsNodeExists;
        internal TypedIndexArray<int> wbsNodeNames;
        internal TypedIndexArray<SnapshotCalendar> calendars;
        internal TypedIndexArray<bool> activityExists;
        internal TypedIndexArray<int> activityCalendars;
        internal TypedIndexArray<ActivityType> activityTypes;
        internal TypedIndexArray<ActivityConstraint> activityConstraints;
        internal TypedIndexArray<int> originalDurations;
        internal TypedIndexArray<int> remainingDurations;
        internal TypedIndexArray<int> actualStarts;
        internal TypedIndexArray<int> actualFinishes;
        internal TypedIndexArray<int> activityWbsNodes;
        internal TypedIndexArray<int> activityNames;
        internal Dictionary<int, (int, int)> suspendResumes;
        internal TypedIndexArray<bool> relExists;
        internal TypedIndexArray<int> relLags;

        public ScheduleSnapshot(int index, int dataDate, TypedIndexArray<bool> wbsNodeExists, TypedIndexArray<int> wbsNodeNames,
            TypedIndexArray<SnapshotCalendar> calendars, TypedIndexArray<bool> activityExists, TypedIndexArray<int> activityCalendars,
            TypedIndexArray<ActivityType> activityTypes, TypedIndexArray<ActivityConstraint> activityConstraints,
            TypedIndexArray<int> originalDurations, TypedIndexArray<int> remainingDurations, TypedIndexArray<int> actualStarts,
            TypedIndexArray<int> actualFinishes, TypedIndexArray<int> activityWbsNodes, TypedIndexArray<int> activityNames,
            Dictionary<int, (int, int)> suspendResumes, TypedIndexArray<bool> relExists, TypedIndexArray<int> relLags)
        {
            this.index = index;
            this.dataDate = dataDate;
            this.wbsNodeExists = wbsNodeExists;
            this.wbsNodeNames = wbsNodeNames;
            this.calendars = calendars;
            this.activityExists = activityExists;
            this.activityCalendars = activityCalendars;
            this.activityTypes = activityTypes;
            this.activityConstraints = activityConstraints;
            this.originalDurations = originalDurations;
            this.remainingDurations = remainingDurations;
            this.actualStarts = actualStarts;
            this.actualFinishes = actualFinishes;
            this.activityWbsNodes = activityWbsNodes;
            this.activityNames = activityNames;
            this.suspendResumes = suspendResumes;
            this.relExists = relExists;
            this.relLags = relLags;
        }
    }
}
