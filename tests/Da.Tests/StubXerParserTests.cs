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
        public void Demo3HasTheInspectionBetweenStructureAndFitOut()
        {
            var schedule = StubSamples.Parse(StubSamples.PathOf("demo-3.xer")).Schedule;

            var inspection = ByCode(schedule, "A1055");
            Assert.Equal("Inspection", inspection.Name);
            Assert.Equal(24 * 60, inspection.RemainingDuration);
            Assert.Equal(10, schedule.Activities.rawArrayUnsafe.Length);
            Assert.Contains("A1050>A1055 FinishToStart 0", Links(schedule));
            Assert.Contains("A1055>A1060 FinishToStart 0", Links(schedule));
            Assert.DoesNotContain("A1050>A1060 FinishToStart 0", Links(schedule));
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

        [Fact]
        public void AResourceDependentTaskIsCountedInTheFeatureStats()
        {
            var lines = new[]
            {
                "ERMHDR\t19.12\t2026-01-05\tProject\tadmin\tdbx\tProject Management\tUSD",
                "%T\tPROJECT", "%F\tproj_id\tproj_short_name\tlast_recalc_date", "%R\t1\tP\t2026-01-05 08:00",
                "%T\tCALENDAR", "%F\tclndr_id\tclndr_name\tclndr_data", "%R\t10\t24h\tx",
                "%T\tPROJWBS", "%F\twbs_id\tparent_wbs_id\tproj_node_flag\twbs_short_name\twbs_name", "%R\t100\t1\tY\tP\tP",
                "%T\tTASK",
                "%F\ttask_id\twbs_id\tclndr_id\ttask_code\ttask_name\ttask_type\ttarget_drtn_hr_cnt\tremain_drtn_hr_cnt"
                    + "\tact_start_date\tact_end_date\tcstr_type\tcstr_date\tsuspend_date\tresume_date"
                    + "\texternal_early_start_date\texternal_late_end_date",
                "%R\t1\t100\t10\tR1\tCrew\tTT_Rsrc\t8\t8\t\t\t\t\t\t\t\t",
                "%R\t2\t100\t10\tT1\tWork\tTT_Task\t8\t8\t\t\t\t\t\t\t\t",
                "%T\tTASKPRED", "%F\ttask_id\tpred_task_id\tproj_id\tpred_proj_id\tpred_type\tlag_hr_cnt",
                "%R\t2\t1\t1\t1\tPR_FS\t0",
                "%E"
            };
            var path = Path.GetTempFileName();
            try
            {
                File.WriteAllLines(path, lines);
                var stats = StubSamples.Parse(path).AdvancedFeatureStats;

                Assert.Equal(1, stats.NumResourceDependentActivities);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
