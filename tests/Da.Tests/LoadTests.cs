/*
 * Checks how sample schedule snapshots are loaded into a dataset. The tests cover the order the
 * snapshots end up in, a parsed-schedule store that is kept on the application context and reused
 * by later loads, the reason given for each refused file, and the rule for which advanced schedule
 * features are accepted. Each test builds its context through SampleAnalysis.Context, so sample
 * file names resolve to the stubs folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Primavera;
using Xunit;

namespace Da.Tests
{
    public class LoadTests
    {
        [Fact]
        public void SnapshotsLoadOnePerFileInDataDateOrder()
        {
            var demo = SampleAnalysis.Demo.Value;

            // The shared Demo analysis passes demo-3 first, so this order shows that loading sorts
            // snapshots by data date rather than keeping the order they were given in.
            Assert.Equal(new[] { "demo-1", "demo-2", "demo-3" }, demo.loaded.projectInfos.rawArrayUnsafe.Select(p => Path.GetFileNameWithoutExtension(p.filePath)));
            Assert.Equal(new[] { 5, 12, 19 }, demo.loaded.projectInfos.rawArrayUnsafe.Select(p => p.dataDate.Day));
            Assert.Equal(3, demo.loaded.schedules.rawArrayUnsafe.Length);
            // The base date falls on the day of the earliest data date (the 5th).
            Assert.Equal(new DateTime(2026, 1, 5, 8, 0, 0), demo.loaded.baseDate);
        }

        [Fact]
        public void ASecondLoadReadsTheParsedScheduleStore()
        {
            var appCtx = SampleAnalysis.Context("demo-1.xer", "demo-2.xer");
            var first = DelayCalculation.loadDataset(appCtx, CancellationToken.None).ResultValue;
            var second = DelayCalculation.loadDataset(appCtx, CancellationToken.None).ResultValue;

            // The second load adds nothing to the store, so it still holds exactly one parsed
            // schedule per file.
            Assert.Equal(2, appCtx.parsedSchedules.Count);
            Assert.Same(first.schedules.rawArrayUnsafe[1], second.schedules.rawArrayUnsafe[1]);
            // A fresh context has its own empty store, so the same file parses into a new object;
            // reuse only happens within one context.
            Assert.NotSame(first.schedules.rawArrayUnsafe[1], DelayCalculation.loadDataset(SampleAnalysis.Context("demo-1.xer", "demo-2.xer"), CancellationToken.None).ResultValue.schedules.rawArrayUnsafe[1]);
        }

        [Fact]
        public void EachRefusedSnapshotIsReportedWithItsReason()
        {
            var folder = Directory.CreateTempSubdirectory().FullName;
            var demo1 = File.ReadAllText(StubSamples.PathOf("demo-1.xer"));
            var notXer = Path.Combine(folder, "notes.xer");
            File.WriteAllText(notXer, "minutes of the site meeting");
            var resourceDependent = Path.Combine(folder, "resources.xer");
            // Changing the type on the Landscaping row makes exactly one activity resource
            // dependent, as the UsesUnsupportedFeatures assertion below expects.
            File.WriteAllText(resourceDependent, demo1.Replace("Landscaping\tTT_Task", "Landscaping\tTT_Rsrc"));
            var cycle = Path.Combine(folder, "cycle.xer");
            // The row inserted before the marker makes A1040 and A1050 depend on each other, so
            // the file loads but is refused with a cycle.
            File.WriteAllText(cycle, demo1.Replace("%E", "%R\t2099\t1040\t1050\t1\t1\tPR_FS\t0\n%E"));

            var failures = DelayCalculation.loadDataset(SampleAnalysis.Context(notXer, "demo-1.xer", resourceDependent, cycle), CancellationToken.None)
                .ErrorValue.problemsByProject.ToDictionary(p => p.Item1.projectInfo.filePath, p => p.Item2);

            // The accepted demo-1 is absent from the failures, and the failing files keep the
            // order they were passed in.
            Assert.Equal(new[] { notXer, resourceDependent, cycle }, failures.Keys);
            Assert.Equal(notXer, ((DelayCalculation.LoadFailure.ParseError)failures[notXer]).Item.FilePath);
            Assert.Equal(1, ((DelayCalculation.LoadFailure.UsesUnsupportedFeatures)failures[resourceDependent]).Item.NumResourceDependentActivities);
            Assert.Equal(new[] { "A1040", "A1050" }, ((DelayCalculation.LoadFailure.HasCycle)failures[cycle]).Item.Select(a => a.Code).OrderBy(c => c));
        }

        [Fact]
        public void OnlySchedulesWithoutAdvancedFeaturesAreAcceptable()
        {
            // All arguments default to "off", so each call below turns on a single feature.
            XerParser.AdvancedScheduleFeatureStats stats(int resourceDependent = 0, bool external = false, int externalCount = 0, int externalDates = 0,
                bool progressMode = false, bool lagMode = false, bool lagCalendar = false) =>
                new(resourceDependent, external, externalCount, externalDates, progressMode, lagMode, lagCalendar);

            Assert.True(DelayCalculation.advancedFeaturesAreAcceptable(stats()));
            // The external flag alone is acceptable; only an actual external count, such as 1 in
            // the next line, makes the schedule unacceptable.
            Assert.True(DelayCalculation.advancedFeaturesAreAcceptable(stats(external: true)));
            Assert.False(DelayCalculation.advancedFeaturesAreAcceptable(stats(external: true, externalCount: 1)));
            Assert.False(DelayCalculation.advancedFeaturesAreAcceptable(stats(resourceDependent: 1)));
            Assert.False(DelayCalculation.advancedFeaturesAreAcceptable(stats(externalDates: 1)));
            Assert.False(DelayCalculation.advancedFeaturesAreAcceptable(stats(progressMode: true)));
            Assert.False(DelayCalculation.advancedFeaturesAreAcceptable(stats(lagMode: true)));
            Assert.False(DelayCalculation.advancedFeaturesAreAcceptable(stats(lagCalendar: true)));
        }
    }
}
