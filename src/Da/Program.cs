/*
 * Update handlers for a GUI model: some return a rebuilt Model with an empty command list, and
 * others start background tasks for partitioning, resimulation and report export. The synchronous
 * handlers copy every Model and DatasetModel field and replace only the field being changed.
 * Resimulation follows one path. It first reports progress and asks the Gantt state to stop
 * processing and clear its queue. Then, on the thread pool, it awaits that stop, clears the
 * dataset's schedule cache and runs the resimulation pipeline with either a new backward-pass
 * target or a new near-critical limit. The GUI settings hold the near-critical limit in hours,
 * while the creation options and the pipeline use minutes.
 */
using System;
using System.Threading.Tasks;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using static Primavera.Scheduling.Engine;
using Da.Shared;
using static Da.Report;

namespace Da;

using GanttViewState = Gantt.GanttViewState;
using SimulationSettings = Annotations.SimulationSettings;
using NetworkViewState = Annotations.NetworkViewState;
using AnnotationState = Annotations.AnnotationState;

public static partial class Program
{
 #region Partitioning

	/// <summary>
	/// Runs the partitioning computation on the thread pool, stamping it with the current local
	/// time as a string. The optional timeline file name becomes null when absent, and the project
	/// info is the entry of loadedDataset.projectInfos at appCtx.primNodeListIndex.
	/// </summary>
	internal static Task<Types.Cancellable<Tuple<DelayCalculation.PartitionedDataset, DelayCalculation.ScheduleInputsOutputsCache>>>
		beforeDonePartitioning(Types.ApplicationContext appCtx, Model model, DelayCalculation.LoadedDataset loadedDataset,
		Guid datasetId, Progress<DelayCalculation.CalculationProgress> progress, Unit unitVar0) =>
	Task.Run(() => DelayCalculation.beforeDonePartitioning(
			appCtx.importTimelineUnits, appCtx, appCtx.clCalendars, loadedDataset.baseDate,
			appCtx.navSettings.nsPairwiseCacheSettings, datasetId, DateTime.Now.ToString(),
			appCtx.srTimelineStartIdx, appCtx.srTimelineFinishIdx, appCtx.outputFolderPath,
			OptionModule.ToObj(appCtx.timelineFileName), IndexModule.Get(appCtx.primNodeListIndex, loadedDataset.projectInfos),
			appCtx.calendarPartitionSettings.cpsUnit, appCtx.datasetUnit, loadedDataset.schedules, appCtx.srPartitioned,
			appCtx.srPartPar, appCtx.reachabilitySettings, progress, appCtx.envSettings));

#endregion

 #region RestoreTarget

	/// <summary>
	/// Applies a restored backward-pass target and self-sufficient group to the current dataset's
	/// simulation settings and closes any modal. The change-in-focus magnitude and near-critical
	/// hours carry over unchanged.
	/// </summary>
	internal static Tuple<Model, FSharpList<FSharpFunc<FSharpFunc<Msg, Unit>, Unit>>> restoreTarget(
		Model model, RestorationStep restorationStep, Unit unitVar)
	{
		// Precondition: restorationStep must be the RestoreBackwardPassTarget case, or this cast
		// throws InvalidCastException.
		var targetStep = (RestorationStep.RestoreBackwardPassTarget)restorationStep;
		var restoredTarget = targetStep.Item1;
		var restoredSelfSufficientGroup = targetStep.Item2;

		// With no dataset loaded there is nothing to restore, so only the modal is closed (the
		// fallback below).
		if (model.dataset.IsSome)
		{
			var dataset = model.dataset.Value;

			var previousControlSettings = dataset.datasetModelGuiControlSettings;
			var newControlSettings = new SimulationSettings(
				restoredTarget,
				restoredSelfSufficientGroup,
				previousControlSettings.changeInFocusMagnitude,
				previousControlSettings.nearCriticalMaxHours);
			// Every dataset field except the control settings is passed through as is.
			var newDatasetModel = new Annotations.DatasetModel<GanttViewState>(
				dataset.datasetId, dataset.datasetName, newControlSettings,
				dataset.processedCalendars,
				dataset.loadedDataset, dataset.timelineState, dataset.scheduleInputsOutputsCache, dataset.reportData, dataset.networkModel, dataset.ganttModel, dataset.creationContext,
				dataset.priorCreationOptions);

			// Returns the model with the modal closed, the rebuilt dataset and no follow-up
			// commands.
			return Tuple.Create(new Model(
				model.title, model.paneStates, model.ganttColumns, ModalDisplay.NoModal,
				FSharpValueOption<Annotations.DatasetModel<GanttViewState>>.NewValueSome(newDatasetModel), model.ganttController,
				model.timelineListBox, model.reportTableOfContentsListBox,
				model.screen, model.isNetworkScreenEnabled, model.openProjectModel, model.isShuttingDown,
				model.cancellationSessionManager, model.calculationProgressVM), FSharpList<FSharpFunc<FSharpFunc<Msg, Unit>, Unit>>.Empty);
		}

		// No-dataset path: the same model, only with ModalDisplay.NoModal.
		return Tuple.Create(new Model(
			model.title, model.paneStates, model.ganttColumns, ModalDisplay.NoModal,
			model.dataset, model.ganttController,
			model.timelineListBox, model.reportTableOfContentsListBox,
			model.screen, model.isNetworkScreenEnabled, model.openProjectModel, model.isShuttingDown,
			model.cancellationSessionManager, model.calculationProgressVM), FSharpList<FSharpFunc<FSharpFunc<Msg, Unit>, Unit>>.Empty);
	}

#endregion

 #region Reanalysis

	/// <summary>
	/// Resets the GUI near-critical limit to the value the dataset was created with and closes any
	/// modal. The backward-pass target, group and magnitude stay as they are.
	/// </summary>
	internal static Tuple<Model, FSharpList<FSharpFunc<FSharpFunc<Msg, Unit>, Unit>>> restoreNearCritical(
		Model model, Unit unitVar)
	{
		if (model.dataset.IsSome)
		{
			var dataset = model.dataset.Value;

			// Copies the near-critical limit the dataset was created with into the GUI
			// control settings. It is stored in minutes there and in hours here, so 90 becomes
			// 1.5.
			var nearCriticalMaxMinutes = dataset.priorCreationOptions.nearCriticalMax;
			// Dividing by the double 60d keeps fractional hours: if the stored minutes are an
			// integer such as 90, integer division by 60 would give 1 instead of 1.5.
			var nearCriticalMaxHours = nearCriticalMaxMinutes / 60d;
			var controlSettings = dataset.datasetModelGuiControlSettings;

			return Tuple.Create(new Model(
				model.title, model.paneStates, model.ganttColumns, ModalDisplay.NoModal,
				FSharpValueOption<Annotations.DatasetModel<GanttViewState>>.NewValueSome(
					new Annotations.DatasetModel<GanttViewState>(
						dataset.datasetId, dataset.datasetName,
						new SimulationSettings(
							controlSettings.backwardPassTarget,
							controlSettings.selfSufficientGroup,
							controlSettings.changeInFocusMagnitude,
							nearCriticalMaxHours),
						dataset.processedCalendars,
						dataset.loadedDataset, dataset.timelineState, dataset.scheduleInputsOutputsCache, dataset.reportData, dataset.networkModel, dataset.ganttModel, dataset.creationContext,
						dataset.priorCreationOptions)), model.ganttController,
				model.timelineListBox, model.reportTableOfContentsListBox,
				model.screen, model.isNetworkScreenEnabled, model.openProjectModel, model.isShuttingDown,
				model.cancellationSessionManager, model.calculationProgressVM), FSharpList<FSharpFunc<FSharpFunc<Msg, Unit>, Unit>>.Empty);
		}

		// Without a dataset, the only effect is closing the modal.
		return Tuple.Create(new Model(
			model.title, model.paneStates, model.ganttColumns, ModalDisplay.NoModal,
			model.dataset, model.ganttController,
			model.timelineListBox, model.reportTableOfContentsListBox,
			model.screen, model.isNetworkScreenEnabled, model.openProjectModel, model.isShuttingDown,
			model.cancellationSessionManager, model.calculationProgressVM), FSharpList<FSharpFunc<FSharpFunc<Msg, Unit>, Unit>>.Empty);
	}

	#region ResimulateWithTarget

	/// <summary>
	/// Last step of the resimulation task: clears the dataset's schedule cache and then runs the
	/// resimulation pipeline synchronously on the current thread. It wraps the pipeline's
	/// cancellable result as the task's return value.
	/// </summary>
	internal static FSharp.Control.Tasks.TaskBuilder.Step<Types.Cancellable<DelayCalculation.PartitionedDataset>>
	resimulateWithTargetStep(
		Types.ApplicationContext appCtx, Model model, Annotations.DatasetModel<GanttViewState> dataset, BackwardPassTarget newTarget,
		IProgress<DelayCalculation.CalculationProgress> progress, CancellationSession cancellationSession,
		int nearCriticalMax, TimelinePartitionScheme partitionScheme, Unit _arg2)
	{
		// Clearing happens before the pipeline receives this same cache, so the run starts without
		// entries computed under the previous target.
		dataset.scheduleInputsOutputsCache.Clear();

		return FSharp.Control.Tasks.TaskBuilder.Step<Types.Cancellable<DelayCalculation.PartitionedDataset>>.NewReturn(
				DelayCalculation.resimulationPipeline(
					cancellationSession.token, progress, appCtx,
					dataset.scheduleInputsOutputsCache, newTarget, nearCriticalMax,
					appCtx.calendarPartitionSettings, partitionScheme,
					dataset.timelineState.customized));
	}

	/// <summary>
	/// Builds a task that first awaits ganttStoppingTask and only then runs the resimulation step.
	/// A new CancellationSession supplies the token. Hours are converted to minutes and truncated
	/// by the int cast, so 1.5 h gives 90 and 0.01 h gives 0. The partition scheme is taken from
	/// the calendar partition unit.
	/// </summary>
	internal static Task<Types.Cancellable<DelayCalculation.PartitionedDataset>>
		resimulateWithTargetAfterGanttStops(
		Types.ApplicationContext appCtx, Model model, Annotations.DatasetModel<GanttViewState> dataset,
		BackwardPassTarget newTarget, IProgress<DelayCalculation.CalculationProgress> progress,
		Task ganttStoppingTask, Unit unitVar0)
	{
		return FSharp.Control.Tasks.TaskBuilder.run(
			FuncConvert.FromFunc<Unit, FSharp.Control.Tasks.TaskBuilder.Step<Types.Cancellable<DelayCalculation.PartitionedDataset>>>(_ =>
				FSharp.Control.Tasks.TaskBuilder.Step<Types.Cancellable<DelayCalculation.PartitionedDataset>>.NewAwait(ganttStoppingTask.GetAwaiter(),
				FuncConvert.FromFunc<Unit, FSharp.Control.Tasks.TaskBuilder.Step<Types.Cancellable<DelayCalculation.PartitionedDataset>>>(__ =>
				resimulateWithTargetStep(
					appCtx, model, dataset, newTarget, progress,
					new CancellationSession(),
					(int)(60.0 * dataset.datasetModelGuiControlSettings.nearCriticalMaxHours),
					appCtx.calendarPartitionSettings.cpsUnit, unitVar0)))));
	}

	/// <summary>
	/// Entry point for resimulating with a new backward-pass target. The Progress instance is
	/// created on the calling thread, so its callbacks to onCalculationProgress are posted to that
	/// thread's synchronization context when it has one.
	/// </summary>
	internal static Task<Types.Cancellable<DelayCalculation.PartitionedDataset>>
		resimulateWithTarget(
		Types.ApplicationContext appCtx, Model model, Annotations.DatasetModel<GanttViewState> dataset,
		BackwardPassTarget newTarget, Unit unitVar0)
	{
		IProgress<DelayCalculation.CalculationProgress> progress = new Progress<DelayCalculation.CalculationProgress>((calculationProgress) => onCalculationProgress(model, calculationProgress));
		// Reports step 1 of 2 before any work starts, so the progress display shows the Gantt stop
		// phase.
		progress.Report(new DelayCalculation.CalculationProgress(1, 2, "Stopping Gantt Processing", 0));

		// The stop request is issued on the calling thread before Task.Run. The background work
		// only awaits its completion, which keeps Gantt processing from overlapping the
		// resimulation.
		var ganttStoppingTask = dataset.ganttModel.ganttState.StopProcessingRequestsAndClearQueue();

		return Task.Run(() =>
			resimulateWithTargetAfterGanttStops(
				appCtx, model, dataset, newTarget, progress,
				ganttStoppingTask, unitVar0));
	}

	#endregion

	#region ResimulateWithNearCritical

	/// <summary>
	/// Same as the target variant, except that the near-critical limit arrives in minutes and the
	/// backward-pass target is supplied by the caller.
	/// </summary>
	internal static FSharp.Control.Tasks.TaskBuilder.Step<Types.Cancellable<DelayCalculation.PartitionedDataset>>
	resimulateWithNearCriticalStep(
		Types.ApplicationContext appCtx, Model model, Annotations.DatasetModel<GanttViewState> dataset,
		int nearCriticalMaxMinutes, IProgress<DelayCalculation.CalculationProgress> progress,
		CancellationSession cancellationSession, BackwardPassTarget backwardPassTarget, TimelinePartitionScheme partitionScheme, Unit _arg4)
	{
		// Empties the shared cache before the pipeline reuses it with the new near-critical limit.
		dataset.scheduleInputsOutputsCache.Clear();

		return FSharp.Control.Tasks.TaskBuilder.Step<Types.Cancellable<DelayCalculation.PartitionedDataset>>.NewReturn(
				DelayCalculation.resimulationPipeline(
					cancellationSession.token, progress, appCtx,
					dataset.scheduleInputsOutputsCache, backwardPassTarget, nearCriticalMaxMinutes,
					appCtx.calendarPartitionSettings, partitionScheme,
					dataset.timelineState.customized));
	}

	/// <summary>
	/// Awaits the Gantt stop and then resimulates. It keeps the dataset's current backward-pass
	/// target from the GUI settings and passes nearCriticalMaxMinutes through unconverted.
	/// </summary>
	internal static Task<Types.Cancellable<DelayCalculation.PartitionedDataset>>
		resimulateWithNearCriticalAfterGanttStops(
		Types.ApplicationContext appCtx, Model model, Annotations.DatasetModel<GanttViewState> dataset,
		int nearCriticalMaxMinutes, IProgress<DelayCalculation.CalculationProgress> progress,
		Task ganttStoppingTask, Unit unitVar0)
	{
		return FSharp.Control.Tasks.TaskBuilder.run(
			FuncConvert.FromFunc<Unit, FSharp.Control.Tasks.TaskBuilder.Step<Types.Cancellable<DelayCalculation.PartitionedDataset>>>(_ =>
				FSharp.Control.Tasks.TaskBuilder.Step<Types.Cancellable<DelayCalculation.PartitionedDataset>>.NewAwait(ganttStoppingTask.GetAwaiter(),
				FuncConvert.FromFunc<Unit, FSharp.Control.Tasks.TaskBuilder.Step<Types.Cancellable<DelayCalculation.PartitionedDataset>>>(__ =>
				resimulateWithNearCriticalStep(
					appCtx, model, dataset, nearCriticalMaxMinutes, progress,
					new CancellationSession(),
					dataset.datasetModelGuiControlSettings.backwardPassTarget,
					appCtx.calendarPartitionSettings.cpsUnit, unitVar0)))));
	}

	/// <summary>
	/// Entry point for resimulating with a new near-critical limit in minutes. Its progress
	/// reporting and Gantt-stop ordering match resimulateWithTarget.
	/// </summary>
	internal static Task<Types.Cancellable<DelayCalculation.PartitionedDataset>>
		resimulateWithNearCritical(
		Types.ApplicationContext appCtx, Model model, Annotations.DatasetModel<GanttViewState> dataset,
		int nearCriticalMaxMinutes, Unit unitVar0)
	{
		IProgress<DelayCalculation.CalculationProgress> progress = new Progress<DelayCalculation.CalculationProgress>((calculationProgress) => onCalculationProgress(model, calculationProgress));
		progress.Report(new DelayCalculation.CalculationProgress(1, 2, "Stopping Gantt Processing", 0));

		var ganttStoppingTask = dataset.ganttModel.ganttState.StopProcessingRequestsAndClearQueue();

		return Task.Run(() =>
			resimulateWithNearCriticalAfterGanttStops(
				appCtx, model, dataset,
				nearCriticalMaxMinutes, progress,
				ganttStoppingTask, unitVar0));
	}

	#endregion

#endregion

#region TimelineMoveAnnotationPrevious

	/// <summary>
	/// Steps the annotation cycle index back by one, wrapping to the end, and records it against
	/// the selected node. Requires matchValue to be ValueSome, because .Value throws on ValueNone.
	/// </summary>
	internal static Tuple<Model, FSharpList<FSharpFunc<FSharpFunc<Msg, Unit>, Unit>>> moveAnnotationPrevious(
		Model model, Annotations.DatasetModel<GanttViewState> dataset,
		FSharpValueOption<TimelineNodePtr> matchValue, Unit unitVar)
	{
		var nodePtr = matchValue.Value;

		var previousAnnotationState = dataset.networkModel.stAnnotationState;
		// Wrap-around: with 4 annotations and index 0, the result is 3; with index 2, it is 1.
		var previousIndex = previousAnnotationState.index - 1 < 0
			? previousAnnotationState.annotationByIndex.Length - 1
			: previousAnnotationState.index - 1;

		var newAnnotationState = new AnnotationState(
			previousAnnotationState.key, previousAnnotationState.emptyText, previousAnnotationState.annotationByIndex,
			previousIndex, // we update the index
			previousAnnotationState.pipIndexByLsn);
		
		if (previousIndex == 0)
		{
			// just delete the dictionary entry as the default is 0
			if (newAnnotationState.pipIndexByLsn.ContainsKey(nodePtr.nodeLsn))
				newAnnotationState.pipIndexByLsn.Remove(nodePtr.nodeLsn);
		}
		else
			// need to index the dict like this instead of Add as we might be setting it back to 0 (so already existing)
			newAnnotationState.pipIndexByLsn[nodePtr.nodeLsn] = previousIndex;

		var previousNetworkModel = dataset.networkModel;
		// Rebuilds the dataset with only the network view state replaced. That state carries the
		// new annotation state, and all drawing settings are copied from the previous network
		// model.
		var datasetWithNewAnnotation = new Annotations.DatasetModel<GanttViewState>(
			dataset.datasetId, dataset.datasetName, dataset.datasetModelGuiControlSettings,
			dataset.processedCalendars,
			dataset.loadedDataset, dataset.timelineState, dataset.scheduleInputsOutputsCache, dataset.reportData,
			new NetworkViewState(
				previousNetworkModel.prNetworks, previousNetworkModel.prNodeBasedPointRadiusPixels,
				previousNetworkModel.prNodeBasedHairlineWidth,
				newAnnotationState, previousNetworkModel.stNodeBasedStrokeColors,
				previousNetworkModel.stNodeBasedFillColors, previousNetworkModel.stNodeBasedMinScheduleDirection),
			dataset.ganttModel, dataset.creationContext, dataset.priorCreationOptions);

		// Unlike the restore handlers, this keeps the current modalDisplay and issues no commands.
		return Tuple.Create(new Model(
			model.title, model.paneStates, model.ganttColumns, model.modalDisplay,
			FSharpValueOption<Annotations.DatasetModel<GanttViewState>>.NewValueSome(datasetWithNewAnnotation), model.ganttController,
			model.timelineListBox, model.reportTableOfContentsListBox,
			model.screen, model.isNetworkScreenEnabled, model.openProjectModel, model.isShuttingDown,
			model.cancellationSessionManager, model.calculationProgressVM), FSharpList<FSharpFunc<FSharpFunc<Msg, Unit>, Unit>>.Empty);
	}

#endregion

#region TimelineMoveAnnotationNext

	/// <summary>
	/// Advances the annotation cycle index by one, wrapping to 0, and records it against the
	/// selected node. matchValue must be ValueSome.
	/// </summary>
	internal static Tuple<Model, FSharpList<FSharpFunc<FSharpFunc<Msg, Unit>, Unit>>> moveAnnotationNext(
		Model model, Annotations.DatasetModel<GanttViewState> dataset,
		FSharpValueOption<TimelineNodePtr> matchValue, Unit unitVar)
	{
		var nodePtr = matchValue.Value;

		var previousAnnotationState = dataset.networkModel.stAnnotationState;
		// Modulo wraps the index: with 4 annotations, index 3 becomes 0 and index 1 becomes 2. An
		// empty annotationByIndex makes this throw DivideByZeroException.
		var nextIndex = (previousAnnotationState.index + 1) % previousAnnotationState.annotationByIndex.Length;
		var newAnnotationState = new AnnotationState(
			previousAnnotationState.key, previousAnnotationState.emptyText, previousAnnotationState.annotationByIndex,
			nextIndex, // we update the index
			previousAnnotationState.pipIndexByLsn);
		
		if (nextIndex == 0)
		{
			// just delete the dictionary entry as the default is 0
			if (newAnnotationState.pipIndexByLsn.ContainsKey(nodePtr.nodeLsn))
				newAnnotationState.pipIndexByLsn.Remove(nodePtr.nodeLsn);
		}
		else
			// need to index the dict like this instead of Add as we might be setting it back to 0 (so already existing)
			newAnnotationState.pipIndexByLsn[nodePtr.nodeLsn] = nextIndex;

		var previousNetworkModel = dataset.networkModel;
		// Only the network view state changes; every other dataset field is passed through.
		var datasetWithNewAnnotation = new Annotations.DatasetModel<GanttViewState>(
			dataset.datasetId, dataset.datasetName, dataset.datasetModelGuiControlSettings,
			dataset.processedCalendars,
			dataset.loadedDataset, dataset.timelineState, dataset.scheduleInputsOutputsCache, dataset.reportData,
			new NetworkViewState(
				previousNetworkModel.prNetworks, previousNetworkModel.prNodeBasedPointRadiusPixels,
				previousNetworkModel.prNodeBasedHairlineWidth,
				newAnnotationState, previousNetworkModel.stNodeBasedStrokeColors,
				previousNetworkModel.stNodeBasedFillColors, previousNetworkModel.stNodeBasedMinScheduleDirection),
			dataset.ganttModel, dataset.creationContext, dataset.priorCreationOptions);

		// Returns the updated dataset, keeps the modal state and issues no commands.
		return Tuple.Create(new Model(
			model.title, model.paneStates, model.ganttColumns, model.modalDisplay,
			FSharpValueOption<Annotations.DatasetModel<GanttViewState>>.NewValueSome(datasetWithNewAnnotation), model.ganttController,
			model.timelineListBox, model.reportTableOfContentsListBox,
			model.screen, model.isNetworkScreenEnabled, model.openProjectModel, model.isShuttingDown,
			model.cancellationSessionManager, model.calculationProgressVM), FSharpList<FSharpFunc<FSharpFunc<Msg, Unit>, Unit>>.Empty);
	}

#endregion

#region Misc

	/// <summary>
	/// Exports the current core dataset's report to Excel on the thread pool and yields its integer
	/// result. acCoreDatasetModel must hold a value, or .Value throws inside the task.
	/// </summary>
	internal static Task<int> saveReportAsync(Types.ApplicationContext appCtx, Unit unitVar0)
	{
		return Task.Run(() => saveReportToExcel(appCtx.acCoreDatasetModel.Value));
	}
#endregion
}
