/*
 * Builds the unified view of several schedules and compares pairs of snapshots for the delay
 * calculation. WBS nodes are registered depth-first from each root, so a parent's full code and
 * global id are always stored before its children are reached. Activities are registered one at a
 * time against shared counters and lookup tables; a predecessor link whose activity is not yet
 * registered is queued for later resolution. Two snapshots of the same structure are compared slot
 * by slot into typed event lists and batched structure changes. Small closures map activities to
 * WBS labels, and overall progress is reported in the 80–100 percent band.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Core;
using Primavera;

namespace Da
{
    /// <summary>
    /// Holds various auxiliary procedures for
    /// processing delays for a multiple project timelines.
    /// </summary>
    public static partial class DelayCalculation
    {
        /// <summary>
        /// Accepts a schedule only when it has no resource-dependent activities, no activities with
        /// external start or finish dates, and none of the three non-standard scheduling modes;
        /// external relationships are rejected only when the feature is flagged and at least one
        /// exists.
        /// </summary>
        public static bool advancedFeaturesAreAcceptable(XerParser.AdvancedScheduleFeatureStats features)
        {
            // For example, UsesExternalRelationships true with NumExternalRelationships 0 still
            // passes this clause, while a single resource-dependent activity fails the whole
            // check.
            return features.NumResourceDependentActivities == 0
                && (!features.UsesExternalRelationships || features.NumExternalRelationships == 0)
                && features.NumActivitiesWithExternalStartOrFinish == 0
                && !features.UsesNonstandardProgressedSchedulingMode
                && !features.UsesNonstandardStartToStartLagMode
                && !features.UsesNonstandardLagCalendarMode;
        }

        /// <summary>
        /// Recursively registers one schedule's WBS node and then its subtree into the unified
        /// tree, keyed by full code. The parent's entries in fullCodes and nodeScheduleIdToGlobalId
        /// must already be filled, which holds when the call starts at a root because each child is
        /// registered only after its parent.
        /// </summary>
        internal static void RegisterWbsNode(
            Helpers.AutoIncrementDictionary<string> fullCodeToNodeGlobalId,
            Dictionary<int, Types.UnifiedWbsNode> globalNodesById,
            Helpers.AutoIncrementDictionary<string> wbsNodeNames,
            UtilFs.Collections.TypedIndexArray<WbsNode> nodes,
            UtilFs.Collections.TypedIndexArray<List<int>> nodeIdToChildIds,
            UtilFs.Collections.TypedIndexArray<string> fullCodes,
            UtilFs.Collections.TypedIndexArray<int> nodeScheduleIdToGlobalId,
            WbsNode node)
        {
            string fullCode;
            if (node.ParentNodeId.IsNone)
            {
                // Every root gets the same full code, so the roots of all schedules share a single
                // entry in the code-to-id table.
                fullCode = "*";
            }
            else
            {
                var parentCode = fullCodes.rawArrayUnsafe[node.ParentNodeId.Value];
                fullCode = $"{parentCode}\u200B.{node.ShortCode}";
            }

            // Stored so this node's children can read it as their parent code.
            fullCodes.rawArrayUnsafe[node.Id] = fullCode;
            var globalId = fullCodeToNodeGlobalId.GetOrIncrement(fullCode);
            nodeScheduleIdToGlobalId.rawArrayUnsafe[node.Id] = globalId;
            // The name id is registered even when the unified node already exists, but an existing
            // node keeps the name id it was created with.
            var nameId = wbsNodeNames.GetOrIncrement(node.Name);

            // Only the first registration of a global id creates a unified node; a later schedule
            // reaching the same id reuses it, keeping the first short code and name id.
            if (!globalNodesById.ContainsKey(globalId))
            {
                if (node.ParentNodeId.IsNone)
                {
                    globalNodesById.Add(
                        globalId,
                        new Types.UnifiedWbsNode(
                            globalId,
                            node.ShortCode,
                            fullCode,
                            nameId,
                            0,
                            FSharpValueOption<Types.UnifiedWbsNode>.ValueNone,
                            new List<Types.UnifiedWbsNode>()));
                }
                else
                {
                    // The parent was registered earlier in this recursion, so its
                    // schedule-to-global mapping is already set. The dictionary indexer on the
                    // next line throws if that order is broken.
                    var parentGlobalId = nodeScheduleIdToGlobalId.rawArrayUnsafe[node.ParentNodeId.Value];
                    var parentNode = globalNodesById[parentGlobalId];

                    var current = new Types.UnifiedWbsNode(
                        globalId,
                        node.ShortCode,
                        fullCode,
                        nameId,
                        parentNode.depth + 1,
                        FSharpValueOption<Types.UnifiedWbsNode>.NewValueSome(parentNode),
                        new List<Types.UnifiedWbsNode>());

                    globalNodesById.Add(globalId, current);
                    // A unified child is appended only when it is first created, so the children
                    // list follows the order in which new codes are first met.
                    parentNode.children.Add(current);
                }
            }

            var childIds = nodeIdToChildIds.rawArrayUnsafe[node.Id];
            // Sorts the stored child list in place with ChildNodeOrder over this schedule's nodes,
            // so the visiting order, and with it the order in which new codes are met, comes from
            // that comparer and not from insertion order.
            childIds.Sort(new Comparison<int>(new ChildNodeOrder(nodes).Invoke));

            foreach (var childId in childIds)
            {
                RegisterWbsNode(
                    fullCodeToNodeGlobalId,
                    globalNodesById,
                    wbsNodeNames,
                    nodes,
                    nodeIdToChildIds,
                    fullCodes,
                    nodeScheduleIdToGlobalId,
                    nodes.rawArrayUnsafe[childId]);
            }
        }

        /// <summary>
        /// Gives one activity the next global activity id and reserves a consecutive block of
        /// relationship ids for its predecessors. A link whose predecessor is already registered is
        /// filled in at once; otherwise its reserved id, the predecessor code and the link type are
        /// queued in deferredPredRels. The two counters advance only at the end, and the arrays
        /// must be large enough for the final counts.
        /// </summary>
        internal static void RegisterActivity(
            Helpers.AutoIncrementDictionary<(int, string)> activityNames,
            Dictionary<string, int> globalActIdByActCode,
            Dictionary<(int, int, RelationshipType), int> globalRelIdByGlobalActIds,
            Types.UnifiedRel[] globalPredRels,
            Types.RelsHandle[] globalPredHandles,
            List<(int, string, int, RelationshipType)> deferredPredRels,
            string[] actCodes,
            FSharpRef<int> nextGlobalActId,
            FSharpRef<int> nextGlobalRelId,
            UnificationActivity act)
        {
            // Dictionary.Add throws on a repeated activity code, so each code may be registered
            // only once.
            globalActIdByActCode.Add(act.code, nextGlobalActId.contents);
            // The handle records the first relationship id and the count, e.g. next relationship
            // id 10 and 3 predecessors gives ids 10, 11 and 12.
            globalPredHandles[nextGlobalActId.contents] = new Types.RelsHandle(nextGlobalRelId.contents, act.predecessors.Count);
            actCodes[nextGlobalActId.contents] = act.code;

            foreach (var actName in act.names)
            {
                // Names are keyed by (activity id, name), so a name repeated on the same activity
                // adds one entry, while the same name on two activities gives two.
                activityNames.GetOrIncrement((nextGlobalActId.contents, actName));
            }

            for (var relIdx = 0; relIdx < act.predecessors.Count; relIdx++)
            {
                var (predActivity, predRelType) = act.predecessors[relIdx];

                // The relationship id is the block start plus the position in the predecessor
                // list, so it is fixed whether or not the link resolves now.
                var predRelId = nextGlobalRelId.contents + relIdx;

                if (globalActIdByActCode.TryGetValue(predActivity.code, out var globalPredActId))
                {
                    // Add throws if the same predecessor, successor and link type appear twice.
                    globalRelIdByGlobalActIds.Add((globalPredActId, nextGlobalActId.contents, predRelType), predRelId);

                    globalPredRels[predRelId] =
                        new Types.UnifiedRel(predRelId, globalPredActId, nextGlobalActId.contents, predRelType);
                }
                else
                {
                    // The reserved slot in globalPredRels stays unset until the queued entry is
                    // resolved by its code.
                    deferredPredRels.Add((predRelId, predActivity.code, nextGlobalActId.contents, predRelType));
                }
            }

            // Both counters move only after the loop, because every id above is computed from
            // their values before this activity.
            nextGlobalActId.contents = nextGlobalActId.contents + 1;
            nextGlobalRelId.contents = nextGlobalRelId.contents + act.predecessors.Count;
        }

        /// <summary>
        /// Determine the differences between two snapshots which
        /// pertain to the same structure.
        /// </summary>
        internal static DiffedSnapshots DiffSnapshots(
            UnifiedDataset dataset,
            int id,
            Types.ScheduleSnapshot before,
            Types.ScheduleSnapshot after)
        {
            // Each list collects one kind of change; all activity, relationship, calendar and WBS
            // indices are shared between the two snapshots, so equal indices denote the same item.
            var addedActivities = new List<int>();
            var removedActivities = new List<int>();
            var addedRels = new List<int>();
            var removedRels = new List<int>();

            var calendarQuestions = new List<CalendarEditedEvent>();
            var actStartQuestions = new List<ActivityStartedEvent>();
            var actFinishQuestions = new List<ActivityFinishedEvent>();
            var actCalendarQuestions = new List<ActivityCalendarReassignedEvent>();
            var actTypeQuestions = new List<ActivityTypeChangedEvent>();
            var actConstrQuestions = new List<ConstraintChangedEvent>();
            var actualStartQuestions = new List<ActualStartImproperlyChangedEvent>();
            var actualFinishQuestions = new List<ActualFinishImproperlyChangedEvent>();
            var suspendResumeQuestions = new List<SuspendResumeChangedEvent>();
            var actWbsNodeQuestions = new List<ActivityWbsNodeChangedEvent>();
            var actNameQuestions = new List<ActivityNameChangedEvent>();
            var actLagQuestions = new List<LagChangedEvent>();
            var wbsNodeAddedOrRemovedQuestions = new List<WbsNodeAddedOrRemovedEvent>();
            var wbsNodeNameQuestions = new List<WbsNodeNameChangedEvent>();

            // The loops run over the before arrays' lengths and index the after arrays with the
            // same positions, so both snapshots must have arrays of the same size.
            var bActExists = before.activityExists.rawArrayUnsafe;

            var aActExists = after.activityExists.rawArrayUnsafe;

            var bActCalendars = before.activityCalendars.rawArrayUnsafe;

            var aActCalendars = after.activityCalendars.rawArrayUnsafe;

            var bActTypes = before.activityTypes.rawArrayUnsafe;

            var aActTypes = after.activityTypes.rawArrayUnsafe;

            var bActConstraints = before.activityConstraints.rawArrayUnsafe;

            var aActConstraints = after.activityConstraints.rawArrayUnsafe;

            var bActStarts = before.actualStarts.rawArrayUnsafe;

            var aActStarts = after.actualStarts.rawArrayUnsafe;

            var bActFinishes = before.actualFinishes.rawArrayUnsafe;

            var aActFinishes = after.actualFinishes.rawArrayUnsafe;

            var bActWbsNodes = before.activityWbsNodes.rawArrayUnsafe;

            var aActWbsNodes = after.activityWbsNodes.rawArrayUnsafe;

            var bActNames = before.activityNames.rawArrayUnsafe;

            var aActNames = after.activityNames.rawArrayUnsafe;

            // The dataset's base date is used to turn raw constraints into mapped ones for the
            // constraint events.
            var baseDate = dataset.schedule.baseDate;

            var bCalendars = before.calendars.rawArrayUnsafe;

            var aCalendars = after.calendars.rawArrayUnsafe;

            // Calendars are compared with F# structural equality, so a change in either the
            // calendar or its version yields an event.
            for (var calIndex = 0; calIndex < bCalendars.Length; calIndex++)
            {
                var bCalendar = bCalendars[calIndex];

                var aCalendar = aCalendars[calIndex];

                if (!bCalendar.Equals(aCalendar, LanguagePrimitives.GenericEqualityComparer))
                {
                    calendarQuestions.Add(new CalendarEditedEvent(calIndex, bCalendars[calIndex].calendar, bCalendars[calIndex].version, aCalendars[calIndex].calendar, aCalendars[calIndex].version));
                }
            }

            var bDataDate = before.dataDate;

            var aDataDate = after.dataDate;

            // The after snapshot's index is stamped on type-change, improper-actual and WBS
            // add/remove events.
            var afterIndex = after.index;

            // Each activity falls into one of four cases: in both snapshots it is checked field by
            // field; in only one it is recorded as removed or added; in neither it is skipped.
            for (var actualIndex = 0; actualIndex < bActExists.Length; actualIndex++)
            {
                var bAct = bActExists[actualIndex];

                var aAct = aActExists[actualIndex];

                if (bAct && aAct)
                {
                    var actId = actualIndex;

                    if (bActCalendars[actualIndex] != aActCalendars[actualIndex])
                    {
                        actCalendarQuestions.Add(
                            new ActivityCalendarReassignedEvent(actualIndex, bActCalendars[actualIndex], aActCalendars[actualIndex]));
                    }

                    if (bActTypes[actualIndex] != aActTypes[actualIndex])
                    {
                        var oldType = bActTypes[actualIndex];

                        var newType = aActTypes[actualIndex];

                        actTypeQuestions.Add(new ActivityTypeChangedEvent(afterIndex, actId, oldType, newType));
                    }

                    var bConstr = bActConstraints[actualIndex];

                    var aConstr = aActConstraints[actualIndex];

                    if (!bConstr.Equals(aConstr, LanguagePrimitives.GenericEqualityComparer))
                    {
                        actConstrQuestions.Add(new ConstraintChangedEvent(
                            actId,
                            bActConstraints[actualIndex],
                            Helpers.mapActivityConstraint(baseDate, bActConstraints[actualIndex]),
                            aActConstraints[actualIndex],
                            Helpers.mapActivityConstraint(baseDate, aActConstraints[actualIndex])));
                    }

                    if (bActStarts[actualIndex] != aActStarts[actualIndex])
                    {
                        // int.MaxValue marks a missing actual date and becomes ValueNone.
                        var oldDate = bActStarts[actualIndex] == int.MaxValue
                            ? FSharpValueOption<int>.ValueNone
                            : FSharpValueOption<int>.NewValueSome(bActStarts[actualIndex]);

                        var newDate = aActStarts[actualIndex] == int.MaxValue
                            ? FSharpValueOption<int>.ValueNone
                            : FSharpValueOption<int>.NewValueSome(aActStarts[actualIndex]);

                        // A start counts as ordinary progress only when it was absent and the new
                        // date lies within the before and after data dates inclusive, e.g. data
                        // dates 100 and 130 with a new start of 120; a start of 90 or 140, or any
                        // edit or removal of an existing start, is an improper change.
                        if (oldDate.IsNone && newDate.IsSome
                            && newDate.Value >= bDataDate && newDate.Value <= aDataDate)
                        {
                            actStartQuestions.Add(new ActivityStartedEvent(actId, newDate.Value));
                        }
                        else
                        {
                            actualStartQuestions.Add(
                                new ActualStartImproperlyChangedEvent(afterIndex, actId, oldDate, newDate));
                        }
                    }

                    // Finishes follow the same rule and sentinel as starts.
                    if (bActFinishes[actualIndex] != aActFinishes[actualIndex])
                    {
                        var oldDate = bActFinishes[actualIndex] == int.MaxValue
                            ? FSharpValueOption<int>.ValueNone
                            : FSharpValueOption<int>.NewValueSome(bActFinishes[actualIndex]);

                        var newDate = aActFinishes[actualIndex] == int.MaxValue
                            ? FSharpValueOption<int>.ValueNone
                            : FSharpValueOption<int>.NewValueSome(aActFinishes[actualIndex]);

                        if (oldDate.IsNone && newDate.IsSome
                            && newDate.Value >= bDataDate && newDate.Value <= aDataDate)
                        {
                            actFinishQuestions.Add(new ActivityFinishedEvent(actId, newDate.Value));
                        }
                        else
                        {
                            actualFinishQuestions.Add(new ActualFinishImproperlyChangedEvent(afterIndex, actId, oldDate, newDate));
                        }
                    }

                    if (bActWbsNodes[actualIndex] != aActWbsNodes[actualIndex])
                    {
                        actWbsNodeQuestions.Add(new ActivityWbsNodeChangedEvent(actId, bActWbsNodes[actualIndex], aActWbsNodes[actualIndex]));
                    }

                    if (bActNames[actualIndex] != aActNames[actualIndex])
                    {
                        actNameQuestions.Add(new ActivityNameChangedEvent(actId, bActNames[actualIndex], aActNames[actualIndex]));
                    }
                }
                else if (bAct && !aAct)
                {
                    //it was removed potentially
                    removedActivities.Add(actualIndex);
                }
                else if (!bAct && aAct)
                {
                    addedActivities.Add(actualIndex);
                }
            }

            // A suspend is always present when its key is present, while int.MinValue marks a
            // missing resume. Keys that vanish from after are reported with both after values as
            // ValueNone.
            foreach (var kvp in before.suspendResumes)
            {
                var (bSuspend, bResume) = kvp.Value;

                if (after.suspendResumes.TryGetValue(kvp.Key, out var afterValue))
                {
                    var (aSuspend, aResume) = afterValue;

                    if (bSuspend != aSuspend || bResume != aResume)
                    {
                        suspendResumeQuestions.Add(new SuspendResumeChangedEvent(
                            kvp.Key,
                            FSharpValueOption<int>.NewValueSome(bSuspend),
                            bResume == int.MinValue ? FSharpValueOption<int>.ValueNone : FSharpValueOption<int>.NewValueSome(bResume),
                            FSharpValueOption<int>.NewValueSome(aSuspend),
                            aResume == int.MinValue ? FSharpValueOption<int>.ValueNone : FSharpValueOption<int>.NewValueSome(aResume)));
                    }
                }
                else
                {
                    suspendResumeQuestions.Add(new SuspendResumeChangedEvent(
                        kvp.Key,
                        FSharpValueOption<int>.NewValueSome(bSuspend),
                        bResume == int.MinValue ? FSharpValueOption<int>.ValueNone : FSharpValueOption<int>.NewValueSome(bResume),
                        FSharpValueOption<int>.ValueNone,
                        FSharpValueOption<int>.ValueNone));
                }
            }

            // Only keys new in after are handled here, since keys in both were compared in the
            // loop above.
            foreach (var kvp in after.suspendResumes)
            {
                if (!before.suspendResumes.ContainsKey(kvp.Key))
                {
                    var (suspend, resume) = kvp.Value;

                    suspendResumeQuestions.Add(new SuspendResumeChangedEvent(
                        kvp.Key,
                        FSharpValueOption<int>.ValueNone,
                        FSharpValueOption<int>.ValueNone,
                        FSharpValueOption<int>.NewValueSome(suspend),
                        resume == int.MinValue ? FSharpValueOption<int>.ValueNone : FSharpValueOption<int>.NewValueSome(resume)));
                }
            }

            var bWbsEx = before.wbsNodeExists.rawArrayUnsafe;

            var aWbsEx = after.wbsNodeExists.rawArrayUnsafe;

            var bWbsNames = before.wbsNodeNames.rawArrayUnsafe;

            var aWbsNames = after.wbsNodeNames.rawArrayUnsafe;

            // WBS nodes are compared by index: a name change is reported when the node is in both
            // snapshots, and the flag on the add/remove event is false for removal and true for
            // addition.
            for (var nodeIndex = 0; nodeIndex < bWbsEx.Length; nodeIndex++)
            {
                var bExists = bWbsEx[nodeIndex];

                var aExists = aWbsEx[nodeIndex];

                if (bExists && aExists)
                {
                    if (bWbsNames[nodeIndex] != aWbsNames[nodeIndex])
                    {
                        wbsNodeNameQuestions.Add(new WbsNodeNameChangedEvent(nodeIndex, bWbsNames[nodeIndex], aWbsNames[nodeIndex]));
                    }
                }
                else if (bExists)
                {
                    wbsNodeAddedOrRemovedQuestions.Add(new WbsNodeAddedOrRemovedEvent(nodeIndex, after.index, false));
                }
                else if (aExists)
                {
                    wbsNodeAddedOrRemovedQuestions.Add(new WbsNodeAddedOrRemovedEvent(nodeIndex, after.index, true));
                }
            }

            var beforeRelExists = before.relExists.rawArrayUnsafe;

            var afterRelExists = after.relExists.rawArrayUnsafe;

            var bLags = before.relLags.rawArrayUnsafe;

            var aLags = after.relLags.rawArrayUnsafe;

            // The global relationship table gives the ids of both ends of a relationship for a lag
            // event.
            var globalPredRels = dataset.schedule.network.rels;

            for (var predRelIndex = 0; predRelIndex < beforeRelExists.Length; predRelIndex++)
            {
                var bRelExists = beforeRelExists[predRelIndex];

                var aRelExists = afterRelExists[predRelIndex];

                if (bRelExists && aRelExists)
                {
                    if (bLags[predRelIndex] != aLags[predRelIndex])
                    {
                        var globalRel = globalPredRels.rawArrayUnsafe[predRelIndex];

                        actLagQuestions.Add(new LagChangedEvent(globalRel.relId, globalRel.predActId, globalRel.succActId, bLags[predRelIndex], aLags[predRelIndex]));
                    }
                }
                else if (bRelExists && !aRelExists)
                {
                    removedRels.Add(predRelIndex);
                }
                else if (!bRelExists && aRelExists)
                {
                    addedRels.Add(predRelIndex);
                }
            }

            // Fragnets of removed activities are built against the before snapshot and those of
            // added activities against the after snapshot, then batched with the added and removed
            // relationship indices.
            var fragBefore = ScheduleStructure.getFragnets(removedActivities, dataset.schedule.network, before);

            var fragAfter = ScheduleStructure.getFragnets(addedActivities, dataset.schedule.network, after);

            var structureChanges = ScheduleStructure.batchStructureChanges(dataset.schedule.network, fragAfter, fragBefore, addedRels, removedRels);

            // Start and finish events are ordered by date.
            UtilFs.Collections.ResizeArray.sortBy(FuncConvert.FromFunc<ActivityStartedEvent, int>(a => a.date), actStartQuestions);

            UtilFs.Collections.ResizeArray.sortBy(FuncConvert.FromFunc<ActivityFinishedEvent, int>(a => a.date), actFinishQuestions);

            // Ordering by the added flag puts removals (false) before additions (true).
            UtilFs.Collections.ResizeArray.sortBy(FuncConvert.FromFunc<WbsNodeAddedOrRemovedEvent, bool>(a => a.added), wbsNodeAddedOrRemovedQuestions);

            return new DiffedSnapshots(
                id,
                before,
                after,
                structureChanges,
                calendarQuestions.ToArray(),
                actStartQuestions.ToArray(),
                actFinishQuestions.ToArray(),
                actCalendarQuestions.ToArray(),
                actTypeQuestions.ToArray(),
                actConstrQuestions.ToArray(),
                actualStartQuestions.ToArray(),
                actualFinishQuestions.ToArray(),
                suspendResumeQuestions.ToArray(),
                actWbsNodeQuestions.ToArray(),
                actNameQuestions.ToArray(),
                actLagQuestions.ToArray(),
                wbsNodeAddedOrRemovedQuestions.ToArray(),
                wbsNodeNameQuestions.ToArray());
        }

        /// <summary>
        /// Maps both ends of a relationship through their activities' WBS nodes to the unified tree
        /// and returns the depth of their deepest common ancestor, where 0 is the shared root.
        /// </summary>
        internal static int GetCommonAncestorDepth(
            UtilFs.Collections.TypedIndexArray<Types.UnifiedWbsNode> globalWbsNodes,
            UtilFs.Collections.TypedIndexArray<int> actWbsNodes,
            Types.UnifiedRel succRel)
        {
            var predNode = globalWbsNodes.rawArrayUnsafe[actWbsNodes.rawArrayUnsafe[succRel.predActId]];

            var succNode = globalWbsNodes.rawArrayUnsafe[actWbsNodes.rawArrayUnsafe[succRel.succActId]];

            return WbsTrees.getDeepestCommonAncestor(predNode, succNode).depth;
        }

        /// <summary>
        /// The returned closure starts from the first relationship's predecessor node and folds in
        /// the successor node of each later relationship through the deepest common ancestor,
        /// returning that node's name id. ElementAt(0) throws on an empty sequence.
        /// </summary>
        internal static FSharpFunc<IEnumerable<Types.UnifiedRel>, int> GetCommonAncestorNameId(
            UtilFs.Collections.TypedIndexArray<Types.UnifiedWbsNode> globalWbsNodes,
            UtilFs.Collections.TypedIndexArray<int> actWbsNodes)
        {
            return FuncConvert.FromFunc<IEnumerable<Types.UnifiedRel>, int>(succRels =>
            {
                var firstRel = succRels.ElementAt(0);

                var firstNode = globalWbsNodes.rawArrayUnsafe[actWbsNodes.rawArrayUnsafe[firstRel.predActId]];

                return succRels
                    .Skip(1)
                    .Aggregate(firstNode, (prevAncestor, succRel) =>
                    {
                        var succNode = globalWbsNodes.rawArrayUnsafe[actWbsNodes.rawArrayUnsafe[succRel.succActId]];

                        return WbsTrees.getDeepestCommonAncestor(prevAncestor, succNode);
                    })
                    .nameId;
            });
        }

        internal static FSharpFunc<int, string> GetWbsFullCode(
            UtilFs.Collections.TypedIndexArray<Types.UnifiedWbsNode> globalWbsNodes,
            UtilFs.Collections.TypedIndexArray<int> actWbsNodes)
        {
            // The closure looks up the activity's unified WBS node and returns its full code.
            return FuncConvert.FromFunc<int, string>(actId =>
            {
                var pWbs = actWbsNodes.rawArrayUnsafe[actId];

                var wbsNode = globalWbsNodes.rawArrayUnsafe[pWbs];

                return wbsNode.fullCode;
            });
        }

        internal static FSharpFunc<Trees.ChainLink[], string> GetChainWbsLabel(
            UtilFs.Collections.TypedIndexArray<Types.UnifiedWbsNode> globalWbsNodes,
            UtilFs.Collections.TypedIndexArray<int> actWbsNodes)
        {
            // The label comes from the chain link with the smallest Dist, using that link's NodeId
            // as the activity id, formatted as full code followed by the numeric name id in
            // parentheses.
            return FuncConvert.FromFunc<Trees.ChainLink[], string>(chain =>
            {
                var smallestNode = chain.MinBy(s => s.Dist);

                var pWbs = actWbsNodes.rawArrayUnsafe[smallestNode.NodeId];

                var wbsNode = globalWbsNodes.rawArrayUnsafe[pWbs];

                return $"{wbsNode.fullCode} ({wbsNode.nameId})";
            });
        }

        /// <summary>
        /// Averages the per-structure completion fractions and reports them in the 80–100 band,
        /// e.g. 0.5 and 1.0 average to 0.75, giving 0.75 × 20 + 80 = 95. An empty dictionary gives
        /// a NaN mean.
        /// </summary>
        internal static void ReportOverallProgress(
            FSharpFunc<int, Unit> reportPercent,
            Dictionary<int, double> percentCompleteByStructure)
        {
            var total = 0.0;
            foreach (var kvp in percentCompleteByStructure)
            {
                total += kvp.Value;
            }

            var meanFraction = total / percentCompleteByStructure.Count;

            // The cast truncates, so a mapped 95.9 is reported as 95.
            reportPercent.Invoke((int)(meanFraction * (100.0 - 80.0) + 80.0));
        }
    }
}
