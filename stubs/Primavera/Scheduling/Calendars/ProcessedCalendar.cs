// Stand-in for the schedule library's calendars (the library is not served by any registry).
// Plain calendars: every minute is working time, so durations, lags and dates are all counted in
// elapsed minutes. Own code, written from the program's callers.
using System;

namespace Primavera.Scheduling.Calendars
{
    [Serializable]
    public sealed class ProcessedCalendar
    {
        public ProcessedCalendar(Calendar calendar)
        {
            Name = calendar.Name;
        }

        public string Name { get; }

        /// <summary>The working intervals between two minutes: here the whole span.</summary>
        public CalendarWorkingInterval[] WorkingIntervals(int start, int finish)
        {
            return start < finish ? new[] { new CalendarWorkingInterval(start, finish) } : Array.Empty<CalendarWorkingInterval>();
        }
    }

    /// <summary>Working time from Start (inclusive) to Finish (exclusive), in minutes.</summary>
    [Serializable]
    public readonly struct CalendarWorkingInterval
    {
        public CalendarWorkingInterval(int start, int finish)
        {
            Start = start;
            Finish = finish;
        }

        public int Start { get; }
        public int Finish { get; }
    }
}
