/*
 * Turns a list of schedule snapshot files into the successive stages of a delay analysis: loading,
 * unification, diffing, structure analysis and customization. loadDataset reads and parses each
 * file under a content digest and orders the results by data date. unify maps every schedule onto
 * shared activity, relationship, WBS node and calendar ids, and fills per-snapshot arrays indexed
 * by those ids. diff pairs consecutive snapshots, analyzeStructures groups snapshots whose
 * activities and relationships are identical, and customize turns each pair's differences into an
 * ordered list of synthetic events. Each stage takes the previous stage's dataset and records its
 * own elapsed time, while appCtx.parsedSchedules and processedCalendars are shared dictionaries
 * filled as a side effect.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using Da.Customization;
using Microsoft.FSharp.Core;
using Primavera;
using Primavera.Scheduling.Calendars;
using UtilFs.Collections;

namespace Da
{
    public static partial class DelayCalculation
    {
        internal sealed partial class ReadSnapshotFile
        {
            /// <summary>
            /// The whole file is read once, and the recorded length is taken from those bytes
            /// rather than from a separate query, so length and content always agree; the write
            /// time comes from a second call made after the read.
            /// </summary>
            public override Tuple<string, SnapshotFile<byte[], DateTime, long>> Invoke(string path)
            {
                var bytes = File.ReadAllBytes(path);
                return Tuple.Create(path, new SnapshotFile<byte[], DateTime, long>(bytes, File.GetLastWriteTimeUtc(path), bytes.LongLength));
            }
        }

        internal sealed partial class OutputDataDate
        {
            /// <summary>
            /// The index half of the pair is ignored; only the parsed data date is returned, which
            /// loadDataset uses as its sort key.
            /// </summary>
            public override DateTime Invoke(ValueTuple<int, XerParser.Output> indexedOutput) => indexedOutput.Item2.DataDate;
        }

        /// <summary>Orders a WBS node's children by short code, then by id.</summary>
        internal sealed class ChildNodeOrder
        {
            /// <summary>
            /// Nodes of a single schedule, indexed by node id; both ids passed to Invoke must be
            /// valid indexes into this array.
            /// </summary>
            internal readonly TypedIndexArray<WbsNode> nodes;

            internal ChildNodeOrder(TypedIndexArray<WbsNode> nodes)
            {
                this.nodes = nodes;
            }

            /// <summary>
            /// Ordinal comparison keeps the order independent of culture, and the id tie-break
            /// means two distinct nodes never compare equal; e.g. children 7 and 3 that both have
            /// short code "A" order as 3, then 7.
            /// </summary>
            internal int Invoke(int childIdA, int childIdB)
            {
                var c = string.CompareOrdinal(nodes.rawArrayUnsafe[childIdA].ShortCode, nodes.rawArrayUnsafe[childIdB].ShortCode);
                return c != 0 ? c : childIdA.CompareTo(childIdB);
            }
        }

        /// <summary>
        /// Every path is read and parsed even after a failure, so the error lists all failing
        /// snapshots, not just the first; the dataset is only built when none fail.
        /// </summary>
        internal static FSharpResult<LoadedDataset, LoadFailureInfo> loadDataset(Types.ApplicationContext appCtx, CancellationToken token)
        {
            var sw = Stopwatch.StartNew();
            var load = new LoadSnapshot(appCtx, token, new XerParser.Options(), new FSharpRef<long>(0), new FSharpRef<long>(0));
            var loaded = new List<(CacheKeyedSnapshot<Guid, SnapshotToLoad> snapshot, XerParser.Output output)>();
            var problems = new List<Tuple<SnapshotToLoad, LoadFailure>>();
            for (var i = 0; i < appCtx.snapshotPaths.Length; i++)
            {
                // The data date is unknown until the file is parsed, so the info starts with
                // DateTime.MinValue and ValueNone and is rebuilt with the parsed date after
                // sorting; both indexes are the path's position i.
                var toLoad = new SnapshotToLoad(i, i, new Types.ProjectInfoSDA(appCtx.snapshotPaths[i], DateTime.MinValue, FSharpValueOption<DateTime>.ValueNone));
                var file = ReadSnapshotFile.Instance.Invoke(SnapshotFilePath.Instance.Invoke(toLoad));
                // The cache id is the MD5 digest of the file bytes packed into a Guid, so two
                // files with identical content get the same id wherever they live.
                var snapshot = new CacheKeyedSnapshot<Guid, SnapshotToLoad>(new Guid(MD5.HashData(file.Item2.bytes)), toLoad);
                var result = load.Invoke(snapshot);
                if (result.IsError)
                    problems.Add(Tuple.Create(toLoad, result.ErrorValue));
                else
                {
                    // This is written before it is known whether every file loads, so successful
                    // parses stay in appCtx.parsedSchedules even when the whole load returns an
                    // error; identical files share and overwrite one entry.
                    appCtx.parsedSchedules[snapshot.cacheId] = result.ResultValue;
                    loaded.Add((snapshot, result.ResultValue));
                }
            }
            if (problems.Count > 0)
                return FSharpResult<LoadedDataset, LoadFailureInfo>.NewError(new LoadFailureInfo(problems.ToArray()));

            // OrderBy is stable, so snapshots with equal data dates keep the order of
            // appCtx.snapshotPaths.
            var sorted = loaded.OrderBy(l => OutputDataDate.Instance.Invoke((l.snapshot.snapshot.xerNodeId, l.output))).ToArray();
            var projectInfos = sorted.Select(l => new Types.ProjectInfoSDA(l.snapshot.snapshot.projectInfo.filePath, l.output.DataDate, FSharpValueOption<DateTime>.NewValueSome(l.output.DataDate))).ToArray();
            // The data dates are folded through CombineDates starting from ValueNone; if the fold
            // still yields ValueNone, for example with no snapshot paths, the base date below
            // falls back to DateTime.MinValue.
            var baseDate = projectInfos.Select(new ProjectDataDate().Invoke).Aggregate(FSharpValueOption<DateTime>.ValueNone, CombineDates.Instance.Invoke);
            var snapshotIds = sorted.Select(l => l.snapshot.cacheId).ToArray();
            // The dataset id digests the 16-byte cache ids concatenated in data-date order, e.g.
            // 32 bytes for two snapshots, so the same files give the same id regardless of the
            // order their paths were listed, unless data dates tie.
            var datasetId = new Guid(MD5.HashData(snapshotIds.SelectMany(id => id.ToByteArray()).ToArray())).ToString();
            return FSharpResult<LoadedDataset, LoadFailureInfo>.NewOk(new LoadedDataset(
                new TypedIndexArray<Types.ProjectInfoSDA>(projectInfos), new TypedIndexArray<Schedule>(sorted.Select(l => l.output.Schedule).ToArray()),
                new TypedIndexArray<Guid>(snapshotIds), baseDate.IsSome ? baseDate.Value : DateTime.MinValue, datasetId, sw.Elapsed));
        }

        /// <summary>
        /// Expresses every schedule in one unified schedule: one activity per activity code, one WBS
        /// node per full code path, one relationship per predecessor, successor and type, one
        /// calendar slot per calendar name and one version per distinct definition, all times in
        /// minutes from the base date.
        /// </summary>
        internal static UnifiedDataset unify(TypedIndexArray<Schedule> schedules, DateTime baseDate, Dictionary<string, ProcessedCalendar> processedCalendars)
        {
            var sw = Stopwatch.StartNew();
            var scheds = schedules.rawArrayUnsafe;

            // Maps each WBS full code path to one global node id, so nodes with the same path in
            // different schedules share an id; RegisterWbsNode fills this and globalNodesById.
            var fullCodeToNodeGlobalId = new Helpers.AutoIncrementDictionary<string>();
            var globalNodesById = new Dictionary<int, Types.UnifiedWbsNode>();
            var wbsNodeNames = new Helpers.AutoIncrementDictionary<string>();
            // nodeGlobalIds[k][localNodeId] is the global id of schedule k's node; it is read
            // later to fill each snapshot's WBS arrays.
            var nodeGlobalIds = new int[scheds.Length][];
            for (var k = 0; k < scheds.Length; k++)
            {
                var nodes = scheds[k].WbsNodes;
                var n = nodes.rawArrayUnsafe.Length;
                // One child list per local node, filled in node array order, so RegisterWbsNode
                // can walk down from the roots.
                var childIds = new TypedIndexArray<List<int>>(Enumerable.Range(0, n).Select(_ => new List<int>()).ToArray());
                foreach (var node in nodes.rawArrayUnsafe.Where(node => node.ParentNodeId.IsSome))
                    childIds.rawArrayUnsafe[node.ParentNodeId.Value].Add(node.Id);
                var toGlobal = new TypedIndexArray<int>(new int[n]);
                // Only roots are passed in; descendants are reached through childIds, and each
                // root gets a fresh per-schedule string array of size n.
                foreach (var root in nodes.rawArrayUnsafe.Where(node => node.ParentNodeId.IsNone))
                    RegisterWbsNode(fullCodeToNodeGlobalId, globalNodesById, wbsNodeNames, nodes, childIds, new TypedIndexArray<string>(new string[n]), toGlobal, root);
                nodeGlobalIds[k] = toGlobal.rawArrayUnsafe;
            }

            // byCode holds one UnificationActivity per activity code across all snapshots, and the
            // first snapshot containing a code fixes its original duration in originalDurations.
            var byCode = new Dictionary<string, UnificationActivity>();
            var seenPreds = new HashSet<(string, string, RelationshipType)>();
            var originalDurations = new Dictionary<string, int>();
            foreach (var s in scheds)
            {
                foreach (var act in s.Activities.rawArrayUnsafe)
                {
                    if (!byCode.TryGetValue(act.Code, out var ua))
                    {
                        ua = new UnificationActivity(act.Code, new HashSet<string>(), DateTime.MaxValue, new List<(UnificationActivity, RelationshipType)>(), VisitState.NotVisited);
                        byCode.Add(act.Code, ua);
                        originalDurations.Add(act.Code, act.OriginalDuration);
                    }
                    ua.names.Add(act.Name);
                    // earliestActualFinish starts at DateTime.MaxValue, so an activity never
                    // finished in any snapshot keeps that value and sorts last in the traversal
                    // below.
                    if (act.ActualFinish.IsSome && act.ActualFinish.Value < ua.earliestActualFinish)
                        ua.earliestActualFinish = act.ActualFinish.Value;
                }
                foreach (var rel in s.Relationships)
                {
                    var pred = s.Activities.rawArrayUnsafe[rel.PredecessorId].Code;
                    var succ = s.Activities.rawArrayUnsafe[rel.SuccessorId].Code;
                    // Links are deduplicated by predecessor code, successor code and type, so a
                    // link repeated across snapshots is kept once, while two links between the
                    // same pair with different types stay separate; the set's size later sizes
                    // globalPredRels.
                    if (seenPreds.Add((pred, succ, rel.Type)))
                        byCode[succ].predecessors.Add((byCode[pred], rel.Type));
                }
            }

            // Predecessors are registered before their successors where the snapshots allow it, so
            // that only links closing a cycle across snapshots are resolved afterwards.
            var registrationOrder = new List<UnificationActivity>();
            // Depth-first visit that registers predecessors first; an activity already Visiting
            // returns at once, which cuts a cycle. E.g. A→B in one snapshot and B→A in another:
            // visiting A visits B, B's predecessor A is Visiting, so B is registered before A.
            void visit(UnificationActivity a)
            {
                if (!a.visitState.IsNotVisited)
                    return;
                a.visitState = VisitState.Visiting;
                foreach (var (pred, _) in a.predecessors)
                    visit(pred);
                a.visitState = VisitState.Visited;
                registrationOrder.Add(a);
            }
            // Starting points are taken in order of earliest actual finish, so activities finished
            // earlier are registered first; ties follow the dictionary's enumeration order.
            foreach (var a in byCode.Values.OrderBy(a => a.earliestActualFinish))
                visit(a);

            var numActs = byCode.Count;
            var activityNames = new Helpers.AutoIncrementDictionary<(int, string)>();
            var globalActIdByActCode = new Dictionary<string, int>();
            var globalRelIdByGlobalActIds = new Dictionary<(int, int, RelationshipType), int>();
            var globalPredRels = new Types.UnifiedRel[seenPreds.Count];
            var globalPredHandles = new Types.RelsHandle[numActs];
            var deferredPredRels = new List<(int, string, int, RelationshipType)>();
            var actCodes = new string[numActs];
            var nextGlobalActId = new FSharpRef<int>(0);
            var nextGlobalRelId = new FSharpRef<int>(0);
            // Global activity and relationship ids are handed out through the two shared counters
            // in registrationOrder, so a predecessor reached first gets the lower id.
            foreach (var a in registrationOrder)
                RegisterActivity(activityNames, globalActIdByActCode, globalRelIdByGlobalActIds, globalPredRels, globalPredHandles, deferredPredRels, actCodes, nextGlobalActId, nextGlobalRelId, a);
            // Deferred links carry the predecessor's code rather than its id; by now every
            // activity has an id, so the code lookup succeeds and the relationship slot reserved
            // under relId is filled.
            foreach (var (relId, predCode, succId, type) in deferredPredRels)
            {
                var predId = globalActIdByActCode[predCode];
                // Add throws on a duplicate key, so a deferred (predecessor, successor, type) must
                // not have been registered already.
                globalRelIdByGlobalActIds.Add((predId, succId, type), relId);
                globalPredRels[relId] = new Types.UnifiedRel(relId, predId, succId, type);
            }

            // A calendar slot is one per name and a version one per distinct (name, data) pair;
            // e.g. "Std" with data X in schedule 0 and data Y in schedule 1 gives slot 0 with
            // versions 0 and 1.
            var slotByName = new Dictionary<string, int>();
            var versionByDefinition = new Dictionary<(string, string), int>();
            var versions = new List<Types.UnifiedCalendarVersion>();
            var calendars = new List<ProcessedCalendar>();
            var firstVersionOfSlot = new List<int>();
            foreach (var cal in scheds.SelectMany(s => s.Calendars.rawArrayUnsafe))
            {
                if (!versionByDefinition.ContainsKey((cal.Name, cal.Data)))
                {
                    versionByDefinition.Add((cal.Name, cal.Data), versions.Count);
                    versions.Add(new Types.UnifiedCalendarVersion());
                    // processedCalendars outlives this call, so a definition already processed by
                    // an earlier call is reused instead of built again.
                    var key = cal.Name + "\n" + cal.Data;
                    if (!processedCalendars.ContainsKey(key))
                        processedCalendars.Add(key, new ProcessedCalendar(cal));
                    calendars.Add(processedCalendars[key]);
                }
                // Slot ids follow first appearance of a name, and firstVersionOfSlot records the
                // version seen then, which becomes the default for snapshots lacking that
                // calendar.
                if (slotByName.TryAdd(cal.Name, slotByName.Count))
                    firstVersionOfSlot.Add(versionByDefinition[(cal.Name, cal.Data)]);
            }

            var numRels = globalPredRels.Length;
            var numNodes = globalNodesById.Count;
            var snapshots = new Types.ScheduleSnapshot[scheds.Length];
            var activityIdMappings = new TypedIndexArray<int>[scheds.Length];
            var noConstraint = new ActivityConstraint(ConstraintType.None, FSharpValueOption<DateTime>.ValueNone);
            // A missing date becomes int.MaxValue, the marker later code tests with "<
            // int.MaxValue" to mean the date is set.
            int minutes(FSharpValueOption<DateTime> date) => date.IsSome ? Helpers.toMinutes(baseDate, date.Value) : int.MaxValue;
            for (var k = 0; k < scheds.Length; k++)
            {
                var s = scheds[k];
                var wbsNodeExists = new bool[numNodes];
                var wbsNodeNameIds = new int[numNodes];
                foreach (var node in s.WbsNodes.rawArrayUnsafe)
                {
                    wbsNodeExists[nodeGlobalIds[k][node.Id]] = true;
                    wbsNodeNameIds[nodeGlobalIds[k][node.Id]] = wbsNodeNames.GetOrIncrement(node.Name);
                }
                // Each slot starts at its name's first-seen version, then the snapshot's own
                // calendars override the slots they name.
                var slots = slotByName.Select(kv => firstVersionOfSlot[kv.Value]).ToArray();
                foreach (var cal in s.Calendars.rawArrayUnsafe)
                    slots[slotByName[cal.Name]] = versionByDefinition[(cal.Name, cal.Data)];
                var exists = new bool[numActs];
                var calendarSlots = new int[numActs];
                var types = new ActivityType[numActs];
                // These arrays cover every unified activity; entries for activities absent from
                // this snapshot keep their defaults: not existing, no constraint, zero durations
                // and int.MaxValue dates.
                var constraints = Enumerable.Repeat(noConstraint, numActs).ToArray();
                var originals = new int[numActs];
                var remainings = new int[numActs];
                var starts = Enumerable.Repeat(int.MaxValue, numActs).ToArray();
                var finishes = Enumerable.Repeat(int.MaxValue, numActs).ToArray();
                var wbsNodes = new int[numActs];
                var nameIds = new int[numActs];
                var suspendResumes = new Dictionary<int, (int, int)>();
                var mapping = new int[s.Activities.rawArrayUnsafe.Length];
                foreach (var act in s.Activities.rawArrayUnsafe)
                {
                    var a = globalActIdByActCode[act.Code];
                    mapping[act.Id] = a;
                    exists[a] = true;
                    calendarSlots[a] = slotByName[s.Calendars.rawArrayUnsafe[act.CalendarId].Name];
                    types[a] = act.Type;
                    constraints[a] = act.Constraint;
                    originals[a] = act.OriginalDuration;
                    remainings[a] = act.RemainingDuration;
                    starts[a] = minutes(act.ActualStart);
                    finishes[a] = minutes(act.ActualFinish);
                    wbsNodes[a] = nodeGlobalIds[k][act.WbsNodeId];
                    // Name ids are keyed by activity id and name, so the same text under two
                    // activities gets two ids; the network's name table keeps only the text.
                    nameIds[a] = activityNames.GetOrIncrement((a, act.Name));
                    if (act.SuspendDate.IsSome)
                        suspendResumes.Add(a, (minutes(act.SuspendDate), act.ResumeDate.IsSome ? minutes(act.ResumeDate) : int.MinValue));
                }
                var relExists = new bool[numRels];
                var lags = new int[numRels];
                foreach (var rel in s.Relationships)
                {
                    // Every relationship in this snapshot was registered under its mapped ids,
                    // type included, so this lookup finds its global id.
                    var r = globalRelIdByGlobalActIds[(mapping[rel.PredecessorId], mapping[rel.SuccessorId], rel.Type)];
                    relExists[r] = true;
                    lags[r] = rel.Lag;
                }
                // The data date is stored in minutes from the base date, and each calendar slot is
                // built with its version number in both fields.
                snapshots[k] = new Types.ScheduleSnapshot(k, Helpers.toMinutes(baseDate, s.DataDate),
                    new TypedIndexArray<bool>(wbsNodeExists), new TypedIndexArray<int>(wbsNodeNameIds),
                    new TypedIndexArray<Types.SnapshotCalendar>(slots.Select(v => new Types.SnapshotCalendar(v, v)).ToArray()),
                    new TypedIndexArray<bool>(exists), new TypedIndexArray<int>(calendarSlots), new TypedIndexArray<ActivityType>(types),
                    new TypedIndexArray<ActivityConstraint>(constraints), new TypedIndexArray<int>(originals), new TypedIndexArray<int>(remainings),
                    new TypedIndexArray<int>(starts), new TypedIndexArray<int>(finishes), new TypedIndexArray<int>(wbsNodes),
                    new TypedIndexArray<int>(nameIds), suspendResumes, new TypedIndexArray<bool>(relExists), new TypedIndexArray<int>(lags));
                activityIdMappings[k] = new TypedIndexArray<int>(mapping);
            }

            var network = new Types.UnifiedNetwork(new TypedIndexArray<Types.UnifiedRel>(globalPredRels), new TypedIndexArray<Types.RelsHandle>(globalPredHandles),
                new TypedIndexArray<int>(actCodes.Select(code => originalDurations[code]).ToArray()), actCodes,
                activityNames.keys.Select(key => key.Item2).ToArray());
            var wbs = new Types.UnifiedWbs(new TypedIndexArray<Types.UnifiedWbsNode>(Enumerable.Range(0, numNodes).Select(id => globalNodesById[id]).ToArray()),
                wbsNodeNames.keys.ToArray());
            var schedule = new Types.UnifiedSchedule<ProcessedCalendar>(baseDate, network,
                new Types.UnifiedCalendars<ProcessedCalendar>(new TypedIndexArray<Types.UnifiedCalendarVersion>(versions.ToArray()), new TypedIndexArray<ProcessedCalendar>(calendars.ToArray())),
                wbs);
            return new UnifiedDataset(schedule, new TypedIndexArray<Types.ScheduleSnapshot>(snapshots), new TypedIndexArray<TypedIndexArray<int>>(activityIdMappings), sw.Elapsed);
        }

        /// <summary>Diffs each pair of consecutive snapshots.</summary>
        internal static DiffedDataset diff(UnifiedDataset unified)
        {
            var sw = Stopwatch.StartNew();
            var snapshots = unified.snapshots.rawArrayUnsafe;
            // n snapshots give n−1 diffs, pairing k with k+1; Math.Max keeps zero snapshots from
            // asking Enumerable.Range for a count of −1, which would throw.
            var diffs = Enumerable.Range(0, Math.Max(0, snapshots.Length - 1)).Select(k => DiffSnapshots(unified, k, snapshots[k], snapshots[k + 1])).ToArray();
            return new DiffedDataset(unified, new TypedIndexArray<DiffedSnapshots>(diffs), sw.Elapsed);
        }

        /// <summary>
        /// One structure per distinct network (the activities and relationships that exist), and
        /// each snapshot's structure.
        /// </summary>
        internal static StructureAnalyzedDataset analyzeStructures(DiffedDataset diffed, FSharpFunc<int, Unit> reportPercent)
        {
            var sw = Stopwatch.StartNew();
            var unified = diffed.unified;
            var snapshots = unified.snapshots.rawArrayUnsafe;
            var structures = new List<ScheduleStructure.StructureTree>();
            var representatives = new List<Types.ScheduleSnapshot>();
            var byProject = new ScheduleStructure.StructureTree[snapshots.Length];
            // Keyed by snapshot index; each entry moves from 0.0 to 1.0 as its snapshot is
            // handled, and the whole dictionary is reported after every step.
            var percentCompleteByStructure = Enumerable.Range(0, snapshots.Length).ToDictionary(k => k, _ => 0.0);
            for (var k = 0; k < snapshots.Length; k++)
            {
                var s = snapshots[k];
                // Linear search over earlier structures comparing both existence arrays in full;
                // snapshots with identical activities and relationships share one structure even
                // if dates or durations differ. E.g. four snapshots where 0 and 2 match yield
                // three structures.
                var match = representatives.FindIndex(r => r.activityExists.rawArrayUnsafe.SequenceEqual(s.activityExists.rawArrayUnsafe) && r.relExists.rawArrayUnsafe.SequenceEqual(s.relExists.rawArrayUnsafe));
                if (match < 0)
                {
                    match = structures.Count;
                    // The structure's index is its position in the list, the same value stored as
                    // match.
                    structures.Add(ScheduleStructure.analyzeStructure(match, unified.schedule.network, s));
                    representatives.Add(s);
                }
                byProject[k] = structures[match];
                percentCompleteByStructure[k] = 1.0;
                ReportOverallProgress(reportPercent, percentCompleteByStructure);
            }
            return new StructureAnalyzedDataset(diffed, unified, new TypedIndexArray<ScheduleStructure.StructureTree>(structures.ToArray()),
                new TypedIndexArray<ScheduleStructure.StructureTree>(byProject), sw.Elapsed);
        }

        internal static CustomizedDataset customize(StructureAnalyzedDataset analyzed)
        {
            var sw = Stopwatch.StartNew();
            // One customized diff per diff, in the same consecutive-pair order.
            var diffs = analyzed.diffed.diffs.rawArrayUnsafe.Select(d => customizeDiff(analyzed, d)).ToArray();
            return new CustomizedDataset(analyzed, analyzed.diffed, analyzed.unified, analyzed.unified.snapshots, analyzed.structuresByProject,
                new TypedIndexArray<CustomizedDiff>(diffs), sw.Elapsed);
        }

        /// <summary>
        /// The revisions of one period in replay order (the order of the SyntheticEvent cases).
        /// Structure batches that the earlier snapshot's structure can order replay as they are;
        /// from the first one it cannot, the rest replay together and switch to the later
        /// snapshot's structure. A remaining duration is a revision when it differs from what the
        /// earlier snapshot's would be once the progress used it up.
        /// </summary>
        internal static CustomizedDiff customizeDiff(StructureAnalyzedDataset analyzed, DiffedSnapshots diff)
        {
            var before = diff.before;
            var after = diff.after;
            var rels = analyzed.unified.schedule.network.rels.rawArrayUnsafe;
            var structure = analyzed.structuresByProject.rawArrayUnsafe[before.index];
            // position[activityId] is that activity's rank in the earlier structure's topological
            // order, used to test whether an added link runs forward.
            var position = new int[structure.topoSortedActivityIds.Length];
            for (var i = 0; i < structure.topoSortedActivityIds.Length; i++)
                position[structure.topoSortedActivityIds[i]] = i;
            var events = new List<SyntheticEvent>();
            var batches = diff.structureChanges;
            var ordered = 0;
            // A batch replays as a plain structure change only if every added relationship runs
            // forward in that order; scanning stops at the first batch that fails. E.g. with
            // batches b0, b1, b2 where b1 adds a backward link, b0 replays alone and b1 and b2
            // replay together as an inversion.
            while (ordered < batches.Length && batches[ordered].addedRels.All(r => position[rels[r].predActId] < position[rels[r].succActId]))
                events.Add(SyntheticEvent.NewStructureChanged(new StructureChangedEvent(after.index, batches[ordered++])));
            if (ordered < batches.Length)
                events.Add(SyntheticEvent.NewStructureInverted(new StructureInvertedEvent(after.index, batches.Skip(ordered).ToArray(), structure.index,
                    analyzed.structuresByProject.rawArrayUnsafe[after.index].index)));
            // A single calendar edit replays early; two or more are held back and replay together
            // as one assignment-edits event further down.
            if (diff.calendarEdits.Length == 1)
                events.Add(SyntheticEvent.NewCalendarEdited(diff.calendarEdits[0]));
            events.AddRange(diff.calendarReassignments.Select(SyntheticEvent.NewCalendarReassigned));
            events.AddRange(diff.typeChanges.Select(SyntheticEvent.NewActivityTypeChanged));
            events.AddRange(diff.lagChanges.Select(SyntheticEvent.NewActivityPredLogicChanged));
            events.AddRange(diff.constraintChanges.Select(SyntheticEvent.NewActivityOwnLogicChanged));
            var forecasts = new List<SyntheticEvent>();
            for (var a = 0; a < before.activityExists.rawArrayUnsafe.Length; a++)
            {
                // Activities missing from either snapshot, or already finished in the later one,
                // get no duration revision.
                if (!before.activityExists.rawArrayUnsafe[a] || !after.activityExists.rawArrayUnsafe[a] || after.actualFinishes.rawArrayUnsafe[a] < int.MaxValue)
                    continue;
                var start = after.actualStarts.rawArrayUnsafe[a];
                // An activity not yet started whose original duration changed records that change
                // instead of a forecast comparison.
                if (start == int.MaxValue && before.originalDurations.rawArrayUnsafe[a] != after.originalDurations.rawArrayUnsafe[a])
                {
                    events.Add(SyntheticEvent.NewOriginalDurationChanged(new OriginalDurationChangedEvent(after.index, a)));
                    continue;
                }
                // A finished activity is expected to have no remaining duration; otherwise the
                // earlier remaining duration is expected, reduced by
                // Simulation.remainingAfterProgress when the activity has started, using its start
                // and both data dates.
                var expected = before.actualFinishes.rawArrayUnsafe[a] < int.MaxValue ? 0 : before.remainingDurations.rawArrayUnsafe[a];
                if (start < int.MaxValue)
                    expected = Simulation.remainingAfterProgress(expected, start, before.dataDate, after.dataDate);
                // Forecast events are collected apart, so all original-duration events come before
                // all forecast events.
                if (after.remainingDurations.rawArrayUnsafe[a] != expected)
                    forecasts.Add(SyntheticEvent.NewForecastDurationChanged(new ForecastDurationChangedEvent(a, after.remainingDurations.rawArrayUnsafe[a])));
            }
            events.AddRange(forecasts);
            // An activity with an improper start, finish or both yields one off-forecast event
            // carrying its later actual dates, activities with improper starts ordered first.
            events.AddRange(diff.improperStarts.Select(e => e.activityId).Concat(diff.improperFinishes.Select(e => e.activityId)).Distinct()
                .Select(a => SyntheticEvent.NewOffForecast(new OffForecastEvent(a, after.actualStarts.rawArrayUnsafe[a], after.actualFinishes.rawArrayUnsafe[a]))));
            events.AddRange(diff.wbsNodeChanges.Select(SyntheticEvent.NewActivityWbsNodeChanged));
            events.AddRange(diff.nameChanges.Select(SyntheticEvent.NewActivityNameChanged));
            if (diff.calendarEdits.Length > 1)
                events.Add(SyntheticEvent.NewCalendarAssignmentEdits(diff.calendarEdits));
            events.AddRange(diff.wbsNodesAddedOrRemoved.Select(SyntheticEvent.NewWbsNodeAddedOrRemoved));
            events.AddRange(diff.wbsNodeNameChanges.Select(SyntheticEvent.NewWbsNodeNameChanged));
            return new CustomizedDiff(diff.id, diff, events.ToArray());
        }
    }
}
