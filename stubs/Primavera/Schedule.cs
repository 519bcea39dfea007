// Stand-in for the schedule library "Primavera" (not served by any registry): the schedule model
// that the XER reader fills. Own code, written from the program's callers.
using System;
using System.Collections;
using Microsoft.FSharp.Core;
using UtilFs.Collections;

namespace Primavera
{
    public enum RelationshipType
    {
        FinishToStart = 0,
        StartToStart = 1,
        FinishToFinish = 2,
        StartToFinish = 3
    }

    /// <summary>Fits in three bits: the scheduler packs it beside the predecessor offset.</summary>
    public enum ActivityType
    {
        TaskDependent = 0,
        ResourceDependent = 1,
        LevelOfEffort = 2,
        StartMilestone = 3,
        FinishMilestone = 4,
        WbsSummary = 5
    }

    public enum ConstraintType
    {
        None = 0,
        StartOnOrAfter = 1,
        StartOnOrBefore = 2,
        FinishOnOrAfter = 3,
        FinishOnOrBefore = 4
    }

    /// <summary>An activity's primary constraint. Structural equality: type and date.</summary>
    [Serializable]
    public sealed class ActivityConstraint : IEquatable<ActivityConstraint>, IStructuralEquatable
    {
        public ActivityConstraint(ConstraintType type, FSharpValueOption<DateTime> date)
        {
            Type = type;
            Date = date;
        }

        public ConstraintType Type { get; }
        public FSharpValueOption<DateTime> Date { get; }

        public int GetHashCode(IEqualityComparer comp) => ((int)Type * 397) ^ Date.GetHashCode();
        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as ActivityConstraint);
        public bool Equals(ActivityConstraint obj) => obj != null && Type == obj.Type && Date.Equals(obj.Date);
        public override bool Equals(object obj) => Equals(obj as ActivityConstraint);
    }

    /// <summary>A WBS node. Id and ParentNodeId are indexes into the schedule's WbsNodes.</summary>
    [Serializable]
    public sealed class WbsNode
    {
        public WbsNode(int id, FSharpValueOption<int> parentNodeId, string shortCode, string name)
        {
            Id = id;
            ParentNodeId = parentNodeId;
            ShortCode = shortCode;
            Name = name;
        }

        public int Id { get; }
        /// <summary>ValueNone for the project's root node.</summary>
        public FSharpValueOption<int> ParentNodeId { get; }
        public string ShortCode { get; }
        public string Name { get; }
    }

    [Serializable]
    public sealed class Calendar
    {
        public Calendar(int id, string name, string data)
        {
            Id = id;
            Name = name;
            Data = data;
        }

        public int Id { get; }
        public string Name { get; }
        /// <summary>The calendar's definition as the file holds it; two versions differ when it differs.</summary>
        public string Data { get; }
    }

    /// <summary>
    /// An activity. Id, WbsNodeId and CalendarId are indexes into the schedule's arrays; durations
    /// are in minutes.
    /// </summary>
    [Serializable]
    public sealed class Activity
    {
        public Activity(int id, string code, string name, int wbsNodeId, int calendarId, ActivityType type,
            int originalDuration, int remainingDuration, FSharpValueOption<DateTime> actualStart,
            FSharpValueOption<DateTime> actualFinish, ActivityConstraint constraint,
            FSharpValueOption<DateTime> suspendDate, FSharpValueOption<DateTime> resumeDate)
        {
            Id = id;
            Code = code;
            Name = name;
            WbsNodeId = wbsNodeId;
            CalendarId = calendarId;
            Type = type;
            OriginalDuration = originalDuration;
            RemainingDuration = remainingDuration;
            ActualStart = actualStart;
            ActualFinish = actualFinish;
            Constraint = constraint;
            SuspendDate = suspendDate;
            ResumeDate = resumeDate;
        }

        public int Id { get; }
        public string Code { get; }
        public string Name { get; }
        public int WbsNodeId { get; }
        public int CalendarId { get; }
        public ActivityType Type { get; }
        public int OriginalDuration { get; }
        public int RemainingDuration { get; }
        public FSharpValueOption<DateTime> ActualStart { get; }
        public FSharpValueOption<DateTime> ActualFinish { get; }
        public ActivityConstraint Constraint { get; }
        public FSharpValueOption<DateTime> SuspendDate { get; }
        public FSharpValueOption<DateTime> ResumeDate { get; }
    }

    /// <summary>A relationship between two activities of the schedule; the lag is in minutes.</summary>
    [Serializable]
    public sealed class Relationship
    {
        public Relationship(int predecessorId, int successorId, RelationshipType type, int lag)
        {
            PredecessorId = predecessorId;
            SuccessorId = successorId;
            Type = type;
            Lag = lag;
        }

        public int PredecessorId { get; }
        public int SuccessorId { get; }
        public RelationshipType Type { get; }
        public int Lag { get; }
    }

    [Serializable]
    public sealed class Schedule
    {
        public Schedule(string projectCode, DateTime dataDate, TypedIndexArray<Calendar> calendars,
            TypedIndexArray<WbsNode> wbsNodes, TypedIndexArray<Activity> activities, Relationship[] relationships)
        {
            ProjectCode = projectCode;
            DataDate = dataDate;
            Calendars = calendars;
            WbsNodes = wbsNodes;
            Activities = activities;
            Relationships = relationships;
        }

        public string ProjectCode { get; }
        public DateTime DataDate { get; }
        public TypedIndexArray<Calendar> Calendars { get; }
        public TypedIndexArray<WbsNode> WbsNodes { get; }
        public TypedIndexArray<Activity> Activities { get; }
        public Relationship[] Relationships { get; }
    }
}
