// Stand-in for the schedule library's XER reader (the library is not served by any registry).
// Own code, written from the program's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using Microsoft.FSharp.Core;
using UtilFs.Collections;

namespace Primavera
{
    /// <summary>
    /// Reads an XER export into a Schedule. ReadTables splits the text into named tables. Each
    /// table has %F column names and %R rows, and reading stops at %E. Parse then reads PROJECT,
    /// CALENDAR, PROJWBS, TASK and TASKPRED in that order. It maps each file id to a dense index as
    /// it goes, so that later tables can refer back to earlier rows. Along the way it counts the
    /// features that AdvancedScheduleFeatureStats reports. Any bad input throws XerFormatException,
    /// and ParseSchedule turns that into an Error result.
    /// </summary>
    public static class XerParser
    {
        public sealed class Options
        {
        }

        /// <summary>The snapshot file to parse.</summary>
        public sealed class ProjectInfo
        {
            public ProjectInfo(string filePath)
            {
                FilePath = filePath;
            }

            public string FilePath { get; }
        }

        public sealed class Output
        {
            public Output(Schedule schedule, AdvancedScheduleFeatureStats advancedFeatureStats)
            {
                Schedule = schedule;
                AdvancedFeatureStats = advancedFeatureStats;
            }

            public Schedule Schedule { get; }
            public AdvancedScheduleFeatureStats AdvancedFeatureStats { get; }
            public DateTime DataDate => Schedule.DataDate;
        }

        /// <summary>Why a file could not be read as a schedule.</summary>
        [Serializable]
        public sealed class ParseScheduleError : IEquatable<ParseScheduleError>, IStructuralEquatable
        {
            public ParseScheduleError(string filePath, string message)
            {
                FilePath = filePath;
                Message = message;
            }

            public string FilePath { get; }
            public string Message { get; }

            public int GetHashCode(IEqualityComparer comp) => HashCode.Combine(FilePath, Message);
            public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as ParseScheduleError);
            public bool Equals(ParseScheduleError obj) => obj != null && FilePath == obj.FilePath && Message == obj.Message;
            public override bool Equals(object obj) => Equals(obj as ParseScheduleError);
            public override string ToString() => $"{FilePath}: {Message}";
        }

        /// <summary>Counts of the schedule features that the delay analysis does not support.</summary>
        [Serializable]
        public sealed class AdvancedScheduleFeatureStats : IEquatable<AdvancedScheduleFeatureStats>, IStructuralEquatable
        {
            public AdvancedScheduleFeatureStats(int numResourceDependentActivities, bool usesExternalRelationships,
                int numExternalRelationships, int numActivitiesWithExternalStartOrFinish,
                bool usesNonstandardProgressedSchedulingMode, bool usesNonstandardStartToStartLagMode,
                bool usesNonstandardLagCalendarMode)
            {
                NumResourceDependentActivities = numResourceDependentActivities;
                UsesExternalRelationships = usesExternalRelationships;
                NumExternalRelationships = numExternalRelationships;
                NumActivitiesWithExternalStartOrFinish = numActivitiesWithExternalStartOrFinish;
                UsesNonstandardProgressedSchedulingMode = usesNonstandardProgressedSchedulingMode;
                UsesNonstandardStartToStartLagMode = usesNonstandardStartToStartLagMode;
                UsesNonstandardLagCalendarMode = usesNonstandardLagCalendarMode;
            }

            public int NumResourceDependentActivities { get; }
            public bool UsesExternalRelationships { get; }
            public int NumExternalRelationships { get; }
            public int NumActivitiesWithExternalStartOrFinish { get; }
            public bool UsesNonstandardProgressedSchedulingMode { get; }
            public bool UsesNonstandardStartToStartLagMode { get; }
            public bool UsesNonstandardLagCalendarMode { get; }

            public int GetHashCode(IEqualityComparer comp) => HashCode.Combine(NumResourceDependentActivities,
                UsesExternalRelationships, NumExternalRelationships, NumActivitiesWithExternalStartOrFinish,
                UsesNonstandardProgressedSchedulingMode, UsesNonstandardStartToStartLagMode, UsesNonstandardLagCalendarMode);

            public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as AdvancedScheduleFeatureStats);

            public bool Equals(AdvancedScheduleFeatureStats obj) => obj != null
                && NumResourceDependentActivities == obj.NumResourceDependentActivities
                && UsesExternalRelationships == obj.UsesExternalRelationships
                && NumExternalRelationships == obj.NumExternalRelationships
                && NumActivitiesWithExternalStartOrFinish == obj.NumActivitiesWithExternalStartOrFinish
                && UsesNonstandardProgressedSchedulingMode == obj.UsesNonstandardProgressedSchedulingMode
                && UsesNonstandardStartToStartLagMode == obj.UsesNonstandardStartToStartLagMode
                && UsesNonstandardLagCalendarMode == obj.UsesNonstandardLagCalendarMode;

            public override bool Equals(object obj) => Equals(obj as AdvancedScheduleFeatureStats);
        }

        /// <summary>
        /// Reads the snapshot file named by info as an XER export (tab-separated %T/%F/%R rows).
        /// </summary>
        public static FSharpResult<Output, ParseScheduleError> ParseSchedule(CancellationToken token, Options options, ProjectInfo info)
        {
            try
            {
                return FSharpResult<Output, ParseScheduleError>.NewOk(Parse(token, info.FilePath));
            }
            catch (XerFormatException e)
            {
                return FSharpResult<Output, ParseScheduleError>.NewError(new ParseScheduleError(info.FilePath, e.Message));
            }
        }

        /// <summary>Bad input; ParseSchedule turns it into a ParseScheduleError.</summary>
        private sealed class XerFormatException : Exception
        {
            public XerFormatException(string message) : base(message)
            {
            }
        }

        private sealed class Table
        {
            public Table(string name)
            {
                Name = name;
            }

            public string Name { get; }
            public Dictionary<string, int> Columns { get; } = new Dictionary<string, int>();
            public List<string[]> Rows { get; } = new List<string[]>();

            /// <summary>The position of a column; -1 when it is absent and not required.</summary>
            public int Column(string name, bool required = true)
            {
                if (Columns.TryGetValue(name, out var index))
                    return index;
                if (required)
                    throw new XerFormatException($"table {Name} has no column {name}");
                return -1;
            }

            public static string Value(string[] row, int column)
            {
                return column >= 0 && column < row.Length ? row[column] : "";
            }
        }

        private const string DateFormat = "yyyy-MM-dd HH:mm";

        private static Output Parse(CancellationToken token, string filePath)
        {
            var tables = ReadTables(token, filePath);

            token.ThrowIfCancellationRequested();
            var project = RequireTable(tables, "PROJECT");
            if (project.Rows.Count == 0)
                throw new XerFormatException("table PROJECT has no rows");
            var projRow = project.Rows[0];
            var projId = Table.Value(projRow, project.Column("proj_id"));
            var projectCode = Table.Value(projRow, project.Column("proj_short_name"));
            var dataDateText = Table.Value(projRow, project.Column("last_recalc_date"));
            var dataDate = ParseDate(project, "last_recalc_date", dataDateText);
            if (dataDate.IsNone)
                throw new XerFormatException("table PROJECT has an empty last_recalc_date");
            var retainedLogic = Table.Value(projRow, project.Column("sched_retained_logic", false));
            var progressOverride = Table.Value(projRow, project.Column("sched_progress_override", false));
            var lagEarlyStart = Table.Value(projRow, project.Column("sched_lag_early_start_flag", false));
            var lagCalendar = Table.Value(projRow, project.Column("sched_calendar_on_relationship_lag", false));

            token.ThrowIfCancellationRequested();
            var calendarTable = RequireTable(tables, "CALENDAR");
            var clndrIdCol = calendarTable.Column("clndr_id");
            var clndrNameCol = calendarTable.Column("clndr_name");
            var clndrDataCol = calendarTable.Column("clndr_data");
            var calendarIds = new Dictionary<string, int>();
            var calendars = new List<Calendar>();
            foreach (var row in calendarTable.Rows)
            {
                var id = AddId(calendarTable, "clndr_id", calendarIds, Table.Value(row, clndrIdCol));
                calendars.Add(new Calendar(id, Table.Value(row, clndrNameCol), Table.Value(row, clndrDataCol)));
            }

            token.ThrowIfCancellationRequested();
            var wbsTable = RequireTable(tables, "PROJWBS");
            var wbsIdCol = wbsTable.Column("wbs_id");
            var parentCol = wbsTable.Column("parent_wbs_id");
            var rootFlagCol = wbsTable.Column("proj_node_flag");
            var wbsShortCol = wbsTable.Column("wbs_short_name");
            var wbsNameCol = wbsTable.Column("wbs_name");
            var wbsIds = new Dictionary<string, int>();
            foreach (var row in wbsTable.Rows)
                AddId(wbsTable, "wbs_id", wbsIds, Table.Value(row, wbsIdCol));
            var wbsNodes = new List<WbsNode>();
            foreach (var row in wbsTable.Rows)
            {
                var parent = Table.Value(row, rootFlagCol) == "Y"
                    ? FSharpValueOption<int>.ValueNone
                    : FSharpValueOption<int>.NewValueSome(Lookup(wbsTable, "parent_wbs_id", wbsIds, Table.Value(row, parentCol)));
                wbsNodes.Add(new WbsNode(wbsNodes.Count, parent, Table.Value(row, wbsShortCol), Table.Value(row, wbsNameCol)));
            }

            token.ThrowIfCancellationRequested();
            var taskTable = RequireTable(tables, "TASK");
            var taskIdCol = taskTable.Column("task_id");
            var taskWbsCol = taskTable.Column("wbs_id");
            var taskClndrCol = taskTable.Column("clndr_id");
            var codeCol = taskTable.Column("task_code");
            var nameCol = taskTable.Column("task_name");
            var typeCol = taskTable.Column("task_type");
            var origCol = taskTable.Column("target_drtn_hr_cnt");
            var remCol = taskTable.Column("remain_drtn_hr_cnt");
            var actStartCol = taskTable.Column("act_start_date");
            var actEndCol = taskTable.Column("act_end_date");
            var cstrTypeCol = taskTable.Column("cstr_type");
            var cstrDateCol = taskTable.Column("cstr_date");
            var suspendCol = taskTable.Column("suspend_date");
            var resumeCol = taskTable.Column("resume_date");
            var extStartCol = taskTable.Column("external_early_start_date");
            var extEndCol = taskTable.Column("external_late_end_date");
            var taskIds = new Dictionary<string, int>();
            var activities = new List<Activity>();
            var numResourceDependent = 0;
            var numExternalStartOrFinish = 0;
            foreach (var row in taskTable.Rows)
            {
                var id = AddId(taskTable, "task_id", taskIds, Table.Value(row, taskIdCol));
                var type = ParseActivityType(Table.Value(row, typeCol));
                if (type == ActivityType.ResourceDependent)
                    numResourceDependent++;
                var constraintType = ParseConstraintType(Table.Value(row, cstrTypeCol));
                var constraintDate = ParseDate(taskTable, "cstr_date", Table.Value(row, cstrDateCol));
                var constraint = new ActivityConstraint(constraintType,
                    constraintType == ConstraintType.None ? FSharpValueOption<DateTime>.ValueNone : constraintDate);
                if (ParseDate(taskTable, "external_early_start_date", Table.Value(row, extStartCol)).IsSome
                    || ParseDate(taskTable, "external_late_end_date", Table.Value(row, extEndCol)).IsSome)
                    numExternalStartOrFinish++;
                activities.Add(new Activity(id, Table.Value(row, codeCol), Table.Value(row, nameCol),
                    Lookup(taskTable, "wbs_id", wbsIds, Table.Value(row, taskWbsCol)),
                    Lookup(taskTable, "clndr_id", calendarIds, Table.Value(row, taskClndrCol)),
                    type,
                    ParseHoursAsMinutes(taskTable, "target_drtn_hr_cnt", Table.Value(row, origCol)),
                    ParseHoursAsMinutes(taskTable, "remain_drtn_hr_cnt", Table.Value(row, remCol)),
                    ParseDate(taskTable, "act_start_date", Table.Value(row, actStartCol)),
                    ParseDate(taskTable, "act_end_date", Table.Value(row, actEndCol)),
                    constraint,
                    ParseDate(taskTable, "suspend_date", Table.Value(row, suspendCol)),
                    ParseDate(taskTable, "resume_date", Table.Value(row, resumeCol))));
            }

            token.ThrowIfCancellationRequested();
            var predTable = RequireTable(tables, "TASKPRED");
            var succCol = predTable.Column("task_id");
            var predCol = predTable.Column("pred_task_id");
            var succProjCol = predTable.Column("proj_id");
            var predProjCol = predTable.Column("pred_proj_id");
            var predTypeCol = predTable.Column("pred_type");
            var lagCol = predTable.Column("lag_hr_cnt");
            var relationships = new List<Relationship>();
            var numExternal = 0;
            foreach (var row in predTable.Rows)
            {
                if (Table.Value(row, predProjCol) != Table.Value(row, succProjCol))
                {
                    numExternal++;
                    continue;
                }
                relationships.Add(new Relationship(
                    Lookup(predTable, "pred_task_id", taskIds, Table.Value(row, predCol)),
                    Lookup(predTable, "task_id", taskIds, Table.Value(row, succCol)),
                    ParseRelationshipType(Table.Value(row, predTypeCol)),
                    ParseHoursAsMinutes(predTable, "lag_hr_cnt", Table.Value(row, lagCol))));
            }

            var schedule = new Schedule(projectCode, dataDate.Value,
                new TypedIndexArray<Calendar>(calendars.ToArray()),
                new TypedIndexArray<WbsNode>(wbsNodes.ToArray()),
                new TypedIndexArray<Activity>(activities.ToArray()),
                relationships.ToArray());
            var stats = new AdvancedScheduleFeatureStats(numResourceDependent, numExternal > 0, numExternal,
                numExternalStartOrFinish,
                retainedLogic == "N" || progressOverride == "Y",
                lagEarlyStart == "Y",
                lagCalendar != "" && lagCalendar != "rcal_Predecessor");
            return new Output(schedule, stats);
        }

        private static Dictionary<string, Table> ReadTables(CancellationToken token, string filePath)
        {
            string text;
            try
            {
                text = File.ReadAllText(filePath, Encoding.UTF8);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException
                || e is NotSupportedException || e is System.Security.SecurityException)
            {
                throw new XerFormatException($"cannot read the file: {e.Message}");
            }

            var lines = text.Split('\n');
            if (!lines[0].TrimStart('\uFEFF').StartsWith("ERMHDR", StringComparison.Ordinal))
                throw new XerFormatException("not an XER file: it does not start with ERMHDR");
            var tables = new Dictionary<string, Table>();
            Table current = null;
            for (var i = 1; i < lines.Length; i++)
            {
                var fields = lines[i].TrimEnd('\r').Split('\t');
                switch (fields[0])
                {
                    case "%T":
                        token.ThrowIfCancellationRequested();
                        current = new Table(fields.Length > 1 ? fields[1] : "");
                        tables[current.Name] = current;
                        break;
                    case "%F":
                        if (current == null)
                            throw new XerFormatException($"line {i + 1}: %F outside a table");
                        for (var c = 1; c < fields.Length; c++)
                            current.Columns.TryAdd(fields[c], c - 1);
                        break;
                    case "%R":
                        if (current == null)
                            throw new XerFormatException($"line {i + 1}: %R outside a table");
                        current.Rows.Add(fields[1..]);
                        break;
                    case "%E":
                        return tables;
                }
            }
            return tables;
        }

        private static Table RequireTable(Dictionary<string, Table> tables, string name)
        {
            if (!tables.TryGetValue(name, out var table))
                throw new XerFormatException($"table {name} is missing");
            return table;
        }

        /// <summary>Gives the file's id the next schedule-local index.</summary>
        private static int AddId(Table table, string column, Dictionary<string, int> ids, string value)
        {
            if (!ids.TryAdd(value, ids.Count))
                throw new XerFormatException($"table {table.Name}: duplicate {column} '{value}'");
            return ids[value];
        }

        private static int Lookup(Table table, string column, Dictionary<string, int> ids, string value)
        {
            if (!ids.TryGetValue(value, out var id))
                throw new XerFormatException($"table {table.Name}: {column} '{value}' refers to nothing known");
            return id;
        }

        private static FSharpValueOption<DateTime> ParseDate(Table table, string column, string value)
        {
            if (value == "")
                return FSharpValueOption<DateTime>.ValueNone;
            if (!DateTime.TryParseExact(value, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                throw new XerFormatException($"table {table.Name}: {column} '{value}' is not a date");
            return FSharpValueOption<DateTime>.NewValueSome(date);
        }

        private static int ParseHoursAsMinutes(Table table, string column, string value)
        {
            if (!decimal.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var hours)
                || Math.Abs(hours) > int.MaxValue / 60)
                throw new XerFormatException($"table {table.Name}: {column} '{value}' is not a number of hours");
            return (int)Math.Round(hours * 60, MidpointRounding.AwayFromZero);
        }

        private static ActivityType ParseActivityType(string value)
        {
            switch (value)
            {
                case "TT_Task": return ActivityType.TaskDependent;
                case "TT_Rsrc": return ActivityType.ResourceDependent;
                case "TT_LOE": return ActivityType.LevelOfEffort;
                case "TT_Mile": return ActivityType.StartMilestone;
                case "TT_FinMile": return ActivityType.FinishMilestone;
                case "TT_WBS": return ActivityType.WbsSummary;
                default: throw new XerFormatException($"table TASK: task_type '{value}' is unknown");
            }
        }

        private static ConstraintType ParseConstraintType(string value)
        {
            switch (value)
            {
                case "CS_MSOA": return ConstraintType.StartOnOrAfter;
                case "CS_MSOB": return ConstraintType.StartOnOrBefore;
                case "CS_MEOA": return ConstraintType.FinishOnOrAfter;
                case "CS_MEOB": return ConstraintType.FinishOnOrBefore;
                default: return ConstraintType.None;
            }
        }

        private static RelationshipType ParseRelationshipType(string value)
        {
            switch (value)
            {
                case "PR_FS": return RelationshipType.FinishToStart;
                case "PR_SS": return RelationshipType.StartToStart;
                case "PR_FF": return RelationshipType.FinishToFinish;
                case "PR_SF": return RelationshipType.StartToFinish;
                default: throw new XerFormatException($"table TASKPRED: pred_type '{value}' is unknown");
            }
        }
    }
}
