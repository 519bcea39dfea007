/*
 * Runs the delay-calculation stages in order: unify, diff, analyse structures, customize, simulate
 * and partition. Each stage takes the previous stage's record and returns a new one that still
 * references the earlier records. Simulation runs one period per customized diff, borrowing engine
 * inputs and outputs from a ScheduleInputsOutputsCache unless caching is off, and reports progress
 * through per-period fractions shared among closures. beforeDonePartitioning runs the whole chain
 * once. resimulationPipeline reruns only simulation and partitioning on an existing customized
 * dataset and turns cancellation into a Cancelled result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Da.Customization;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Primavera.Scheduling;
using Primavera.Scheduling.Calendars;
using UtilFs.Collections;

namespace Da
{
    public static partial class DelayCalculation
    {
        internal sealed partial class ReportPeriodProgressClosure
        {
            /// <summary>
            /// Forwards one period's fraction, together with the state this closure captured, to
            /// reportPeriodProgress. Unit carries no value, so the result is null.
            /// </summary>
            public override Unit Invoke(double fraction)
            {
                reportPeriodProgress(reportPercent, fractionCompleteByPeriod, invNumPeriods, periodId, fraction);
                return null;
            }
        }

        internal sealed partial class SimulateDiffClosure
        {
            /// <summary>
            /// Simulates one period on inputs and outputs checked out of the cache for writing (built
            /// afresh under NoCache), and hands them back when done.
            /// </summary>
            public override Simulation.DiffSimulation Invoke(CustomizedDiff diff)
            {
                // Checked once per period, before any cache check-out, so a cancellation seen here
                // leaves nothing checked out.
                token.ThrowIfCancellationRequested();
                var reportFraction = periodProgressReporter(reportPercent, fractionCompleteByPeriod, invNumPeriods, diff.periodId);
                var schedule = dataset.unified.schedule;
                var structures = dataset.analyzed.structures;
                // Under NoCache each period allocates its own inputs and two output buffers, so
                // nothing is shared and nothing has to be checked back in.
                if (cacheMode.IsNoCache)
                {
                    return Simulation.simulateDiff(schedule, dataset.snapshots, structures, diff, simParams, createScheduleInputs(dataset, diff.periodId),
                        createScheduleOutputs(schedule.network.dependencies, schedule.network.durations), createScheduleOutputs(schedule.network.dependencies, schedule.network.durations), reportFraction);
                }
                // Only the check-outs are timed. The total goes into totalCacheReadMs, a single
                // counter shared by every period of one simulate call.
                var sw = Stopwatch.StartNew();
                var inputs = checkOutInputsForWrite(cache, dataset, diff.periodId);
                // outputs and previousOutputs are two separate check-outs under the same key (-1,
                // periodId). That key's write count therefore rises by two, and the two are
                // distinct instances.
                var outputs = checkOutOutputsForWrite(cache, diff.periodId);
                var previousOutputs = checkOutOutputsForWrite(cache, diff.periodId);
                sw.Stop();
                totalCacheReadMs.Value += sw.ElapsedMilliseconds;
                try
                {
                    return Simulation.simulateDiff(schedule, dataset.snapshots, structures, diff, simParams, inputs.Item1.inputs, outputs.Item1.outputs,
                        previousOutputs.Item1.outputs, reportFraction);
                }
                finally
                {
                    // The finally returns all three in check-out order even when simulateDiff
                    // throws, cancellation included, so the cache gets back every instance it
                    // handed out.
                    inputs.Item2.Invoke(inputs.Item1);
                    outputs.Item2.Invoke(outputs.Item1);
                    previousOutputs.Item2.Invoke(previousOutputs.Item1);
                }
            }
        }

        /// <summary>
        /// Simulates every period of the dataset in order, then marks the activities that were on a
        /// driving path in any of them.
        /// </summary>
        internal static SimulatedDataset simulate(Types.ApplicationContext appCtx, CancellationToken token, ScheduleInputsOutputsCache cache, CacheMode cacheMode,
            FSharpFunc<int, Unit> reportPercent, CustomizedDataset dataset, Simulation.SimulationParameters simParams)
        {
            var sw = Stopwatch.StartNew();
            var diffs = dataset.diffs.rawArrayUnsafe;
            var fractionCompleteByPeriod = new Dictionary<int, double>();
            ArrayModule.IterateIndexed(new AddPeriodClosure(fractionCompleteByPeriod), diffs);
            // ArrayModule.Map runs the periods one after another in array order. Progress is
            // scaled by the reciprocal of the period count, which is 0 when there are no diffs so
            // nothing divides by zero; 4 diffs give 0.25.
            var simulations = ArrayModule.Map(new SimulateDiffClosure(appCtx, token, cache, cacheMode, reportPercent, dataset, fractionCompleteByPeriod,
                diffs.Length == 0 ? 0.0 : 1.0 / diffs.Length, simParams, new FSharpRef<long>(0)), diffs);
            // One flag per activity of the unified network, all false until some period's driving
            // path includes that activity.
            var isActInAnyDrivingPath = new bool[dataset.unified.schedule.network.dependencies.rawArrayUnsafe.Length];
            // A second progress table for the marking loop, holding one entry per simulation set
            // to 0; each pass sets its entry to 1 before reporting.
            var percentCompleteByPeriod = Enumerable.Range(0, simulations.Length).ToDictionary(k => k, _ => 0.0);
            for (var k = 0; k < simulations.Length; k++)
            {
                // Activity ids are used as indexes, so each must be below the network's activity
                // count. An id that is on the path in several periods is simply set again.
                foreach (var a in simulations[k].allDrivingPathActivities)
                    isActInAnyDrivingPath[a] = true;
                percentCompleteByPeriod[k] = 1.0;
                ReportOverallProgress(reportPercent, percentCompleteByPeriod);
            }
            return new SimulatedDataset(dataset, dataset.analyzed, dataset.diffed, dataset.unified, simParams,
                new TypedIndexArray<Simulation.DiffSimulation>(simulations), new TypedIndexArray<bool>(isActInAnyDrivingPath), sw.Elapsed);
        }

        /// <summary>Partitions the simulated timeline and takes each calendar's working intervals over it.</summary>
        internal static PartitionedDataset partition(SimulatedDataset simulated, Timeline timeline, Shared.TimelinePartitionScheme partitionScheme,
            bool partitioned, int partitionParameter)
        {
            var sw = Stopwatch.StartNew();
            // A period's delay is its final target finish minus its initial target finish; 1200
            // and 1000 give 200. There is one value per simulation, in the same order.
            var periodDelays = simulated.simulations.rawArrayUnsafe.Select(s => s.finalTargetFinish - s.initialTargetFinish).ToArray();
            var aggregation = TimelineAggregation.aggregate(timeline.dataDates, periodDelays, partitionScheme, partitioned, partitionParameter, timeline.unitMinutes);
            // The working-interval range runs from the first to the last data date, so an empty
            // data-date array throws here.
            var first = timeline.dataDates[0];
            var last = timeline.dataDates[timeline.dataDates.Length - 1];
            // One slice per processed calendar, in calendar order, each wrapping the array that
            // WorkingIntervals returns for that range.
            var workingIntervals = simulated.unified.schedule.calendars.processed.rawArrayUnsafe
                .Select(calendar => new ReadOnlyMemory<CalendarWorkingInterval>(calendar.WorkingIntervals(first, last))).ToArray();
            return new PartitionedDataset(simulated, simulated.customized, simulated.analyzed, simulated.diffed, simulated.unified, timeline, aggregation,
                new TypedIndexArray<ReadOnlyMemory<CalendarWorkingInterval>>(workingIntervals), sw.Elapsed);
        }

        /// <summary>The timeline of the unified snapshots, named by the setting or else by the primary snapshot's file.</summary>
        internal static Timeline createTimeline(string timelineFileName, Types.ProjectInfoSDA primaryProject, UnifiedDataset unified, int unitMinutes, string unitName)
        {
            // A null timelineFileName falls back to the primary project's file name without folder
            // or extension, so a path ending in plan.dat gives plan. Data dates are taken one per
            // unified snapshot, in snapshot order.
            return new Timeline(timelineFileName ?? Path.GetFileNameWithoutExtension(primaryProject.filePath), unitMinutes, unitName,
                unified.snapshots.rawArrayUnsafe.Select(s => s.dataDate).ToArray());
        }

        /// <summary>
        /// Runs unify, diff, structure analysis, customization, simulation and partitioning on the
        /// loaded schedules from timelineStartIdx to timelineFinishIdx (-1: the last), reporting one
        /// progress stage each.
        /// </summary>
        internal static Types.Cancellable<Tuple<PartitionedDataset, ScheduleInputsOutputsCache>> beforeDonePartitioning(
            int importTimelineUnits, Types.ApplicationContext appCtx, Dictionary<string, ProcessedCalendar> calendars,
            DateTime baseDate, int pairwiseCacheSize, Guid datasetId, string timestamp, int timelineStartIdx,
            int timelineFinishIdx, string outputFolderPath, string timelineFileName, Types.ProjectInfoSDA primaryProject,
            Shared.TimelinePartitionScheme partitionScheme, string datasetUnit, TypedIndexArray<Primavera.Schedule> schedules,
            bool partitioned, int partitionParameter, Types.ReachabilitySettings reachabilitySettings,
            IProgress<CalculationProgress> progress, CacheMode cacheMode)
        {
            const int stageCount = 6;
            // Reports the stage at 0 percent when called and returns the callback for later
            // percentages. Stages that take no callback still call it so that their start is
            // reported.
            FSharpFunc<int, Unit> stage(int stageNum, string stageName)
            {
                progress.Report(new CalculationProgress(stageNum, stageCount, stageName, 0));
                return FuncConvert.FromAction<int>(percent => progress.Report(new CalculationProgress(stageNum, stageCount, stageName, percent)));
            }
            // A negative finish index selects up to the last schedule; 10 schedules with -1 give
            // finishIdx 9.
            var finishIdx = timelineFinishIdx < 0 ? schedules.rawArrayUnsafe.Length - 1 : timelineFinishIdx;
            // The range end is exclusive, hence finishIdx + 1: start 2 and finish 5 select
            // schedules 2 to 5. Indexes outside the array throw.
            var selectedSchedules = new TypedIndexArray<Primavera.Schedule>(schedules.rawArrayUnsafe[timelineStartIdx..(finishIdx + 1)]);
            stage(1, "Unifying");
            var unified = unify(selectedSchedules, baseDate, calendars);
            stage(2, "Diffing");
            var diffed = diff(unified);
            var analyzed = analyzeStructures(diffed, stage(3, "Analysing structure"));
            stage(4, "Customizing");
            var customized = customize(analyzed);
            // pairwiseCacheSize becomes the target instance count for each kind. The cache is
            // returned with the result so that a later resimulation can reuse it.
            var cache = new ScheduleInputsOutputsCache(unified.schedule, pairwiseCacheSize);
            // CancellationToken.None means this run cannot be stopped partway, so the result is
            // always Completed. This first run targets the project finish.
            var simulated = simulate(appCtx, CancellationToken.None, cache, cacheMode, stage(5, "Simulating"), customized,
                new Simulation.SimulationParameters(Engine.BackwardPassTarget.ProjectFinish, reachabilitySettings.nearCriticalMaxMinutes));
            stage(6, "Partitioning");
            // importTimelineUnits becomes the timeline's unit in minutes, and datasetUnit becomes
            // its unit name.
            var timeline = createTimeline(timelineFileName, primaryProject, unified, importTimelineUnits, datasetUnit);
            return Types.Cancellable<Tuple<PartitionedDataset, ScheduleInputsOutputsCache>>.NewCompleted(
                Tuple.Create(partition(simulated, timeline, partitionScheme, partitioned, partitionParameter), cache));
        }

        /// <summary>
        /// Simulates and partitions the customized dataset again for a new target or near-critical
        /// limit, through the given cache; Cancelled when the token is cancelled on the way.
        /// </summary>
        internal static Types.Cancellable<PartitionedDataset> resimulationPipeline(
            CancellationToken token, IProgress<CalculationProgress> progress, Types.ApplicationContext appCtx,
            ScheduleInputsOutputsCache cache, Engine.BackwardPassTarget target, int nearCriticalMax,
            Types.CalendarPartitionSettings calendarPartitionSettings, Shared.TimelinePartitionScheme partitionScheme,
            CustomizedDataset customized)
        {
            // Only OperationCanceledException becomes Cancelled; any other exception passes on to
            // the caller.
            try
            {
                var reportPercent = FuncConvert.FromAction<int>(percent => progress.Report(new CalculationProgress(2, 2, "Simulating", percent)));
                var simulated = simulate(appCtx, token, cache, appCtx.envSettings, reportPercent, customized, new Simulation.SimulationParameters(target, nearCriticalMax));
                var primaryProject = IndexModule.Get(appCtx.primNodeListIndex, appCtx.acLoadedDataset.Value.projectInfos);
                // OptionModule.ToObj turns an absent timeline file name into null, so
                // createTimeline falls back to the primary project's file name.
                var timeline = createTimeline(OptionModule.ToObj(appCtx.timelineFileName), primaryProject, customized.unified, appCtx.importTimelineUnits, appCtx.datasetUnit);
                return Types.Cancellable<PartitionedDataset>.NewCompleted(partition(simulated, timeline, partitionScheme, appCtx.srPartitioned, appCtx.srPartPar));
            }
            catch (OperationCanceledException)
            {
                return Types.Cancellable<PartitionedDataset>.Cancelled;
            }
        }
    }
}
