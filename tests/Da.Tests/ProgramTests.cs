/*
 * Drives the program's update loop with messages on the three sample snapshots and checks the
 * model each message produces. UpdateAndAwait applies one message and then runs the returned
 * command's subs until they dispatch the reply the test waits for. The test feeds that reply back
 * through Program.update, just as the running program would. Open performs this round trip for
 * OpenDataset. Tests whose handlers leave the context alone reuse the lazily opened model with a
 * Scratch context. Tests that reanalyse open their own dataset, because update writes the results
 * back onto appCtx.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using Microsoft.FSharp.Core;
using Xunit;
using static Primavera.Scheduling.Engine;

namespace Da.Tests
{
    /// <summary>The program loop: messages driven through Program.update on the sample snapshots.</summary>
    public class ProgramTests
    {
        private static readonly string[] Samples = { "demo-1.xer", "demo-2.xer", "demo-3.xer" };

        /// <summary>An opened dataset for the tests whose handlers mutate nothing they share (they pass Scratch as appCtx).</summary>
        private static readonly Lazy<(Types.ApplicationContext appCtx, Program.Model model)> Opened = new(() => Open());

        /// <summary>A context for handlers that do not read it, so the shared one is not written to.</summary>
        private static Types.ApplicationContext Scratch => SampleAnalysis.Context();

        /// <summary>
        /// Update, run the command's subs with a collecting dispatch (no SynchronizationContext, so
        /// continuations and Progress reports go to the thread pool), and wait for the next message
        /// the predicate accepts. An ErrorOccurred on the way fails the test with its message.
        /// </summary>
        private static (Program.Model model, Program.Msg reply) UpdateAndAwait(
            Types.ApplicationContext appCtx, Program.Msg msg, Program.Model model, Func<Program.Msg, bool> expected)
        {
            // The model that update returns is the one to keep; the reply carried by the command
            // is applied later by the caller.
            var (next, cmd) = Program.update(appCtx, msg, model);
            var replies = new BlockingCollection<Program.Msg>();
            var dispatch = FuncConvert.FromAction<Program.Msg>(replies.Add);
            // The subs capture the current context when they start; clearing it keeps
            // continuations off the test runner's context, and the finally block puts it back even
            // if a sub throws.
            var context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            try
            {
                foreach (var sub in cmd)
                    sub.Invoke(dispatch);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }
            // Each wait can last up to 30 s, and replies that neither match nor report an error
            // are dropped. A slow stream of unrelated messages can therefore keep the loop alive
            // past 30 s in total.
            while (replies.TryTake(out var reply, TimeSpan.FromSeconds(30)))
            {
                if (expected(reply))
                    return (next, reply);
                if (reply is Program.Msg.ErrorOccurred error)
                    throw new Xunit.Sdk.XunitException("ErrorOccurred: " + error.item);
            }
            throw new TimeoutException("the command dispatched no expected message within 30 s");
        }

        private static (Types.ApplicationContext appCtx, Program.Model model) Open(int nearCriticalMaxMinutes = 0)
        {
            var appCtx = SampleAnalysis.Context(Samples);
            // Set before OpenDataset so the first analysis already uses this limit; 90 minutes
            // shows up later as 1.5 hours in the GUI settings.
            appCtx.reachabilitySettings = new Types.ReachabilitySettings(nearCriticalMaxMinutes);
            // The first update shows the progress modal and starts the analysis; the
            // DatasetInitialized reply is then applied to that opening model to obtain the opened
            // one.
            var (opening, initialized) = UpdateAndAwait(appCtx, Program.Msg.OpenDataset, Program.init(null).Item1, m => m.IsDatasetInitialized);
            return (appCtx, Program.update(appCtx, initialized, opening).Item1);
        }

        private static Annotations.DatasetModel<Gantt.GanttViewState> Dataset(Program.Model model) => model.dataset.Value;

        /// <summary>
        /// The unified id is the position in the activity-code array, so an unknown code yields -1.
        /// </summary>
        private static int Act(Program.Model model, string code) =>
            Array.IndexOf(Dataset(model).timelineState.unified.schedule.network.activityCodes, code);

        private static Simulation.DiffSimulation[] Periods(Program.Model model) =>
            Dataset(model).timelineState.simulated.simulations.rawArrayUnsafe;

        /// <summary>The model with another modal and/or dataset, every other field shared.</summary>
        private static Program.Model With(Program.Model m, Program.ModalDisplay modal = null,
            FSharpValueOption<Annotations.DatasetModel<Gantt.GanttViewState>>? dataset = null) =>
            new(m.title, m.paneStates, m.ganttColumns, modal ?? m.modalDisplay, dataset ?? m.dataset, m.ganttController,
                m.timelineListBox, m.reportTableOfContentsListBox, m.screen, m.isNetworkScreenEnabled, m.openProjectModel,
                m.isShuttingDown, m.cancellationSessionManager, m.calculationProgressVM);

        [Fact]
        public void OpenDatasetAnalysesTheSamplesIntoOnePeriodPerPairOfSnapshots()
        {
            var appCtx = SampleAnalysis.Context(Samples);
            var (opening, initialized) = UpdateAndAwait(appCtx, Program.Msg.OpenDataset, Program.init(null).Item1, m => m.IsDatasetInitialized);
            // Until the reply arrives, the model shows only the progress modal and holds no
            // dataset.
            Assert.True(opening.modalDisplay.IsCalculationProgress);
            Assert.True(opening.dataset.IsNone);

            var (model, cmd) = Program.update(appCtx, initialized, opening);

            // Applying DatasetInitialized starts no further work.
            Assert.Empty(cmd);
            Assert.True(model.modalDisplay.IsNoModal);
            Assert.True(model.dataset.IsSome);
            // Three snapshots give two periods: demo-1 to demo-2 and demo-2 to demo-3.
            Assert.Equal(2, Periods(model).Length);
            Assert.Equal(2, Dataset(model).networkModel.stAnnotationState.annotationByIndex.Length);
            Assert.Equal(BackwardPassTarget.ProjectFinish, Dataset(model).datasetModelGuiControlSettings.backwardPassTarget);
            // Finishes are in minutes. With the default target the periods end at the project
            // finish of demo-2 (768 h) and of demo-3 (792 h).
            Assert.Equal(new[] { 768 * 60, 792 * 60 }, Periods(model).Select(p => p.finalTargetFinish));
            // Update publishes the new dataset, and the loaded dataset it holds, onto the
            // application context as the same objects.
            Assert.Same(Dataset(model), appCtx.acCoreDatasetModel.Value);
            Assert.Same(Dataset(model).loadedDataset, appCtx.acLoadedDataset.Value);
        }

        [Fact]
        public void SetTargetActivityViewReanalysesTowardsTheNewActivity()
        {
            // Worked from the samples (24h calendar, hours from 2026-01-05 08:00): Structure (A1050)
            // finishes at 600h in demo-1, 624h in demo-2 and in demo-3; the project at 744h, 768h, 792h.
            var (appCtx, opened) = Open();
            var structure = Act(opened, "A1050");

            // The reply is the reanalysis result; the model returned alongside it is still waiting
            // with the progress modal.
            var (analysing, reply) = UpdateAndAwait(appCtx, Program.Msg.NewSetTargetActivityView(new Shared.ElementHandle(structure)),
                opened, m => m.IsReanalysisCompletedAfterTargetChanged);
            Assert.True(analysing.modalDisplay.IsCalculationProgress);
            var model = Program.update(appCtx, reply, analysing).Item1;

            // Both the GUI settings and the simulation parameters must now name A1050 as the
            // backward-pass target.
            var target = BackwardPassTarget.NewActivity(structure);
            Assert.True(model.modalDisplay.IsNoModal);
            Assert.Equal(target, Dataset(model).datasetModelGuiControlSettings.backwardPassTarget);
            Assert.Equal(target, Dataset(model).timelineState.simulated.simulationParameters.target);
            // A1050 starts each period where the earlier snapshot left it (600 h in demo-1, 624 h
            // in demo-2) and ends both at 624 h.
            Assert.Equal(new[] { 600 * 60, 624 * 60 }, Periods(model).Select(p => p.initialTargetFinish));
            Assert.Equal(new[] { 624 * 60, 624 * 60 }, Periods(model).Select(p => p.finalTargetFinish));
        }

        [Fact]
        public void SubmitNearCriticalEditReanalysesWithTheEditedLimitInMinutes()
        {
            var (appCtx, opened) = Open();

            // Editing only stores the hours in the GUI settings; nothing is reanalysed until the
            // edit is submitted.
            var edited = Program.update(appCtx, Program.Msg.NewEditNearCritical(1.5), opened).Item1;
            Assert.Equal(1.5, Dataset(edited).datasetModelGuiControlSettings.nearCriticalMaxHours);
            var (analysing, reply) = UpdateAndAwait(appCtx, Program.Msg.SubmitNearCriticalEdit, edited, m => m.IsReanalysisCompletedAfterNearCriticalEdit);
            Assert.True(analysing.modalDisplay.IsCalculationProgress);
            var model = Program.update(appCtx, reply, analysing).Item1;

            Assert.True(model.modalDisplay.IsNoModal);
            // The simulation takes the limit in minutes: 1.5 h times 60 gives 90, applied to every
            // period.
            Assert.Equal(90, Dataset(model).timelineState.simulated.simulationParameters.nearCriticalMax);
            Assert.All(Periods(model), p => Assert.Equal(90, p.parameters.nearCriticalMax));
            Assert.Equal(1.5, Dataset(model).datasetModelGuiControlSettings.nearCriticalMaxHours);
            // Changing the limit leaves the default project-finish target in place.
            Assert.Equal(BackwardPassTarget.ProjectFinish, Dataset(model).datasetModelGuiControlSettings.backwardPassTarget);
        }

        [Fact]
        public void ReanalysisStartsOnlyOnceTheGanttProcessingHasStopped()
        {
            var (appCtx, opened) = Open();
            var progress = new Progress<DelayCalculation.CalculationProgress>();
            var stoppings = new[] { new System.Threading.Tasks.TaskCompletionSource(), new System.Threading.Tasks.TaskCompletionSource() };

            // The returned task must wait for the Gantt stopping task; until that completes, no
            // reanalysis may finish.
            var byTarget = Program.resimulateWithTargetAfterGanttStops(appCtx, opened, Dataset(opened),
                BackwardPassTarget.NewActivity(Act(opened, "A1050")), progress, stoppings[0].Task, null);
            Assert.False(byTarget.IsCompleted);
            stoppings[0].SetResult();
            // Result blocks until the reanalysis ends, and the Cancellable it yields is the
            // Completed case.
            Assert.True(byTarget.Result.IsCompleted);

            var byLimit = Program.resimulateWithNearCriticalAfterGanttStops(appCtx, opened, Dataset(opened), 90, progress, stoppings[1].Task, null);
            Assert.False(byLimit.IsCompleted);
            stoppings[1].SetResult();
            Assert.True(byLimit.Result.IsCompleted);
        }

        [Fact]
        public void CancelNearCriticalEditRestoresTheLimitTheDatasetWasAnalysedWith()
        {
            // 90 minutes, so integer division (1 hour) would show.
            var (appCtx, opened) = Open(nearCriticalMaxMinutes: 90);
            Assert.Equal(1.5, Dataset(opened).datasetModelGuiControlSettings.nearCriticalMaxHours);

            var edited = Program.update(appCtx, Program.Msg.NewEditNearCritical(4), opened).Item1;
            Assert.Equal(4, Dataset(edited).datasetModelGuiControlSettings.nearCriticalMaxHours);
            // The progress modal is put back by hand to stand for a reanalysis that is still
            // running when the cancel arrives.
            var (model, cmd) = Program.update(appCtx, Program.Msg.CancelNearCriticalEdit, With(edited, Program.ModalDisplay.CalculationProgress));

            Assert.Empty(cmd);
            Assert.True(model.modalDisplay.IsNoModal);
            // The restored value comes from the analysed 90 minutes; with integer division it
            // would read 1 instead of 1.5.
            Assert.Equal(1.5, Dataset(model).datasetModelGuiControlSettings.nearCriticalMaxHours);
            // Cancelling keeps the timeline from the last analysis as the same object.
            Assert.Same(Dataset(opened).timelineState, Dataset(model).timelineState);
        }

        [Fact]
        public void CancelDatasetProcessingRestoresTheTargetAndClosesTheModal()
        {
            var opened = Opened.Value.model;
            var previousTarget = BackwardPassTarget.NewActivity(Act(opened, "A1070"));
            // The step carries the target and self-sufficient group (3) that were in force before
            // the change being cancelled.
            var step = new RestorationStep.RestoreBackwardPassTarget(previousTarget, FSharpValueOption<int>.NewValueSome(3));

            // Scratch is enough here because the cancel handler does not read the context.
            var (model, cmd) = Program.update(Scratch, Program.Msg.NewCancelDatasetProcessing(step), With(opened, Program.ModalDisplay.CalculationProgress));

            var settings = Dataset(model).datasetModelGuiControlSettings;
            Assert.Empty(cmd);
            Assert.True(model.modalDisplay.IsNoModal);
            Assert.Equal(previousTarget, settings.backwardPassTarget);
            Assert.Equal(FSharpValueOption<int>.NewValueSome(3), settings.selfSufficientGroup);
            Assert.Equal(Dataset(opened).datasetModelGuiControlSettings.nearCriticalMaxHours, settings.nearCriticalMaxHours);
            Assert.Same(Dataset(opened).timelineState, Dataset(model).timelineState);
            // A reanalysis result that arrives after the cancel is ignored, and update returns the
            // very model it was given.
            var late = Program.update(Scratch, Program.Msg.NewReanalysisCompletedAfterTargetChanged(Dataset(opened).timelineState), model).Item1;
            Assert.Same(model, late);
        }

        [Fact]
        public void AnnotationPagesWrapAroundForTheSelectedNodeAndPageZeroLeavesTheMap()
        {
            var (appCtx, model) = Open();
            // The timeline node whose annotation pages are flipped.
            const int lsn = 1;
            int Index(Program.Model m) => Dataset(m).networkModel.stAnnotationState.index;
            bool Mapped(Program.Model m, out int page) => Dataset(m).networkModel.stAnnotationState.pipIndexByLsn.TryGetValue(lsn, out page);
            // Send replaces the captured model, so each call works on the result of the previous
            // one.
            Program.Model Send(Program.Msg msg) => model = Program.update(appCtx, msg, model).Item1;

            // No node selected: paging leaves the model as it is.
            Assert.Same(model, Send(Program.Msg.NextAnnotationPage));

            // Selects node 1 with no offset, giving the paging messages a node to act on.
            Send(Program.Msg.NewSelectTimelineNode(FSharpValueOption<(FSharpValueOption<int>, bool, int, Controls.SuperListBoxSelectionOffsetMode)>
                .NewValueSome((FSharpValueOption<int>.NewValueSome(lsn), false, 0, new Controls.SuperListBoxSelectionOffsetMode()))));
            // Two pages, so Next and Prev move between indices 0 and 1 modulo 2.
            Assert.Equal(2, Dataset(model).networkModel.stAnnotationState.annotationByIndex.Length);

            Send(Program.Msg.NextAnnotationPage);
            // Moving to a non-zero page records that page for the node in pipIndexByLsn.
            Assert.True(Index(model) == 1 && Mapped(model, out var page) && page == 1);
            Send(Program.Msg.NextAnnotationPage); // (1 + 1) % 2
            // Returning to page 0 removes the node's entry from the map instead of storing 0.
            Assert.True(Index(model) == 0 && !Mapped(model, out _));
            Send(Program.Msg.PrevAnnotationPage); // from 0 to the last page
            Assert.True(Index(model) == 1 && Mapped(model, out page) && page == 1);
            Send(Program.Msg.PrevAnnotationPage);
            Assert.True(Index(model) == 0 && !Mapped(model, out _));
        }

        [Fact]
        public void ErrorOccurredShowsTheExceptionMessage()
        {
            var opened = Opened.Value.model;

            // Scratch, because the shared opened model must stay unchanged for the other tests.
            var (model, cmd) = Program.update(Scratch, Program.Msg.NewErrorOccurred(new InvalidOperationException("snapshot unreadable")), opened);

            Assert.Empty(cmd);
            Assert.Equal(Program.ModalDisplay.NewSimpleMessage("snapshot unreadable"), model.modalDisplay);
            // The error only replaces the modal; the dataset object is kept.
            Assert.Same(Dataset(opened), Dataset(model));
        }

        [Fact]
        public void ModelAndMsgEqualityCompareFieldsAndCases()
        {
            var model = Opened.Value.model;
            var d = Dataset(model);
            var sameFields = With(model);
            // This dataset holds every field of the current one but is a new instance, and the
            // assertions below require it to count as different.
            var newDataset = With(model, dataset: FSharpValueOption<Annotations.DatasetModel<Gantt.GanttViewState>>.NewValueSome(new(
                d.datasetId, d.datasetName, d.datasetModelGuiControlSettings, d.processedCalendars, d.loadedDataset, d.timelineState,
                d.scheduleInputsOutputsCache, d.reportData, d.networkModel, d.ganttModel, d.creationContext, d.priorCreationOptions)));
            var otherModal = With(model, Program.ModalDisplay.NewSimpleMessage("x"));
            var comparer = LanguagePrimitives.GenericEqualityComparer;

            // Equals(Model) goes through modelFieldsFromDatasetEqual, Equals(object, comparer) through modelFieldsFromTimelineListBoxEqual.
            Assert.True(model.Equals(sameFields) && model.Equals(sameFields, comparer));
            Assert.False(model.Equals(newDataset) || model.Equals(newDataset, comparer));
            Assert.False(model.Equals(otherModal) || model.Equals(otherModal, comparer));
            // A model with no dataset differs from one that has one.
            Assert.False(model.Equals(With(model, dataset: FSharpValueOption<Annotations.DatasetModel<Gantt.GanttViewState>>.ValueNone)));

            var error = new Exception("e");
            Assert.True(Program.Msg.NewEditNearCritical(1.5).Equals(Program.Msg.NewEditNearCritical(1.5)));
            Assert.Equal(Program.Msg.NewEditNearCritical(1.5).GetHashCode(), Program.Msg.NewEditNearCritical(1.5).GetHashCode());
            Assert.False(Program.Msg.NewEditNearCritical(1.5).Equals(Program.Msg.NewEditNearCritical(2)));
            Assert.False(Program.Msg.NewEditNearCritical(1.5).Equals(Program.Msg.SubmitNearCriticalEdit));
            Assert.False(Program.Msg.NextAnnotationPage.Equals(Program.Msg.PrevAnnotationPage));
            Assert.True(Program.Msg.NewSetTargetActivityView(new Shared.ElementHandle(4)).Equals(Program.Msg.NewSetTargetActivityView(new Shared.ElementHandle(4))));
            Assert.False(Program.Msg.NewSetTargetActivityView(new Shared.ElementHandle(4)).Equals(Program.Msg.NewSetTargetActivityView(new Shared.ElementHandle(5))));
            // Both messages hold the same exception instance.
            Assert.True(Program.Msg.NewErrorOccurred(error).Equals(Program.Msg.NewErrorOccurred(error)));
        }
    }
}
