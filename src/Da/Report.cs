using System;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using Da.Shared;
using Da.Views;

namespace Da;

public static class Report
{
    /// <summary>
    /// Start and end both at DateTime.MinValue, so the range covers no time.
    /// </summary>
    internal static readonly TimescaleRange EmptyRange = new TimescaleRange(DateTime.MinValue, DateTime.MinValue);
    /// <summary>
    /// Mutable shared static, starts at zero.
    /// </summary>
    internal static int Counter = 0;

    /// <summary>
    /// What the report shows of a dataset: one row per period, one per event that moved the target
    /// finish, and the name of the timeline unit the delays are counted in.
    /// </summary>
    public sealed class ReportData
    {
        public ReportData(string unitName, PeriodRow[] periods, DelayRow[] delays)
        {
            this.unitName = unitName;
            this.periods = periods;
            this.delays = delays;
        }

        public string unitName { get; }
        public PeriodRow[] periods { get; }
        public DelayRow[] delays { get; }
    }

    /// <summary>
    /// A period (numbered from 1): the data dates of its two snapshots, the target finish at its
    /// start and at its end, and the delay between them in timeline units.
    /// </summary>
    public sealed class PeriodRow
    {
        public PeriodRow(int period, DateTime dataDateBefore, DateTime dataDateAfter, DateTime targetFinishBefore,
            DateTime targetFinishAfter, double delay)
        {
            this.period = period;
            this.dataDateBefore = dataDateBefore;
            this.dataDateAfter = dataDateAfter;
            this.targetFinishBefore = targetFinishBefore;
            this.targetFinishAfter = targetFinishAfter;
            this.delay = delay;
        }

        public int period { get; }
        public DateTime dataDateBefore { get; }
        public DateTime dataDateAfter { get; }
        public DateTime targetFinishBefore { get; }
        public DateTime targetFinishAfter { get; }
        public double delay { get; }
    }

    /// <summary>
    /// An event that moved the target finish: its period, its kind, the activity (code, name and
    /// WBS full code; for a structure change the name of the WBS node its relationships share),
    /// and its impact in timeline units.
    /// </summary>
    public sealed class DelayRow
    {
        public DelayRow(int period, string eventKind, string activityCode, string activityName, string wbs, double impact)
        {
            this.period = period;
            this.eventKind = eventKind;
            this.activityCode = activityCode;
            this.activityName = activityName;
            this.wbs = wbs;
            this.impact = impact;
        }

        public int period { get; }
        public string eventKind { get; }
        public string activityCode { get; }
        public string activityName { get; }
        public string wbs { get; }
        public double impact { get; }
    }

    /// <summary>The report of an analysed dataset.</summary>
    internal static ReportData buildReportData(Da.DelayCalculation.PartitionedDataset partitioned)
    {
        var schedule = partitioned.unified.schedule;
        var unitMinutes = (double)partitioned.timeline.unitMinutes;
        var simulations = partitioned.simulated.simulations.rawArrayUnsafe;
        var periods = simulations.Select(simulation => new PeriodRow(simulation.diff.periodId + 1,
            schedule.baseDate.AddMinutes(simulation.diff.snapshotsDiff.before.dataDate), schedule.baseDate.AddMinutes(simulation.diff.snapshotsDiff.after.dataDate),
            schedule.baseDate.AddMinutes(simulation.initialTargetFinish), schedule.baseDate.AddMinutes(simulation.finalTargetFinish),
            (simulation.finalTargetFinish - simulation.initialTargetFinish) / unitMinutes)).ToArray();
        var delays = simulations.SelectMany(simulation =>
        {
            var after = simulation.diff.snapshotsDiff.after;
            return simulation.events.rawArrayUnsafe.Where(ev => ev.impact != 0).Select(ev =>
            {
                var rels = structureChangeRels(ev.simulationStep);
                var wbs = ev.activityId >= 0
                    ? Da.DelayCalculation.GetWbsFullCode(schedule.unifiedWbs.nodes, after.activityWbsNodes).Invoke(ev.activityId)
                    : rels.Length > 0
                        ? schedule.unifiedWbs.names[Da.DelayCalculation.GetCommonAncestorNameId(schedule.unifiedWbs.nodes, after.activityWbsNodes)
                            .Invoke(rels.Select(rel => schedule.network.rels.rawArrayUnsafe[rel]))]
                        : "";
                return new DelayRow(simulation.diff.periodId + 1, eventKind(ev.simulationStep),
                    ev.activityId >= 0 ? schedule.network.activityCodes[ev.activityId] : "",
                    ev.activityId >= 0 ? schedule.network.activityNames[after.activityNames.rawArrayUnsafe[ev.activityId]] : "",
                    wbs, ev.impact / unitMinutes);
            });
        }).ToArray();
        return new ReportData(partitioned.timeline.unitName, periods, delays);
    }

    /// <summary>A step's kind as the report names it; a revision by its SyntheticEvent case.</summary>
    static string eventKind(Da.Simulation.SimulationStep step) => step.Tag switch
    {
        0 => "Actual start",
        1 => "Actual finish",
        2 => "Data date",
        _ => ((Da.Simulation.SimulationStep.Revision)step).item1.GetType().Name,
    };

    /// <summary>The relationships a structure change adds or removes; none for any other step.</summary>
    static int[] structureChangeRels(Da.Simulation.SimulationStep step)
    {
        var batches = (step as Da.Simulation.SimulationStep.Revision)?.item1 switch
        {
            Da.SyntheticEvent.StructureChanged changed => new[] { changed.Item.batch },
            Da.SyntheticEvent.StructureInverted inverted => inverted.Item.batches,
            _ => Array.Empty<Da.ScheduleStructure.StructureChangeBatch>(),
        };
        return batches.SelectMany(batch => batch.addedRels.Concat(batch.removedRels)).ToArray();
    }

    /// <summary>Why the report could not be written.</summary>
    public sealed class ExportError
    {
        public ExportError(string reason)
        {
            this.reason = reason;
        }

        public string reason { get; }
    }

    /// <summary>The report's file: the dataset's name with .xlsx, in the output folder.</summary>
    internal static string reportFilePath(string outputFolderPath, string datasetName) =>
        Path.Combine(outputFolderPath, datasetName + ".xlsx");

    /// <summary>
    /// Writes the dataset's report as an Excel workbook: the sheets Periods and Delays, a header row
    /// each. Returns the number of data rows written; a folder that cannot be written fails the
    /// export.
    /// </summary>
    internal static int saveReportToExcel(Da.Annotations.DatasetModel<Da.Gantt.GanttViewState> dataset)
    {
        var report = dataset.reportData;
        using var workbook = new XLWorkbook();
        var periods = workbook.Worksheets.Add("Periods");
        writeRow(periods, 1, "Period", "Data date before", "Data date after", "Target finish before", "Target finish after",
            "Delay (" + report.unitName + ")");
        for (var i = 0; i < report.periods.Length; i++)
        {
            var row = report.periods[i];
            writeRow(periods, i + 2, row.period, row.dataDateBefore, row.dataDateAfter, row.targetFinishBefore, row.targetFinishAfter, row.delay);
        }
        var delays = workbook.Worksheets.Add("Delays");
        writeRow(delays, 1, "Period", "Event", "Activity code", "Activity name", "WBS", "Impact (" + report.unitName + ")");
        for (var i = 0; i < report.delays.Length; i++)
        {
            var row = report.delays[i];
            writeRow(delays, i + 2, row.period, row.eventKind, row.activityCode, row.activityName, row.wbs, row.impact);
        }
        workbook.SaveAs(reportFilePath(dataset.creationContext.outputFolderPath, dataset.datasetName));
        return report.periods.Length + report.delays.Length;
    }

    static void writeRow(IXLWorksheet sheet, int row, params XLCellValue[] values)
    {
        for (var column = 0; column < values.Length; column++)
            sheet.Cell(row, column + 1).Value = values[column];
    }
}
