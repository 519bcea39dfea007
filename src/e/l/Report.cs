using System;
using ClosedXML.Excel;
using Da.Shared;
using Da.Views;
using e;

namespace e.l;

static class Report
{
    /// <summary>
    /// Start and end both at DateTime.MinValue, so the range covers no time.
    /// </summary>
    internal static readonly TimescaleRange EmptyRange = new TimescaleRange(DateTime.MinValue, DateTime.MinValue);
    /// <summary>
    /// Mutable shared static, starts at zero.
    /// </summary>
    internal static int Counter = 0;
}
