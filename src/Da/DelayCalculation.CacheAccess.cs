/*
 * Keeps three recency-ordered caches keyed by an int pair: schedule inputs, schedule calculation
 * outputs and WBS outputs. Each entry holds a Lazy built with ExecutionAndPublication and a count
 * of readers. A read returns the cached Lazy on a hit. On a miss it stores a new Lazy whose
 * initializer takes an object from the unused pool, allocates a new one while under the target
 * count, reuses the least recently used idle and already-built entry, or calls the extra
 * initializer. Every read must be matched by a check-in, and clear needs all reads and
 * write-access check-outs returned, pushing built values back into the pools.
 */
using System;
using Primavera;
using static Da.Simulation;
using System.Collections.Generic;
using System.Threading;
using Primavera.Scheduling;
using Microsoft.FSharp.Core;

namespace Da {
    /// <summary>
    /// Cache to prevent unnecessary repetition of calculations involved in delay analysis.
    /// </summary>
    public static partial class DelayCalculation {

        /// <summary>
        /// Returns the Lazy inputs for key and counts the caller as one reader, on a hit or a miss;
        /// the caller must later call checkInInputs with hadWriteAccess false for the same key.
        /// </summary>
        internal static Lazy<ScheduleInputs<Types.UnifiedCalendarVersion>> getInputsForReads(ScheduleInputsOutputsCache cache, SimulationPtr simPtr, CustomizedDataset dataset, ValueTuple<int, int> key, Unit unitVar0) {
            if (cache.inputsCache.TryGetValue(key, out var cached)) {
                // Moving the node to the tail keeps the list ordered from least recently used at
                // First to most recent at Last, which the eviction scan below depends on.
                cache.inputsCacheRecency.Remove(cached);
                cache.inputsCacheRecency.AddLast(cached);
                // The increment goes through a ref into the node's stored value, so it updates the
                // entry held in the list.
                ref InputsCacheEntry entry = ref cached.ValueRef;
                entry.numReaders = entry.numReaders + 1;
                return entry.inputs;
            }

            Lazy<ScheduleInputs<Types.UnifiedCalendarVersion>> inputs;
            // The sources are tried in a fixed order: pooled object, fresh allocation under
            // targetInputsInstances, eviction, then extra; none of the initializers runs until the
            // returned Lazy's Value is first read.
            if (cache.inputsUnusedPool.Count > 0) {
                var pooled = cache.inputsUnusedPool.Pop();
                inputs = new(() => initInputsFromPool(cache, simPtr, dataset, pooled), LazyThreadSafetyMode.ExecutionAndPublication);
            } else if (cache.totalInputsInstances() < cache.targetInputsInstances) {
                inputs = new(() => initNewInputs(cache, simPtr, dataset), LazyThreadSafetyMode.ExecutionAndPublication);
            } else {
                /* Find the least recently used entry that has no readers
                 * and whose value has already been computed. */
                var evicted = cache.inputsCacheRecency.First;
                // An entry is skipped if it still has readers or if its Lazy has never run. For
                // example, with A (1 reader), B (0 readers, not built) and C (0 readers, built)
                // from First, C is chosen.
                while (evicted != null && !(evicted.ValueRef.numReaders == 0 && evicted.ValueRef.inputs.IsValueCreated))
                    evicted = evicted.Next;

                if (evicted != null) {
                    // The evicted node is taken out of both the list and the map before the new
                    // Lazy is made, so a later read of the evicted key misses and builds again;
                    // the node itself is captured for initInputsFromEvicted.
                    cache.inputsCacheRecency.Remove(evicted);
                    cache.inputsCache.Remove(evicted.ValueRef.key);
                    inputs = new(() => initInputsFromEvicted(cache, simPtr, dataset, evicted), LazyThreadSafetyMode.ExecutionAndPublication);
                } else {
                    // When every entry is busy or unbuilt, nothing is evicted and initExtraInputs
                    // is used instead of blocking or throwing.
                    inputs = new(() => initExtraInputs(cache, simPtr, dataset), LazyThreadSafetyMode.ExecutionAndPublication);
                }
            }

            // A new entry starts with one reader, the current caller, and goes to the tail, so it
            // cannot be evicted until that caller checks it in.
            var node = new LinkedListNode<InputsCacheEntry>(new InputsCacheEntry(key, inputs, 1));
            cache.inputsCacheRecency.AddLast(node);
            cache.inputsCache[key] = node;
            return inputs;
        }

        /// <summary>
        /// A lookup only: on a hit it moves the entry to the tail and counts a reader, just as
        /// readScheduleCalculationOutputs does, so a hit must be checked in; on a miss it returns
        /// ValueNone and creates nothing.
        /// </summary>
        internal static FSharpValueOption<Lazy<ScheduleCalculationOutputs>> tryGetOutputs(ScheduleInputsOutputsCache cache, ValueTuple<int, int> key, Unit unitVar0) {
            if (cache.outputsCache.TryGetValue(key, out var cached)) {
                cache.outputsCacheRecency.Remove(cached);
                cache.outputsCacheRecency.AddLast(cached);
                ref OutputsCacheEntry entry = ref cached.ValueRef;
                entry.numReaders = entry.numReaders + 1;
                return FSharpValueOption<Lazy<ScheduleCalculationOutputs>>.NewValueSome(entry.outputs);
            }
            return FSharpValueOption<Lazy<ScheduleCalculationOutputs>>.ValueNone;
        }

        /// <summary>
        /// Follows the same hit, pool, allocate, evict, extra scheme as getInputsForReads for WBS
        /// outputs. The given inputs and outputs are captured for the initializer, and check-in
        /// goes through checkInWbsOutputs, which has no write-access path.
        /// </summary>
        internal static Lazy<WbsOutputs> readWbsOutputs(ScheduleInputsOutputsCache cache, SimulationPtr simPtr, ValueTuple<int, int> key, CachedScheduleInputs inputs, ScheduleCalculationOutputs outputs, Unit unitVar0) {
            if (cache.wbsOutputsCache.TryGetValue(key, out var cached)) {
                cache.wbsOutputsCacheRecency.Remove(cached);
                cache.wbsOutputsCacheRecency.AddLast(cached);
                ref WbsOutputsCacheEntry entry = ref cached.ValueRef;
                entry.numReaders = entry.numReaders + 1;
                return entry.wbsOutputs;
            }

            // The near-critical limit is read now, so the Lazy captures an int rather than simPtr.
            int nearCriticalMax = simPtr.simulation.parameters.nearCriticalMax;
            Lazy<WbsOutputs> wbsOutputs;
            if (cache.wbsOutputsUnusedPool.Count > 0) {
                var pooled = cache.wbsOutputsUnusedPool.Pop();
                wbsOutputs = new(() => initWbsOutputsFromPool(cache, inputs, outputs, nearCriticalMax, pooled), LazyThreadSafetyMode.ExecutionAndPublication);
            } else if (cache.totalWbsOutputsInstances() < cache.targetWbsOutputsInstances) {
                wbsOutputs = new(() => initNewWbsOutputs(cache, inputs, outputs, nearCriticalMax), LazyThreadSafetyMode.ExecutionAndPublication);
            } else {
                /* Find the least recently used entry that has no readers
                 * and whose value has already been computed. */
                var evicted = cache.wbsOutputsCacheRecency.First;
                // Same eviction rule as for inputs: the first entry from the least recent end that
                // has no readers and a built value.
                while (evicted != null && !(evicted.ValueRef.numReaders == 0 && evicted.ValueRef.wbsOutputs.IsValueCreated))
                    evicted = evicted.Next;

                if (evicted != null) {
                    cache.wbsOutputsCacheRecency.Remove(evicted);
                    cache.wbsOutputsCache.Remove(evicted.ValueRef.key);
                    wbsOutputs = new(() => initWbsOutputsFromEvicted(cache, inputs, outputs, nearCriticalMax, evicted), LazyThreadSafetyMode.ExecutionAndPublication);
                } else {
                    // With no evictable entry the extra initializer is used, so this read never
                    // fails for lack of room.
                    wbsOutputs = new(() => initExtraWbsOutputs(cache, inputs, outputs, nearCriticalMax), LazyThreadSafetyMode.ExecutionAndPublication);
                }
            }

            var node = new LinkedListNode<WbsOutputsCacheEntry>(new WbsOutputsCacheEntry(key, wbsOutputs, 1));
            cache.wbsOutputsCacheRecency.AddLast(node);
            cache.wbsOutputsCache[key] = node;
            return wbsOutputs;
        }

        /// <summary>
        /// Requires that nothing be checked out, then empties the three caches in order: inputs,
        /// outputs, WBS. An exception from a later section leaves the earlier sections already
        /// emptied. Built values are pushed back to their pools for reuse, and unbuilt Lazies are
        /// dropped without being run.
        /// </summary>
        internal static void clear(ScheduleInputsOutputsCache cache, Unit unitVar0) {
            foreach (var entry in cache.inputsCacheRecency) {
                if (entry.numReaders > 0)
                    throw new Exception("all inputs must be checked in before calling Clear");
                if (entry.inputs.IsValueCreated)
                    cache.inputsUnusedPool.Push(entry.inputs.Value);
            }
            // Write-access check-outs are counted per key in a separate dictionary, and any
            // positive count stops the clear just as a reader does.
            foreach (var checkOut in cache.inputsWriteAccessCheckOuts) {
                if (checkOut.Value > 0)
                    throw new Exception("all inputs must be checked in before calling Clear");
            }
            cache.inputsCache.Clear();
            cache.inputsCacheRecency.Clear();
            cache.inputsWriteAccessCheckOuts.Clear();

            foreach (var entry in cache.outputsCacheRecency) {
                if (entry.numReaders > 0)
                    throw new Exception("all outputs must be checked in before calling Clear");
                if (entry.outputs.IsValueCreated)
                    cache.outputsUnusedPool.Push(entry.outputs.Value);
            }
            foreach (var checkOut in cache.outputsWriteAccessCheckOuts) {
                if (checkOut.Value > 0)
                    throw new Exception("all outputs must be checked in before calling Clear");
            }
            cache.outputsCache.Clear();
            cache.outputsCacheRecency.Clear();
            cache.outputsWriteAccessCheckOuts.Clear();

            // WBS outputs have no write-access dictionary, so only reader counts are checked here.
            foreach (var entry in cache.wbsOutputsCacheRecency) {
                if (entry.numReaders > 0)
                    throw new Exception("all wbs outputs must be checked in before calling Clear");
                if (entry.wbsOutputs.IsValueCreated)
                    cache.wbsOutputsUnusedPool.Push(entry.wbsOutputs.Value);
            }
            cache.wbsOutputsCache.Clear();
            cache.wbsOutputsCacheRecency.Clear();
        }

        /// <summary>
        /// Has two paths. A write-access check-in lowers the per-key check-out count and pushes the
        /// object to the unused pool rather than into the cache. A read check-in only lowers the
        /// entry's reader count, and the entry stays cached.
        /// </summary>
        internal static void checkInInputs(ScheduleInputsOutputsCache cache, bool hadWriteAccess, ValueTuple<int, int> key, ScheduleInputs<Types.UnifiedCalendarVersion> inputs, Unit unitVar0) {
            if (hadWriteAccess) {
                // TryGetValue leaves checkOuts at 0 when the key is absent, so an unknown key is
                // treated as not checked out.
                cache.inputsWriteAccessCheckOuts.TryGetValue(key, out var checkOuts);
                if (checkOuts == 0)
                    throw new Exception("checking in something that is not checked out");
                // The key is removed when its last check-out returns, so only outstanding
                // check-outs stay in the dictionary; a count of 3 becomes 2.
                if (checkOuts == 1)
                    cache.inputsWriteAccessCheckOuts.Remove(key);
                else
                    cache.inputsWriteAccessCheckOuts[key] = checkOuts - 1;
                // The returned object goes to the pool, where the next miss in getInputsForReads
                // can take it.
                cache.inputsUnusedPool.Push(inputs);
                return;
            }

            if (!cache.inputsCache.TryGetValue(key, out var node))
                throw new Exception("checking in something that is not checked out");

            ref InputsCacheEntry entry = ref node.ValueRef;
            if (entry.numReaders == 0)
                throw new Exception("checking in something that is not checked out");
            // Once the count reaches zero and the value is built, the entry becomes a candidate
            // for eviction.
            entry.numReaders = entry.numReaders - 1;
        }

        /// <summary>
        /// Mirrors checkInInputs for calculation outputs: write-access check-ins lower the per-key
        /// count and return the object to outputsUnusedPool, and read check-ins lower the entry's
        /// reader count.
        /// </summary>
        internal static void checkInOutputs(ScheduleInputsOutputsCache cache, bool hadWriteAccess, ValueTuple<int, int> key, ScheduleCalculationOutputs outputs, Unit unitVar0) {
            if (hadWriteAccess) {
                cache.outputsWriteAccessCheckOuts.TryGetValue(key, out var checkOuts);
                if (checkOuts == 0)
                    throw new Exception("checking in something that is not checked out");
                if (checkOuts == 1)
                    cache.outputsWriteAccessCheckOuts.Remove(key);
                else
                    cache.outputsWriteAccessCheckOuts[key] = checkOuts - 1;
                cache.outputsUnusedPool.Push(outputs);
                return;
            }

            if (!cache.outputsCache.TryGetValue(key, out var node))
                throw new Exception("checking in something that is not checked out");

            ref OutputsCacheEntry entry = ref node.ValueRef;
            if (entry.numReaders == 0)
                throw new Exception("checking in something that is not checked out");
            entry.numReaders = entry.numReaders - 1;
        }

        /// <summary>
        /// Only read check-ins exist for WBS outputs, and each one undoes one readWbsOutputs call
        /// for the key.
        /// </summary>
        internal static void checkInWbsOutputs(ScheduleInputsOutputsCache cache, ValueTuple<int, int> key, Unit unitVar0) {
            if (!cache.wbsOutputsCache.TryGetValue(key, out var node))
                throw new Exception("checking in something that is not checked out");

            ref WbsOutputsCacheEntry entry = ref node.ValueRef;
            if (entry.numReaders == 0)
                throw new Exception("checking in something that is not checked out");
            entry.numReaders = entry.numReaders - 1;
        }

        /// <summary>
        /// Shares outputsCache with tryGetOutputs but builds a new entry on a miss. The same scheme
        /// applies, with the passed inputs captured for the initializer.
        /// </summary>
        internal static Lazy<ScheduleCalculationOutputs> readScheduleCalculationOutputs<TCalendar>(ScheduleInputsOutputsCache cache, CustomizedDataset dataset, SimulationPtr simPtr, ValueTuple<int, int> key, ScheduleInputs<TCalendar> inputs, Unit unitVar0) {
            if (cache.outputsCache.TryGetValue(key, out var cached)) {
                cache.outputsCacheRecency.Remove(cached);
                cache.outputsCacheRecency.AddLast(cached);
                ref OutputsCacheEntry entry = ref cached.ValueRef;
                entry.numReaders = entry.numReaders + 1;
                return entry.outputs;
            }

            Lazy<ScheduleCalculationOutputs> outputs;
            if (cache.outputsUnusedPool.Count > 0) {
                var pooled = cache.outputsUnusedPool.Pop();
                outputs = new(() => initOutputsFromPool(cache, simPtr, inputs, pooled), LazyThreadSafetyMode.ExecutionAndPublication);
            } else if (cache.totalOutputsInstances() < cache.targetOutputsInstances) {
                outputs = new(() => initNewOutputs(cache, dataset, simPtr, inputs), LazyThreadSafetyMode.ExecutionAndPublication);
            } else {
                /* Find the least recently used entry that has no readers
                 * and whose value has already been computed. */
                var evicted = cache.outputsCacheRecency.First;
                while (evicted != null && !(evicted.ValueRef.numReaders == 0 && evicted.ValueRef.outputs.IsValueCreated))
                    evicted = evicted.Next;

                if (evicted != null) {
                    cache.outputsCacheRecency.Remove(evicted);
                    cache.outputsCache.Remove(evicted.ValueRef.key);
                    outputs = new(() => initOutputsFromEvicted(cache, simPtr, inputs, evicted), LazyThreadSafetyMode.ExecutionAndPublication);
                } else {
                    outputs = new(() => initExtraOutputs(cache, dataset, simPtr, inputs), LazyThreadSafetyMode.ExecutionAndPublication);
                }
            }

            var node = new LinkedListNode<OutputsCacheEntry>(new OutputsCacheEntry(key, outputs, 1));
            cache.outputsCacheRecency.AddLast(node);
            cache.outputsCache[key] = node;
            return outputs;
        }

        /// <summary>
        /// Binds every argument except the fraction, so each period gets its own callback that
        /// forwards the fraction to reportPeriodProgress.
        /// </summary>
        internal static FSharpFunc<double, Unit> periodProgressReporter(FSharpFunc<int, Unit> reportPercent, Dictionary<int, double> fractionCompleteByPeriod, double invNumPeriods, int periodId) {
            return FuncConvert.FromAction<double>(fraction => reportPeriodProgress(reportPercent, fractionCompleteByPeriod, invNumPeriods, periodId, fraction));
        }

        public partial struct VisitState {
            /// <summary>
            /// Tag 0 is NotVisited, 1 is Visiting and 2 is Visited. Because a default struct has
            /// tag 0, default(VisitState) reads as NotVisited.
            /// </summary>
            internal int _tag;

            public static VisitState NotVisited => new VisitState(0);

            public bool IsNotVisited => Tag == 0;

            public static VisitState Visiting => new VisitState(1);

            public bool IsVisiting => Tag == 1;

            public static VisitState Visited => new VisitState(2);

            public bool IsVisited => Tag == 2;

            internal VisitState(int tag) {
                _tag = tag;
            }

            public int Tag => _tag;
        }
    }
}
