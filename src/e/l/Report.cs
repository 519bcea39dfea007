using System;
using ClosedXML.Excel;
using Da.Shared;
using Da.Views;
using e;

namespace e.l;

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

    /// <summary>What the report shows of a dataset. Empty until the report is written.</summary>
    public sealed class ReportData
    {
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
        System.IO.Path.Combine(outputFolderPath, datasetName + ".xlsx");

    /// <summary>Writes the dataset's report as an Excel workbook.</summary>
    internal static int saveReportToExcel(Da.Annotations.DatasetModel<Da.Gantt.GanttViewState> dataset)
    {
        throw new NotImplementedException();
    }
}
