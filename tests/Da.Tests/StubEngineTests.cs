using System;
using System.Collections.Generic;
using System.Linq;
using Primavera;
using Primavera.Scheduling;
using UtilFs.Collections;
using Xunit;

namespace Da.Tests
{
    public class StubEngineTests
    {
        private const int None = int.MaxValue;
        private const int Unreached = int.MaxValue;

        private sealed class Act
        {
            public int Rem;
            public int ActualStart = None;
            public int ActualFinish = None;
            public (int pred, RelationshipType type, int lag)[] Preds = System.Array.Empty<(int, RelationshipType, int)>();
        }

        private static ScheduleInputs<object> Inputs(int dataDate, Act[] acts, int[] topoOrder)
        {
            var activities = new List<ActivityInputs>();
            var preds = new List<PredecessorInputs>();
            for (var a = 0; a < acts.Length; a++)
            {
                activities.Add(new ActivityInputs
                {
                    id = a, exists = true, predsOffset_activityType = preds.Count << 3, numPreds = acts[a].Preds.Length,
                    remainingDuration = acts[a].Rem, actualStart = acts[a].ActualStart, actualFinish = acts[a].ActualFinish
                });
                preds.AddRange(acts[a].Preds.Select(p => new PredecessorInputs { exists = true, predId = p.pred, type = p.type, lag = p.lag }));
            }
            return new ScheduleInputs<object>
            {
                dataDate = dataDate,
                activities = new TypedIndexArray<ActivityInputs>(activities.ToArray()),
                predecessors = new TypedIndexArray<PredecessorInputs>(preds.ToArray()),
                topoSortedActivityIds = topoOrder,
                topoSortedAlapActivityIds = topoOrder.ToList()
            };
        }

        private static (ForwardPassOutput, BackwardPassOutput) Schedule(Engine.BackwardPassTarget target, ScheduleInputs<object> inputs)
        {
            var n = inputs.activities.rawArrayUnsafe.Length;
            var forward = new ForwardPassOutput(n);
            var backward = new BackwardPassOutput(n);
            Engine.schedule(target, inputs, new EngineBuffers(n), forward, backward);
            return (forward, backward);
        }

        /// <summary>
        /// Data date 100. A is complete (0–50); B follows it FS, so the data date pushes it;
        /// C SS+10 on B; D FF+5 on B; E FS on C; F SF+30 on C.
        /// </summary>
        private static ScheduleInputs<object> Network()
        {
            return Inputs(100, new[]
            {
                new Act { ActualStart = 0, ActualFinish = 50 },
                new Act { Rem = 30, Preds = new[] { (0, RelationshipType.FinishToStart, 0) } },
                new Act { Rem = 20, Preds = new[] { (1, RelationshipType.StartToStart, 10) } },
                new Act { Rem = 10, Preds = new[] { (1, RelationshipType.FinishToFinish, 5) } },
                new Act { Rem = 40, Preds = new[] { (2, RelationshipType.FinishToStart, 0) } },
                new Act { Rem = 5, Preds = new[] { (2, RelationshipType.StartToFinish, 30) } }
            }, new[] { 0, 1, 2, 3, 4, 5 });
        }

        [Fact]
        public void EveryRelationshipTypeDrivesEarlyAndLateDatesTowardsTheProjectFinish()
        {
            var (forward, backward) = Schedule(Engine.BackwardPassTarget.ProjectFinish, Network());

            Assert.Equal(new[] { ActivityStatus.TaskCompleted, ActivityStatus.TaskNotStarted, ActivityStatus.TaskNotStarted,
                ActivityStatus.TaskNotStarted, ActivityStatus.TaskNotStarted, ActivityStatus.TaskNotStarted }, forward.actStatuses.rawArrayUnsafe);
            Assert.Equal(new[] { 0, 100, 110, 125, 130, 135 }, forward.actRemEarlyStarts.rawArrayUnsafe);
            Assert.Equal(new[] { 50, 130, 130, 135, 170, 140 }, forward.actRemEarlyFinishes.rawArrayUnsafe);
            Assert.Equal(170, forward.projectFinish);
            Assert.Equal(new[] { Unreached, 100, 110, 160, 130, 165 }, backward.actRemLateStarts.rawArrayUnsafe);
            Assert.Equal(new[] { Unreached, 130, 130, 170, 170, 170 }, backward.actRemLateFinishes.rawArrayUnsafe);
            Assert.Equal(new[] { false, true, true, false, true, false }, backward.actStartIsWeaklyCritical.rawArrayUnsafe);
            Assert.Equal(new[] { false, true, true, false, true, false }, backward.actFinishIsWeaklyCritical.rawArrayUnsafe);
        }

        [Fact]
        public void AnActivityTargetReachesOnlyItsOwnPredecessors()
        {
            var (_, backward) = Schedule(Engine.BackwardPassTarget.NewActivity(3), Network());

            Assert.Equal(new[] { Unreached, 100, Unreached, 125, Unreached, Unreached }, backward.actRemLateStarts.rawArrayUnsafe);
            Assert.Equal(new[] { Unreached, 130, Unreached, 135, Unreached, Unreached }, backward.actRemLateFinishes.rawArrayUnsafe);
            Assert.Equal(new[] { false, true, false, true, false, false }, backward.actStartIsWeaklyCritical.rawArrayUnsafe);
            Assert.Equal(new[] { false, true, false, true, false, false }, backward.actFinishIsWeaklyCritical.rawArrayUnsafe);
        }

        [Fact]
        public void DetectCycleReturnsTheActivitiesOfACycle()
        {
            var sample = StubSamples.Parse(StubSamples.PathOf("demo-1.xer")).Schedule;
            Assert.True(EngineHelpers.DetectCycle(sample).IsNone);

            var cyclic = new Primavera.Schedule(sample.ProjectCode, sample.DataDate, sample.Calendars, sample.WbsNodes, sample.Activities,
                sample.Relationships.Append(new Relationship(5, 3, RelationshipType.FinishToStart, 0)).ToArray());
            var cycle = EngineHelpers.DetectCycle(cyclic);

            Assert.True(cycle.IsSome);
            Assert.Equal(new[] { "A1030", "A1040", "A1050" }, cycle.Value.Select(a => a.Code).OrderBy(c => c));
        }
    }
}
