/*
 * Tests the helpers that decide whether driving paths or simulation events computed earlier still
 * match. cachedCoversDrivingPaths and tryGetCachedDrivingPathsId work on sets of activity indices.
 * areDrivingPathsEquivalent and getDrivingPaths work on the weakly critical finish flags of a
 * BackwardPassOutput. areSimEventSequencesEquivalent and normalizeSimEvents work on lists of
 * events. Small helpers build the inputs, backward-pass outputs and events that each case needs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Core;
using Primavera.Scheduling;
using UtilFs.Collections;
using Xunit;
using static Da.Simulation;

namespace Da.Tests
{
    public class DrivingPathsTests
    {
        /// <summary>Inputs of n activities, those listed completed.</summary>
        private static ScheduleInputs<Types.UnifiedCalendarVersion> Inputs(int n, params int[] completed)
        {
            // Every activity exists. Listed ones get an actual finish of 10 and the rest
            // int.MaxValue.
            return new ScheduleInputs<Types.UnifiedCalendarVersion>
            {
                activities = new TypedIndexArray<ActivityInputs>(Enumerable.Range(0, n)
                    .Select(a => new ActivityInputs { id = a, exists = true, actualFinish = completed.Contains(a) ? 10 : int.MaxValue }).ToArray())
            };
        }

        private static BackwardPassOutput Critical(int n, params int[] critical)
        {
            // Sets the weakly critical finish flag of each listed activity in an output for n
            // activities.
            var output = new BackwardPassOutput(n);
            foreach (var a in critical)
                output.actFinishIsWeaklyCritical.rawArrayUnsafe[a] = true;
            return output;
        }

        [Fact]
        public void CachedPathsCoverNewPathsOnlyWhereTheMissingActivitiesAreCompleted()
        {
            var cached = new[] { 1, 3, 5 };
            // The cached set holds 3, which {1, 5} lacks, so {1, 5} is covered only once 3 is
            // completed. {1, 2} fails because 2 is not cached, and {1, 3, 5, 6} fails because 6 is
            // not.
            Assert.False(cachedCoversDrivingPaths(new[] { 1, 5 }, Inputs(6).activities, cached, null));
            Assert.True(cachedCoversDrivingPaths(new[] { 1, 5 }, Inputs(6, 3).activities, cached, null));
            Assert.False(cachedCoversDrivingPaths(new[] { 1, 2 }, Inputs(6, 3, 5).activities, cached, null));
            Assert.False(cachedCoversDrivingPaths(new[] { 1, 3, 5, 6 }, Inputs(7).activities, cached, null));
            Assert.True(cachedCoversDrivingPaths(new[] { 1 }, Inputs(6, 3, 5).activities, cached, null));
        }

        [Fact]
        public void TheFirstCoveringCacheEntryIsReused()
        {
            var inputs = Inputs(6, 3);
            var cache = new List<int[]> { new[] { 1 }, new[] { 2, 4 }, new[] { 1, 3, 5 }, new[] { 1, 5 } };
            // Entry 0 lacks 5 and entry 1 lacks 1. Entry 2, {1, 3, 5}, covers {1, 5} because 3 is
            // completed, so index 2 is returned ahead of the exact match at 3. No entry holds 0,
            // and an empty cache gives none.
            Assert.Equal(2, tryGetCachedDrivingPathsId(cache, new[] { 1, 5 }, inputs).Value);
            Assert.True(tryGetCachedDrivingPathsId(cache, new[] { 0, 1 }, inputs).IsNone);
            Assert.True(tryGetCachedDrivingPathsId(new List<int[]>(), new[] { 1 }, inputs).IsNone);
        }

        [Fact]
        public void DrivingPathsStayEquivalentOnlyWhenACriticalActivityDropsOutByCompleting()
        {
            var before = Critical(4, 0, 1);
            // Losing critical activity 0 keeps the paths equivalent only when 0 is completed. A
            // newly critical activity 2 breaks equivalence even though 2 is completed.
            Assert.True(areDrivingPathsEquivalent(before, Critical(4, 0, 1), Inputs(4)));
            Assert.True(areDrivingPathsEquivalent(before, Critical(4, 1), Inputs(4, 0)));
            Assert.False(areDrivingPathsEquivalent(before, Critical(4, 1), Inputs(4)));
            Assert.False(areDrivingPathsEquivalent(before, Critical(4, 0, 1, 2), Inputs(4, 2)));
            // Returns the indices of the weakly critical finishes in ascending order, here 0 and
            // 2.
            Assert.Equal(new[] { 0, 2 }, getDrivingPaths(Critical(3, 0, 2)));
        }

        private static SimulationEvent Event(int impact, (int, IntervalStatus, Criticality)[] statuses, StartJump[] startJumps = null,
            RecoveryDetails recovery = null)
        {
            // Target finish is 100 plus impact, so an impact of 3 gives a target finish of 103.
            return new SimulationEvent(new SimulationStep.DataDateMoved(0), -1, 100 + impact, impact, 0, statuses,
                startJumps ?? System.Array.Empty<StartJump>(), System.Array.Empty<FinishJump>(),
                recovery ?? new RecoveryDetails(System.Array.Empty<OutOfSequenceActivityProgress>(), System.Array.Empty<ActualRecovery>()));
        }

        [Fact]
        public void EventSequencesAreEquivalentWhenTheyChangeTheScheduleAlike()
        {
            var statuses = new[] { (1, IntervalStatus.InProgress, Criticality.Critical), (2, IntervalStatus.NotStarted, Criticality.NearCritical) };
            var reordered = new[] { statuses[1], statuses[0] };
            var jump = new[] { new StartJump(2, true, false) };
            var recovery = new RecoveryDetails(new[] { new OutOfSequenceActivityProgress(1, 50, true) }, new[] { new ActualRecovery(1, 10, 5, true, false, true) });

            // Impact, target finish and the order of statuses may differ. Sequence length, a
            // criticality, a start jump flag, an out-of-sequence progress value or an actual
            // recovery value may not.
            Assert.True(areSimEventSequencesEquivalent(new[] { Event(5, statuses, jump, recovery) }, new[] { Event(9, reordered, jump, recovery) }));
            Assert.False(areSimEventSequencesEquivalent(new[] { Event(0, statuses) }, new[] { Event(0, statuses), Event(0, statuses) }));
            Assert.False(areSimEventSequencesEquivalent(new[] { Event(0, statuses) },
                new[] { Event(0, new[] { statuses[0], (2, IntervalStatus.NotStarted, Criticality.Critical) }) }));
            Assert.False(areSimEventSequencesEquivalent(new[] { Event(0, statuses, jump) }, new[] { Event(0, statuses, new[] { new StartJump(2, false, false) }) }));
            Assert.False(areSimEventSequencesEquivalent(new[] { Event(0, statuses, jump, recovery) },
                new[] { Event(0, statuses, jump, new RecoveryDetails(new[] { new OutOfSequenceActivityProgress(1, 60, true) }, recovery.actualRecoveries)) }));
            Assert.False(areSimEventSequencesEquivalent(new[] { Event(0, statuses, jump, recovery) },
                new[] { Event(0, statuses, jump, new RecoveryDetails(recovery.oosProgresses, new[] { new ActualRecovery(1, 10, 6, true, false, true) })) }));
        }

        [Fact]
        public void NormalizingJoinsEventsThatChangeNoStatusIntoTheEventBefore()
        {
            var started = new[] { (1, IntervalStatus.InProgress, Criticality.Critical) };
            var finished = new[] { (1, IntervalStatus.Completed, Criticality.NonCritical) };
            var events = new[] { Event(10, started), Event(5, System.Array.Empty<(int, IntervalStatus, Criticality)>()), Event(3, started), Event(7, finished) };

            var normalized = normalizeSimEvents(events);

            // The empty event and the third, which repeats the first's statuses, join the first:
            // 10 + 5 + 3 gives 18. The joined event takes 103, the target finish of the last event
            // joined.
            Assert.Equal(new[] { 18, 7 }, normalized.Select(e => e.impact));
            Assert.Equal(new[] { 103, 107 }, normalized.Select(e => e.targetFinish));
            Assert.Equal(finished, normalized[1].activityStatuses);
        }
    }
}
