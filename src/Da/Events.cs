using System;
using Microsoft.FSharp.Core;
using Primavera;

namespace Da
{
    // The changes found between two consecutive snapshots. Activity, WBS node, relationship and
    // calendar ids are unified ids; dates are minutes from the unified schedule's base date.

    /// <summary>The structure change batch arw, applied against snapshot arv.</summary>
    [Serializable]
    public sealed class StructureChangedEvent
    {
        internal int arv;
        internal ScheduleStructure.StructureChangeBatch arw;

        public StructureChangedEvent(int snapshot, ScheduleStructure.StructureChangeBatch batch)
        {
            arv = snapshot;
            arw = batch;
        }
    }

    /// <summary>
    /// Batches (ary) applied against snapshot arx that the current structure (arz) cannot order;
    /// the replay then switches to structure asa.
    /// </summary>
    [Serializable]
    public sealed class StructureInvertedEvent
    {
        internal int arx;
        internal ScheduleStructure.StructureChangeBatch[] ary;
        internal int arz;
        internal int asa;

        public StructureInvertedEvent(int snapshot, ScheduleStructure.StructureChangeBatch[] batches, int fromStructure, int toStructure)
        {
            arx = snapshot;
            ary = batches;
            arz = fromStructure;
            asa = toStructure;
        }
    }

    /// <summary>Calendar slot asb changes from calendar asc, version asd to calendar ase, version asf.</summary>
    [Serializable]
    public sealed class CalendarEditedEvent
    {
        internal int asb;
        internal int asc;
        internal int asd;
        internal int ase;
        internal int asf;

        public CalendarEditedEvent(int calIndex, int oldCalendar, int oldVersion, int newCalendar, int newVersion)
        {
            asb = calIndex;
            asc = oldCalendar;
            asd = oldVersion;
            ase = newCalendar;
            asf = newVersion;
        }
    }

    [Serializable]
    public sealed class ActivityStartedEvent
    {
        internal int activityId;
        /// <summary>The actual start.</summary>
        internal int i;

        public ActivityStartedEvent(int activityId, int start)
        {
            this.activityId = activityId;
            i = start;
        }
    }

    [Serializable]
    public sealed class ActivityFinishedEvent
    {
        internal int activityId;
        /// <summary>The actual finish.</summary>
        internal int i;

        public ActivityFinishedEvent(int activityId, int finish)
        {
            this.activityId = activityId;
            i = finish;
        }
    }

    [Serializable]
    public sealed class ActivityCalendarReassignedEvent
    {
        internal int ash;
        internal int asi;
        internal int asj;

        public ActivityCalendarReassignedEvent(int activityId, int oldCalendar, int newCalendar)
        {
            ash = activityId;
            asi = oldCalendar;
            asj = newCalendar;
        }
    }

    [Serializable]
    public sealed class ActivityTypeChangedEvent
    {
        internal int ask;
        internal int asl;
        internal ActivityType asm;
        internal ActivityType asn;

        public ActivityTypeChangedEvent(int snapshot, int activityId, ActivityType oldType, ActivityType newType)
        {
            ask = snapshot;
            asl = activityId;
            asm = oldType;
            asn = newType;
        }
    }

    /// <summary>A constraint change, with each constraint also mapped onto minutes (none: type None, date 0).</summary>
    [Serializable]
    public sealed class ConstraintChangedEvent
    {
        internal int aso;
        internal ActivityConstraint asp;
        internal (ConstraintType, int) asq;
        internal ActivityConstraint asr;
        internal (ConstraintType, int) ass;

        public ConstraintChangedEvent(int activityId, ActivityConstraint oldConstraint, (ConstraintType, int) oldMapped, ActivityConstraint newConstraint, (ConstraintType, int) newMapped)
        {
            aso = activityId;
            asp = oldConstraint;
            asq = oldMapped;
            asr = newConstraint;
            ass = newMapped;
        }
    }

    /// <summary>An actual start that changed in a way that is not the activity simply starting in the period.</summary>
    [Serializable]
    public sealed class ActualStartImproperlyChangedEvent
    {
        internal int snapshot;
        internal int activityId;
        internal FSharpValueOption<int> oldDate;
        internal FSharpValueOption<int> newDate;

        public ActualStartImproperlyChangedEvent(int snapshot, int activityId, FSharpValueOption<int> oldDate, FSharpValueOption<int> newDate)
        {
            this.snapshot = snapshot;
            this.activityId = activityId;
            this.oldDate = oldDate;
            this.newDate = newDate;
        }
    }

    [Serializable]
    public sealed class ActualFinishImproperlyChangedEvent
    {
        internal int snapshot;
        internal int activityId;
        internal FSharpValueOption<int> oldDate;
        internal FSharpValueOption<int> newDate;

        public ActualFinishImproperlyChangedEvent(int snapshot, int activityId, FSharpValueOption<int> oldDate, FSharpValueOption<int> newDate)
        {
            this.snapshot = snapshot;
            this.activityId = activityId;
            this.oldDate = oldDate;
            this.newDate = newDate;
        }
    }

    [Serializable]
    public sealed class SuspendResumeChangedEvent
    {
        internal int activityId;
        internal FSharpValueOption<int> oldSuspend;
        internal FSharpValueOption<int> oldResume;
        internal FSharpValueOption<int> newSuspend;
        internal FSharpValueOption<int> newResume;

        public SuspendResumeChangedEvent(int activityId, FSharpValueOption<int> oldSuspend, FSharpValueOption<int> oldResume, FSharpValueOption<int> newSuspend, FSharpValueOption<int> newResume)
        {
            this.activityId = activityId;
            this.oldSuspend = oldSuspend;
            this.oldResume = oldResume;
            this.newSuspend = newSuspend;
            this.newResume = newResume;
        }
    }

    [Serializable]
    public sealed class ActivityWbsNodeChangedEvent
    {
        internal int atl;
        internal int atm;
        internal int atn;

        public ActivityWbsNodeChangedEvent(int activityId, int oldNode, int newNode)
        {
            atl = activityId;
            atm = oldNode;
            atn = newNode;
        }
    }

    [Serializable]
    public sealed class ActivityNameChangedEvent
    {
        internal int ato;
        internal int atp;
        internal int atq;

        public ActivityNameChangedEvent(int activityId, int oldName, int newName)
        {
            ato = activityId;
            atp = oldName;
            atq = newName;
        }
    }

    [Serializable]
    public sealed class LagChangedEvent
    {
        internal int relId;
        internal int predActId;
        internal int succActId;
        internal int oldLag;
        internal int newLag;

        public LagChangedEvent(int relId, int predActId, int succActId, int oldLag, int newLag)
        {
            this.relId = relId;
            this.predActId = predActId;
            this.succActId = succActId;
            this.oldLag = oldLag;
            this.newLag = newLag;
        }
    }

    /// <summary>WBS node atw added (aty true) or removed in snapshot atx.</summary>
    [Serializable]
    public sealed class WbsNodeAddedOrRemovedEvent
    {
        internal int atw;
        internal int atx;
        internal bool aty;

        public WbsNodeAddedOrRemovedEvent(int nodeId, int snapshot, bool added)
        {
            atw = nodeId;
            atx = snapshot;
            aty = added;
        }
    }

    [Serializable]
    public sealed class WbsNodeNameChangedEvent
    {
        internal int atz;
        internal int aua;
        internal int aub;

        public WbsNodeNameChangedEvent(int nodeId, int oldName, int newName)
        {
            atz = nodeId;
            aua = oldName;
            aub = newName;
        }
    }

    /// <summary>The remaining duration of activity atb is forecast anew as atf.</summary>
    [Serializable]
    public sealed class ForecastDurationChangedEvent
    {
        internal int atb;
        internal int atf;

        public ForecastDurationChangedEvent(int activityId, int remainingDuration)
        {
            atb = activityId;
            atf = remainingDuration;
        }
    }

    /// <summary>The original duration of a not-started activity changed; its remaining duration is that of the snapshot.</summary>
    [Serializable]
    public sealed class OriginalDurationChangedEvent
    {
        internal int snapshot;
        internal int activityId;

        public OriginalDurationChangedEvent(int snapshot, int activityId)
        {
            this.snapshot = snapshot;
            this.activityId = activityId;
        }
    }

    /// <summary>The actual dates of an activity were changed after the fact: they become these.</summary>
    [Serializable]
    public sealed class OffForecastEvent
    {
        internal int activityId;
        internal int actualStart;
        internal int actualFinish;

        public OffForecastEvent(int activityId, int actualStart, int actualFinish)
        {
            this.activityId = activityId;
            this.actualStart = actualStart;
            this.actualFinish = actualFinish;
        }
    }

    /// <summary>Everything that differs between two consecutive snapshots (before and after).</summary>
    [Serializable]
    public sealed class DiffedSnapshots
    {
        internal int id;
        internal Types.ScheduleSnapshot before;
        internal Types.ScheduleSnapshot after;
        internal ScheduleStructure.StructureChangeBatch[] structureChanges;
        internal CalendarEditedEvent[] calendarEdits;
        internal ActivityStartedEvent[] starts;
        internal ActivityFinishedEvent[] finishes;
        internal ActivityCalendarReassignedEvent[] calendarReassignments;
        internal ActivityTypeChangedEvent[] typeChanges;
        internal ConstraintChangedEvent[] constraintChanges;
        internal ActualStartImproperlyChangedEvent[] improperStarts;
        internal ActualFinishImproperlyChangedEvent[] improperFinishes;
        internal SuspendResumeChangedEvent[] suspendResumeChanges;
        internal ActivityWbsNodeChangedEvent[] wbsNodeChanges;
        internal ActivityNameChangedEvent[] nameChanges;
        internal LagChangedEvent[] lagChanges;
        internal WbsNodeAddedOrRemovedEvent[] wbsNodesAddedOrRemoved;
        internal WbsNodeNameChangedEvent[] wbsNodeNameChanges;

        public DiffedSnapshots(int id, Types.ScheduleSnapshot before, Types.ScheduleSnapshot after,
            ScheduleStructure.StructureChangeBatch[] structureChanges, CalendarEditedEvent[] calendarEdits,
            ActivityStartedEvent[] starts, ActivityFinishedEvent[] finishes,
            ActivityCalendarReassignedEvent[] calendarReassignments, ActivityTypeChangedEvent[] typeChanges,
            ConstraintChangedEvent[] constraintChanges, ActualStartImproperlyChangedEvent[] improperStarts,
            ActualFinishImproperlyChangedEvent[] improperFinishes, SuspendResumeChangedEvent[] suspendResumeChanges,
            ActivityWbsNodeChangedEvent[] wbsNodeChanges, ActivityNameChangedEvent[] nameChanges, LagChangedEvent[] lagChanges,
            WbsNodeAddedOrRemovedEvent[] wbsNodesAddedOrRemoved, WbsNodeNameChangedEvent[] wbsNodeNameChanges)
        {
            this.id = id;
            this.before = before;
            this.after = after;
            this.structureChanges = structureChanges;
            this.calendarEdits = calendarEdits;
            this.starts = starts;
            this.finishes = finishes;
            this.calendarReassignments = calendarReassignments;
            this.typeChanges = typeChanges;
            this.constraintChanges = constraintChanges;
            this.improperStarts = improperStarts;
            this.improperFinishes = improperFinishes;
            this.suspendResumeChanges = suspendResumeChanges;
            this.wbsNodeChanges = wbsNodeChanges;
            this.nameChanges = nameChanges;
            this.lagChanges = lagChanges;
            this.wbsNodesAddedOrRemoved = wbsNodesAddedOrRemoved;
            this.wbsNodeNameChanges = wbsNodeNameChanges;
        }
    }
}
