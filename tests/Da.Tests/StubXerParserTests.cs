using System;
using System.IO;
using System.Linq;
using System.Threading;
using Primavera;
using Xunit;

namespace Da.Tests
{
    /// <summary>The sample snapshots under stubs/xer, found by walking up from the test binaries.</summary>
    internal static class StubSamples
    {
        public static string PathOf(string fileName)
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                var folder = Path.Combine(dir.FullName, "stubs", "xer");
                if (Directory.Exists(folder))
                    return Path.Combine(folder, fileName);
            }
            throw new DirectoryNotFoundException("no stubs/xer above " + AppContext.BaseDirectory);
        }

        public static XerParser.Output Parse(string path)
        {
            var result = XerParser.ParseSchedule(CancellationToken.None, new XerParser.Options(), new XerParser.ProjectInfo(path));
            Assert.True(result.IsOk, result.IsError ? result.ErrorValue.ToString() : "");
            return result.ResultValue;
        }
    }

    public class StubXerParserTests
    {
        private static Activity ByCode(Schedule schedule, string code)
        {
            return schedule.Activities.rawArrayUnsafe.Single(a => a.Code == code);
        }

        private static string[] Links(Schedule schedule)
        {
            var acts = schedule.Activities.rawArrayUnsafe;
            return schedule.Relationships
                .Select(r => $"{acts[r.PredecessorId].Code}>{acts[r.SuccessorId].Code} {r.Type} {r.Lag}")
                .ToArray();
        }

        [Fact]
        public void Demo1GivesTheProjectItsActivitiesAndRelationships()
        {
            var output = StubSamples.Parse(StubSamples.PathOf("demo-1.xer"));
            var schedule = output.Schedule;

            Assert.Equal("DEMO", schedule.ProjectCode);
            Assert.Equal(new DateTime(2026, 1, 5, 8, 0, 0), output.DataDate);
            Assert.Equal(9, schedule.Activities.rawArrayUnsafe.Length);
            Assert.Equal(10, schedule.Relationships.Length);
            Assert.Equal("24h", Assert.Single(schedule.Calendars.rawArrayUnsafe).Name);
            Assert.Equal(new[] { "DEMO", "DES", "CON" }, schedule.WbsNodes.rawArrayUnsafe.Select(w => w.ShortCode));
            Assert.True(schedule.WbsNodes.rawArrayUnsafe[0].ParentNodeId.IsNone);

            var procurement = ByCode(schedule, "A1030");
            Assert.Equal("Procurement", procurement.Name);
            Assert.Equal(96 * 60, procurement.OriginalDuration);
            Assert.Equal(96 * 60, procurement.RemainingDuration);
            Assert.Equal("CON", schedule.WbsNodes.rawArrayUnsafe[procurement.WbsNodeId].ShortCode);
            Assert.True(procurement.ActualStart.IsNone);
            Assert.Contains("A1010>A1030 StartToStart 1440", Links(schedule));
            Assert.Contains("A1030>A1040 FinishToStart 0", Links(schedule));
            Assert.Equal(new XerParser.AdvancedScheduleFeatureStats(0, false, 0, 0, false, false, false), output.AdvancedFeatureStats);
        }

        [Fact]
        public void AFileThatIsNotXerGivesAnErrorNamingTheFile()
        {
            var path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path, "task_code,task_name\nA1000,Start\n");
                var result = XerParser.ParseSchedule(CancellationToken.None, new XerParser.Options(), new XerParser.ProjectInfo(path));

                Assert.True(result.IsError);
                Assert.Equal(path, result.ErrorValue.FilePath);
                Assert.Contains(path, result.ErrorValue.ToString());
            }
            finally
            {
                File.Delete(path);
            }
        }

    }
}
