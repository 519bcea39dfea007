/*
 * Checks how the three demo snapshots are unified into one network, and what the diff between
 * consecutive snapshots lists. It also checks the WBS helpers that label activities, relationship
 * chains and common ancestors. The Code and Rel helpers name ids by activity code so expectations
 * read like "A1010>A1030".
 */
using System;
using System.Linq;
using Xunit;

namespace Da.Tests
{
    public class UnifyDiffTests
    {
        private static readonly SampleAnalysis demo = SampleAnalysis.Demo.Value;
        private static readonly Types.UnifiedSchedule<Primavera.Scheduling.Calendars.ProcessedCalendar> schedule = demo.schedule;

        /// <summary>
        /// Maps a unified activity id to its activity code.
        /// </summary>
        private static string Code(int act) => schedule.network.activityCodes[act];

        /// <summary>
        /// Writes a relationship as predecessor code, '&gt;', successor code.
        /// </summary>
        private static string Rel(int rel) => Code(schedule.network.rels.rawArrayUnsafe[rel].predActId) + ">" + Code(schedule.network.rels.rawArrayUnsafe[rel].succActId);

        [Fact]
        public void UnifyingGivesOneActivityPerCodeAndOneWbsNodePerPath()
        {
            var unified = demo.partitioned.unified;

            Assert.Equal(new[] { "A1000", "A1010", "A1020", "A1030", "A1040", "A1050", "A1055", "A1060", "A1070", "A1080" }, schedule.network.activityCodes.OrderBy(c => c));
            // Child paths are joined to the root with a zero-width space before the dot, so the
            // three nodes sort as root, CON, DES.
            Assert.Equal(new[] { "*", "*\u200B.CON", "*\u200B.DES" }, schedule.unifiedWbs.nodes.rawArrayUnsafe.Select(n => n.fullCode).OrderBy(c => c));
            Assert.Equal(12, schedule.network.rels.rawArrayUnsafe.Length);
            // A1055 exists only in the third snapshot.
            Assert.Equal(new[] { false, false, true }, unified.snapshots.rawArrayUnsafe.Select(s => s.activityExists.rawArrayUnsafe[demo.Act("A1055")]));
            for (var k = 0; k < 3; k++)
            {
                // Each snapshot's mapping lists unified ids in that snapshot's own activity order,
                // so mapping back to codes must reproduce its loaded codes.
                var mapping = unified.activityIdMappings.rawArrayUnsafe[k].rawArrayUnsafe;
                Assert.Equal(demo.loaded.schedules.rawArrayUnsafe[k].Activities.rawArrayUnsafe.Select(a => a.Code), mapping.Select(Code));
            }
            var lagged = Enumerable.Range(0, 12).Single(r => Rel(r) == "A1010>A1030");
            // The lag grows from 24h to 48h after the first snapshot and then stays.
            Assert.Equal(new[] { 24 * 60, 48 * 60, 48 * 60 }, unified.snapshots.rawArrayUnsafe.Select(s => s.relLags.rawArrayUnsafe[lagged]));
            foreach (var rel in schedule.network.rels.rawArrayUnsafe)
            {
                // Relationships are grouped by successor: every relationship id must fall inside
                // its successor's block of firstRelId through firstRelId + count - 1.
                var block = schedule.network.dependencies.rawArrayUnsafe[rel.succActId];
                Assert.InRange(rel.relId, block.firstRelId, block.firstRelId + block.count - 1);
            }
        }

        [Fact]
        public void TheDiffOfTwoSnapshotsListsExactlyWhatChanged()
        {
            var diffs = demo.partitioned.diffed.diffs.rawArrayUnsafe;
            var first = diffs[0];
            var second = diffs[1];

            // Dates are shown in whole hours by integer division by 60.
            Assert.Equal(new[] { "A1000@0", "A1010@0", "A1030@24", "A1020@96" }, first.starts.Select(e => Code(e.activityId) + "@" + e.date / 60));
            Assert.Equal(new[] { "A1000@0", "A1010@96" }, first.finishes.Select(e => Code(e.activityId) + "@" + e.date / 60));
            var lag = Assert.Single(first.lagChanges);
            Assert.Equal(("A1010>A1030", 24 * 60, 48 * 60), (Rel(lag.relId), lag.oldLag, lag.newLag));
            Assert.Equal("A1070", Code(Assert.Single(first.nameChanges).activityId));
            Assert.Empty(first.structureChanges);
            // Concat<object> merges lists of different element types so one Assert.Empty covers
            // every other kind of change.
            Assert.Empty(first.calendarEdits.Concat<object>(first.calendarReassignments).Concat(first.typeChanges).Concat(first.constraintChanges)
                .Concat(first.improperStarts).Concat(first.improperFinishes).Concat(first.suspendResumeChanges).Concat(first.wbsNodeChanges)
                .Concat(first.wbsNodesAddedOrRemoved).Concat(first.wbsNodeNameChanges));

            Assert.Equal(new[] { "A1040@264" }, second.starts.Select(e => Code(e.activityId) + "@" + e.date / 60));
            Assert.Equal(new[] { "A1030@192", "A1020@264" }, second.finishes.Select(e => Code(e.activityId) + "@" + e.date / 60));
            Assert.Equal(2, second.structureChanges.Length);
            // The second diff has two batches: the first adds A1055 and its two links, and the
            // second removes the link it replaces.
            Assert.Equal("A1055", Code(Assert.Single(second.structureChanges[0].addedActivities)));
            Assert.Equal(new[] { "A1050>A1055", "A1055>A1060" }, second.structureChanges[0].addedRels.Select(Rel).OrderBy(r => r));
            Assert.Equal("A1050>A1060", Rel(Assert.Single(second.structureChanges[1].removedRels)));
            Assert.Empty(second.lagChanges.Concat<object>(second.nameChanges).Concat(second.calendarEdits));
        }

        [Fact]
        public void WbsLabelsNameTheActivitiesOwnNode()
        {
            var nodes = schedule.unifiedWbs.nodes;
            var actWbsNodes = demo.partitioned.unified.snapshots.rawArrayUnsafe[2].activityWbsNodes;
            // Returns a function from activity id to the full code of that activity's node in
            // snapshot 2.
            var fullCode = DelayCalculation.GetWbsFullCode(nodes, actWbsNodes);
            string node(string code) => nodes.rawArrayUnsafe.Single(n => n.fullCode.EndsWith(code)).fullCode;
            int rel(string pred, string succ) => Enumerable.Range(0, 12).Single(r => Rel(r) == pred + ">" + succ);
            int name(string node) => nodes.rawArrayUnsafe.Single(n => n.fullCode == node).nameId;

            foreach (var code in new[] { "A1000", "A1010", "A1020" })
                Assert.Equal(node("DES"), fullCode.Invoke(demo.Act(code)));
            foreach (var code in new[] { "A1030", "A1040", "A1055", "A1080" })
                Assert.Equal(node("CON"), fullCode.Invoke(demo.Act(code)));
            // The expected label is the DES node, which is A1020's node, written as its full code
            // followed by its name id in parentheses.
            Assert.Equal($"{node("DES")} ({name(node("DES"))})", DelayCalculation.GetChainWbsLabel(nodes, actWbsNodes)
                .Invoke(new[] { new Trees.ChainLink(2, demo.Act("A1040")), new Trees.ChainLink(1, demo.Act("A1020")) }));
            // A1020 and A1040 sit under different branches, so their common ancestor is the root
            // at depth 0. Both ends of A1040>A1050 lie under CON, at depth 1.
            Assert.Equal(0, DelayCalculation.GetCommonAncestorDepth(nodes, actWbsNodes, schedule.network.rels.rawArrayUnsafe[rel("A1020", "A1040")]));
            Assert.Equal(1, DelayCalculation.GetCommonAncestorDepth(nodes, actWbsNodes, schedule.network.rels.rawArrayUnsafe[rel("A1040", "A1050")]));
            var nameId = DelayCalculation.GetCommonAncestorNameId(nodes, actWbsNodes);
            Assert.Equal(name(node("CON")), nameId.Invoke(new[] { rel("A1040", "A1050"), rel("A1050", "A1055") }.Select(r => schedule.network.rels.rawArrayUnsafe[r])));
            // Links spanning both branches fall back to the root's name id.
            Assert.Equal(name("*"), nameId.Invoke(new[] { rel("A1040", "A1050"), rel("A1010", "A1020") }.Select(r => schedule.network.rels.rawArrayUnsafe[r])));
        }
    }
}
