// Stand-in for the schedule library's scheduling inputs and outputs (the library is not served by
// any registry). Own code, written from the program's callers.
using System;
using System.Collections.Generic;
using Primavera.Scheduling.Calendars;
using UtilFs.Collections;

namespace Primavera.Scheduling
{
    public enum ActivityStatus
    {
        TaskNotStarted = 0,
        TaskInProgress = 1,
        TaskCompleted = 2
    }

    /// <summary>
    /// One activity's scheduling inputs. Dates are working minutes; int.MaxValue means no actual
    /// date. The predecessors of the activity are the numPreds entries of
    /// ScheduleInputs.predecessors that start at the offset held in the upper bits of
    /// predsOffset_activityType; the low three bits hold the ActivityType.
    /// </summary>
    public sealed class ActivityInputs
    {
        public int id;
        public bool exists;
        public int calendarId;
        public int predsOffset_activityType;
        public int numPreds;
        public int remainingDuration;
        public int actualStart;
        public int actualFinish;
        public ConstraintType constraintType;
        public int constraintDate;
    }

    /// <summary>One predecessor relationship; the lag is in working minutes.</summary>
    public sealed class PredecessorInputs
    {
        public bool exists;
        public int predId;
        public RelationshipType type;
        public int lag;
    }

    /// <summary>
    /// Everything the engine schedules from, kept mutable so that a replay can change it in place.
    /// topoSortedActivityIds and topoSortedAlapActivityIds must both be topological orders of the
    /// activities under the existing relationships.
    /// </summary>
    public sealed class ScheduleInputs<TCalendar>
    {
        public int dataDate;
        public TypedIndexArray<ActivityInputs> activities;
        public TypedIndexArray<PredecessorInputs> predecessors;
        public TypedIndexArray<ProcessedCalendar> calendars;
        public TypedIndexArray<TCalendar> calendarVersions;
        public int structure;
        public int[] topoSortedActivityIds;
        public List<int> topoSortedAlapActivityIds;
        public TypedIndexArray<int> activityWbsNodes;
        public TypedIndexArray<int> activityNames;
        public TypedIndexArray<bool> wbsNodeExists;
        public TypedIndexArray<int> wbsNodeNames;
    }

    /// <summary>Scratch space of the engine, sized for one network.</summary>
    public sealed class EngineBuffers
    {
        public EngineBuffers(int numActivities)
        {
            starts = new int[numActivities];
            finishes = new int[numActivities];
        }

        internal readonly int[] starts;
        internal readonly int[] finishes;
    }

    /// <summary>Early dates of the remaining work; an activity that does not exist has int.MinValue.</summary>
    public sealed class ForwardPassOutput
    {
        public ForwardPassOutput(int numActivities)
        {
            actStatuses = new TypedIndexArray<ActivityStatus>(new ActivityStatus[numActivities]);
            actRemEarlyStarts = new TypedIndexArray<int>(new int[numActivities]);
            actRemEarlyFinishes = new TypedIndexArray<int>(new int[numActivities]);
        }

        public TypedIndexArray<ActivityStatus> actStatuses { get; }
        public TypedIndexArray<int> actRemEarlyStarts { get; }
        public TypedIndexArray<int> actRemEarlyFinishes { get; }
        public int projectFinish { get; internal set; }
    }

    /// <summary>Late dates towards the backward-pass target; int.MaxValue where it is not reached.</summary>
    public sealed class BackwardPassOutput
    {
        public BackwardPassOutput(int numActivities)
        {
            actRemLateStarts = new TypedIndexArray<int>(new int[numActivities]);
            actRemLateFinishes = new TypedIndexArray<int>(new int[numActivities]);
            actStartIsWeaklyCritical = new TypedIndexArray<bool>(new bool[numActivities]);
            actFinishIsWeaklyCritical = new TypedIndexArray<bool>(new bool[numActivities]);
        }

        public TypedIndexArray<int> actRemLateStarts { get; }
        public TypedIndexArray<int> actRemLateFinishes { get; }
        public TypedIndexArray<bool> actStartIsWeaklyCritical { get; }
        public TypedIndexArray<bool> actFinishIsWeaklyCritical { get; }
    }
}
