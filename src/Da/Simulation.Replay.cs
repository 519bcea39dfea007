/*
 * Replays schedule changes onto mutable ScheduleInputs and records what each one did. applyStep
 * applies one progress step (actual start, actual finish or data date move) or hands a revision to
 * applyAndAnnotateSyntheticEvent. Each applyAndAnnotate helper changes the inputs and wraps its
 * event with two draws from a shared Random. playBackSimulation rebuilds the inputs up to a
 * pointer, and simulateDiff orders a period's steps, schedules after each one and collects driving
 * paths, status changes, jumps and recovery details. Both seed Random with the period id, so
 * replaying the same steps in the same order repeats the same draws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Da.Customization;
using Da.Types;
using Microsoft.FSharp.Core;
using Primavera;
using Primavera.Scheduling;
using Primavera.Scheduling.Calendars;
using UtilFs.Collections;
using static Da.DelayCalculation;

namespace Da
{
    public static partial class Simulation
    {
        /// <summary>
        /// Applies one batch of structure changes in place: removed activities and relationships stop
        /// existing, added ones exist with their data from the snapshot.
        /// </summary>
        internal static void applyStructureChangeBatch(UnifiedSchedule<ProcessedCalendar> unifiedSchedule, ScheduleInputs<UnifiedCalendarVersion> schedule, ScheduleSnapshot snapshot, ScheduleStructure.StructureChangeBatch batch)
        {
            // These are the backing arrays, so every assignment below changes the schedule in
            // place.
            var acts = schedule.activities.rawArrayUnsafe;
            var preds = schedule.predecessors.rawArrayUnsafe;
            // Removals run before additions, so an id found in both lists ends up existing.
            foreach (var a in batch.removedActivities)
                acts[a].exists = false;
            foreach (var r in batch.removedRels)
                preds[r].exists = false;
            foreach (var a in batch.addedActivities)
            {
                // act refers to the array element itself; the in-place assignments to foreach
                // variables elsewhere only compile because activities are reference objects.
                var act = acts[a];
                var (constraintType, constraintDate) = Helpers.mapActivityConstraint(unifiedSchedule.baseDate, snapshot.activityConstraints.rawArrayUnsafe[a]);
                act.exists = true;
                act.calendarId = snapshot.activityCalendars.rawArrayUnsafe[a];
                // Keeps the upper bits, which hold the predecessor offset read with >> 3, and
                // replaces the low three bits with the type. Example: 43 (offset 5, type 3) & -8
                // gives 40, and adding type 2 gives 42.
                act.predsOffset_activityType = (act.predsOffset_activityType & -8) + (int)snapshot.activityTypes.rawArrayUnsafe[a];
                act.actualStart = snapshot.actualStarts.rawArrayUnsafe[a];
                act.actualFinish = snapshot.actualFinishes.rawArrayUnsafe[a];
                // An actual finish below int.MaxValue means the activity is finished, so no work
                // remains.
                act.remainingDuration = act.actualFinish < int.MaxValue ? 0 : snapshot.remainingDurations.rawArrayUnsafe[a];
                act.constraintType = constraintType;
                act.constraintDate = constraintDate;
                schedule.activityWbsNodes.rawArrayUnsafe[a] = snapshot.activityWbsNodes.rawArrayUnsafe[a];
                schedule.activityNames.rawArrayUnsafe[a] = snapshot.activityNames.rawArrayUnsafe[a];
            }
            foreach (var r in batch.addedRels)
            {
                preds[r].exists = true;
                // A re-added relationship also takes its lag from the snapshot.
                preds[r].lag = snapshot.relLags.rawArrayUnsafe[r];
            }
        }

        /// <summary>A relationship's lag changes.</summary>
        internal static AnnotatedSyntheticEvent applyAndAnnotateLagChange(TypedIndexArray<ScheduleStructure.StructureTree> structures, ScheduleInputs<UnifiedCalendarVersion> schedule, Random rand, SyntheticEvent @event, Unit unitVar)
        {
            var ev = ((SyntheticEvent.ActivityPredLogicChanged)@event).Item;
            schedule.predecessors.rawArrayUnsafe[ev.relId].lag = ev.newLag;
            // The draw assigned to incrSimDate happens first, and the constructor's first argument
            // draws second. Each draw is in 0..4. Reordering these draws would change every later
            // draw in the period.
            var incrSimDate = rand.Next(5);
            return AnnotatedSyntheticEvent.NewAnnotatedActivityPredLogicChanged(new DrawAnnotatedEvent<int, int, LagChangedEvent>(rand.Next(5), incrSimDate, ev));
        }

        /// <summary>An activity's constraint changes to the new one, in minutes.</summary>
        internal static AnnotatedSyntheticEvent applyAndAnnotateConstraintChange(TypedIndexArray<ScheduleSnapshot> snapshots, ScheduleInputs<UnifiedCalendarVersion> schedule, Random rand, SyntheticEvent @event, Unit unitVar)
        {
            var ev = ((SyntheticEvent.ActivityOwnLogicChanged)@event).Item;
            var inputs = schedule.activities.rawArrayUnsafe[ev.activityId];
            (inputs.constraintType, inputs.constraintDate) = ev.newMapped;
            var incrSimDate = rand.Next(5);
            return AnnotatedSyntheticEvent.NewAnnotatedActivityOwnLogicChanged(new DrawAnnotatedEvent<int, int, ConstraintChangedEvent>(rand.Next(5), incrSimDate, ev));
        }

        /// <summary>
        /// A not-started activity's duration changes: its remaining duration becomes the
        /// snapshot's, unless the activity is completed.
        /// </summary>
        internal static AnnotatedSyntheticEvent applyAndAnnotateOriginalDurationChange(TypedIndexArray<ScheduleSnapshot> snapshots, ScheduleInputs<UnifiedCalendarVersion> schedule, Random rand, SyntheticEvent @event, Unit unitVar)
        {
            var ev = ((SyntheticEvent.OriginalDurationChanged)@event).Item;
            var inputs = schedule.activities.rawArrayUnsafe[ev.activityId];
            // Takes the remaining duration from the snapshot named by the event, indexed by the
            // activity's own id. Progress consumed since that snapshot is not carried over.
            inputs.remainingDuration = inputs.actualFinish < int.MaxValue ? 0 : snapshots.rawArrayUnsafe[ev.snapshot].remainingDurations.rawArrayUnsafe[inputs.id];
            var incrSimDate = rand.Next(5);
            return AnnotatedSyntheticEvent.NewAnnotatedOriginalDurationChanged(new DrawAnnotatedDurationOrNameChange<int, int, OriginalDurationChangedEvent>(rand.Next(5), incrSimDate, ev));
        }

        /// <summary>An activity's actual dates become those of the event; a finished activity has no remaining duration.</summary>
        internal static AnnotatedSyntheticEvent applyAndAnnotateOffForecast(ScheduleInputs<UnifiedCalendarVersion> schedule, Random rand, SyntheticEvent @event, Unit unitVar)
        {
            var ev = ((SyntheticEvent.OffForecast)@event).Item;
            var inputs = schedule.activities.rawArrayUnsafe[ev.activityId];
            inputs.actualStart = ev.actualStart;
            inputs.actualFinish = ev.actualFinish;
            // The remaining duration is kept when the event leaves the activity unfinished (actual
            // finish int.MaxValue).
            if (inputs.actualFinish < int.MaxValue)
                inputs.remainingDuration = 0;
            var incrSimDate = rand.Next(5);
            return AnnotatedSyntheticEvent.NewAnnotatedOffForecast(new DrawAnnotatedEvent<int, int, OffForecastEvent>(rand.Next(5), incrSimDate, ev));
        }

        /// <summary>Several calendars edited at once, each like CalendarEdited; no draws.</summary>
        internal static AnnotatedSyntheticEvent applyAndAnnotateCalendarAssignmentEdits(UnifiedSchedule<ProcessedCalendar> unifiedSchedule, ScheduleInputs<UnifiedCalendarVersion> schedule, Random rand, SyntheticEvent @event, Unit unitVar)
        {
            var edits = ((SyntheticEvent.CalendarAssignmentEdits)@event).Item;
            // Each edit puts processed calendar newCalendar and version newVersion into slot
            // calIndex. No draw is taken, so the random sequence for later steps is unaffected.
            foreach (var calEdited in edits)
            {
                schedule.calendars.rawArrayUnsafe[calEdited.calIndex] = unifiedSchedule.calendars.processed.rawArrayUnsafe[calEdited.newCalendar];
                schedule.calendarVersions.rawArrayUnsafe[calEdited.calIndex] = unifiedSchedule.calendars.versions.rawArrayUnsafe[calEdited.newVersion];
            }
            return AnnotatedSyntheticEvent.NewAnnotatedCalendarAssignmentEdits(new DrawlessAnnotatedEvent<CalendarEditedEvent[], int>(edits, 0));
        }

        /// <summary>
        /// Applies one step in place. An actual finish ends the remaining work; moving the data date
        /// uses up, on each activity in progress, the time since it or the old data date began.
        /// Returns the annotated event for a revision, otherwise null.
        /// </summary>
        internal static AnnotatedSyntheticEvent applyStep(UnifiedSchedule<ProcessedCalendar> unifiedSchedule, TypedIndexArray<ScheduleSnapshot> snapshots, TypedIndexArray<ScheduleStructure.StructureTree> structures, ScheduleInputs<UnifiedCalendarVersion> inputs, Random rand, SimulationStep step)
        {
            var acts = inputs.activities.rawArrayUnsafe;
            switch (step)
            {
                case SimulationStep.ActualStart start:
                    // Setting a start leaves the remaining duration unchanged.
                    acts[start.item.activityId].actualStart = start.item.date;
                    return null;
                case SimulationStep.ActualFinish finish:
                    acts[finish.item.activityId].actualFinish = finish.item.date;
                    acts[finish.item.activityId].remainingDuration = 0;
                    return null;
                case SimulationStep.DataDateMoved moved:
                    // Must run before dataDate is updated, because the old data date is the lower
                    // bound of the consumed time.
                    foreach (var act in acts)
                    {
                        // Only existing activities that are started and not finished consume
                        // duration.
                        if (act.exists && act.actualStart < int.MaxValue && act.actualFinish == int.MaxValue)
                            act.remainingDuration = remainingAfterProgress(act.remainingDuration, act.actualStart, inputs.dataDate, moved.item);
                    }
                    inputs.dataDate = moved.item;
                    return null;
                default:
                    // Any other step is handled as a revision; its annotated event is the result.
                    return applyAndAnnotateSyntheticEvent(unifiedSchedule, snapshots, structures, inputs, rand, ((SimulationStep.Revision)step).item1);
            }
        }

        /// <summary>
        /// The remaining duration of an activity started at actualStart once the data date moves
        /// from one date to the next: it uses up the time since the later of its start and the old
        /// data date.
        /// </summary>
        internal static int remainingAfterProgress(int remainingDuration, int actualStart, int fromDataDate, int toDataDate) =>
            Math.Max(0, remainingDuration - Math.Max(0, toDataDate - Math.Max(fromDataDate, actualStart)));

        /// <summary>Replays the simulation's steps up to and including the pointer's onto inputs standing at the period's start.</summary>
        internal static void playBackSimulation(UnifiedSchedule<ProcessedCalendar> unifiedSchedule, TypedIndexArray<ScheduleSnapshot> snapshots, TypedIndexArray<ScheduleStructure.StructureTree> structures, SimulationPtr simPtr, ScheduleInputs<UnifiedCalendarVersion> inputs)
        {
            // A fresh Random per call, seeded as simulateDiff seeds it, so the annotations drawn
            // during replay repeat.
            var rand = new Random(simPtr.periodId);
            // When the pointer holds no event index, last is -1 and no step is applied.
            var last = simPtr.lastEventIdx.IsSome ? simPtr.lastEventIdx.Value : -1;
            for (var i = 0; i <= last; i++)
                applyStep(unifiedSchedule, snapshots, structures, inputs, rand, simPtr.simulation.events.rawArrayUnsafe[i].simulationStep);
        }

        /// <summary>The activity a synthetic event concerns, or -1 when it concerns no single activity.</summary>
        internal static int syntheticEventActivity(SyntheticEvent @event)
        {
            switch (@event)
            {
                case SyntheticEvent.CalendarReassigned e: return e.Item.activityId;
                case SyntheticEvent.ActivityTypeChanged e: return e.Item.activityId;
                // A lag change is credited to the successor activity of the relationship.
                case SyntheticEvent.ActivityPredLogicChanged e: return e.Item.succActId;
                case SyntheticEvent.ActivityOwnLogicChanged e: return e.Item.activityId;
                case SyntheticEvent.OriginalDurationChanged e: return e.Item.activityId;
                case SyntheticEvent.ForecastDurationChanged e: return e.Item.activityId;
                case SyntheticEvent.OffForecast e: return e.Item.activityId;
                case SyntheticEvent.ActivityWbsNodeChanged e: return e.Item.activityId;
                case SyntheticEvent.ActivityNameChanged e: return e.Item.activityId;
                default: return -1;
            }
        }

        /// <summary>
        /// Replays one period onto inputs standing at its start, scheduling after every step: first
        /// the progress (the actual starts and finishes in date order, then the data date moving to
        /// the later snapshot's), then the revisions in replay order. Each step is recorded with its
        /// impact on the target finish and what it changed; outputs and previousOutputs take turns
        /// holding the state before and after a step.
        /// </summary>
        internal static DiffSimulation simulateDiff(UnifiedSchedule<ProcessedCalendar> unifiedSchedule, TypedIndexArray<ScheduleSnapshot> snapshots,
            TypedIndexArray<ScheduleStructure.StructureTree> structures, CustomizedDiff diff, SimulationParameters parameters,
            ScheduleInputs<UnifiedCalendarVersion> inputs, ScheduleCalculationOutputs outputs, ScheduleCalculationOutputs previousOutputs,
            FSharpFunc<double, Unit> reportFraction)
        {
            // The target whose finish every step's impact is measured against.
            var target = parameters.target;
            // On one date the finishes come before the starts, but an activity starts before it finishes.
            var goSteps = diff.snapshotsDiff.starts.Select(s => (date: s.date, order: diff.snapshotsDiff.finishes.Any(f => f.activityId == s.activityId && f.date == s.date) ? 0 : 2,
                    step: (SimulationStep)new SimulationStep.ActualStart(s)))
                .Concat(diff.snapshotsDiff.finishes.Select(f => (date: f.date, order: 1, step: (SimulationStep)new SimulationStep.ActualFinish(f))))
                .OrderBy(x => x.date).ThenBy(x => x.order).Select(x => x.step)
                .Append(new SimulationStep.DataDateMoved(diff.snapshotsDiff.after.dataDate)).ToArray();
            var numGoEvents = goSteps.Length;
            var numSteps = numGoEvents + diff.events.Length;
            var acts = inputs.activities.rawArrayUnsafe;
            // Must match the seed used in playBackSimulation so the revision draws agree.
            var rand = new Random(diff.periodId);

            // Schedules the untouched inputs once, so the initial state has a target finish and
            // driving paths with id 0.
            Engine.schedule(target, inputs, outputs.buffers, outputs.forwardPass, outputs.backwardPass);
            var initialTargetFinish = getTargetFinish(target, inputs, outputs.forwardPass);
            var drivingPaths = new List<int[]> { getDrivingPaths(outputs.backwardPass) };
            var allDrivingPathActivities = new HashSet<int>(drivingPaths[0]);
            var statuses = new Dictionary<int, (IntervalStatus, Criticality)>();
            // Fills the map with every activity's initial status; the result is discarded so later
            // calls report only changes.
            changedStatuses(inputs, outputs, parameters.nearCriticalMax, statuses);
            var intervals = new List<DrivingPathsInterval>();
            // intervalStart -1 stands for the initial state before any step.
            int currentPathsId = 0, intervalStart = -1;
            var events = new List<SimulationEvent>(numSteps);
            var consumptionIntervals = new List<DurationConsumptionInterval>();
            var oosInstants = new List<OutOfSequenceDurationConsumptionInstant>();
            int previousTargetFinish = initialTargetFinish, targetFinishAfterGo = initialTargetFinish;
            var maxProjectFinish = outputs.forwardPass.projectFinish;

            for (var i = 0; i < numSteps; i++)
            {
                (previousOutputs, outputs) = (outputs, previousOutputs);
                SimulationStep step;
                int activityId;
                // Out-of-sequence progress: activity id and the percent of its remaining duration
                // used while a finish-to-start predecessor is still unfinished.
                var progresses = new List<(int, short)>();
                if (i < numGoEvents)
                {
                    step = goSteps[i];
                    activityId = step is SimulationStep.ActualStart start ? start.item.activityId : step is SimulationStep.ActualFinish finish ? finish.item.activityId : -1;
                    if (step is SimulationStep.DataDateMoved moved)
                    {
                        // Inspected before applyStep runs, while inputs.dataDate is still the old
                        // date.
                        foreach (var act in acts.Where(act => act.exists && act.actualStart < int.MaxValue && act.actualFinish == int.MaxValue))
                        {
                            var from = Math.Max(inputs.dataDate, act.actualStart);
                            // Skips activities for which the move consumes no time.
                            if (moved.item <= from)
                                continue;
                            consumptionIntervals.Add(new DurationConsumptionInterval(act.id, from, moved.item));
                            if (hasUnfinishedFinishToStartPredecessor(inputs, act.id))
                            {
                                oosInstants.Add(new OutOfSequenceDurationConsumptionInstant(act.id, moved.item));
                                var used = Math.Min(act.remainingDuration, moved.item - from);
                                // Example: remaining 8, and 4 units pass since from, gives 100 * 4
                                // / 8 = 50. A remaining duration of 0 counts as 100.
                                progresses.Add((act.id, (short)(act.remainingDuration == 0 ? 100 : 100 * used / act.remainingDuration)));
                            }
                        }
                    }
                    else if (step is SimulationStep.ActualStart && hasUnfinishedFinishToStartPredecessor(inputs, activityId))
                        progresses.Add((activityId, (short)0));
                    // Applied only after the checks above, which need the state before the step.
                    applyStep(unifiedSchedule, snapshots, structures, inputs, rand, step);
                }
                else
                {
                    var ev = diff.events[i - numGoEvents];
                    // Revisions bypass applyStep so the step can carry its annotated event.
                    step = new SimulationStep.Revision(ev, applyAndAnnotateSyntheticEvent(unifiedSchedule, snapshots, structures, inputs, rand, ev));
                    activityId = syntheticEventActivity(ev);
                }

                Engine.schedule(target, inputs, outputs.buffers, outputs.forwardPass, outputs.backwardPass);
                var targetFinish = getTargetFinish(target, inputs, outputs.forwardPass);
                // Positive when this step moved the target finish later.
                var impact = targetFinish - previousTargetFinish;
                var paths = getDrivingPaths(outputs.backwardPass);
                allDrivingPathActivities.UnionWith(paths);
                // A new interval always starts at the first revision, so no interval mixes
                // progress and revisions; otherwise one starts only when the driving paths change.
                // The interval closed here covers intervalStart to i - 1.
                if (i == numGoEvents || !areDrivingPathsEquivalent(previousOutputs.backwardPass, outputs.backwardPass, inputs))
                {
                    intervals.Add(new DrivingPathsInterval(currentPathsId, intervalStart, i - 1));
                    // Reuses the id of an equivalent path set seen earlier; otherwise the new
                    // set's id is its index in drivingPaths.
                    var cached = tryGetCachedDrivingPathsId(drivingPaths, paths, inputs);
                    if (cached.IsSome)
                        currentPathsId = cached.Value;
                    else
                    {
                        currentPathsId = drivingPaths.Count;
                        drivingPaths.Add(paths);
                    }
                    intervalStart = i;
                }

                var actuals = new List<ActualRecovery>();
                if (step is SimulationStep.ActualStart actualStart)
                {
                    // The forecast comes from the state before the step, and the variance is
                    // actual minus forecast. The flag after it records whether the start was out
                    // of sequence.
                    var forecast = previousOutputs.forwardPass.actRemEarlyStarts.rawArrayUnsafe[activityId];
                    actuals.Add(new ActualRecovery(activityId, forecast, actualStart.item.date - forecast, true, progresses.Count > 0, impact != 0));
                }
                else if (step is SimulationStep.ActualFinish actualFinish)
                {
                    var forecast = previousOutputs.forwardPass.actRemEarlyFinishes.rawArrayUnsafe[activityId];
                    actuals.Add(new ActualRecovery(activityId, forecast, actualFinish.item.date - forecast, false, false, impact != 0));
                }
                // Compares the state before and after this step.
                var (startJumps, finishJumps) = jumps(inputs, previousOutputs, outputs);
                events.Add(new SimulationEvent(step, activityId, targetFinish, impact, currentPathsId,
                    changedStatuses(inputs, outputs, parameters.nearCriticalMax, statuses), startJumps, finishJumps,
                    new RecoveryDetails(progresses.Select(p => new OutOfSequenceActivityProgress(p.Item1, p.Item2, impact != 0)).ToArray(), actuals.ToArray())));
                // Tracks the latest project finish over every state, including the initial one.
                maxProjectFinish = Math.Max(maxProjectFinish, outputs.forwardPass.projectFinish);
                previousTargetFinish = targetFinish;
                // Captures the target finish after the data date move, the last progress step.
                if (i == numGoEvents - 1)
                    targetFinishAfterGo = targetFinish;
                // Example: after step 3 of 12 (i = 2) the reported fraction is 0.25.
                reportFraction.Invoke((i + 1.0) / numSteps);
            }
            // Closes the last open interval at the final step.
            intervals.Add(new DrivingPathsInterval(currentPathsId, intervalStart, numSteps - 1));

            var revisionBatches = new List<(int, ScheduleRevisionBatch)>();
            // Groups consecutive revisions of the same kind. Tags A, A, B, A give three batches of
            // sizes 2, 1 and 1, each with the summed impact of its steps.
            for (var i = numGoEvents; i < numSteps;)
            {
                var kind = diff.events[i - numGoEvents].Tag;
                var last = i;
                while (last + 1 < numSteps && diff.events[last + 1 - numGoEvents].Tag == kind)
                    last++;
                revisionBatches.Add((i, new ScheduleRevisionBatch(kind, last - i + 1, events.Skip(i).Take(last - i + 1).Sum(e => e.impact))));
                i = last + 1;
            }
            var totalDelay = previousTargetFinish - initialTargetFinish;
            // Each interval's share is the impact summed over its steps divided by the total
            // delay. A firstEventIdx of -1 is clamped to 0 because the initial state has no step.
            // Example: impacts 2 and 3 against a total of 10 give 0.5. With no total delay the
            // share is NaN, and an empty path set gets no path id.
            var postprocessed = intervals.Select((interval, k) => new PostprocessedDrivingPathsInterval(k,
                totalDelay == 0 ? double.NaN : (double)events.Skip(Math.Max(0, interval.firstEventIdx)).Take(interval.lastEventIdx - Math.Max(0, interval.firstEventIdx) + 1).Sum(e => e.impact) / totalDelay,
                drivingPaths[interval.drivingPathsId].Length == 0 ? FSharpValueOption<int>.ValueNone : FSharpValueOption<int>.NewValueSome(interval.drivingPathsId),
                interval.firstEventIdx, interval.lastEventIdx, interval.lastEventIdx < numGoEvents)).ToArray();
            // Sorts by the element type's own ordering; k keeps each interval's index from before
            // the sort.
            System.Array.Sort(postprocessed);
            // The largest float (late finish minus early finish) among unfinished activities with
            // a late finish, in the final state; 0 when there are none.
            var maxActivityFloat = acts.Where(act => act.exists && act.actualFinish == int.MaxValue && outputs.backwardPass.actRemLateFinishes.rawArrayUnsafe[act.id] < int.MaxValue)
                .Select(act => outputs.backwardPass.actRemLateFinishes.rawArrayUnsafe[act.id] - outputs.forwardPass.actRemEarlyFinishes.rawArrayUnsafe[act.id])
                .DefaultIfEmpty(0).Max();

            return new DiffSimulation(diff, parameters, new TypedIndexArray<SimulationEvent>(events.ToArray()), 0, numGoEvents,
                revisionBatches.Select(b => new ValueTuple<int, ScheduleRevisionBatch>(b.Item1, b.Item2)).ToArray(),
                new TypedIndexArray<int[]>(drivingPaths.ToArray()), intervals.ToArray(), postprocessed, allDrivingPathActivities,
                diff.snapshotsDiff.starts, diff.snapshotsDiff.finishes, 0, numGoEvents, initialTargetFinish, targetFinishAfterGo, previousTargetFinish,
                diff.events.Length, previousTargetFinish - targetFinishAfterGo, maxProjectFinish, maxActivityFloat,
                consumptionIntervals.ToArray(), oosInstants.ToArray());
        }

        private static bool hasUnfinishedFinishToStartPredecessor(ScheduleInputs<UnifiedCalendarVersion> inputs, int actId)
        {
            var act = inputs.activities.rawArrayUnsafe[actId];
            // Predecessors of an activity are contiguous: they start at this offset and span
            // numPreds entries.
            var offset = act.predsOffset_activityType >> 3;
            for (var r = offset; r < offset + act.numPreds; r++)
            {
                var pred = inputs.predecessors.rawArrayUnsafe[r];
                var predAct = inputs.activities.rawArrayUnsafe[pred.predId];
                // Only existing finish-to-start relationships from existing, unfinished
                // predecessors count.
                if (pred.exists && pred.type == RelationshipType.FinishToStart && predAct.exists && predAct.actualFinish == int.MaxValue)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The existing activities whose status or criticality differs from what the map holds,
        /// recorded into it. Critical: a start or finish on the driving path; near-critical: float
        /// towards the target of at most nearCriticalMax.
        /// </summary>
        private static (int, IntervalStatus, Criticality)[] changedStatuses(ScheduleInputs<UnifiedCalendarVersion> inputs, ScheduleCalculationOutputs outputs, int nearCriticalMax, Dictionary<int, (IntervalStatus, Criticality)> statuses)
        {
            var fwd = outputs.forwardPass;
            var bwd = outputs.backwardPass;
            var changed = new List<(int, IntervalStatus, Criticality)>();
            foreach (var act in inputs.activities.rawArrayUnsafe.Where(act => act.exists))
            {
                var a = act.id;
                var status = (IntervalStatus)(int)fwd.actStatuses.rawArrayUnsafe[a];
                var lateFinish = bwd.actRemLateFinishes.rawArrayUnsafe[a];
                // Code 0 means a weakly critical start or finish, 1 near-critical and 2 neither.
                // Example: late finish 20, early finish 17, nearCriticalMax 5 gives float 3, so
                // code 1. A completed activity is never near-critical.
                var criticality = toCriticality(bwd.actStartIsWeaklyCritical.rawArrayUnsafe[a] || bwd.actFinishIsWeaklyCritical.rawArrayUnsafe[a] ? 0
                    : status != IntervalStatus.Completed && lateFinish < int.MaxValue && lateFinish - fwd.actRemEarlyFinishes.rawArrayUnsafe[a] <= nearCriticalMax ? 1 : 2);
                // Records and reports only differing pairs; activities that stop existing keep
                // their last recorded pair.
                if (!statuses.TryGetValue(a, out var recorded) || recorded != (status, criticality))
                {
                    statuses[a] = (status, criticality);
                    changed.Add((a, status, criticality));
                }
            }
            return changed.ToArray();
        }

        /// <summary>The existing activities whose early start or finish moved between two states, and whether they drive after it.</summary>
        private static (StartJump[], FinishJump[]) jumps(ScheduleInputs<UnifiedCalendarVersion> inputs, ScheduleCalculationOutputs before, ScheduleCalculationOutputs after)
        {
            var startJumps = new List<StartJump>();
            var finishJumps = new List<FinishJump>();
            foreach (var act in inputs.activities.rawArrayUnsafe.Where(act => act.exists))
            {
                var a = act.id;
                int startBefore = before.forwardPass.actRemEarlyStarts.rawArrayUnsafe[a], startAfter = after.forwardPass.actRemEarlyStarts.rawArrayUnsafe[a];
                int finishBefore = before.forwardPass.actRemEarlyFinishes.rawArrayUnsafe[a], finishAfter = after.forwardPass.actRemEarlyFinishes.rawArrayUnsafe[a];
                // A start of int.MinValue before the step is skipped. The first flag is true when
                // the start moved later, and the second reads criticality from the state after the
                // step.
                if (startBefore != int.MinValue && startBefore != startAfter)
                    startJumps.Add(new StartJump(a, startAfter > startBefore, after.backwardPass.actStartIsWeaklyCritical.rawArrayUnsafe[a]));
                if (finishBefore != int.MinValue && finishBefore != finishAfter)
                    finishJumps.Add(new FinishJump(a, finishAfter > finishBefore, after.backwardPass.actFinishIsWeaklyCritical.rawArrayUnsafe[a]));
            }
            return (startJumps.ToArray(), finishJumps.ToArray());
        }
    }
}
