using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Primavera.Scheduling.Calendars;

namespace Da.Types
{
    /// <summary>How the timeline is partitioned.</summary>
    [Serializable]
    public sealed class CalendarPartitionSettings
    {
        public CalendarPartitionSettings(Da.Shared.TimelinePartitionScheme cpsUnit)
        {
            this.cpsUnit = cpsUnit;
        }

        public Da.Shared.TimelinePartitionScheme cpsUnit { get; }
    }

    [Serializable]
    public sealed class NavSettings
    {
        /// <summary>How many instances of inputs and of outputs the schedule cache aims to keep.</summary>
        public NavSettings(int nsPairwiseCacheSettings)
        {
            this.nsPairwiseCacheSettings = nsPairwiseCacheSettings;
        }

        public int nsPairwiseCacheSettings { get; }
    }

    [Serializable]
    public sealed class ReachabilitySettings
    {
        /// <summary>
        /// The near-critical limit a new dataset is analysed with: an activity whose float towards
        /// the target is at most this many minutes is near-critical.
        /// </summary>
        public ReachabilitySettings(int nearCriticalMaxMinutes)
        {
            this.nearCriticalMaxMinutes = nearCriticalMaxMinutes;
        }

        public int nearCriticalMaxMinutes { get; }
    }

    /// <summary>
    /// The application's settings and shared state: the snapshot files to open, where output goes,
    /// the parsed-schedule store (parsedSchedules), and the dataset currently open.
    /// </summary>
    public sealed class ApplicationContext
    {
        public ApplicationContext(string[] snapshotPaths, string outputFolderPath)
        {
            this.snapshotPaths = snapshotPaths;
            this.outputFolderPath = outputFolderPath;
        }

        public string[] snapshotPaths;
        public string outputFolderPath;

        /// <summary>Parsed schedules by the cache id of their file, so a file read before is not parsed again.</summary>
        public ConcurrentDictionary<Guid, Primavera.XerParser.Output> parsedSchedules = new();

        /// <summary>Processed calendars by calendar version, shared by every dataset opened.</summary>
        public Dictionary<string, ProcessedCalendar> clCalendars = new();

        /// <summary>Minutes in one timeline unit, and that unit's name.</summary>
        public int importTimelineUnits = 1440;
        public string datasetUnit = "days";

        public CalendarPartitionSettings calendarPartitionSettings = new(Da.Shared.TimelinePartitionScheme.ByPeriod);
        public NavSettings navSettings = new(8);
        public DelayCalculation.CacheMode envSettings = DelayCalculation.CacheMode.UseCache;
        public ReachabilitySettings reachabilitySettings = new(0);

        /// <summary>The dataset's name; None takes the name of the primary snapshot's file.</summary>
        public FSharpOption<string> timelineFileName = FSharpOption<string>.None;

        /// <summary>Which loaded snapshot is the primary one; -1 is the last.</summary>
        public int primNodeListIndex = -1;

        /// <summary>The first and last loaded snapshot analysed; -1 as the last is the last snapshot.</summary>
        public int srTimelineStartIdx = 0;
        public int srTimelineFinishIdx = -1;

        /// <summary>Whether the timeline is cut into partitions, and the units per partition under ByUnits.</summary>
        public bool srPartitioned = true;
        public int srPartPar = 7;

        public FSharpValueOption<DelayCalculation.LoadedDataset> acLoadedDataset = FSharpValueOption<DelayCalculation.LoadedDataset>.ValueNone;
        public FSharpValueOption<Annotations.DatasetModel<Gantt.GanttViewState>> acCoreDatasetModel = FSharpValueOption<Annotations.DatasetModel<Gantt.GanttViewState>>.ValueNone;
    }
}
