using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Primavera;
using UtilFs.Collections;

namespace Da.Types
{
    /// <summary>A calendar slot of a snapshot: the processed calendar (dms) and calendar version (dmu) it holds.</summary>
    [Serializable]
    public sealed class SnapshotCalendar : IStructuralEquatable
    {
        internal int dms;
        internal int dmu;

        public SnapshotCalendar(int calendar, int version)
        {
            dms = calendar;
            dmu = version;
        }

        public int GetHashCode(IEqualityComparer comp) => dms * 31 + dmu;
        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        public bool Equals(object obj, IEqualityComparer comp) => obj is SnapshotCalendar other && dms == other.dms && dmu == other.dmu;
        public override bool Equals(object obj) => Equals(obj, LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// One snapshot expressed in the unified schedule's ids and minutes: its index (dom) and data
    /// date (dop); per WBS node whether it exists (dor) and its name id (dos); per calendar slot its
    /// calendar (dot); per activity whether it exists (dou), its calendar slot (dov), type (dow),
    /// constraint (dox), original (doy) and remaining (doz) duration, actual start (dpa) and finish
    /// (dpb), int.MaxValue when none, WBS node (dpc) and name id (dpd); the suspended activities
    /// with their suspend and resume dates (dpe, int.MinValue when not resumed); per relationship
    /// whether it exists (dpg) and its lag (dph).
    /// </summary>
    [Serializable]
    public sealed class ScheduleSnapshot
    {
        internal int dom;
        internal int dop;
        internal TypedIndexArray<bool> dor;
        internal TypedIndexArray<int> dos;
        internal TypedIndexArray<SnapshotCalendar> dot;
        internal TypedIndexArray<bool> dou;
        internal TypedIndexArray<int> dov;
        internal TypedIndexArray<ActivityType> dow;
        internal TypedIndexArray<ActivityConstraint> dox;
        internal TypedIndexArray<int> doy;
        internal TypedIndexArray<int> doz;
        internal TypedIndexArray<int> dpa;
        internal TypedIndexArray<int> dpb;
        internal TypedIndexArray<int> dpc;
        internal TypedIndexArray<int> dpd;
        internal Dictionary<int, (int, int)> dpe;
        internal TypedIndexArray<bool> dpg;
        internal TypedIndexArray<int> dph;

        public ScheduleSnapshot(int index, int dataDate, TypedIndexArray<bool> wbsNodeExists, TypedIndexArray<int> wbsNodeNames,
            TypedIndexArray<SnapshotCalendar> calendars, TypedIndexArray<bool> activityExists, TypedIndexArray<int> activityCalendars,
            TypedIndexArray<ActivityType> activityTypes, TypedIndexArray<ActivityConstraint> activityConstraints,
            TypedIndexArray<int> originalDurations, TypedIndexArray<int> remainingDurations, TypedIndexArray<int> actualStarts,
            TypedIndexArray<int> actualFinishes, TypedIndexArray<int> activityWbsNodes, TypedIndexArray<int> activityNames,
            Dictionary<int, (int, int)> suspendResumes, TypedIndexArray<bool> relExists, TypedIndexArray<int> relLags)
        {
            dom = index;
            dop = dataDate;
            dor = wbsNodeExists;
            dos = wbsNodeNames;
            dot = calendars;
            dou = activityExists;
            dov = activityCalendars;
            dow = activityTypes;
            dox = activityConstraints;
            doy = originalDurations;
            doz = remainingDurations;
            dpa = actualStarts;
            dpb = actualFinishes;
            dpc = activityWbsNodes;
            dpd = activityNames;
            dpe = suspendResumes;
            dpg = relExists;
            dph = relLags;
        }
    }
}
