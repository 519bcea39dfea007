/*
 * Checks the delay simulation against the shared demo analysis. It covers per-period target
 * finishes and revision impacts, and the fields each kind of synthetic event overwrites when
 * applied to period-start inputs. It also covers WBS critical intervals from a full simulation
 * with and without a near-critical limit, and how per-period delays are summed into timeline
 * partitions. All times are minutes, mostly written as hours times 60. Tests that mutate state do
 * so on inputs built by createScheduleInputs, then read the changed fields back.
 */
using System;
using System.Linq;
using System.Threading;
using Microsoft.FSharp.Core;
using Primavera;
using Primavera.Scheduling;
using Xunit;
using static Da.DelayCalculation;

namespace Da.Tests
{
    public class SimulationTests
    {
        /// <summary>
        /// Static and read-only, so every test in the class reads the same demo analysis.
        /// </summary>
        private static readonly SampleAnalysis demo = SampleAnalysis.Demo.Value;
        private static readonly CustomizedDataset customized = demo.partitioned.customized;

        /// <summary>
        /// Single throws unless exactly one event matches, so a revision that is missing or
        /// duplicated fails the calling test rather than returning a default.
        /// </summary>
        private static Simulation.SimulationEvent Revision(Simulation.DiffSimulation period, int tag, string code) =>
            period.events.rawArrayUnsafe.Single(e => e.simulationStep is Simulation.SimulationStep.Revision r && r.item1.Tag == tag && e.activityId == demo.Act(code));

        [Fact]
        public void ASlipOnTheDrivingPathDelaysTheTargetByItsMinutesAndOneOffItDoesNot()
        {
            // Period 0 covers the first to the second snapshot.
            var period = demo.Period(0);

            // The initial target is 744h. Dropping to 720h after the go step and then rising to
            // 768h gives 768 - 720 = 48h, which matches the revision impact asserted below.
            Assert.Equal(744 * 60, period.initialTargetFinish);
            Assert.Equal(720 * 60, period.targetFinishAfterGo);
            Assert.Equal(768 * 60, period.finalTargetFinish);
            // A1020's forecast change carries the full 48h, while the A1030 and A1070 revisions
            // carry none.
            Assert.Equal(48 * 60, Revision(period, SyntheticEvent.Tags.ForecastDurationChanged, "A1020").impact);
            Assert.Equal(0, Revision(period, SyntheticEvent.Tags.ForecastDurationChanged, "A1030").impact);
            Assert.Equal(0, Revision(period, SyntheticEvent.Tags.OriginalDurationChanged, "A1070").impact);
            Assert.Equal(48 * 60, period.revisionImpact);
            // Period 1 ends at 792h, which is 768h plus its own 24h revision impact.
            Assert.Equal(792 * 60, demo.Period(1).finalTargetFinish);
            Assert.Equal(24 * 60, demo.Period(1).revisionImpact);
            Assert.Contains(demo.Act("A1055"), demo.Period(1).allDrivingPathActivities);
            // A1070 is on no driving path in any period, consistent with its zero impact in period
            // 0.
            Assert.False(demo.partitioned.simulated.isActInAnyDrivingPath.rawArrayUnsafe[demo.Act("A1070")]);
        }

        /// <summary>
        /// Inputs at snapshot 0, which each test then edits through Apply.
        /// </summary>
        private static ScheduleInputs<Types.UnifiedCalendarVersion> PeriodStart() => createScheduleInputs(customized, 0);

        private static AnnotatedSyntheticEvent Apply(ScheduleInputs<Types.UnifiedCalendarVersion> inputs, SyntheticEvent ev)
        {
            // Seeding Random with 1 keeps any random choice inside the event application
            // repeatable between runs. The tag check confirms the annotated result is the same
            // kind of event that went in.
            var annotated = Simulation.applyAndAnnotateSyntheticEvent(demo.schedule, customized.snapshots, customized.analyzed.structures, inputs, new Random(1), ev);
            Assert.Equal(ev.Tag, annotated.Tag);
            return annotated;
        }

        [Fact]
        public void ActivityEventsChangeTheActivitysInputs()
        {
            var inputs = PeriodStart();
            var foundations = inputs.activities.rawArrayUnsafe[demo.Act("A1040")];
            // The field packs two values. Masking with -8 clears the low three bits, so offset
            // keeps only the upper part, and the later assertion expects the low bits to read 4
            // after the type change.
            var offset = foundations.predsOffset_activityType & -8;

            Apply(inputs, SyntheticEvent.NewCalendarReassigned(new ActivityCalendarReassignedEvent(foundations.id, 0, 3)));
            // Set to 1 so the assertion can show the type-change event overwrote it with 120h.
            foundations.remainingDuration = 1;
            Apply(inputs, SyntheticEvent.NewActivityTypeChanged(new ActivityTypeChangedEvent(1, foundations.id, ActivityType.TaskDependent, ActivityType.FinishMilestone)));
            Assert.Equal((3, offset + 4, 120 * 60), (foundations.calendarId, foundations.predsOffset_activityType, foundations.remainingDuration));

            Apply(inputs, SyntheticEvent.NewForecastDurationChanged(new ForecastDurationChangedEvent(foundations.id, 99)));
            Assert.Equal(99, foundations.remainingDuration);
            // An off-forecast event records actual start 10 and finish 20 and zeroes the remaining
            // duration.
            Apply(inputs, SyntheticEvent.NewOffForecast(new OffForecastEvent(foundations.id, 10, 20)));
            Assert.Equal((10, 20, 0), (foundations.actualStart, foundations.actualFinish, foundations.remainingDuration));
            // Once the activity has an actual finish, a forecast change leaves the remaining
            // duration at 0 instead of 99.
            Apply(inputs, SyntheticEvent.NewForecastDurationChanged(new ForecastDurationChangedEvent(foundations.id, 99)));
            Assert.Equal(0, foundations.remainingDuration);

            var landscaping = inputs.activities.rawArrayUnsafe[demo.Act("A1070")];
            // An original-duration event resets A1070's remaining duration to 72h.
            Apply(inputs, SyntheticEvent.NewOriginalDurationChanged(new OriginalDurationChangedEvent(1, landscaping.id)));
            Assert.Equal(72 * 60, landscaping.remainingDuration);
            Apply(inputs, SyntheticEvent.NewActivityWbsNodeChanged(new ActivityWbsNodeChangedEvent(landscaping.id, 1, 2)));
            Apply(inputs, SyntheticEvent.NewActivityNameChanged(new ActivityNameChangedEvent(landscaping.id, 0, 7)));
            Assert.Equal((2, 7), (inputs.activityWbsNodes.rawArrayUnsafe[landscaping.id], inputs.activityNames.rawArrayUnsafe[landscaping.id]));
            Apply(inputs, SyntheticEvent.NewActivityOwnLogicChanged(new ConstraintChangedEvent(landscaping.id, null, (ConstraintType.None, 0), null, (ConstraintType.StartOnOrAfter, 500))));
            Assert.Equal((ConstraintType.StartOnOrAfter, 500), (landscaping.constraintType, landscaping.constraintDate));
            // Sets predecessor slot 4's lag to 2880 minutes, i.e. 48h.
            Apply(inputs, SyntheticEvent.NewActivityPredLogicChanged(new LagChangedEvent(4, 0, 0, 0, 2880)));
            Assert.Equal(2880, inputs.predecessors.rawArrayUnsafe[4].lag);
        }

        [Fact]
        public void CalendarAndWbsEventsRefreshTheirSlots()
        {
            var inputs = PeriodStart();
            // Both slots are cleared first, so the Assert.Same checks below prove the event
            // reinstalled the schedule's own objects by reference.
            inputs.calendars.rawArrayUnsafe[0] = null;
            inputs.calendarVersions.rawArrayUnsafe[0] = null;
            Apply(inputs, SyntheticEvent.NewCalendarEdited(new CalendarEditedEvent(0, 0, 0, 0, 0)));
            Assert.Same(demo.schedule.calendars.processed.rawArrayUnsafe[0], inputs.calendars.rawArrayUnsafe[0]);
            Assert.Same(demo.schedule.calendars.versions.rawArrayUnsafe[0], inputs.calendarVersions.rawArrayUnsafe[0]);
            inputs.calendars.rawArrayUnsafe[0] = null;
            // The batched form of the event refreshes the calendar slot the same way.
            Apply(inputs, SyntheticEvent.NewCalendarAssignmentEdits(new[] { new CalendarEditedEvent(0, 0, 0, 0, 0) }));
            Assert.Same(demo.schedule.calendars.processed.rawArrayUnsafe[0], inputs.calendars.rawArrayUnsafe[0]);

            // -1 marks the slot as stale; the event must overwrite it with the name from snapshot
            // 1.
            inputs.wbsNodeNames.rawArrayUnsafe[1] = -1;
            Apply(inputs, SyntheticEvent.NewWbsNodeAddedOrRemoved(new WbsNodeAddedOrRemovedEvent(1, 1, false)));
            Assert.False(inputs.wbsNodeExists.rawArrayUnsafe[1]);
            Assert.Equal(customized.snapshots.rawArrayUnsafe[1].wbsNodeNames.rawArrayUnsafe[1], inputs.wbsNodeNames.rawArrayUnsafe[1]);
            Apply(inputs, SyntheticEvent.NewWbsNodeNameChanged(new WbsNodeNameChangedEvent(2, 0, 9)));
            Assert.Equal(9, inputs.wbsNodeNames.rawArrayUnsafe[2]);
        }

        [Fact]
        public void StructureEventsApplyTheirBatchesAndAnInversionSwitchesTheStructure()
        {
            // Structure batches from diff 1, applied to inputs built at snapshot 1.
            var batches = customized.diffs.rawArrayUnsafe[1].snapshotsDiff.structureChanges;
            var inputs = createScheduleInputs(customized, 1);
            var inspection = demo.Act("A1055");

            // The first batch makes A1055 exist with 24h remaining and turns on its added
            // relationships, but leaves the structure index at 0.
            Apply(inputs, SyntheticEvent.NewStructureChanged(new StructureChangedEvent(2, batches[0])));
            Assert.True(inputs.activities.rawArrayUnsafe[inspection].exists);
            Assert.Equal(24 * 60, inputs.activities.rawArrayUnsafe[inspection].remainingDuration);
            Assert.All(batches[0].addedRels, r => Assert.True(inputs.predecessors.rawArrayUnsafe[r].exists));
            Assert.Equal(0, inputs.structure);

            var later = customized.analyzed.structures.rawArrayUnsafe[1];
            // An inversion applies the second batch, which removes one relationship, and switches
            // from structure 0 to 1.
            Apply(inputs, SyntheticEvent.NewStructureInverted(new StructureInvertedEvent(2, new[] { batches[1] }, 0, 1)));
            Assert.False(inputs.predecessors.rawArrayUnsafe[Assert.Single(batches[1].removedRels)].exists);
            Assert.Equal((1, later.topoSortedActivityIds), (inputs.structure, inputs.topoSortedActivityIds));
            // The ALAP order must equal activity ids sorted by their ALAP rank; OrderBy is stable,
            // so tied ranks stay in id order.
            Assert.Equal(Enumerable.Range(0, later.alapRanks.Length).OrderBy(a => later.alapRanks[a]), inputs.topoSortedAlapActivityIds);
        }

        [Fact]
        public void WbsOutputsMarkNearCriticalWorkUpToTheSimulationsLimit()
        {
            // Runs a fresh simulation with no caching and a no-op progress callback, using the
            // given near-critical limit. It then points at the first simulation with no extra
            // value and offset 0.
            Simulation.SimulationPtr start(int nearCriticalMax) => new(
                simulate(demo.appCtx, CancellationToken.None, new ScheduleInputsOutputsCache(demo.schedule, 2), CacheMode.NoCache,
                    FuncConvert.FromAction<int>(_ => { }), customized, new Simulation.SimulationParameters(Engine.BackwardPassTarget.ProjectFinish, nearCriticalMax))
                    .simulations.rawArrayUnsafe[0], FSharpValueOption<int>.ValueNone, 0);
            var construction = demo.schedule.unifiedWbs.nodes.rawArrayUnsafe.Single(n => n.fullCode.EndsWith("CON")).globalId;

            Shared.CriticalInterval[] intervals(Simulation.SimulationPtr ptr)
            {
                // Reads in dependency order: inputs, then outputs computed from them, then WBS
                // outputs from both. All are checked back in before the cache is cleared.
                var cache = new ScheduleInputsOutputsCache(demo.schedule, 2);
                var key = cache.simPtrToKey(ptr);
                var inputs = getInputsForReads(cache, ptr, customized, key, null).Value;
                var outputs = readScheduleCalculationOutputs(cache, customized, ptr, key, inputs, null).Value;
                var wbsOutputs = readWbsOutputs(cache, ptr, key, new CachedScheduleInputs(inputs), outputs, null).Value;
                cache.checkInInputsAndOutputs(key, inputs, outputs, wbsOutputs);
                cache.Clear();
                // The remaining finish of node 0 equals the period's initial 744h target.
                Assert.Equal(744 * 60, wbsOutputs.remFinishes.rawArrayUnsafe[0]);
                return wbsOutputs.criticalIntervals.rawArrayUnsafe[construction].ToArray();
            }

            // The driving interval on the construction node runs from 240h to 744h.
            var driving = (240 * 60, 744 * 60, false);
            Assert.Equal(new[] { driving }, intervals(start(0)).Select(i => (i.Start, i.Finish, i.NearCritical)));
            // With a 336h limit, two near-critical intervals (24h–120h and 360h–408h) appear
            // around the driving one.
            Assert.Equal(new[] { (24 * 60, 120 * 60, true), driving, (360 * 60, 408 * 60, true) },
                intervals(start(336 * 60)).Select(i => (i.Start, i.Finish, i.NearCritical)));
        }

        [Fact]
        public void TheTimelineIsPartitionedAndEachPeriodsDelaySummedIntoItsPartition()
        {
            // Data dates are one week apart, 10080 minutes; the delays are 1440 and 60 minutes for
            // the two periods.
            var dataDates = new[] { 0, 10080, 20160 };
            var delays = new[] { 1440, 60 };
            (int, int, int)[] partitions(Shared.TimelinePartitionScheme scheme, bool partitioned, int units) =>
                TimelineAggregation.aggregate(dataDates, delays, scheme, partitioned, units, 1440).intervals.Select(i => (i.start, i.finish, i.delay)).ToArray();

            Assert.Equal(new[] { (0, 10080, 1440), (10080, 20160, 60) }, partitions(Shared.TimelinePartitionScheme.ByPeriod, true, 7));
            // Ten units of 1440 minutes give 14400-minute intervals, each holding the delay of one
            // period.
            Assert.Equal(new[] { (0, 14400, 1440), (14400, 28800, 60) }, partitions(Shared.TimelinePartitionScheme.ByUnits, true, 10));
            // Without partitioning, one interval spans all data dates and sums 1440 + 60 = 1500.
            Assert.Equal(new[] { (0, 20160, 1500) }, partitions(Shared.TimelinePartitionScheme.ByUnits, false, 10));
            Assert.Equal(new[] { (0, 10080, 1440), (10080, 20160, 1440) }, demo.partitioned.timelineIntervalsAndInstants.intervals.Select(i => (i.start, i.finish, i.delay)));
        }
    }
}
