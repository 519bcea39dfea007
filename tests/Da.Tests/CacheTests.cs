/*
 * Tests ScheduleInputsOutputsCache on the demo analysis. Each read goes through getInputsForReads
 * at the point just after one event of period 0, keyed by simPtrToKey, and is matched by a
 * checkInInputs. The tests cover readers sharing one lazy replay, check-ins counted against
 * check-outs, eviction of the least recently used idle entry, growth past the target size, and
 * Clear being refused while anything is out.
 */
using System;
using Microsoft.FSharp.Core;
using Xunit;
using static Da.DelayCalculation;

namespace Da.Tests
{
    public class CacheTests
    {
        private static readonly SampleAnalysis demo = SampleAnalysis.Demo.Value;

        /// <summary>The point of period 0 after its event idx.</summary>
        private static Simulation.SimulationPtr After(int idx) =>
            new(demo.Period(0), FSharpValueOption<int>.NewValueSome(idx), 0);

        private static Lazy<Primavera.Scheduling.ScheduleInputs<Types.UnifiedCalendarVersion>> Read(ScheduleInputsOutputsCache cache, int idx) =>
            getInputsForReads(cache, After(idx), demo.partitioned.customized, cache.simPtrToKey(After(idx)), null);

        [Fact]
        public void ASecondReaderGetsTheSameInputsReplayedToThePoint()
        {
            var cache = new ScheduleInputsOutputsCache(demo.schedule, 4);
            // This is the last go event of period 0. After it, the inputs carry the data date of
            // the second snapshot, as the second assert checks.
            var dataDateMoved = demo.Period(0).numGoEvents - 1;

            var first = Read(cache, dataDateMoved);
            var second = Read(cache, dataDateMoved);

            Assert.Same(first, second);
            Assert.Equal(demo.partitioned.customized.snapshots.rawArrayUnsafe[1].dataDate, first.Value.dataDate);
            Assert.Equal(0, Read(cache, 0).Value.activities.rawArrayUnsafe[demo.Act("A1000")].actualStart);
            // Two reads were made, so two check-ins succeed and a third throws.
            cache.checkInInputs(false, cache.simPtrToKey(After(dataDateMoved)), first.Value);
            cache.checkInInputs(false, cache.simPtrToKey(After(dataDateMoved)), first.Value);
            Assert.Throws<Exception>(() => cache.checkInInputs(false, cache.simPtrToKey(After(dataDateMoved)), first.Value));
        }

        [Fact]
        public void TheLeastRecentlyUsedIdleComputedEntryIsEvictedAndItsInstanceReused()
        {
            var cache = new ScheduleInputsOutputsCache(demo.schedule, 2);
            var a = Read(cache, 0).Value;
            cache.checkInInputs(false, cache.simPtrToKey(After(0)), a);
            var b = Read(cache, 1).Value;
            cache.checkInInputs(false, cache.simPtrToKey(After(1)), b);
            // Reading and checking in point 0 again leaves point 1 as the least recently used idle
            // entry.
            Read(cache, 0);
            cache.checkInInputs(false, cache.simPtrToKey(After(0)), a);

            // The cache is at its target of 2, so point 1 is evicted and its instance b is reused
            // for point 2.
            var c = Read(cache, 2).Value;

            Assert.Same(b, c);
            Assert.True(cache.inputsCache.ContainsKey(cache.simPtrToKey(After(0))));
            Assert.False(cache.inputsCache.ContainsKey(cache.simPtrToKey(After(1))));
            Assert.Equal(2, cache.totalInputsInstances());
        }

        [Fact]
        public void TheCacheGrowsPastItsTargetWhenEveryEntryIsBusy()
        {
            var cache = new ScheduleInputsOutputsCache(demo.schedule, 1);
            // Neither read is checked in, so nothing can be evicted and a second instance is made
            // beyond the target of 1.
            var a = Read(cache, 0).Value;
            var b = Read(cache, 1).Value;

            Assert.NotSame(a, b);
            Assert.Equal(2, cache.totalInputsInstances());
        }

        [Fact]
        public void ClearIsRefusedWhileAnythingIsCheckedOut()
        {
            var cache = new ScheduleInputsOutputsCache(demo.schedule, 2);
            var read = Read(cache, 0).Value;
            Assert.Throws<Exception>(() => cache.Clear());
            cache.checkInInputs(false, cache.simPtrToKey(After(0)), read);
            // The one idle instance goes to the unused pool, and the write checkout below takes it
            // from there.
            cache.Clear();
            Assert.Single(cache.inputsUnusedPool);

            var written = checkOutInputsForWrite(cache, demo.partitioned.customized, 0);
            Assert.Same(read, written.Item1.inputs);
            Assert.Throws<Exception>(() => cache.Clear());
            // Calling checkInInputs for the write checkout throws. It is given back by invoking
            // Item2 with Item1, after which Clear succeeds.
            Assert.Throws<Exception>(() => cache.checkInInputs(true, (-1, 1), written.Item1.inputs));
            written.Item2.Invoke(written.Item1);
            cache.Clear();
            Assert.Equal(1, cache.totalInputsInstances());
        }
    }
}
