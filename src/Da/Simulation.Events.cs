using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace Da
{
    public static partial class Simulation
    {
        /// <summary>
        /// A point of a period's replay: the period (periodId) of the simulation, and the last event
        /// replayed (lastEventIdx), ValueNone at the period's start.
        /// </summary>
        [Serializable]
        public sealed class SimulationPtr
        {
            internal DiffSimulation simulation;
            internal FSharpValueOption<int> lastEventIdx;
            internal int periodId;

            public SimulationPtr(DiffSimulation simulation, FSharpValueOption<int> lastEventIdx, int periodId)
            {
                this.simulation = simulation;
                this.lastEventIdx = lastEventIdx;
                this.periodId = periodId;
            }
        }

        /// <summary>
        /// What one step of a replay does: the progress of the period (an actual start, an actual
        /// finish, the data date moving to the next snapshot's) or a revision.
        /// </summary>
        [Serializable]
        public abstract class SimulationStep
        {
            internal SimulationStep()
            {
            }

            public abstract int Tag { get; }

            [Serializable]
            public sealed class ActualStart : SimulationStep
            {
                internal readonly ActivityStartedEvent item;
                internal ActualStart(ActivityStartedEvent item) => this.item = item;
                public override int Tag => 0;
            }

            [Serializable]
            public sealed class ActualFinish : SimulationStep
            {
                internal readonly ActivityFinishedEvent item;
                internal ActualFinish(ActivityFinishedEvent item) => this.item = item;
                public override int Tag => 1;
            }

            [Serializable]
            public sealed class DataDateMoved : SimulationStep
            {
                internal readonly int item;
                internal DataDateMoved(int item) => this.item = item;
                public override int Tag => 2;
            }

            [Serializable]
            public sealed class Revision : SimulationStep
            {
                internal readonly SyntheticEvent item1;
                internal readonly AnnotatedSyntheticEvent item2;

                internal Revision(SyntheticEvent item1, AnnotatedSyntheticEvent item2)
                {
                    this.item1 = item1;
                    this.item2 = item2;
                }

                public override int Tag => 3;
            }
        }

        /// <summary>
        /// One replayed step (simulationStep) and what it did: the activity it concerns (-1 for none), the
        /// target finish after it and its impact on it, the driving paths it left, the activities
        /// whose status changed, the early starts and finishes that jumped, and how the actual
        /// progress it applied compares with the forecast.
        /// </summary>
        [Serializable]
        public sealed class SimulationEvent
        {
            internal SimulationStep simulationStep;
            internal int activityId;
            internal int targetFinish;
            internal int impact;
            internal int drivingPathsId;
            internal (int, IntervalStatus, Criticality)[] activityStatuses;
            internal StartJump[] startJumps;
            internal FinishJump[] finishJumps;
            internal RecoveryDetails recoveryDetails;

            public SimulationEvent(SimulationStep step, int activityId, int targetFinish, int impact, int drivingPathsId,
                (int, IntervalStatus, Criticality)[] activityStatuses, StartJump[] startJumps, FinishJump[] finishJumps,
                RecoveryDetails recoveryDetails)
            {
                simulationStep = step;
                this.activityId = activityId;
                this.targetFinish = targetFinish;
                this.impact = impact;
                this.drivingPathsId = drivingPathsId;
                this.activityStatuses = activityStatuses;
                this.startJumps = startJumps;
                this.finishJumps = finishJumps;
                this.recoveryDetails = recoveryDetails;
            }
        }

        public enum IntervalStatus
        {
            NotStarted = 0,
            InProgress = 1,
            Completed = 2
        }

        public enum Criticality
        {
            Critical = 0,
            NearCritical = 1,
            NonCritical = 2
        }

        /// <summary>An activity whose early start moved: later (isPostponement) or earlier, and whether it drives.</summary>
        [Serializable]
        public sealed class StartJump
        {
            internal int activityId;
            internal bool isPostponement;
            internal bool isPartialDriver;

            public StartJump(int activityId, bool isPostponement, bool isPartialDriver)
            {
                this.activityId = activityId;
                this.isPostponement = isPostponement;
                this.isPartialDriver = isPartialDriver;
            }
        }

        [Serializable]
        public sealed class FinishJump
        {
            internal int activityId;
            internal bool isPostponement;
            internal bool isPartialDriver;

            public FinishJump(int activityId, bool isPostponement, bool isPartialDriver)
            {
                this.activityId = activityId;
                this.isPostponement = isPostponement;
                this.isPartialDriver = isPartialDriver;
            }
        }

        /// <summary>Progress on an activity whose predecessors were not done: how far (percent) and whether it moved the target.</summary>
        [Serializable]
        public sealed class OutOfSequenceActivityProgress
        {
            internal int activityId;
            internal short progressAmount;
            internal bool hasImpact;

            public OutOfSequenceActivityProgress(int activityId, short progressAmount, bool hasImpact)
            {
                this.activityId = activityId;
                this.progressAmount = progressAmount;
                this.hasImpact = hasImpact;
            }
        }

        /// <summary>An actual date against its forecast: the forecast, actual minus forecast, and whether it moved the target.</summary>
        [Serializable]
        public sealed class ActualRecovery
        {
            internal int activityId;
            internal int forecast;
            internal int workingTimeDelta;
            internal bool isStart;
            internal bool forcedStart;
            internal bool hasImpact;

            public ActualRecovery(int activityId, int forecast, int workingTimeDelta, bool isStart, bool forcedStart, bool hasImpact)
            {
                this.activityId = activityId;
                this.forecast = forecast;
                this.workingTimeDelta = workingTimeDelta;
                this.isStart = isStart;
                this.forcedStart = forcedStart;
                this.hasImpact = hasImpact;
            }
        }

        [Serializable]
        public sealed class RecoveryDetails
        {
            internal OutOfSequenceActivityProgress[] oosProgresses;
            internal ActualRecovery[] actualRecoveries;

            public RecoveryDetails(OutOfSequenceActivityProgress[] progresses, ActualRecovery[] actuals)
            {
                oosProgresses = progresses;
                actualRecoveries = actuals;
            }
        }

        /// <summary>Consecutive events (first to last) that leave equivalent driving paths.</summary>
        [Serializable]
        public sealed class DrivingPathsInterval
        {
            internal int drivingPathsId;
            internal int firstEventIdx;
            internal int lastEventIdx;

            public DrivingPathsInterval(int drivingPathsId, int firstEventIdx, int lastEventIdx)
            {
                this.drivingPathsId = drivingPathsId;
                this.firstEventIdx = firstEventIdx;
                this.lastEventIdx = lastEventIdx;
            }
        }

        /// <summary>Remaining duration an in-progress activity used up while the data date moved.</summary>
        [Serializable]
        public sealed class DurationConsumptionInterval
        {
            internal int activityId;
            internal int start;
            internal int finish;

            public DurationConsumptionInterval(int activityId, int start, int finish)
            {
                this.activityId = activityId;
                this.start = start;
                this.finish = finish;
            }
        }

        /// <summary>An activity that used up duration while a predecessor was not finished.</summary>
        [Serializable]
        public sealed class OutOfSequenceDurationConsumptionInstant
        {
            internal int activityId;
            internal int at;

            public OutOfSequenceDurationConsumptionInstant(int activityId, int at)
            {
                this.activityId = activityId;
                this.at = at;
            }
        }

        /// <summary>Consecutive revisions of one kind (a SyntheticEvent tag): how many, and their impact.</summary>
        [Serializable]
        public sealed class ScheduleRevisionBatch
        {
            internal int kind;
            internal int numEvents;
            internal int impact;

            public ScheduleRevisionBatch(int kind, int numEvents, int impact)
            {
                this.kind = kind;
                this.numEvents = numEvents;
                this.impact = impact;
            }
        }

        /// <summary>
        /// A driving-paths interval (intervalIndex) as reported: its share of the period's delay (delayFraction, NaN when
        /// the period has none), its driving paths (pathsId, ValueNone when empty), first (firstEventIndex) and last
        /// (lastEventIndex) event, and whether it lies in the period's progress (withinProgress).
        /// </summary>
        [Serializable]
        public sealed partial class PostprocessedDrivingPathsInterval : IStructuralEquatable, IComparable<PostprocessedDrivingPathsInterval>, IComparable, IStructuralComparable
        {
            internal int intervalIndex;
            internal double delayFraction;
            internal FSharpValueOption<int> pathsId;
            internal int firstEventIndex;
            internal int lastEventIndex;
            internal bool withinProgress;

            public PostprocessedDrivingPathsInterval(int interval, double delayShare, FSharpValueOption<int> drivingPathsId, int firstEventIdx, int lastEventIdx, bool isProgress)
            {
                intervalIndex = interval;
                delayFraction = delayShare;
                pathsId = drivingPathsId;
                firstEventIndex = firstEventIdx;
                lastEventIndex = lastEventIdx;
                withinProgress = isProgress;
            }

            public int CompareTo(PostprocessedDrivingPathsInterval obj) => comparePostprocessedIntervals(this, obj, null);

            public int CompareTo(object obj) => comparePostprocessedIntervals(this, (PostprocessedDrivingPathsInterval)obj, null);

            public int CompareTo(object obj, IComparer comp) => comparePostprocessedIntervalsWith(comp, this, (PostprocessedDrivingPathsInterval)obj, null);

            public int GetHashCode(IEqualityComparer comp)
            {
                int num = 0;
                num = -1640531527 + ((withinProgress ? 1 : 0) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (lastEventIndex + ((num << 6) + (num >> 2)));
                num = -1640531527 + (firstEventIndex + ((num << 6) + (num >> 2)));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, pathsId) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, delayFraction) + ((num << 6) + (num >> 2)));
                return -1640531527 + (intervalIndex + ((num << 6) + (num >> 2)));
            }

            public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

            public bool Equals(object obj, IEqualityComparer comp) => obj is PostprocessedDrivingPathsInterval other && Equals(other);
        }
    }
}
