/*
 * Plain serializable records, each describing one kind of change found between two consecutive
 * schedule snapshots. DiffedSnapshots bundles the before and after snapshots with one array per
 * change kind. Every class is sealed and holds only internal fields, set once by a constructor
 * that copies its arguments without checking or transforming them. Code in the same assembly reads
 * those fields directly. Events about one activity, relationship or WBS node carry its id, and
 * several also carry a snapshot number telling which snapshot their data refers to.
 */
using System;
using Microsoft.FSharp.Core;
using Primavera;

namespace Da
{
    // The changes found between two consecutive snapshots. Activity, WBS node, relationship and
    // calendar ids are unified ids; dates are minutes from the unified schedule's base date.

    /// <summary>The structure change batch, applied against the snapshot.</summary>
    [Serializable]
    public sealed class StructureChangedEvent
    {
        /// <summary>
        /// Kept as a number rather than a reference to a Types.ScheduleSnapshot, so serializing the
        /// event does not carry any snapshot data along with it.
        /// </summary>
        internal int snapshot;
        internal ScheduleStructure.StructureChangeBatch batch;

        /// <summary>
        /// Stores both values exactly as given; a null batch is accepted and kept as null.
        /// </summary>
        public StructureChangedEvent(int snapshot, ScheduleStructure.StructureChangeBatch batch)
        {
            this.snapshot = snapshot;
            this.batch = batch;
        }
    }

    /// <summary>
    /// Batches applied against the snapshot that the current structure (fromStructure) cannot order;
    /// the replay then switches to structure toStructure.
    /// </summary>
    [Serializable]
    public sealed class StructureInvertedEvent
    {
        internal int snapshot;
        /// <summary>
        /// The array reference is kept as passed, not copied, so any later write by the caller to
        /// its elements shows through in this event.
        /// </summary>
        internal ScheduleStructure.StructureChangeBatch[] batches;
        /// <summary>
        /// fromStructure and toStructure are plain int identifiers, and nothing here checks that
        /// they differ.
        /// </summary>
        internal int fromStructure;
        internal int toStructure;

        public StructureInvertedEvent(int snapshot, ScheduleStructure.StructureChangeBatch[] batches, int fromStructure, int toStructure)
        {
            this.snapshot = snapshot;
            this.batches = batches;
            this.fromStructure = fromStructure;
            this.toStructure = toStructure;
        }
    }

    /// <summary>Calendar slot calIndex changes from calendar oldCalendar, version oldVersion to calendar newCalendar, version newVersion.</summary>
    [Serializable]
    public sealed class CalendarEditedEvent
    {
        /// <summary>
        /// calIndex names the slot, while the calendar and version pairs describe both sides. For
        /// example, calendar 4 going from version 1 to version 2 has equal oldCalendar and
        /// newCalendar and differing versions.
        /// </summary>
        internal int calIndex;
        internal int oldCalendar;
        internal int oldVersion;
        internal int newCalendar;
        internal int newVersion;

        public CalendarEditedEvent(int calIndex, int oldCalendar, int oldVersion, int newCalendar, int newVersion)
        {
            this.calIndex = calIndex;
            this.oldCalendar = oldCalendar;
            this.oldVersion = oldVersion;
            this.newCalendar = newCalendar;
            this.newVersion = newVersion;
        }
    }

    /// <summary>
    /// Records an activity starting, with its actual start in date;
    /// ActualStartImproperlyChangedEvent covers every other change of an actual start.
    /// </summary>
    [Serializable]
    public sealed class ActivityStartedEvent
    {
        internal int activityId;
        /// <summary>The actual start.</summary>
        internal int date;

        /// <summary>
        /// The parameter is named start but lands in the field date, which is the name readers use.
        /// </summary>
        public ActivityStartedEvent(int activityId, int start)
        {
            this.activityId = activityId;
            date = start;
        }
    }

    /// <summary>
    /// Records an activity finishing, with its actual finish in date; other changes of an actual
    /// finish go to ActualFinishImproperlyChangedEvent.
    /// </summary>
    [Serializable]
    public sealed class ActivityFinishedEvent
    {
        internal int activityId;
        /// <summary>The actual finish.</summary>
        internal int date;

        /// <summary>
        /// Stores finish in date, mirroring ActivityStartedEvent.
        /// </summary>
        public ActivityFinishedEvent(int activityId, int finish)
        {
            this.activityId = activityId;
            date = finish;
        }
    }

    /// <summary>
    /// Records an activity moving from one calendar id to another; keeping both ids lets the change
    /// be read in either direction.
    /// </summary>
    [Serializable]
    public sealed class ActivityCalendarReassignedEvent
    {
        internal int activityId;
        internal int oldCalendar;
        internal int newCalendar;

        public ActivityCalendarReassignedEvent(int activityId, int oldCalendar, int newCalendar)
        {
            this.activityId = activityId;
            this.oldCalendar = oldCalendar;
            this.newCalendar = newCalendar;
        }
    }

    /// <summary>
    /// Records an activity's type change in the given snapshot, keeping both the old and the new
    /// ActivityType.
    /// </summary>
    [Serializable]
    public sealed class ActivityTypeChangedEvent
    {
        internal int snapshot;
        internal int activityId;
        internal ActivityType oldType;
        internal ActivityType newType;

        public ActivityTypeChangedEvent(int snapshot, int activityId, ActivityType oldType, ActivityType newType)
        {
            this.snapshot = snapshot;
            this.activityId = activityId;
            this.oldType = oldType;
            this.newType = newType;
        }
    }

    /// <summary>A constraint change, with each constraint also mapped onto minutes (none: type None, date 0).</summary>
    [Serializable]
    public sealed class ConstraintChangedEvent
    {
        internal int activityId;
        /// <summary>
        /// The raw constraints are kept beside their mapped forms, so a reader can use either
        /// without mapping again.
        /// </summary>
        internal ActivityConstraint oldConstraint;
        /// <summary>
        /// The mapped form pairs a ConstraintType with a date in minutes. As a value tuple it is
        /// stored by value, so later changes to the caller's variable do not reach it.
        /// </summary>
        internal (ConstraintType, int) oldMapped;
        internal ActivityConstraint newConstraint;
        internal (ConstraintType, int) newMapped;

        public ConstraintChangedEvent(int activityId, ActivityConstraint oldConstraint, (ConstraintType, int) oldMapped, ActivityConstraint newConstraint, (ConstraintType, int) newMapped)
        {
            this.activityId = activityId;
            this.oldConstraint = oldConstraint;
            this.oldMapped = oldMapped;
            this.newConstraint = newConstraint;
            this.newMapped = newMapped;
        }
    }

    /// <summary>An actual start that changed in a way that is not the activity simply starting in the period.</summary>
    [Serializable]
    public sealed class ActualStartImproperlyChangedEvent
    {
        internal int snapshot;
        internal int activityId;
        /// <summary>
        /// ValueNone on either side means that snapshot held no actual start. For example,
        /// ValueSome 1440 to ValueSome 2880 is an actual start moved 1440 minutes later, and
        /// ValueSome 1440 to ValueNone is one that was cleared.
        /// </summary>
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

    /// <summary>
    /// Records an actual finish changed other than by the activity finishing in the period; oldDate
    /// and newDate follow the same ValueNone reading as for starts.
    /// </summary>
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

    /// <summary>
    /// Records a change to an activity's suspend and resume dates. Each of the four values is
    /// optional on its own, so a suspend can be present with no resume.
    /// </summary>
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

    /// <summary>
    /// Records an activity moving between WBS nodes, both given as unified node ids.
    /// </summary>
    [Serializable]
    public sealed class ActivityWbsNodeChangedEvent
    {
        internal int activityId;
        internal int oldNode;
        internal int newNode;

        public ActivityWbsNodeChangedEvent(int activityId, int oldNode, int newNode)
        {
            this.activityId = activityId;
            this.oldNode = oldNode;
            this.newNode = newNode;
        }
    }

    /// <summary>
    /// Records an activity rename; the names are carried as int values, not strings.
    /// </summary>
    [Serializable]
    public sealed class ActivityNameChangedEvent
    {
        internal int activityId;
        internal int oldName;
        internal int newName;

        public ActivityNameChangedEvent(int activityId, int oldName, int newName)
        {
            this.activityId = activityId;
            this.oldName = oldName;
            this.newName = newName;
        }
    }

    /// <summary>
    /// Records a changed lag on relationship relId, together with its predecessor and successor
    /// activity ids, so both ends are known from the event alone.
    /// </summary>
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

    /// <summary>WBS node nodeId added (added true) or removed in the snapshot.</summary>
    [Serializable]
    public sealed class WbsNodeAddedOrRemovedEvent
    {
        internal int nodeId;
        internal int snapshot;
        /// <summary>
        /// True for an addition and false for a removal; one class covers both, so readers must
        /// branch on this flag.
        /// </summary>
        internal bool added;

        public WbsNodeAddedOrRemovedEvent(int nodeId, int snapshot, bool added)
        {
            this.nodeId = nodeId;
            this.snapshot = snapshot;
            this.added = added;
        }
    }

    /// <summary>
    /// Records a WBS node rename; as with activities, the names are int values.
    /// </summary>
    [Serializable]
    public sealed class WbsNodeNameChangedEvent
    {
        internal int nodeId;
        internal int oldName;
        internal int newName;

        public WbsNodeNameChangedEvent(int nodeId, int oldName, int newName)
        {
            this.nodeId = nodeId;
            this.oldName = oldName;
            this.newName = newName;
        }
    }

    /// <summary>The remaining duration of activity activityId is forecast anew as remainingDuration.</summary>
    [Serializable]
    public sealed class ForecastDurationChangedEvent
    {
        internal int activityId;
        /// <summary>
        /// Only the new remaining duration is kept; the event holds no previous value.
        /// </summary>
        internal int remainingDuration;

        public ForecastDurationChangedEvent(int activityId, int remainingDuration)
        {
            this.activityId = activityId;
            this.remainingDuration = remainingDuration;
        }
    }

    /// <summary>The original duration of a not-started activity changed; its remaining duration is that of the snapshot.</summary>
    [Serializable]
    public sealed class OriginalDurationChangedEvent
    {
        /// <summary>
        /// Only the snapshot's number is stored, so handling this event needs access to that
        /// snapshot's data to find the duration.
        /// </summary>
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
        /// <summary>
        /// Both actual dates are plain ints rather than options, so this event always carries a
        /// start and a finish.
        /// </summary>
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
        /// <summary>
        /// id identifies this pair; before and after are the two snapshot objects themselves, held
        /// by reference.
        /// </summary>
        internal int id;
        internal Types.ScheduleSnapshot before;
        internal Types.ScheduleSnapshot after;
        /// <summary>
        /// Structure changes are held as bare batches rather than as StructureChangedEvent objects.
        /// </summary>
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
            // Every array keeps the same reference the caller passed, and none is checked. A later
            // write by the caller to any array is visible through this object, and a null array
            // stays null.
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
