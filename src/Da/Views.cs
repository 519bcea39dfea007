// Stand-in for the WPF window's Gantt view and its timescale (the window is not rebuilt).
using System;

namespace Da.Views
{
    public sealed class GanttController
    {
    }

    public sealed class TimescaleRange
    {
        public TimescaleRange(DateTime start, DateTime end)
        {
            this.start = start;
            this.end = end;
        }

        public DateTime start { get; }
        public DateTime end { get; }
    }
}
