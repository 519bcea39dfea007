using System;
using System.Collections.Generic;
using System.Linq;
using UtilFs.Collections;

namespace Da
{
    /// <summary>The network structures of the snapshots and the changes between them.</summary>
    public static class ScheduleStructure
    {
        /// <summary>
        /// One network structure (its index): every activity in a topological order of the
        /// structure's relationships (topoSortedActivityIds), and each activity's rank in an as-late-as-possible
        /// topological order (alapRanks).
        /// </summary>
        [Serializable]
        public sealed class StructureTree
        {
            internal int index;
            internal int[] topoSortedActivityIds;
            internal int[] alapRanks;

            public StructureTree(int index, int[] topoSortedActivityIds, int[] alapRanks)
            {
                this.index = index;
                this.topoSortedActivityIds = topoSortedActivityIds;
                this.alapRanks = alapRanks;
            }
        }

        /// <summary>Added or removed activities that hang together through their relationships.</summary>
        [Serializable]
        public sealed class Fragnet
        {
            internal int[] activities;

            public Fragnet(int[] activities)
            {
                this.activities = activities;
            }
        }

        /// <summary>Activities and relationships added or removed together.</summary>
        [Serializable]
        public sealed class StructureChangeBatch
        {
            internal int[] addedActivities;
            internal int[] removedActivities;
            internal int[] addedRels;
            internal int[] removedRels;

            public StructureChangeBatch(int[] addedActivities, int[] removedActivities, int[] addedRels, int[] removedRels)
            {
                this.addedActivities = addedActivities;
                this.removedActivities = removedActivities;
                this.addedRels = addedRels;
                this.removedRels = removedRels;
            }
        }

        /// <summary>
        /// Groups the activities into fragnets: two of them share a fragnet when a relationship of
        /// the snapshot links them, directly or through others of them.
        /// </summary>
        internal static Fragnet[] getFragnets(List<int> activityIds, Types.UnifiedNetwork network, Types.ScheduleSnapshot snapshot)
        {
            var parent = new Dictionary<int, int>();
            foreach (var id in activityIds)
                parent[id] = id;
            int find(int a) => parent[a] == a ? a : parent[a] = find(parent[a]);
            var rels = network.rels.rawArrayUnsafe;
            for (var relId = 0; relId < rels.Length; relId++)
            {
                var rel = rels[relId];
                if (snapshot.relExists.rawArrayUnsafe[relId] && parent.ContainsKey(rel.predActId) && parent.ContainsKey(rel.succActId))
                    parent[find(rel.predActId)] = find(rel.succActId);
            }
            return activityIds.GroupBy(find).Select(g => new Fragnet(g.OrderBy(a => a).ToArray())).ToArray();
        }

        /// <summary>
        /// One batch per removed fragnet with the removed relationships that touch it, then one per
        /// added fragnet with the added relationships that touch it, then, per successor, the
        /// remaining relationship changes of its predecessor logic.
        /// </summary>
        internal static StructureChangeBatch[] batchStructureChanges(Types.UnifiedNetwork network, Fragnet[] fragAfter, Fragnet[] fragBefore, List<int> addedRels, List<int> removedRels)
        {
            var rels = network.rels.rawArrayUnsafe;
            var batches = new List<StructureChangeBatch>();
            var claimed = new HashSet<int>();
            int[] touching(List<int> relIds, int[] activities) => relIds
                .Where(r => !claimed.Contains(r) && (activities.Contains(rels[r].predActId) || activities.Contains(rels[r].succActId)))
                .ToArray();
            foreach (var frag in fragBefore)
            {
                var relIds = touching(removedRels, frag.activities);
                claimed.UnionWith(relIds);
                batches.Add(new StructureChangeBatch(System.Array.Empty<int>(), frag.activities, System.Array.Empty<int>(), relIds));
            }
            foreach (var frag in fragAfter)
            {
                var relIds = touching(addedRels, frag.activities);
                claimed.UnionWith(relIds);
                batches.Add(new StructureChangeBatch(frag.activities, System.Array.Empty<int>(), relIds, System.Array.Empty<int>()));
            }
            var bySuccessor = addedRels.Concat(removedRels).Where(r => !claimed.Contains(r)).Select(r => rels[r].succActId).Distinct().OrderBy(s => s);
            foreach (var succ in bySuccessor)
            {
                batches.Add(new StructureChangeBatch(System.Array.Empty<int>(), System.Array.Empty<int>(),
                    addedRels.Where(r => !claimed.Contains(r) && rels[r].succActId == succ).ToArray(),
                    removedRels.Where(r => !claimed.Contains(r) && rels[r].succActId == succ).ToArray()));
            }
            return batches.ToArray();
        }

        /// <summary>
        /// The structure of a snapshot's network: a topological order that takes the lowest ready id
        /// first, and the ranks of an order that places each activity as late as its successors
        /// allow.
        /// </summary>
        internal static StructureTree analyzeStructure(int index, Types.UnifiedNetwork network, Types.ScheduleSnapshot snapshot)
        {
            var numActs = network.dependencies.rawArrayUnsafe.Length;
            var rels = network.rels.rawArrayUnsafe;
            var succs = new List<int>[numActs];
            var preds = new List<int>[numActs];
            for (var a = 0; a < numActs; a++)
            {
                succs[a] = new List<int>();
                preds[a] = new List<int>();
            }
            for (var relId = 0; relId < rels.Length; relId++)
            {
                if (snapshot.relExists.rawArrayUnsafe[relId])
                {
                    succs[rels[relId].predActId].Add(rels[relId].succActId);
                    preds[rels[relId].succActId].Add(rels[relId].predActId);
                }
            }
            var topo = kahn(succs, preds, false);
            var alap = kahn(preds, succs, true);
            System.Array.Reverse(alap);
            var ranks = new int[numActs];
            for (var i = 0; i < alap.Length; i++)
                ranks[alap[i]] = i;
            return new StructureTree(index, topo, ranks);
        }

        /// <summary>Kahn's algorithm over the edges "next"; ties go to the lowest id, or the highest.</summary>
        private static int[] kahn(List<int>[] next, List<int>[] prev, bool highestFirst)
        {
            var remaining = prev.Select(p => p.Count).ToArray();
            var ready = new PriorityQueue<int, int>();
            for (var a = 0; a < remaining.Length; a++)
                if (remaining[a] == 0)
                    ready.Enqueue(a, highestFirst ? -a : a);
            var order = new List<int>(remaining.Length);
            while (ready.Count > 0)
            {
                var a = ready.Dequeue();
                order.Add(a);
                foreach (var b in next[a])
                    if (--remaining[b] == 0)
                        ready.Enqueue(b, highestFirst ? -b : b);
            }
            return order.ToArray();
        }
    }
}
