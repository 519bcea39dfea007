/*
 * Manages the engine's per-period working data: schedule inputs rebuilt from a period's snapshot,
 * engine outputs, and WBS roll-ups. ScheduleInputsOutputsCache holds, for each kind, a keyed
 * cache, a recency list, a pool of unused instances and, for inputs and outputs, write check-out
 * counts. The init helpers wrap closures that fill an instance from the pool, from an evicted
 * cache entry, or from a fresh allocation. A write check-out takes an instance from the pool or
 * creates one, counts it under the key (-1, periodId), and returns it with a check-in function for
 * when the caller is done. rewindScheduleInputs resets inputs in place to a snapshot, and
 * calculateWbsOutputs rolls activity dates and critical intervals up the WBS tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Da.Shared;
using Microsoft.FSharp.Core;
using Primavera.Scheduling;
using Primavera.Scheduling.Calendars;
using UtilFs.Collections;
using static Da.Simulation;

namespace Da
{
    public static partial class DelayCalculation
    {
        /// <summary>What the engine computes for one set of inputs, and the buffers it computes it in.</summary>
        [Serializable]
        public sealed class ScheduleCalculationOutputs
        {
            public ScheduleCalculationOutputs(EngineBuffers buffers, ForwardPassOutput forwardPass, BackwardPassOutput backwardPass)
            {
                this.buffers = buffers;
                this.forwardPass = forwardPass;
                this.backwardPass = backwardPass;
            }

            /// <summary>
            /// createScheduleOutputs sizes all three parts to the network's activity count.
            /// </summary>
            public EngineBuffers buffers { get; }
            public ForwardPassOutput forwardPass { get; }
            public BackwardPassOutput backwardPass { get; }
        }

        /// <summary>Inputs checked out of the cache; the check-in function handed out with them takes them back.</summary>
        [Serializable]
        public sealed class CachedScheduleInputs
        {
            public CachedScheduleInputs(ScheduleInputs<Types.UnifiedCalendarVersion> inputs)
            {
                this.inputs = inputs;
            }

            public ScheduleInputs<Types.UnifiedCalendarVersion> inputs { get; }
        }

        [Serializable]
        public sealed class CachedScheduleOutputs
        {
            public CachedScheduleOutputs(ScheduleCalculationOutputs outputs)
            {
                this.outputs = outputs;
            }

            public ScheduleCalculationOutputs outputs { get; }
        }

        [Serializable]
        public sealed class CachedScheduleInputsAndOutputs
        {
            public CachedScheduleInputsAndOutputs(ScheduleInputs<Types.UnifiedCalendarVersion> inputs, ScheduleCalculationOutputs outputs, WbsOutputs wbsOutputs)
            {
                this.inputs = inputs;
                this.outputs = outputs;
                this.wbsOutputs = wbsOutputs;
            }

            public ScheduleInputs<Types.UnifiedCalendarVersion> inputs { get; }
            public ScheduleCalculationOutputs outputs { get; }
            public WbsOutputs wbsOutputs { get; }
        }

        /// <summary>
        /// Per WBS node (including what lies below it): the earliest remaining start (remStarts), latest
        /// remaining finish (remFinishes), earliest actual start (actualStarts) and latest actual finish (actualFinishes), and
        /// its driving and near-critical intervals sorted by start (criticalIntervals); tempIntervals is scratch space.
        /// </summary>
        public sealed partial class WbsOutputs
        {
            /// <summary>
            /// A node that no existing activity reaches keeps the sentinels calculateWbsOutputs
            /// resets to: int.MaxValue for the earliest values and int.MinValue for the latest.
            /// </summary>
            internal TypedIndexArray<int> remStarts;
            internal TypedIndexArray<int> remFinishes;
            internal TypedIndexArray<int> actualStarts;
            internal TypedIndexArray<int> actualFinishes;
            /// <summary>
            /// Each node's list is cleared and refilled in place on every calculation, so a list
            /// read earlier changes along with it.
            /// </summary>
            internal TypedIndexArray<List<CriticalInterval>> criticalIntervals;
            /// <summary>
            /// A single buffer reused for every node while merging, so its contents mean nothing
            /// outside a calculateWbsOutputs call.
            /// </summary>
            internal List<CriticalInterval> tempIntervals;
        }

        public partial class ScheduleInputsOutputsCache
        {
            /// <summary>A cache over one unified schedule that aims to keep targetInstances instances of each kind.</summary>
            public ScheduleInputsOutputsCache(Types.UnifiedSchedule<ProcessedCalendar> unifiedSchedule, int targetInstances)
            {
                // The one targetInstances value serves all three kinds. Every cache, recency list,
                // pool and check-out table starts empty.
                this.unifiedSchedule = unifiedSchedule;
                targetInputsInstances = targetInstances;
                targetOutputsInstances = targetInstances;
                targetWbsOutputsInstances = targetInstances;
                inputsCache = new();
                inputsCacheRecency = new();
                inputsWriteAccessCheckOuts = new();
                inputsUnusedPool = new();
                outputsCache = new();
                outputsCacheRecency = new();
                outputsWriteAccessCheckOuts = new();
                outputsUnusedPool = new();
                wbsOutputsCache = new();
                wbsOutputsCacheRecency = new();
                wbsOutputsUnusedPool = new();
            }

            public void Clear() => clear(this, null);

            internal void checkInInputs(bool hadWriteAccess, (int, int) key, ScheduleInputs<Types.UnifiedCalendarVersion> inputs) => DelayCalculation.checkInInputs(this, hadWriteAccess, key, inputs, null);

            internal void checkInOutputs(bool hadWriteAccess, (int, int) key, ScheduleCalculationOutputs outputs) => DelayCalculation.checkInOutputs(this, hadWriteAccess, key, outputs, null);

            /// <summary>Checks in a read of all three under one key.</summary>
            internal void checkInInputsAndOutputs((int, int) key, ScheduleInputs<Types.UnifiedCalendarVersion> inputs, ScheduleCalculationOutputs outputs, WbsOutputs wbsOutputs)
            {
                // Inputs and outputs go back as reads, with hadWriteAccess false, and the WBS
                // check-in runs under the same key.
                checkInInputs(false, key, inputs);
                checkInOutputs(false, key, outputs);
                checkInWbsOutputs(this, key, null);
            }

            internal void writeDebug()
            {
                // Each written figure is the number of keys with write check-outs, not the number
                // of check-outs, because it reads the dictionary's Count.
                Console.Error.WriteLine(
                    $"inputs: {inputsCache.Count} cached, {inputsUnusedPool.Count} pooled, {inputsWriteAccessCheckOuts.Count} written (target {targetInputsInstances}); "
                    + $"outputs: {outputsCache.Count} cached, {outputsUnusedPool.Count} pooled, {outputsWriteAccessCheckOuts.Count} written (target {targetOutputsInstances}); "
                    + $"wbs outputs: {wbsOutputsCache.Count} cached, {wbsOutputsUnusedPool.Count} pooled (target {targetWbsOutputsInstances})");
            }
        }

        /// <summary>
        /// Each helper below sets one closure's fields, invokes it at once and returns the instance
        /// it yields. The helpers for each kind differ by source: a pooled instance, an evicted
        /// recency-list node, or neither.
        /// </summary>
        internal static ScheduleInputs<Types.UnifiedCalendarVersion> initInputsFromPool(ScheduleInputsOutputsCache cache, SimulationPtr simPtr, CustomizedDataset dataset, ScheduleInputs<Types.UnifiedCalendarVersion> pooled) =>
            new SetInputsToSimPtrClosure { @this = cache, simPtr = simPtr, dataset = dataset, inputs = pooled }.Invoke();

        internal static ScheduleInputs<Types.UnifiedCalendarVersion> initNewInputs(ScheduleInputsOutputsCache cache, SimulationPtr simPtr, CustomizedDataset dataset) =>
            new CreateInputsAtSimPtrClosure { @this = cache, simPtr = simPtr, dataset = dataset }.Invoke();

        internal static ScheduleInputs<Types.UnifiedCalendarVersion> initInputsFromEvicted(ScheduleInputsOutputsCache cache, SimulationPtr simPtr, CustomizedDataset dataset, LinkedListNode<InputsCacheEntry> lruNode) =>
            new SetCachedInputsToSimPtrClosure { @this = cache, simPtr = simPtr, dataset = dataset, lruNode = lruNode }.Invoke();

        internal static ScheduleInputs<Types.UnifiedCalendarVersion> initExtraInputs(ScheduleInputsOutputsCache cache, SimulationPtr simPtr, CustomizedDataset dataset) =>
            new CreateInputsAtSimPtrFallbackClosure { @this = cache, simPtr = simPtr, dataset = dataset }.Invoke();

        internal static WbsOutputs initWbsOutputsFromPool(ScheduleInputsOutputsCache cache, CachedScheduleInputs inputs, ScheduleCalculationOutputs outputs, int nearCriticalMax, WbsOutputs pooled) =>
            new UpdateWbsOutputsClosure { @this = cache, inputs = inputs, outputs = outputs, nearCriticalMax = nearCriticalMax, wbsOutputs = pooled }.Invoke();

        internal static WbsOutputs initNewWbsOutputs(ScheduleInputsOutputsCache cache, CachedScheduleInputs inputs, ScheduleCalculationOutputs outputs, int nearCriticalMax) =>
            new CreateWbsOutputsClosure { @this = cache, inputs = inputs, outputs = outputs, nearCriticalMax = nearCriticalMax }.Invoke();

        internal static WbsOutputs initWbsOutputsFromEvicted(ScheduleInputsOutputsCache cache, CachedScheduleInputs inputs, ScheduleCalculationOutputs outputs, int nearCriticalMax, LinkedListNode<WbsOutputsCacheEntry> lruNode) =>
            new UpdateCachedWbsOutputsClosure { @this = cache, inputs = inputs, outputs = outputs, nearCriticalMax = nearCriticalMax, lruNode = lruNode }.Invoke();

        internal static WbsOutputs initExtraWbsOutputs(ScheduleInputsOutputsCache cache, CachedScheduleInputs inputs, ScheduleCalculationOutputs outputs, int nearCriticalMax) =>
            new CreateWbsOutputsFallbackClosure { @this = cache, inputs = inputs, outputs = outputs, nearCriticalMax = nearCriticalMax }.Invoke();

        /// <summary>
        /// The outputs helpers are generic over the inputs' calendar version type, so they serve
        /// any ScheduleInputs&lt;T&gt;.
        /// </summary>
        internal static ScheduleCalculationOutputs initOutputsFromPool<T>(ScheduleInputsOutputsCache cache, SimulationPtr simPtr, ScheduleInputs<T> inputs, ScheduleCalculationOutputs pooled) =>
            new UpdateOutputsClosure<T> { @this = cache, simPtr = simPtr, inputs = inputs, outputs = pooled }.Invoke();

        internal static ScheduleCalculationOutputs initNewOutputs<T>(ScheduleInputsOutputsCache cache, CustomizedDataset dataset, SimulationPtr simPtr, ScheduleInputs<T> inputs) =>
            new CreateOutputsClosure<T> { @this = cache, dataset = dataset, simPtr = simPtr, inputs = inputs }.Invoke();

        internal static ScheduleCalculationOutputs initOutputsFromEvicted<T>(ScheduleInputsOutputsCache cache, SimulationPtr simPtr, ScheduleInputs<T> inputs, LinkedListNode<OutputsCacheEntry> lruNode) =>
            new UpdateCachedOutputsClosure<T> { @this = cache, simPtr = simPtr, inputs = inputs, lruNode = lruNode }.Invoke();

        internal static ScheduleCalculationOutputs initExtraOutputs<T>(ScheduleInputsOutputsCache cache, CustomizedDataset dataset, SimulationPtr simPtr, ScheduleInputs<T> inputs) =>
            new CreateOutputsFallbackClosure<T> { @this = cache, dataset = dataset, simPtr = simPtr, inputs = inputs }.Invoke();

        /// <summary>
        /// Checks out inputs standing at the start of the period for writing: an unused instance
        /// rewound, or a new one. The check-in function given with them hands them back.
        /// </summary>
        internal static Tuple<CachedScheduleInputs, FSharpFunc<CachedScheduleInputs, Unit>> checkOutInputsForWrite(ScheduleInputsOutputsCache cache, CustomizedDataset dataset, int periodId)
        {
            // Every write check-out of a period uses this key, which pairs -1 with the period id,
            // so all of them share one count.
            var key = (-1, periodId);
            // The pool is tried first; a new instance is built only when the pool is empty.
            var inputs = cache.inputsUnusedPool.Count > 0
                ? cache.setInputsToPeriodStart(dataset, periodId, cache.inputsUnusedPool.Pop())
                : cache.createInputsAtPeriodStart(dataset, periodId);
            // TryGetValue leaves checkOuts at 0 for a new key, so a first check-out stores 1 and a
            // second one stores 2.
            cache.inputsWriteAccessCheckOuts.TryGetValue(key, out var checkOuts);
            cache.inputsWriteAccessCheckOuts[key] = checkOuts + 1;
            // The check-in closure carries the cache and the key, so handing the inputs back needs
            // no other state.
            return Tuple.Create(new CachedScheduleInputs(inputs), (FSharpFunc<CachedScheduleInputs, Unit>)new CheckInInputsFlaggedClosure { @this = cache, key = key });
        }

        /// <summary>Checks out outputs for writing: an unused instance or a new one.</summary>
        internal static Tuple<CachedScheduleOutputs, FSharpFunc<CachedScheduleOutputs, Unit>> checkOutOutputsForWrite(ScheduleInputsOutputsCache cache, int periodId)
        {
            var key = (-1, periodId);
            var network = cache.unifiedSchedule.network;
            // A pooled instance comes back unchanged, still holding the last values computed in
            // it; it is not cleared here.
            var outputs = cache.outputsUnusedPool.Count > 0 ? cache.outputsUnusedPool.Pop() : createScheduleOutputs(network.dependencies, network.durations);
            cache.outputsWriteAccessCheckOuts.TryGetValue(key, out var checkOuts);
            cache.outputsWriteAccessCheckOuts[key] = checkOuts + 1;
            return Tuple.Create(new CachedScheduleOutputs(outputs), (FSharpFunc<CachedScheduleOutputs, Unit>)new CheckInOutputsFlaggedClosure { @this = cache, key = key });
        }

        /// <summary>Fresh inputs for the unified schedule as it stands at the start of the period.</summary>
        internal static ScheduleInputs<Types.UnifiedCalendarVersion> createScheduleInputs(CustomizedDataset dataset, int periodId)
        {
            var schedule = dataset.unified.schedule;
            // Sizes come from the unified network's activities and relationships, snapshot 0's
            // calendar list and the unified WBS nodes, so the snapshots must not be empty.
            var numActs = schedule.network.dependencies.rawArrayUnsafe.Length;
            var numRels = schedule.network.rels.rawArrayUnsafe.Length;
            var numCals = dataset.snapshots.rawArrayUnsafe[0].calendars.rawArrayUnsafe.Length;
            var numNodes = schedule.unifiedWbs.nodes.rawArrayUnsafe.Length;
            // The calendar arrays start empty for the rewind to fill, and
            // topoSortedAlapActivityIds is given room for every activity.
            var inputs = new ScheduleInputs<Types.UnifiedCalendarVersion>
            {
                activities = new TypedIndexArray<ActivityInputs>(Enumerable.Range(0, numActs).Select(_ => new ActivityInputs()).ToArray()),
                predecessors = new TypedIndexArray<PredecessorInputs>(Enumerable.Range(0, numRels).Select(_ => new PredecessorInputs()).ToArray()),
                calendars = new TypedIndexArray<ProcessedCalendar>(new ProcessedCalendar[numCals]),
                calendarVersions = new TypedIndexArray<Types.UnifiedCalendarVersion>(new Types.UnifiedCalendarVersion[numCals]),
                topoSortedAlapActivityIds = new List<int>(numActs),
                activityWbsNodes = new TypedIndexArray<int>(new int[numActs]),
                activityNames = new TypedIndexArray<int>(new int[numActs]),
                wbsNodeExists = new TypedIndexArray<bool>(new bool[numNodes]),
                wbsNodeNames = new TypedIndexArray<int>(new int[numNodes])
            };
            // New inputs go through the same rewind as reused ones, so both start from the same
            // state.
            rewindScheduleInputs(dataset, periodId, inputs);
            return inputs;
        }

        /// <summary>Resets the inputs in place to the start of the period: the state of its earlier snapshot.</summary>
        internal static void rewindScheduleInputs<a>(CustomizedDataset dataset, int periodId, ScheduleInputs<a> inputs)
        {
            var schedule = dataset.unified.schedule;
            var snapshot = dataset.snapshots.rawArrayUnsafe[periodId];
            var structure = dataset.structuresByProject.rawArrayUnsafe[periodId];
            var handles = schedule.network.dependencies.rawArrayUnsafe;
            // Every activity and relationship entry is overwritten below, so a reused instance
            // keeps none of its previous period's values in them.
            inputs.dataDate = snapshot.dataDate;
            var acts = inputs.activities.rawArrayUnsafe;
            for (var actId = 0; actId < acts.Length; actId++)
            {
                var act = acts[actId];
                // Constraints are mapped relative to the schedule's base date.
                var (constraintType, constraintDate) = Helpers.mapActivityConstraint(schedule.baseDate, snapshot.activityConstraints.rawArrayUnsafe[actId]);
                act.id = actId;
                act.exists = snapshot.activityExists.rawArrayUnsafe[actId];
                act.calendarId = snapshot.activityCalendars.rawArrayUnsafe[actId];
                // Packs the first relationship id and the activity type into one int, with the
                // type in the low 3 bits: firstRelId 5 and type 2 give (5 << 3) + 2 = 42. The type
                // must be below 8, and a firstRelId above 268435455 overflows.
                act.predsOffset_activityType = (handles[actId].firstRelId << 3) + (int)snapshot.activityTypes.rawArrayUnsafe[actId];
                act.numPreds = handles[actId].count;
                act.actualStart = snapshot.actualStarts.rawArrayUnsafe[actId];
                act.actualFinish = snapshot.actualFinishes.rawArrayUnsafe[actId];
                // int.MaxValue is treated as no actual finish. An activity that has an actual
                // finish gets remaining duration 0, whatever the snapshot holds.
                act.remainingDuration = act.actualFinish < int.MaxValue ? 0 : snapshot.remainingDurations.rawArrayUnsafe[actId];
                act.constraintType = constraintType;
                act.constraintDate = constraintDate;
            }
            var rels = schedule.network.rels.rawArrayUnsafe;
            var preds = inputs.predecessors.rawArrayUnsafe;
            // Relationship r mirrors relationship r of the unified network: existence and lag come
            // from the snapshot, predecessor and type from the network.
            for (var r = 0; r < preds.Length; r++)
            {
                preds[r].exists = snapshot.relExists.rawArrayUnsafe[r];
                preds[r].predId = rels[r].predActId;
                preds[r].type = rels[r].type;
                preds[r].lag = snapshot.relLags.rawArrayUnsafe[r];
            }
            var calendars = snapshot.calendars.rawArrayUnsafe;
            // A snapshot may not list more calendars than the inputs' arrays hold, and
            // createScheduleInputs sizes those arrays from snapshot 0.
            for (var c = 0; c < calendars.Length; c++)
            {
                inputs.calendars.rawArrayUnsafe[c] = schedule.calendars.processed.rawArrayUnsafe[calendars[c].calendar];
                // The stored version is cast through object to a, so this throws
                // InvalidCastException unless it is an a.
                inputs.calendarVersions.rawArrayUnsafe[c] = (a)(object)schedule.calendars.versions.rawArrayUnsafe[calendars[c].version];
            }
            inputs.structure = structure.index;
            inputs.topoSortedActivityIds = structure.topoSortedActivityIds;
            // The list is reset to 0..n-1 and sorted by AlapRank of this period's structure, so
            // each rewind builds a fresh order. Clear keeps the list's capacity.
            inputs.topoSortedAlapActivityIds.Clear();
            inputs.topoSortedAlapActivityIds.AddRange(Enumerable.Range(0, acts.Length));
            UtilFs.Collections.ResizeArray.sortBy<int, int>(new AlapRank(structure), inputs.topoSortedAlapActivityIds);
            // CopyTo writes into the existing arrays, so each snapshot array must be no longer
            // than its target. A shorter one leaves the tail of the target as it was.
            snapshot.activityWbsNodes.rawArrayUnsafe.CopyTo(inputs.activityWbsNodes.rawArrayUnsafe, 0);
            snapshot.activityNames.rawArrayUnsafe.CopyTo(inputs.activityNames.rawArrayUnsafe, 0);
            snapshot.wbsNodeExists.rawArrayUnsafe.CopyTo(inputs.wbsNodeExists.rawArrayUnsafe, 0);
            snapshot.wbsNodeNames.rawArrayUnsafe.CopyTo(inputs.wbsNodeNames.rawArrayUnsafe, 0);
        }

        /// <summary>New outputs with buffers for every activity of the network.</summary>
        internal static ScheduleCalculationOutputs createScheduleOutputs(TypedIndexArray<Types.RelsHandle> dependencies, TypedIndexArray<int> durations)
        {
            // Every buffer is sized by the activity count, which is the length of dependencies.
            var numActs = dependencies.rawArrayUnsafe.Length;
            return new ScheduleCalculationOutputs(new EngineBuffers(numActs), new ForwardPassOutput(numActs), new BackwardPassOutput(numActs));
        }

        internal static WbsOutputs createWbsOutputs(Types.UnifiedWbs unifiedWbs)
        {
            // One int per node for each date array, one empty interval list per node, and the
            // shared merge buffer.
            var numNodes = unifiedWbs.nodes.rawArrayUnsafe.Length;
            return new WbsOutputs(
                new TypedIndexArray<int>(new int[numNodes]),
                new TypedIndexArray<int>(new int[numNodes]),
                new TypedIndexArray<int>(new int[numNodes]),
                new TypedIndexArray<int>(new int[numNodes]),
                new TypedIndexArray<List<CriticalInterval>>(Enumerable.Range(0, numNodes).Select(_ => new List<CriticalInterval>()).ToArray()),
                new List<CriticalInterval>());
        }

        /// <summary>
        /// Fills the WBS outputs in place from inputs and the outputs computed for them. Every
        /// existing activity counts for its node and the nodes above it; its remaining work is a
        /// driving interval when its start or finish is critical, and a near-critical one when its
        /// float is at most nearCriticalMax. Overlapping intervals of the same kind are merged.
        /// </summary>
        internal static void calculateWbsOutputs<a>(ScheduleInputs<a> inputs, ScheduleCalculationOutputs outputs, Types.UnifiedWbs unifiedWbs, int nearCriticalMax, WbsOutputs wbsOutputs)
        {
            var remStarts = wbsOutputs.remStarts.rawArrayUnsafe;
            var remFinishes = wbsOutputs.remFinishes.rawArrayUnsafe;
            var actualStarts = wbsOutputs.actualStarts.rawArrayUnsafe;
            var actualFinishes = wbsOutputs.actualFinishes.rawArrayUnsafe;
            var intervals = wbsOutputs.criticalIntervals.rawArrayUnsafe;
            // The sentinels let Min and Max take the first real value: int.MaxValue for the
            // earliest values, int.MinValue for the latest.
            System.Array.Fill(remStarts, int.MaxValue);
            System.Array.Fill(remFinishes, int.MinValue);
            System.Array.Fill(actualStarts, int.MaxValue);
            System.Array.Fill(actualFinishes, int.MinValue);
            foreach (var list in intervals)
                list.Clear();
            var fwd = outputs.forwardPass;
            var bwd = outputs.backwardPass;
            foreach (var act in inputs.activities.rawArrayUnsafe)
            {
                // An activity that does not exist in this period adds nothing to any node.
                if (!act.exists)
                    continue;
                var actId = act.id;
                var status = fwd.actStatuses.rawArrayUnsafe[actId];
                var start = fwd.actRemEarlyStarts.rawArrayUnsafe[actId];
                var finish = fwd.actRemEarlyFinishes.rawArrayUnsafe[actId];
                // An activity is driving when either of its ends is weakly critical in the
                // backward pass.
                var critical = bwd.actStartIsWeaklyCritical.rawArrayUnsafe[actId] || bwd.actFinishIsWeaklyCritical.rawArrayUnsafe[actId];
                var lateFinish = bwd.actRemLateFinishes.rawArrayUnsafe[actId];
                // Near-critical requires all of these: not driving, not completed, a finite late
                // finish, and late finish minus early finish at most nearCriticalMax. Finish 100,
                // late finish 130 and limit 40 give float 30, so such an activity counts.
                var nearCritical = !critical && status != ActivityStatus.TaskCompleted && lateFinish < int.MaxValue
                    && lateFinish - finish <= nearCriticalMax;
                // Starts at the activity's own WBS node and climbs through each parent until none
                // is left, so every ancestor gets the same contribution. globalId indexes the
                // output arrays.
                var node = FSharpValueOption<Types.UnifiedWbsNode>.NewValueSome(unifiedWbs.nodes.rawArrayUnsafe[inputs.activityWbsNodes.rawArrayUnsafe[actId]]);
                for (; node.IsSome; node = node.Value.parent)
                {
                    var n = node.Value.globalId;
                    // A completed activity leaves the remaining range alone but still adds its
                    // actual dates.
                    if (status != ActivityStatus.TaskCompleted)
                    {
                        remStarts[n] = Math.Min(remStarts[n], start);
                        remFinishes[n] = Math.Max(remFinishes[n], finish);
                    }
                    // int.MaxValue marks a missing actual date, so only recorded dates count.
                    if (act.actualStart < int.MaxValue)
                        actualStarts[n] = Math.Min(actualStarts[n], act.actualStart);
                    if (act.actualFinish < int.MaxValue)
                        actualFinishes[n] = Math.Max(actualFinishes[n], act.actualFinish);
                    if (critical || nearCritical)
                        intervals[n].Add(new CriticalInterval(start, finish, nearCritical));
                }
            }
            var merged = wbsOutputs.tempIntervals;
            foreach (var list in intervals)
            {
                // Sorting by start lets each interval merge only with the last merged interval of
                // its kind.
                list.Sort(CriticalIntervalStartComparison.Invoke);
                merged.Clear();
                foreach (var interval in list)
                {
                    // Driving and near-critical intervals merge only with their own kind, and
                    // touching ones merge because the test is inclusive. Driving [10,20],
                    // near-critical [15,25] and driving [18,30] give driving [10,30] and
                    // near-critical [15,25].
                    var last = merged.FindLastIndex(m => m.NearCritical == interval.NearCritical);
                    if (last >= 0 && merged[last].Finish >= interval.Start)
                        merged[last] = new CriticalInterval(merged[last].Start, Math.Max(merged[last].Finish, interval.Finish), interval.NearCritical);
                    else
                        merged.Add(interval);
                }
                // The merged intervals replace the node's list in place. merged is cleared for
                // each node, so nodes never share entries.
                list.Clear();
                list.AddRange(merged);
            }
        }

        /// <summary>
        /// Records how far one period is, and reports the simulation's progress: the mean over the
        /// periods, on the 0 to 80 band (marking the driving activities takes the rest).
        /// </summary>
        internal static void reportPeriodProgress(FSharpFunc<int, Unit> reportPercent, Dictionary<int, double> fractionCompleteByPeriod, double invNumPeriods, int periodId, double fraction)
        {
            double total;
            // The dictionary is also the lock, so the write and the sum form one step for callers
            // on any thread.
            lock (fractionCompleteByPeriod)
            {
                fractionCompleteByPeriod[periodId] = fraction;
                total = fractionCompleteByPeriod.Values.Sum();
            }
            // Four periods give invNumPeriods 0.25; fractions 1, 1, 0.5 and 0 sum to 2.5, so
            // (int)(2.5 × 0.25 × 80) = 50. The cast truncates.
            reportPercent.Invoke((int)(total * invNumPeriods * 80.0));
        }
    }
}
