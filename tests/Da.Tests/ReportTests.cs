/*
 * Checks the Excel report built from the analysed samples. It covers the contents of the Periods
 * and Delays sheets, how a failed export is shown to the user, and that reanalysis rebuilds the
 * report data. Initialized turns a SampleAnalysis into an initialized model that writes to a
 * chosen folder. Dispatched runs a command and returns the first message it dispatches, which the
 * tests then pass back through Program.update.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ClosedXML.Excel;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Xunit;

namespace Da.Tests
{
    using MsgCmd = FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>;

    public class ReportTests
    {
        /// <summary>
        /// Matches the base date of the loaded samples; report times are this date plus minutes
        /// from the analysis.
        /// </summary>
        static readonly DateTime BaseDate = new(2026, 1, 5, 8, 0, 0);

        [Fact]
        public void WorkbookHoldsEachPeriodAndEachEventThatMovedTheTargetFinish()
        {
            var folder = Directory.CreateTempSubdirectory("da-report-").FullName;
            var (appCtx, model) = Initialized(SampleAnalysis.Demo.Value, folder);
            var dataset = model.dataset.Value;

            // The return value is the number of rows written; the last assertion ties it to the
            // sheets.
            var rows = Report.saveReportToExcel(dataset);

            // The workbook is written into the context's output folder, named after the dataset.
            using var workbook = new XLWorkbook(Path.Combine(folder, dataset.datasetName + ".xlsx"));
            var periods = workbook.Worksheet("Periods");
            Assert.Equal("Delay (days)", periods.Cell(1, 6).GetString());
            // One header row plus the two periods.
            Assert.Equal(3, periods.LastRowUsed().RowNumber());
            Assert.Equal(1, periods.Cell(2, 1).GetValue<int>());
            // 744 h is 31 days, so Jan 5 08:00 becomes Feb 5 08:00; 768 h is 32 days, giving Feb
            // 6.
            Assert.Equal(new DateTime(2026, 2, 5, 8, 0, 0), periods.Cell(2, 4).GetDateTime()); // 744 h after the base date
            Assert.Equal(new DateTime(2026, 2, 6, 8, 0, 0), periods.Cell(2, 5).GetDateTime()); // 768 h
            // Delay in days: 768 h minus 744 h is 24 h, or 1.0.
            Assert.Equal(1.0, periods.Cell(2, 6).GetDouble());
            Assert.Equal(2, periods.Cell(3, 1).GetValue<int>());
            // Period 2 starts at the time recorded in column 3 for period 1, so consecutive
            // periods join without a gap.
            Assert.Equal(periods.Cell(2, 3).GetDateTime(), periods.Cell(3, 2).GetDateTime());
            Assert.Equal(1.0, periods.Cell(3, 6).GetDouble());

            // Skip(1) drops the header row.
            var delays = workbook.Worksheet("Delays").RowsUsed().Skip(1).ToArray();
            var permits = delays.Single(row => row.Cell(2).GetString() == "ForecastDurationChanged");
            Assert.Equal(1, permits.Cell(1).GetValue<int>());
            Assert.Equal("A1020", permits.Cell(3).GetString());
            Assert.Equal("Permits", permits.Cell(4).GetString());
            Assert.Contains("DES", permits.Cell(5).GetString());
            Assert.Equal(2.0, permits.Cell(6).GetDouble());
            var structure = delays.Single(row => row.Cell(1).GetValue<int>() == 2);
            Assert.Equal("StructureChanged", structure.Cell(2).GetString());
            // A structural change is not tied to a single activity, so its code cell is empty.
            Assert.Equal("", structure.Cell(3).GetString());
            Assert.Equal("Construction", structure.Cell(5).GetString());
            Assert.Equal(1.0, structure.Cell(6).GetDouble());

            // Two period rows plus every delay row, with the headers not counted.
            Assert.Equal(2 + delays.Length, rows);
        }

        [Fact]
        public void ExportIntoAFolderThatCannotBeWrittenShowsTheError()
        {
            var file = Path.GetTempFileName();
            // The output folder sits under an existing file, so creating it or writing into it
            // cannot succeed.
            var (appCtx, model) = Initialized(SampleAnalysis.Demo.Value, Path.Combine(file, "out"));

            var exporting = Program.update(appCtx, Program.Msg.ExportReport, model);
            var completed = (Program.Msg.OnReportExportComplete)Dispatched(exporting.Item2);
            // The export still completes (it is not cancelled), carrying the error as its value.
            var error = ((Types.Cancellable<FSharpValueOption<Report.ExportError>>.Completed)completed.item).Item;
            var shown = Program.update(appCtx, completed, exporting.Item1).Item1;

            Assert.True(error.IsSome);
            // The error's reason is shown unchanged in a simple-message modal.
            Assert.Equal(error.Value.reason, ((Program.ModalDisplay.SimpleMessage)shown.modalDisplay).item);
        }

        [Fact]
        public void ReanalysisRebuildsTheReport()
        {
            var analysis = new SampleAnalysis("demo-3.xer", "demo-1.xer", "demo-2.xer");
            var (appCtx, model) = Initialized(analysis, Path.GetTempPath());
            var before = model.dataset.Value.reportData;

            var started = Program.update(appCtx, Program.Msg.NewSetTargetActivityView(new Shared.ElementHandle(analysis.Act("A1070"))), model);
            // The dispatched message is the reanalysis result; applying it to the waiting model
            // yields the reanalysed dataset.
            var reanalysed = Program.update(appCtx, Dispatched(started.Item2), started.Item1).Item1.dataset.Value;

            var finish = reanalysed.timelineState.simulated.simulations.rawArrayUnsafe[0].finalTargetFinish;
            Assert.NotEqual(before.periods[0].targetFinishAfter, reanalysed.reportData.periods[0].targetFinishAfter);
            // Report times are the base date plus the simulation's finish in minutes.
            Assert.Equal(BaseDate.AddMinutes(finish), reanalysed.reportData.periods[0].targetFinishAfter);
        }

        /// <summary>The model once the analysed samples are initialized, writing into this folder.</summary>
        static (Types.ApplicationContext, Program.Model) Initialized(SampleAnalysis analysis, string outputFolder)
        {
            // Same snapshots as the analysis, but the report goes into the given folder.
            var appCtx = new Types.ApplicationContext(analysis.appCtx.snapshotPaths, outputFolder);
            // The DatasetInitialized message carries no loaded dataset, so the context must
            // already hold it.
            appCtx.acLoadedDataset = FSharpValueOption<DelayCalculation.LoadedDataset>.NewValueSome(analysis.loaded);
            var initialized = Program.Msg.NewDatasetInitialized(TimeSpan.Zero, Guid.NewGuid(), analysis.partitioned.timeline.name,
                analysis.cache, analysis.partitioned);
            return (appCtx, Program.update(appCtx, initialized, Program.init(null).Item1).Item1);
        }

        /// <summary>Runs the command's subs and returns the message they dispatch.</summary>
        static Program.Msg Dispatched(MsgCmd command)
        {
            // TrySetResult keeps only the first dispatched message; any later ones are ignored.
            var dispatched = new TaskCompletionSource<Program.Msg>();
            foreach (var sub in command)
                sub.Invoke(FuncConvert.FromAction<Program.Msg>(msg => dispatched.TrySetResult(msg)));
            // Fails the test if no message arrives within a minute, rather than blocking forever.
            Assert.True(dispatched.Task.Wait(TimeSpan.FromMinutes(1)));
            return dispatched.Task.Result;
        }
    }
}
