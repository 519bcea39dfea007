/*
 * Applies a randomly generated schedule edit to a live schedule and compares simulation results so
 * that equivalent runs can be recognised and reused. applyAndAnnotateSyntheticEvent mutates the
 * working ScheduleInputs for one event and returns it tagged with small random draws. The
 * driving-path helpers extract the ascending ids of weakly critical activities and look for a
 * cached list that covers them, where extra cached ids are tolerated only for completed
 * activities. The comparison and hashing helpers order, hash and compare cached results field by
 * field. The equivalence helpers fill dictionaries keyed by activity id, which are cleared before
 * reuse, so that matching is independent of element order.
 */
using System;
using Microsoft.FSharp.Core;


namespace Da
{
    public static partial class Simulation
    {
        /// <summary>
        /// Modifies schedule in place and returns an annotated copy of the synthetic event.
        /// </summary>
        internal static AnnotatedSyntheticEvent applyAndAnnotateSyntheticEvent(global::Da.Types.UnifiedSchedule<global::Primavera.Scheduling.Calendars.ProcessedCalendar> unifiedSchedule, global::UtilFs.Collections.TypedIndexArray<global::Da.Types.ScheduleSnapshot> snapshots, global::UtilFs.Collections.TypedIndexArray<global::Da.ScheduleStructure.StructureTree> structures, global::Primavera.Scheduling.ScheduleInputs<global::Da.Types.UnifiedCalendarVersion> schedule, global::System.Random rand, global::Da.SyntheticEvent @event)
        {
            // Dispatches on the union tag; every branch mutates schedule before building the
            // result, so the returned annotation always describes an edit that has already been
            // applied.
            switch (@event.Tag)
            {
                case global::Da.SyntheticEvent.Tags.StructureChanged:
                    {
                        var changed = ((global::Da.StructureChangedEvent)((global::Da.SyntheticEvent.StructureChanged)@event).Item);
                        // The batch is replayed against the snapshot it was generated from, which
                        // is looked up by index.
                        applyStructureChangeBatch(unifiedSchedule, schedule, snapshots.rawArrayUnsafe[changed.snapshot], changed.batch);
                        {
                            // Two draws in the range 0..4 are taken, and the value for the second
                            // constructor argument is drawn first. Reordering these calls changes
                            // which number lands where for a given seed, and so breaks
                            // reproducibility.
                            var after = rand.Next(5);
                            return AnnotatedSyntheticEvent.NewAnnotatedStructureChanged(new global::Da.DrawAnnotatedEvent<int, int, global::Da.StructureChangedEvent>(rand.Next(5), after, changed));
                        }
                    }
                case global::Da.SyntheticEvent.Tags.StructureInverted:
                    {
                        var inverted = ((global::Da.StructureInvertedEvent)((global::Da.SyntheticEvent.StructureInverted)@event).Item);
                        var snap = snapshots.rawArrayUnsafe[inverted.snapshot];
                        // Batches are applied in list order before the structure id switches. The
                        // topological order and the ALAP order below are then taken from the
                        // target structure, so all three stay consistent with each other.
                        foreach (var batch in inverted.batches) { applyStructureChangeBatch(unifiedSchedule, schedule, snap, batch); }
                        var structure = structures.rawArrayUnsafe[inverted.toStructure];
                        schedule.structure = inverted.toStructure;
                        schedule.topoSortedActivityIds = structure.topoSortedActivityIds;
                        // The ALAP list is re-sorted in place by the new structure's ranks instead
                        // of being replaced, because only the topological order is stored on the
                        // structure.
                        UtilFs.Collections.ResizeArray.sortBy<int, int>(new global::Da.Simulation.AlapRank(structure), schedule.topoSortedAlapActivityIds);
                        {
                            var after = rand.Next(5);
                            return AnnotatedSyntheticEvent.NewAnnotatedStructureInverted(new global::Da.DrawAnnotatedEvent<int, int, global::Da.StructureInvertedEvent>(rand.Next(5), after, inverted));
                        }
                    }
                case global::Da.SyntheticEvent.Tags.CalendarEdited:
                    {
                        var calEdited = ((global::Da.CalendarEditedEvent)((global::Da.SyntheticEvent.CalendarEdited)@event).Item);
                        // Both the processed calendar and its version are replaced at the same
                        // slot, so the two arrays keep describing the same calendar.
                        schedule.calendars.rawArrayUnsafe[calEdited.calIndex] = unifiedSchedule.calendars.processed.rawArrayUnsafe[calEdited.newCalendar];
                        schedule.calendarVersions.rawArrayUnsafe[calEdited.calIndex] = unifiedSchedule.calendars.versions.rawArrayUnsafe[calEdited.newVersion];
                        // Calendar edits consume no random draws, and the annotation carries a
                        // fixed 0.
                        return AnnotatedSyntheticEvent.NewAnnotatedCalendarEdited(new global::Da.DrawlessAnnotatedEvent<global::Da.CalendarEditedEvent, int>(calEdited, 0));
                    }
                case global::Da.SyntheticEvent.Tags.CalendarReassigned:
                    {
                        var ev = ((global::Da.ActivityCalendarReassignedEvent)((global::Da.SyntheticEvent.CalendarReassigned)@event).Item);
                        // Writes directly into the activity array element rather than through a
                        // local copy.
                        schedule.activities.rawArrayUnsafe[ev.activityId].calendarId = ev.newCalendar;
                        var incrSimDate = rand.Next(5);
                        return AnnotatedSyntheticEvent.NewAnnotatedCalendarReassigned(new global::Da.DrawAnnotatedEvent<int, int, global::Da.ActivityCalendarReassignedEvent>(rand.Next(5), incrSimDate, ev));
                    }
                case global::Da.SyntheticEvent.Tags.ActivityTypeChanged:
                    {
                        var ev = ((global::Da.ActivityTypeChangedEvent)((global::Da.SyntheticEvent.ActivityTypeChanged)@event).Item);
                        var inputs = schedule.activities.rawArrayUnsafe[ev.activityId];
                        // The field packs an offset in the upper bits and the activity type in the
                        // low three bits. Masking with -8 clears those three bits before the new
                        // type is added, so newType must fit in three bits. For example, 21 & -8 =
                        // 16, and with type 2 the result is 18.
                        inputs.predsOffset_activityType = (inputs.predsOffset_activityType & -8) + (int)ev.newType;
                        // An actualFinish below int.MaxValue marks a completed activity, whose
                        // remaining duration is forced to 0. Otherwise the remaining duration is
                        // restored from the snapshot named by the event.
                        inputs.remainingDuration = inputs.actualFinish < int.MaxValue ? 0 : snapshots.rawArrayUnsafe[ev.snapshot].remainingDurations.rawArrayUnsafe[inputs.id];
                        var incrSimDate = rand.Next(5);
                        return AnnotatedSyntheticEvent.NewAnnotatedActivityTypeChanged(new global::Da.DrawAnnotatedEvent<int, int, global::Da.ActivityTypeChangedEvent>(rand.Next(5), incrSimDate, ev));
                    }
                case global::Da.SyntheticEvent.Tags.ActivityPredLogicChanged:
                    // These event kinds are handled by dedicated helpers, with null passed for the
                    // Unit argument.
                    return applyAndAnnotateLagChange(structures, schedule, rand, @event, null);
                case global::Da.SyntheticEvent.Tags.ActivityOwnLogicChanged:
                    return applyAndAnnotateConstraintChange(snapshots, schedule, rand, @event, null);
                case global::Da.SyntheticEvent.Tags.OriginalDurationChanged:
                    return applyAndAnnotateOriginalDurationChange(snapshots, schedule, rand, @event, null);
                case global::Da.SyntheticEvent.Tags.ForecastDurationChanged:
                    {
                        var evPre = (global::Da.ForecastDurationChangedEvent)((global::Da.SyntheticEvent.ForecastDurationChanged)@event).Item;
                        var inputs = schedule.activities.rawArrayUnsafe[evPre.activityId];
                        // The same completed-activity rule applies: a finished activity keeps zero
                        // remaining duration whatever value the event carries.
                        inputs.remainingDuration = inputs.actualFinish < int.MaxValue ? 0 : evPre.remainingDuration;
                        var incrSimDate = rand.Next(5);
                        return AnnotatedSyntheticEvent.NewAnnotatedForecastDurationChanged(new global::Da.DrawAnnotatedDurationOrNameChange<int, int, global::Da.ForecastDurationChangedEvent>(rand.Next(5), incrSimDate, evPre));
                    }
                case global::Da.SyntheticEvent.Tags.OffForecast:
                    return applyAndAnnotateOffForecast(schedule, rand, @event, null);
                case global::Da.SyntheticEvent.Tags.ActivityWbsNodeChanged:
                    {
                        var ev = ((global::Da.ActivityWbsNodeChangedEvent)((global::Da.SyntheticEvent.ActivityWbsNodeChanged)@event).Item);
                        schedule.activityWbsNodes.rawArrayUnsafe[ev.activityId] = ev.newNode;
                        var incrSimDate = rand.Next(5);
                        return AnnotatedSyntheticEvent.NewAnnotatedActivityWbsNodeChanged(new global::Da.DrawAnnotatedEvent<int, int, global::Da.ActivityWbsNodeChangedEvent>(rand.Next(5), incrSimDate, ev));
                    }
                case global::Da.SyntheticEvent.Tags.ActivityNameChanged:
                    {
                        var evPre = (global::Da.ActivityNameChangedEvent)((global::Da.SyntheticEvent.ActivityNameChanged)@event).Item;
                        schedule.activityNames.rawArrayUnsafe[evPre.activityId] = evPre.newName;
                        var incrSimDate = rand.Next(5);
                        return AnnotatedSyntheticEvent.NewAnnotatedActivityNameChanged(new global::Da.DrawAnnotatedDurationOrNameChange<int, int, global::Da.ActivityNameChangedEvent>(rand.Next(5), incrSimDate, evPre));
                    }
                case global::Da.SyntheticEvent.Tags.CalendarAssignmentEdits:
                    return applyAndAnnotateCalendarAssignmentEdits(unifiedSchedule, schedule, rand, @event, null);
                case global::Da.SyntheticEvent.Tags.WbsNodeAddedOrRemoved:
                    {
                        var ev = (global::Da.WbsNodeAddedOrRemovedEvent)((global::Da.SyntheticEvent.WbsNodeAddedOrRemoved)@event).Item;
                        // The existence flag and the name are set together. On removal, the name
                        // still comes from the snapshot rather than being cleared.
                        schedule.wbsNodeExists.rawArrayUnsafe[ev.nodeId] = ev.added;
                        schedule.wbsNodeNames.rawArrayUnsafe[ev.nodeId] = snapshots.rawArrayUnsafe[ev.snapshot].wbsNodeNames.rawArrayUnsafe[ev.nodeId];
                        // WBS add/remove and rename events are returned without random draws.
                        return AnnotatedSyntheticEvent.NewAnnotatedWbsNodeAddedOrRemoved(ev);
                    }
                case global::Da.SyntheticEvent.Tags.WbsNodeNameChanged:
                    {
                        var ev = ((global::Da.WbsNodeNameChangedEvent)((global::Da.SyntheticEvent.WbsNodeNameChanged)@event).Item);
                        schedule.wbsNodeNames.rawArrayUnsafe[ev.nodeId] = ev.newName;
                        return AnnotatedSyntheticEvent.NewAnnotatedWbsNodeNameChanged(ev);
                    }
                default:
                    // Reached only for a tag not listed above.
                    throw new Exception("impossible");
            }
        }

        #region Caching driving paths intervals (or rather, streaks)

        /// <summary>
        /// Orders intervals lexicographically by pathsId, then firstEventIndex, then
        /// lastEventIndex, then withinProgress, and returns the first non-zero result. For example,
        /// equal pathsId with firstEventIndex 3 against 5 returns -1 without looking at the later
        /// fields.
        /// </summary>
        internal static int comparePostprocessedIntervals(PostprocessedDrivingPathsInterval @this, PostprocessedDrivingPathsInterval obj, Unit unitVar)
        {
            int num = 0;
            // The F# generic comparer is used only for the optional pathsId. The integer fields
            // are compared directly.
            global::System.Collections.IComparer genericComparer = LanguagePrimitives.GenericComparer;

#pragma warning disable 618
            FSharpValueOption<int> thisPathsId = @this.pathsId;
            FSharpValueOption<int> otherPathsId = obj.pathsId;
            int num1 = thisPathsId.CompareTo(otherPathsId, genericComparer);
#pragma warning restore 618
            if (num1 < 0)
                return num1;
            if (num1 > 0)
                return num1;
            int num2;

#pragma warning disable 618

            int num3 = @this.firstEventIndex;
            int num4 = obj.firstEventIndex;
            int num5;
            if (num3 < num4)
            {
                num5 = -1;
            }
            else if (num3 > num4)
            {
                num5 = 1;
            }
            else
                num5 = 0;
            num2 = num5;
#pragma warning restore 618

            if (num2 < 0)
                return num2;
            if (num2 > 0)
                return num2;
            int num6;

#pragma warning disable 618

            int num7 = @this.lastEventIndex;
            int num8 = obj.lastEventIndex;
            int num9;
            if (num7 < num8)
            {
                num9 = -1;
            }
            else if (num7 > num8)
            {
                num9 = 1;
            }
            else
                num9 = 0;
            num6 = num9;
#pragma warning restore 618

            if (num6 < 0)
                return num6;
            if (num6 > 0)
                return num6;
#pragma warning disable 618

            // For the final field, false sorts before true. When every field is equal, the method
            // returns 0.
            bool flag1 = @this.withinProgress;
            bool flag2 = obj.withinProgress;
            if (flag1 != flag2)
            {
                // not equal
                if (flag1)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
            else return num;
#pragma warning restore 618
        }

        /// <summary>
        /// This applies the same ordering as comparePostprocessedIntervals, except that the caller supplies the comparer used
        /// for the optional field. The two methods must be kept in step.
        /// </summary>
        internal static int comparePostprocessedIntervalsWith(global::System.Collections.IComparer comp, PostprocessedDrivingPathsInterval @this, PostprocessedDrivingPathsInterval objTemp, Unit unitVar)
        {
#pragma warning disable 618
            #region Code
            // Same field order as comparePostprocessedIntervals; only the pathsId comparison uses
            // the supplied comparer.
            FSharpValueOption<int> thisPathsId = @this.pathsId;
            FSharpValueOption<int> otherPathsId = objTemp.pathsId;
            int num1 = thisPathsId.CompareTo(otherPathsId, comp);
            if (num1 < 0)
                return num1;
            if (num1 > 0)
                return num1;
            int num3 = @this.firstEventIndex;
            int num4 = objTemp.firstEventIndex;
            int num5;
            if (num3 < num4)
            {
                num5 = -1;
            }
            else if (num3 > num4)
            {
                num5 = 1;
            }
            else
                num5 = 0;
            if (num5 < 0)
                return num5;
            if (num5 > 0)
                return num5;
            int num6 = @this.lastEventIndex;
            int num7 = objTemp.lastEventIndex;
            int num8;
            if (num6 < num7)
            {
                num8 = -1;
            }
            else if (num6 > num7)
            {
                num8 = 1;
            }
            else
                num8 = 0;
            if (num8 < 0)
                return num8;
            if (num8 > 0)
                return num8;
            int num9 = 0;
            bool flag = @this.withinProgress;
            bool flag1 = objTemp.withinProgress;
            if (flag != flag1)
            {
                // not equal
                if (flag)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
            else return num9;

            #endregion
#pragma warning restore 618
        }

        /// <summary>
        /// Folds the hashes of ten fields into one accumulator, in a fixed order. Each step adds a
        /// constant, the field hash, and the accumulator shifted left 6 and right 2. Integer
        /// overflow wraps, and reordering the lines changes every resulting hash.
        /// </summary>
        internal static int hashCachedGo(global::System.Collections.IEqualityComparer comp, CachedGo @this, Unit unitVar)
        {
            int num = 0;

#pragma warning disable 618
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<ActivityFinishedEvent[]>(comp, @this._syntheticActualFinishes) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<ActivityStartedEvent[]>(comp, @this._syntheticActualStarts) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<OutOfSequenceDurationConsumptionInstant[]>(comp, @this._oosConsumptionInstants) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<DurationConsumptionInterval[]>(comp, @this._consumptionIntervals) + ((num << 6) + (num >> 2)));
            // Integer fields contribute their own value as their hash.
            num = -1640531527 + (@this._maxProjectFinish + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this._currTargetFinish + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<DrivingPathsInterval[]>(comp, @this._drivingPathsSequence) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<UtilFs.Collections.TypedIndexArray<int[]>>(comp, @this._drivingPaths) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this._goEventsFirstIdx + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<SimulationEvent[]>(comp, @this._goEvents) + ((num << 6) + (num >> 2)));
            return num;

#pragma warning restore 618
        }

        #endregion

        /// <summary>
        /// When the target is a specific activity, its finish is used; any other target falls back
        /// to the forward pass project finish.
        /// </summary>
        public static int getTargetFinish<a>(global::Primavera.Scheduling.Engine.BackwardPassTarget target, global::Primavera.Scheduling.ScheduleInputs<a> scheduleInputs, global::Primavera.Scheduling.ForwardPassOutput forwardPass)
        {
            if (target is global::Primavera.Scheduling.Engine.BackwardPassTarget.Activity)
            {
                var target1 = (global::Primavera.Scheduling.Engine.BackwardPassTarget.Activity)target;
                var actId = target1.Item;
                int retval;
                switch (forwardPass.actStatuses.rawArrayUnsafe[actId])
                {
                    // A completed activity uses its recorded actual finish, because its remaining
                    // early finish is not the relevant date.
                    case global::Primavera.Scheduling.ActivityStatus.TaskCompleted:
                        retval = scheduleInputs.activities.rawArrayUnsafe[actId].actualFinish;
                        break;
                    default:
                        retval = forwardPass.actRemEarlyFinishes.rawArrayUnsafe[actId];
                        break;
                }
                return retval;
            }
            return forwardPass.projectFinish;
        }
        /// <summary>
        /// An activity is counted as driving if either its start or its finish is weakly critical.
        /// The result is ascending by activity id, which cachedCoversDrivingPaths relies on for its merge walk.
        /// </summary>
        public static int[] getDrivingPaths(global::Primavera.Scheduling.BackwardPassOutput backwardPass)
        {
            // Walking ids upward guarantees ascending, duplicate-free output. The loop length
            // comes from the start array, so the finish array must be at least as long.
            var drivingPaths = new global::System.Collections.Generic.List<int>();
            var actStartIsWeaklyCritical = backwardPass.actStartIsWeaklyCritical;
            var actFinishIsWeaklyCritical = backwardPass.actFinishIsWeaklyCritical;
            for (int i = 0; i < actStartIsWeaklyCritical.rawArrayUnsafe.Length; ++i)
            {
                var actId = i;
                if (actStartIsWeaklyCritical.rawArrayUnsafe[actId] || actFinishIsWeaklyCritical.rawArrayUnsafe[actId])
                {
                    drivingPaths.Add(actId);
                }
            }
            return drivingPaths.ToArray();
        }

        #region Caching driving paths

        /// <summary>
        /// Merge-walks two ascending id arrays. The result is true when every driving id appears in
        /// cached and every cached id missing from drivingPaths belongs to a completed activity.
        /// For cached [2,5,7] and driving [2,7], the result depends on whether activity 5 is
        /// finished. For driving [2,4], it is false because 4 &lt; 5 cannot appear later.
        /// </summary>
        internal static bool cachedCoversDrivingPaths(int[] drivingPaths, global::UtilFs.Collections.TypedIndexArray<global::Primavera.Scheduling.ActivityInputs> currActivities, int[] cached, Unit unitVar)
        {
            bool flag = true;
            int num = 0;
            int num1 = 0;
            while (flag && num < cached.Length && num1 < drivingPaths.Length)
            {
                int num2 = cached[num];
                int num3 = drivingPaths[num1];
                if (num2 != num3)
                {
                    if (num3 < num2)
                    {
                        // the ith val (== num3) in the driving paths is not the same as the ith val in the cache,
                        // and it is lesser, meaning the driving path is not a subset of the cached driving path.
                        // (and since it is lesser, it can't become a subset later in the iteration either)
                        flag = false;
                    }
                    else
                    {
                        // the ith val (== num2) in the cache has no corresponding path in the paths,
                        // which is only acceptable if the activity is complete.
                        var inputs = currActivities.rawArrayUnsafe[num2];
                        // Only the cached pointer advances here, so the same driving id is
                        // compared against the next cached id.
                        flag = inputs.actualFinish < Int32.MaxValue;
                        ++num;
                    }
                }
                else
                {
                    num = num + 1;
                    num1 = num1 + 1;
                }
            }
            if (!flag)
            {
                return false;
            }
            // Driving ids left over after cached is exhausted have no match, so the cache does not
            // cover them.
            if (num1 < drivingPaths.Length)
            {
                return false;
            }
            // Trailing cached ids must all be completed activities. When drivingPaths is empty,
            // the result reduces to this check over the whole cache.
            for (; flag && num < cached.Length; num = num + 1)
            {
                int num8 = cached[num];
                Primavera.Scheduling.ActivityInputs inputs = currActivities.rawArrayUnsafe[num8];
                flag = inputs.actualFinish < int.MaxValue;
            }
            return flag;
        }

        /// <summary>
        /// Scans the cache list in order and returns the index of the first entry that covers
        /// drivingPaths, so earlier entries take precedence. An empty cache yields ValueNone.
        /// </summary>
        public static FSharpValueOption<int> tryGetCachedDrivingPathsId<a>(global::System.Collections.Generic.List<int[]> cache, int[] drivingPaths, global::Primavera.Scheduling.ScheduleInputs<a> currInputs)
        {
            int num = 0;
            bool searching = true;
            var currActs = currInputs.activities;
            while (searching && num < cache.Count)
            {
                int[] cached = cache[num];
                // The length test is a cheap pre-filter: a covering entry must contain every
                // driving id, so it cannot be shorter.
                if (cached.Length < drivingPaths.Length || !Simulation.cachedCoversDrivingPaths(drivingPaths, currActs, cached, null))
                {
                    ++num;
                }
                else
                {
                    searching = false;
                }
            }
            if (!searching)
            {
                return FSharpValueOption<int>.NewValueSome(num * 1);
            }
            return FSharpValueOption<int>.ValueNone;
        }

        #endregion
        #region Permissive driving paths equivalence logic

        /// <summary>
        /// Compares criticality per activity id, counting start or finish criticality. A difference
        /// is tolerated only when the activity was critical before and is now completed. An
        /// activity that becomes newly critical makes the paths non-equivalent. The loop stops at
        /// the first mismatch and is bounded by the previous pass's length.
        /// </summary>
        public static bool areDrivingPathsEquivalent<a>(global::Primavera.Scheduling.BackwardPassOutput prevBackwardPass, global::Primavera.Scheduling.BackwardPassOutput currBackwardPass, global::Primavera.Scheduling.ScheduleInputs<a> currInputs)
        {
            var prevCritStarts = prevBackwardPass.actStartIsWeaklyCritical;
            var prevCritFinishes = prevBackwardPass.actFinishIsWeaklyCritical;

            var currCritStarts = currBackwardPass.actStartIsWeaklyCritical;
            var currCritFinishes = currBackwardPass.actFinishIsWeaklyCritical;

            var currActs = currInputs.activities;

            var i = 0;
            var equiv = true;
            while (i < prevCritStarts.rawArrayUnsafe.Length && equiv)
            {
                var actId = i;

                bool wasCritical = prevCritStarts.rawArrayUnsafe[actId] || prevCritFinishes.rawArrayUnsafe[actId];
                bool isCritical = currCritStarts.rawArrayUnsafe[actId] || currCritFinishes.rawArrayUnsafe[actId];

                if (wasCritical != isCritical)
                {
                    // a change in criticality is only tolerated when the activity
                    // was critical before and has since been completed
                    equiv = wasCritical && currActs.rawArrayUnsafe[actId].actualFinish < Int32.MaxValue;
                }
                ++i;
            }
            return equiv;
        }

        #endregion

        /// <summary>
        /// Maps 0, 1 and 2 to Critical, NearCritical and NonCritical; any other value throws.
        /// </summary>
        internal static Criticality toCriticality(int n)
        {
            switch (n)
            {
                case 0:
                    return Criticality.Critical;
                case 1:
                    return Criticality.NearCritical;
                case 2:
                    return Criticality.NonCritical;
                default:
                    throw new Exception("impossible");
            }
        }

        #region  Permissive schedule equivalence logic

        /// <summary>
        /// The two dictionaries are caller-owned scratch space. They are cleared and refilled from
        /// details1, then each entry of details2 is checked against them. Matching is therefore by
        /// activity id, not by position. The parameter order puts details2 before details1.
        /// </summary>
        internal static bool areRecoveryDetailsEquivalent(global::System.Collections.Generic.Dictionary<int, global::System.ValueTuple<int, int, bool, bool, bool>> actuals1ByActId, global::System.Collections.Generic.Dictionary<int, global::System.ValueTuple<short, bool>> progresses1ByActId, RecoveryDetails details2, RecoveryDetails details1, Unit unitVar)
        {
            bool forall;
            // Equal counts are checked first, so a lookup-based match over details2 cannot succeed
            // while ignoring extra entries in details1.
            bool flag = details1.oosProgresses.Length == details2.oosProgresses.Length && details1.actualRecoveries.Length == details2.actualRecoveries.Length;
            if (!flag)
            {
                return false;
            }
            else
            {
                progresses1ByActId.Clear();
                var oosProgresses = details1.oosProgresses;
                foreach (var progress1 in oosProgresses)
                {
                    // Dictionary.Add throws on a repeated key, so details1 must list each activity
                    // at most once in oosProgresses.
                    progresses1ByActId.Add(progress1.activityId, new ValueTuple<short, bool>(progress1.progressAmount, progress1.hasImpact));
                }
                forall = global::Microsoft.FSharp.Collections.ArrayModule.ForAll(new global::Da.Simulation.ProgressMatches(progresses1ByActId), details2.oosProgresses);
            }
            if (!forall)
            {
                return false;
            }
            else
            {
                actuals1ByActId.Clear();
                var actualRecoveries = details1.actualRecoveries;
                foreach (var actual1 in actualRecoveries)
                {
                    // The same one-entry-per-activity requirement applies to actualRecoveries.
                    actuals1ByActId.Add(actual1.activityId, new ValueTuple<int, int, bool, bool, bool>(
                        actual1.forecast,
                        actual1.workingTimeDelta,
                        actual1.isStart,
                        actual1.forcedStart,
                        actual1.hasImpact));
                }
                return global::Microsoft.FSharp.Collections.ArrayModule.ForAll(new global::Da.Simulation.ActualMatches(actuals1ByActId), details2.actualRecoveries);
            }
        }
        public static bool areSimEventSequencesEquivalent(SimulationEvent[] simEvents1, SimulationEvent[] simEvents2)
        {
            var simEvents1Len = simEvents1.Length;
            var simEvents2Len = simEvents2.Length;
            // Array.zip throws when lengths differ, so this check must come before the zip.
            if (simEvents1Len != simEvents2Len)
            {
                return false;
            }
            else
            {
                // The scratch dictionaries are allocated once and shared by every pairwise
                // comparison, so the comparison object can reuse them instead of allocating per
                // pair.
                var actStatuses1ByActId = new global::System.Collections.Generic.Dictionary<int, ValueTuple<IntervalStatus, Criticality>>();
                var actStarts1ByActId = new global::System.Collections.Generic.Dictionary<int, ValueTuple<bool, bool>>();
                var actFinishes1ByActId = new global::System.Collections.Generic.Dictionary<int, ValueTuple<bool, bool>>();
                var actuals1ByActId = new global::System.Collections.Generic.Dictionary<int, ValueTuple<int, int, bool, bool, bool>>();
                var progresses1ByActId = new global::System.Collections.Generic.Dictionary<int, ValueTuple<short, bool>>();
                var zip = Microsoft.FSharp.Collections.ArrayModule.Zip(simEvents1, simEvents2);
                // Array.forall stops at the first pair that is not equivalent.
                var forall = global::Microsoft.FSharp.Collections.ArrayModule.ForAll(new global::Da.Simulation.SimEventsEquivalent(
                    actStatuses1ByActId,
                    actStarts1ByActId,
                    actFinishes1ByActId,
                    actuals1ByActId,
                    progresses1ByActId), zip);
                return forall;
            }
        }
        public static SimulationEvent[] normalizeSimEvents(SimulationEvent[] simEvents)
        {
            // The dictionary is state shared across predicate calls during chunking, so a fresh
            // one is created for each call.
            var actStatusesByActId = new global::System.Collections.Generic.Dictionary<int, ValueTuple<IntervalStatus, Criticality>>();
            // Groups consecutive events into chunks using the StatusesUnchanged predicate.
            var simEventsChunked = UtilFs.Collections.Array.chunk(new global::Da.Simulation.StatusesUnchanged(actStatusesByActId), simEvents);
            // Produces exactly one event per chunk, so the result is no longer than the input.
            var simEventsNormalized = global::Microsoft.FSharp.Collections.ArrayModule.MapIndexed(global::Da.Simulation.CollapseChunk.Instance, simEventsChunked);
            return simEventsNormalized;
        }

        #endregion
    }
}
