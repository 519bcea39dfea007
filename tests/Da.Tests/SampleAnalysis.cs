/*
 * Loads and partitions sample snapshots the way the program does and keeps each stage for tests to
 * inspect. The constructor builds a context from the given files, loads the dataset, publishes it
 * on the context, then runs the partitioning step. StubSamples resolves sample names by walking up
 * from the test binaries to a stubs/xer folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.FSharp.Core;

namespace Da.Tests
{
    /// <summary>The sample snapshots loaded and analysed as the program does it.</summary>
    internal sealed class SampleAnalysis
    {
        /// <summary>
        /// The files are deliberately out of data-date order, so users of Demo also exercise the
        /// sorting done by loading.
        /// </summary>
        internal static readonly Lazy<SampleAnalysis> Demo = new(() => new SampleAnalysis("demo-3.xer", "demo-1.xer", "demo-2.xer"));

        internal readonly Types.ApplicationContext appCtx;
        internal readonly DelayCalculation.LoadedDataset loaded;
        internal readonly DelayCalculation.PartitionedDataset partitioned;
        internal readonly DelayCalculation.ScheduleInputsOutputsCache cache;

        internal SampleAnalysis(params string[] files)
        {
            appCtx = Context(files);
            loaded = DelayCalculation.loadDataset(appCtx, CancellationToken.None).ResultValue;
            // Published before partitioning, as the program does after a load.
            appCtx.acLoadedDataset = FSharpValueOption<DelayCalculation.LoadedDataset>.NewValueSome(loaded);
            // No cancellation token is involved, so the result is cast to Completed and the
            // constructor waits on it synchronously.
            var result = (Types.Cancellable<Tuple<DelayCalculation.PartitionedDataset, DelayCalculation.ScheduleInputsOutputsCache>>.Completed)
                Program.beforeDonePartitioning(appCtx, Program.init(null).Item1, loaded, Guid.NewGuid(), new Progress<DelayCalculation.CalculationProgress>(), null).Result;
            (partitioned, cache) = result.Item;
        }

        /// <summary>
        /// Rooted paths are used as given, and bare names are looked up in the stubs folder; output
        /// goes to the system temp folder.
        /// </summary>
        internal static Types.ApplicationContext Context(params string[] files) =>
            new(files.Select(f => Path.IsPathRooted(f) ? f : StubSamples.PathOf(f)).ToArray(), Path.GetTempPath());

        internal Types.UnifiedSchedule<Primavera.Scheduling.Calendars.ProcessedCalendar> schedule => partitioned.unified.schedule;

        /// <summary>The unified id of the activity with this code.</summary>
        internal int Act(string code) => System.Array.IndexOf(schedule.network.activityCodes, code);

        /// <summary>
        /// Zero-based: period 0 runs from the first snapshot to the second.
        /// </summary>
        internal Simulation.DiffSimulation Period(int period) => partitioned.simulated.simulations.rawArrayUnsafe[period];
    }

    /// <summary>The sample snapshots under stubs/xer, found by walking up from the test binaries.</summary>
    internal static class StubSamples
    {
        public static string PathOf(string fileName)
        {
            // Stops at the first ancestor that has stubs/xer, and throws once the file-system root
            // is passed without finding one.
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                var folder = Path.Combine(dir.FullName, "stubs", "xer");
                if (Directory.Exists(folder))
                    return Path.Combine(folder, fileName);
            }
            throw new DirectoryNotFoundException("no stubs/xer above " + AppContext.BaseDirectory);
        }
    }
}
