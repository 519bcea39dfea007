// Stand-in for the schedule library's critical-path engine (the library is not served by any
// registry). Own code, written from the program's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Core;

namespace Primavera.Scheduling
{
    public static class Engine
    {
        /// <summary>What the backward pass runs towards: the project finish (tag 0) or one activity (tag 1).</summary>
        [Serializable]
        public abstract class BackwardPassTarget : IEquatable<BackwardPassTarget>, IStructuralEquatable, IComparable<BackwardPassTarget>, IComparable, IStructuralComparable
        {
            internal BackwardPassTarget()
            {
            }

            public static BackwardPassTarget ProjectFinish { get; } = new ProjectFinishCase();

            public static BackwardPassTarget NewActivity(int item) => new Activity(item);

            public abstract int Tag { get; }
            public bool IsProjectFinish => Tag == 0;
            public bool IsActivity => Tag == 1;

            public int CompareTo(object obj, IComparer comp)
            {
                var other = (BackwardPassTarget)obj;
                if (other == null)
                    return 1;
                if (Tag != other.Tag)
                    return Tag - other.Tag;
                return Tag == 1 ? ((Activity)this).Item.CompareTo(((Activity)other).Item) : 0;
            }

            public int CompareTo(object obj) => CompareTo(obj, LanguagePrimitives.GenericComparer);
            public int CompareTo(BackwardPassTarget obj) => CompareTo(obj, LanguagePrimitives.GenericComparer);
            public int GetHashCode(IEqualityComparer comp) => Tag == 1 ? ((Activity)this).Item * 31 + 1 : 0;
            public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as BackwardPassTarget);
            public bool Equals(BackwardPassTarget obj) => obj != null && CompareTo(obj) == 0;
            public override bool Equals(object obj) => Equals(obj as BackwardPassTarget);

            [Serializable]
            public sealed class Activity : BackwardPassTarget
            {
                internal Activity(int item)
                {
                    Item = item;
                }

                public int Item { get; }
                public override int Tag => 1;
            }

            [Serializable]
            internal sealed class ProjectFinishCase : BackwardPassTarget
            {
                public override int Tag => 0;
            }
        }

        /// <summary>
        /// Forward and backward pass over the inputs, written into the given outputs.
        /// </summary>
        public static void schedule<TCalendar>(BackwardPassTarget target, ScheduleInputs<TCalendar> inputs,
            EngineBuffers buffers, ForwardPassOutput forwardPass, BackwardPassOutput backwardPass)
        {
            ForwardPass(inputs, buffers, forwardPass);
            BackwardPass(target, inputs, forwardPass, backwardPass);
        }

        /// <summary>
        /// A relationship counts when it exists and its predecessor exists (its successor is the
        /// activity being scheduled).
        /// </summary>
        private static bool Counts(PredecessorInputs pred, ActivityInputs[] acts)
        {
            return pred.exists && acts[pred.predId].exists;
        }

        /// <summary>
        /// Early dates in topological order. buffers.starts/finishes hold each activity's start and
        /// finish as its successors see them: actual dates where there are some, early ones otherwise.
        /// </summary>
        private static void ForwardPass<TCalendar>(ScheduleInputs<TCalendar> inputs, EngineBuffers buffers,
            ForwardPassOutput forwardPass)
        {
            var acts = inputs.activities.rawArrayUnsafe;
            var preds = inputs.predecessors.rawArrayUnsafe;
            var statuses = forwardPass.actStatuses.rawArrayUnsafe;
            var earlyStarts = forwardPass.actRemEarlyStarts.rawArrayUnsafe;
            var earlyFinishes = forwardPass.actRemEarlyFinishes.rawArrayUnsafe;
            var starts = buffers.starts;
            var finishes = buffers.finishes;

            for (var a = 0; a < acts.Length; a++)
            {
                statuses[a] = ActivityStatus.TaskNotStarted;
                earlyStarts[a] = int.MinValue;
                earlyFinishes[a] = int.MinValue;
            }

            var projectFinish = int.MinValue;
            foreach (var a in inputs.topoSortedActivityIds)
            {
                var act = acts[a];
                if (!act.exists)
                    continue;
                if (act.actualFinish != int.MaxValue)
                {
                    statuses[a] = ActivityStatus.TaskCompleted;
                    starts[a] = act.actualStart != int.MaxValue ? act.actualStart : act.actualFinish;
                    finishes[a] = act.actualFinish;
                    earlyStarts[a] = starts[a];
                    earlyFinishes[a] = finishes[a];
                }
                else
                {
                    // An in-progress activity's remaining work is placed like a not-started one
                    // (retained logic), except that its start constraint no longer applies.
                    var started = act.actualStart != int.MaxValue;
                    var es = inputs.dataDate;
                    var minFinish = int.MinValue;
                    var offset = act.predsOffset_activityType >> 3;
                    for (var r = offset; r < offset + act.numPreds; r++)
                    {
                        var pred = preds[r];
                        if (!Counts(pred, acts))
                            continue;
                        switch (pred.type)
                        {
                            case RelationshipType.FinishToStart:
                                es = Math.Max(es, finishes[pred.predId] + pred.lag);
                                break;
                            case RelationshipType.StartToStart:
                                es = Math.Max(es, starts[pred.predId] + pred.lag);
                                break;
                            case RelationshipType.FinishToFinish:
                                minFinish = Math.Max(minFinish, finishes[pred.predId] + pred.lag);
                                break;
                            case RelationshipType.StartToFinish:
                                minFinish = Math.Max(minFinish, starts[pred.predId] + pred.lag);
                                break;
                        }
                    }
                    if (!started && act.constraintType == ConstraintType.StartOnOrAfter)
                        es = Math.Max(es, act.constraintDate);
                    if (act.constraintType == ConstraintType.FinishOnOrAfter)
                        minFinish = Math.Max(minFinish, act.constraintDate);
                    var ef = es + act.remainingDuration;
                    if (minFinish > ef)
                    {
                        ef = minFinish;
                        es = ef - act.remainingDuration;
                    }
                    statuses[a] = started ? ActivityStatus.TaskInProgress : ActivityStatus.TaskNotStarted;
                    starts[a] = started ? act.actualStart : es;
                    finishes[a] = ef;
                    earlyStarts[a] = es;
                    earlyFinishes[a] = ef;
                }
                projectFinish = Math.Max(projectFinish, finishes[a]);
            }
            forwardPass.projectFinish = projectFinish == int.MinValue ? inputs.dataDate : projectFinish;
        }

        /// <summary>
        /// Late dates towards the target in reverse ALAP order. The late-finish output doubles as
        /// the working array: int.MaxValue until the activity is reached.
        /// </summary>
        private static void BackwardPass<TCalendar>(BackwardPassTarget target, ScheduleInputs<TCalendar> inputs,
            ForwardPassOutput forwardPass, BackwardPassOutput backwardPass)
        {
            var acts = inputs.activities.rawArrayUnsafe;
            var preds = inputs.predecessors.rawArrayUnsafe;
            var statuses = forwardPass.actStatuses.rawArrayUnsafe;
            var earlyStarts = forwardPass.actRemEarlyStarts.rawArrayUnsafe;
            var earlyFinishes = forwardPass.actRemEarlyFinishes.rawArrayUnsafe;
            var lateStarts = backwardPass.actRemLateStarts.rawArrayUnsafe;
            var lateFinishes = backwardPass.actRemLateFinishes.rawArrayUnsafe;
            var startCritical = backwardPass.actStartIsWeaklyCritical.rawArrayUnsafe;
            var finishCritical = backwardPass.actFinishIsWeaklyCritical.rawArrayUnsafe;

            for (var a = 0; a < acts.Length; a++)
            {
                lateStarts[a] = int.MaxValue;
                lateFinishes[a] = int.MaxValue;
            }

            if (target is BackwardPassTarget.Activity activityTarget)
            {
                var a = activityTarget.Item;
                if (acts[a].exists && statuses[a] != ActivityStatus.TaskCompleted)
                    lateFinishes[a] = earlyFinishes[a];
            }
            else
            {
                for (var a = 0; a < acts.Length; a++)
                {
                    if (acts[a].exists && statuses[a] != ActivityStatus.TaskCompleted)
                        lateFinishes[a] = forwardPass.projectFinish;
                }
            }

            var alap = inputs.topoSortedAlapActivityIds;
            for (var i = alap.Count - 1; i >= 0; i--)
            {
                var s = alap[i];
                var act = acts[s];
                if (!act.exists || lateFinishes[s] == int.MaxValue)
                    continue;
                var lf = lateFinishes[s];
                if (act.constraintType == ConstraintType.FinishOnOrBefore)
                    lf = Math.Min(lf, act.constraintDate);
                if (act.constraintType == ConstraintType.StartOnOrBefore && statuses[s] == ActivityStatus.TaskNotStarted)
                    lf = Math.Min(lf, act.constraintDate + act.remainingDuration);
                var ls = lf - act.remainingDuration;
                lateFinishes[s] = lf;
                lateStarts[s] = ls;

                var offset = act.predsOffset_activityType >> 3;
                for (var r = offset; r < offset + act.numPreds; r++)
                {
                    var pred = preds[r];
                    var p = pred.predId;
                    if (!Counts(pred, acts) || statuses[p] == ActivityStatus.TaskCompleted)
                        continue;
                    int bound;
                    switch (pred.type)
                    {
                        case RelationshipType.FinishToStart:
                            bound = ls - pred.lag;
                            break;
                        case RelationshipType.FinishToFinish:
                            bound = lf - pred.lag;
                            break;
                        case RelationshipType.StartToStart:
                            bound = ls - pred.lag + acts[p].remainingDuration;
                            break;
                        default:
                            bound = lf - pred.lag + acts[p].remainingDuration;
                            break;
                    }
                    lateFinishes[p] = Math.Min(lateFinishes[p], bound);
                }
            }

            for (var a = 0; a < acts.Length; a++)
            {
                var reached = lateFinishes[a] != int.MaxValue;
                finishCritical[a] = reached && lateFinishes[a] <= earlyFinishes[a];
                startCritical[a] = reached && statuses[a] == ActivityStatus.TaskNotStarted && lateStarts[a] <= earlyStarts[a];
            }
        }
    }

    public static class EngineHelpers
    {
        /// <summary>The activities of one cycle of the schedule's relationships, or ValueNone.</summary>
        public static FSharpValueOption<Activity[]> DetectCycle(Schedule schedule)
        {
            var activities = schedule.Activities.rawArrayUnsafe;
            var successors = new List<int>[activities.Length];
            for (var a = 0; a < activities.Length; a++)
                successors[a] = new List<int>();
            foreach (var r in schedule.Relationships)
                successors[r.PredecessorId].Add(r.SuccessorId);

            // Depth-first search; a successor that is still on the path closes a cycle.
            const byte unvisited = 0, onPath = 1, done = 2;
            var state = new byte[activities.Length];
            var nextSuccessor = new int[activities.Length];
            var path = new List<int>();
            for (var root = 0; root < activities.Length; root++)
            {
                if (state[root] != unvisited)
                    continue;
                state[root] = onPath;
                path.Add(root);
                while (path.Count > 0)
                {
                    var a = path[path.Count - 1];
                    if (nextSuccessor[a] == successors[a].Count)
                    {
                        state[a] = done;
                        path.RemoveAt(path.Count - 1);
                        continue;
                    }
                    var b = successors[a][nextSuccessor[a]++];
                    if (state[b] == onPath)
                    {
                        var from = path.LastIndexOf(b);
                        var cycle = new Activity[path.Count - from];
                        for (var i = from; i < path.Count; i++)
                            cycle[i - from] = activities[path[i]];
                        return FSharpValueOption<Activity[]>.NewValueSome(cycle);
                    }
                    if (state[b] == unvisited)
                    {
                        state[b] = onPath;
                        path.Add(b);
                    }
                }
            }
            return FSharpValueOption<Activity[]>.ValueNone;
        }
    }
}
