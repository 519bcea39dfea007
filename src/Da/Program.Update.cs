using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Da.Shared;
using static Primavera.Scheduling.Engine;

namespace Da;

using GanttViewState = Gantt.GanttViewState;
using DatasetModel = Annotations.DatasetModel<Gantt.GanttViewState>;
using SimulationSettings = Annotations.SimulationSettings;
using MsgCmd = FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>;

public static partial class Program
{
	#region Init

	/// <summary>
	/// The model the program starts with: no dataset, no modal, every pane expanded, the timeline
	/// screen.
	/// </summary>
	internal static Tuple<Model, MsgCmd> init(Unit unitVar)
	{
		var expanded = ScreenPaneState.Expanded;
		var model = new Model(
			"Delay Analysis", new PaneStates(expanded, expanded, expanded, expanded), Array.Empty<GanttColumn>(), ModalDisplay.NoModal,
			FSharpValueOption<DatasetModel>.ValueNone, new Views.GanttController(),
			new Controls.SuperListBoxController(), new Controls.SuperListBoxController(),
			Screen.Timeline, false, FSharpValueOption<DatasetManagement.OpenProjectModel>.ValueNone, false,
			new CancellationSessionManager(), new CalculationProgressVM());
		return Tuple.Create(model, Elmish.Cmd.none<Msg>());
	}

	#endregion

	#region Update

	/// <summary>
	/// Hands the message to its handler. Work a handler starts in the background becomes a command
	/// that dispatches the message its result maps to. Messages that act only on the window's own
	/// view state leave the model as it is.
	/// </summary>
	internal static Tuple<Model, MsgCmd> update(Types.ApplicationContext appCtx, Msg msg, Model model)
	{
		var result = handle(appCtx, msg, model);
		// The report is saved from the application context, so it follows the model's dataset.
		appCtx.acCoreDatasetModel = result.Item1.dataset;
		return result;
	}

	static Tuple<Model, MsgCmd> handle(Types.ApplicationContext appCtx, Msg msg, Model model)
	{
		var unchanged = Tuple.Create(model, Elmish.Cmd.none<Msg>());
		switch (msg.Tag)
		{
			case 3: // OpenDataset
				return Tuple.Create(copy(model, modalDisplay: ModalDisplay.CalculationProgress), openDataset(appCtx, model));
			case 5: // DatasetInitialized
				return Tuple.Create(copy(model, modalDisplay: ModalDisplay.NoModal,
					dataset: FSharpValueOption<DatasetModel>.NewValueSome(initialDatasetModel(appCtx, (Msg.DatasetInitialized)msg))), Elmish.Cmd.none<Msg>());
			case 6: // CancelDatasetProcessing
				return restoreTarget(model, ((Msg.CancelDatasetProcessing)msg).item, null);
			case 7: // SelectTimelineNode
				var selection = ((Msg.SelectTimelineNode)msg).item;
				model.timelineListBox.selectedNode = selection.IsSome && selection.Value.Item1.IsSome
					? FSharpValueOption<TimelineNodePtr>.NewValueSome(new TimelineNodePtr(selection.Value.Item1.Value))
					: FSharpValueOption<TimelineNodePtr>.ValueNone;
				return unchanged;
			case 8: // SelectScreen
				return Tuple.Create(copy(model, screen: ((Msg.SelectScreen)msg).item), Elmish.Cmd.none<Msg>());
			case 10: // LaunchReportExport
			case 11: // ExportReport
				return Tuple.Create(copy(model, modalDisplay: ModalDisplay.ReportExport),
					ofTask(() => saveReportAsync(appCtx, null),
						_ => exportCompleted(FSharpValueOption<Report.ExportError>.ValueNone),
						ex => exportCompleted(FSharpValueOption<Report.ExportError>.NewValueSome(new Report.ExportError(ex.Message)))));
			case 12: // OnReportExportComplete
				return Tuple.Create(copy(model, modalDisplay: exportOutcome(appCtx, model, ((Msg.OnReportExportComplete)msg).item)), Elmish.Cmd.none<Msg>());
			case 13: // CancelReportExport
			case 14: // CloseReportExport
				return Tuple.Create(copy(model, modalDisplay: ModalDisplay.NoModal), Elmish.Cmd.none<Msg>());
			case 33: // SetTargetActivityView
				if (model.dataset.IsNone)
					return unchanged;
				var target = BackwardPassTarget.NewActivity(((Msg.SetTargetActivityView)msg).item.activityId);
				return Tuple.Create(copy(model, modalDisplay: ModalDisplay.CalculationProgress),
					ofTask(() => resimulateWithTarget(appCtx, model, model.dataset.Value, target, null),
						completedOrNoOp<DelayCalculation.PartitionedDataset>(Msg.NewReanalysisCompletedAfterTargetChanged), Msg.NewErrorOccurred));
			case 35: // EditNearCritical
				if (model.dataset.IsNone)
					return unchanged;
				var edited = model.dataset.Value;
				var editedSettings = edited.datasetModelGuiControlSettings;
				return Tuple.Create(copy(model, dataset: FSharpValueOption<DatasetModel>.NewValueSome(withAnalysis(edited,
					new SimulationSettings(editedSettings.backwardPassTarget, editedSettings.selfSufficientGroup,
						editedSettings.changeInFocusMagnitude, ((Msg.EditNearCritical)msg).item),
					edited.timelineState))), Elmish.Cmd.none<Msg>());
			case 36: // CancelNearCriticalEdit
				return restoreNearCritical(model, null);
			case 37: // SubmitNearCriticalEdit
				if (model.dataset.IsNone)
					return unchanged;
				var nearCriticalMaxMinutes = (int)(60 * model.dataset.Value.datasetModelGuiControlSettings.nearCriticalMaxHours);
				return Tuple.Create(copy(model, modalDisplay: ModalDisplay.CalculationProgress),
					ofTask(() => resimulateWithNearCritical(appCtx, model, model.dataset.Value, nearCriticalMaxMinutes, null),
						completedOrNoOp<DelayCalculation.PartitionedDataset>(Msg.NewReanalysisCompletedAfterNearCriticalEdit), Msg.NewErrorOccurred));
			case 39: // UpdatePanes
				return Tuple.Create(copy(model, paneStates: ((Msg.UpdatePanes)msg).item1), Elmish.Cmd.none<Msg>());
			case 40: // UpdateGanttColumns
				return Tuple.Create(copy(model, ganttColumns: ((Msg.UpdateGanttColumns)msg).item), Elmish.Cmd.none<Msg>());
			case 41: // ReanalysisCompletedAfterTargetChanged
			case 42: // ReanalysisCompletedAfterNearCriticalEdit
				// A re-analysis whose processing was cancelled meanwhile (the modal closed) is dropped.
				if (model.dataset.IsNone || !model.modalDisplay.IsCalculationProgress)
					return unchanged;
				var reanalysed = msg.Tag == 41
					? ((Msg.ReanalysisCompletedAfterTargetChanged)msg).item
					: ((Msg.ReanalysisCompletedAfterNearCriticalEdit)msg).item;
				var previous = model.dataset.Value;
				var settings = previous.datasetModelGuiControlSettings;
				return Tuple.Create(copy(model, modalDisplay: ModalDisplay.NoModal, dataset: FSharpValueOption<DatasetModel>.NewValueSome(withAnalysis(previous,
					new SimulationSettings(reanalysed.simulated.simulationParameters.target, settings.selfSufficientGroup,
						settings.changeInFocusMagnitude, settings.nearCriticalMaxHours),
					reanalysed))), Elmish.Cmd.none<Msg>());
			case 45: // PrevAnnotationPage
			case 46: // NextAnnotationPage
				var node = model.timelineListBox.selectedNode;
				if (node.IsNone || model.dataset.IsNone || model.dataset.Value.networkModel.stAnnotationState.annotationByIndex.Length == 0)
					return unchanged;
				return msg.Tag == 45
					? moveAnnotationPrevious(model, model.dataset.Value, node, null)
					: moveAnnotationNext(model, model.dataset.Value, node, null);
			case 53: // Exit
			case 54: // ShutDown
				return Tuple.Create(copy(model, isShuttingDown: true), Elmish.Cmd.none<Msg>());
			case 55: // ErrorOccurred
				return Tuple.Create(copy(model, modalDisplay: ModalDisplay.NewSimpleMessage(((Msg.ErrorOccurred)msg).item.Message)), Elmish.Cmd.none<Msg>());
			case 56: // CompoundMsg: each message in turn, their commands batched
				var folded = model;
				var commands = new List<MsgCmd>();
				foreach (var part in ((Msg.CompoundMsg)msg).item)
				{
					var partResult = update(appCtx, part, folded);
					folded = partResult.Item1;
					commands.Add(partResult.Item2);
				}
				return Tuple.Create(folded, Elmish.Cmd.batch<List<MsgCmd>, Msg>(commands));
			default:
				return unchanged;
		}
	}

	/// <summary>
	/// Loads the snapshots the application context names and analyses them, in the background.
	/// A snapshot that cannot be loaded ends it with ErrorOccurred naming every refused file.
	/// </summary>
	static MsgCmd openDataset(Types.ApplicationContext appCtx, Model model) =>
		ofTask(() =>
		{
			// Made on the loop's thread, so the reports come back to it.
			var progress = new Progress<DelayCalculation.CalculationProgress>(calculationProgress => onCalculationProgress(model, calculationProgress));
			var session = new CancellationSession();
			return Task.Run(async () =>
			{
				var started = DateTime.UtcNow;
				var loaded = DelayCalculation.loadDataset(appCtx, session.token);
				if (loaded.IsError)
					return Msg.NewErrorOccurred(new Exception(describeLoadFailure(loaded.ErrorValue)));
				appCtx.acLoadedDataset = FSharpValueOption<DelayCalculation.LoadedDataset>.NewValueSome(loaded.ResultValue);
				var datasetId = Guid.NewGuid();
				var analysed = await beforeDonePartitioning(appCtx, model, loaded.ResultValue, datasetId, progress, null);
				return analysed is Types.Cancellable<Tuple<DelayCalculation.PartitionedDataset, DelayCalculation.ScheduleInputsOutputsCache>>.Completed completed
					? Msg.NewDatasetInitialized(DateTime.UtcNow - started, datasetId, completed.Item.Item1.timeline.name, completed.Item.Item2, completed.Item.Item1)
					: Msg.NoOp;
			});
		}, result => result, Msg.NewErrorOccurred);

	/// <summary>Each refused snapshot file on its own line, with the reason.</summary>
	internal static string describeLoadFailure(DelayCalculation.LoadFailureInfo info) =>
		string.Join(Environment.NewLine, info.problemsByProject.Select(problem =>
			problem.Item1.projectInfo.filePath + ": " + problem.Item2 switch
			{
				DelayCalculation.LoadFailure.ParseError parseError => parseError.item.Message,
				DelayCalculation.LoadFailure.HasCycle cycle => "has a cycle: " + string.Join(", ", cycle.item.Select(activity => activity.Code)),
				_ => "uses unsupported features",
			}));

	/// <summary>
	/// The dataset as the window first shows it: the analysis, with the settings it was made with
	/// as the user's settings, and one annotation page per simulated period.
	/// </summary>
	static DatasetModel initialDatasetModel(Types.ApplicationContext appCtx, Msg.DatasetInitialized msg)
	{
		var analysed = msg.item5;
		var parameters = analysed.simulated.simulationParameters;
		var periods = analysed.simulated.simulations.rawArrayUnsafe.Length;
		var pages = Enumerable.Range(0, periods).Select(period => new AnnotationPage(period)).ToArray();
		return new DatasetModel(
			msg.item2, msg.item3,
			new SimulationSettings(parameters.target, FSharpValueOption<int>.ValueNone, 0.0, parameters.nearCriticalMax / 60.0),
			analysed.unified.schedule.calendars.processed, appCtx.acLoadedDataset.Value, analysed, msg.item4, Report.buildReportData(analysed),
			new Annotations.NetworkViewState(periods, 4.0, 1.0,
				new Annotations.AnnotationState(msg.item3, "No delay annotation", pages, 0, new Dictionary<int, int>()),
				Array.Empty<string>(), Array.Empty<string>(), false),
			new GanttViewState(), appCtx, parameters);
	}

	/// <summary>The modal that tells how the report export ended.</summary>
	static ModalDisplay exportOutcome(Types.ApplicationContext appCtx, Model model, Types.Cancellable<FSharpValueOption<Report.ExportError>> outcome)
	{
		if (!(outcome is Types.Cancellable<FSharpValueOption<Report.ExportError>>.Completed completed))
			return ModalDisplay.NoModal;
		return ModalDisplay.NewSimpleMessage(completed.Item.IsSome
			? completed.Item.Value.reason
			: "Report written to " + Report.reportFilePath(appCtx.outputFolderPath, model.dataset.Value.datasetName));
	}

	static Msg exportCompleted(FSharpValueOption<Report.ExportError> error) =>
		Msg.NewOnReportExportComplete(Types.Cancellable<FSharpValueOption<Report.ExportError>>.NewCompleted(error));

	static Func<Types.Cancellable<T>, Msg> completedOrNoOp<T>(Func<T, Msg> ofCompleted) =>
		result => result is Types.Cancellable<T>.Completed completed ? ofCompleted(completed.Item) : Msg.NoOp;

	/// <summary>The model with the given fields replaced, like F#'s { model with ... }.</summary>
	static Model copy(Model model, PaneStates paneStates = null, GanttColumn[] ganttColumns = null, ModalDisplay modalDisplay = null,
		FSharpValueOption<DatasetModel>? dataset = null, Screen screen = null, bool? isShuttingDown = null) =>
		new Model(
			model.title, paneStates ?? model.paneStates, ganttColumns ?? model.ganttColumns, modalDisplay ?? model.modalDisplay,
			dataset ?? model.dataset, model.ganttController, model.timelineListBox, model.reportTableOfContentsListBox,
			screen ?? model.screen, model.isNetworkScreenEnabled, model.openProjectModel, isShuttingDown ?? model.isShuttingDown,
			model.cancellationSessionManager, model.calculationProgressVM);

	/// <summary>The dataset with other user settings and another analysis, and that analysis's report.</summary>
	static DatasetModel withAnalysis(DatasetModel dataset, SimulationSettings settings, DelayCalculation.PartitionedDataset timelineState) =>
		new DatasetModel(
			dataset.datasetId, dataset.datasetName, settings, dataset.processedCalendars, dataset.loadedDataset, timelineState,
			dataset.scheduleInputsOutputsCache, Report.buildReportData(timelineState), dataset.networkModel, dataset.ganttModel, dataset.creationContext,
			dataset.priorCreationOptions);

	/// <summary>
	/// The command that starts the task when the loop runs it, on the loop's thread (the first
	/// commit's resimulations build their Progress there, so their reports come back to it; Elmish's
	/// Cmd.OfTask would start it on a thread-pool thread), and dispatches the message its result or
	/// its failure maps to.
	/// </summary>
	static MsgCmd ofTask<T>(Func<Task<T>> start, Func<T, Msg> ofSuccess, Func<Exception, Msg> ofError) =>
		Elmish.Cmd.ofSub(FuncConvert.FromAction<FSharpFunc<Msg, Unit>>(dispatch => _ = runAndDispatch(start, ofSuccess, ofError, dispatch)));

	static async Task runAndDispatch<T>(Func<Task<T>> start, Func<T, Msg> ofSuccess, Func<Exception, Msg> ofError, FSharpFunc<Msg, Unit> dispatch)
	{
		Msg result;
		try
		{
			result = ofSuccess(await start());
		}
		catch (Exception ex)
		{
			result = ofError(ex);
		}
		dispatch.Invoke(result);
	}

	#endregion

	#region Progress

	/// <summary>
	/// Shows a stage the calculation reports: on the progress view, and as one printed line
	/// "stage n/N name p%". A report equal to the one shown is not printed again.
	/// </summary>
	internal static void onCalculationProgress(Model model, DelayCalculation.CalculationProgress calculationProgress)
	{
		var progressView = model.calculationProgressVM;
		if (progressView.progress.Equals(calculationProgress))
			return;
		progressView.progress = calculationProgress;
		Console.WriteLine($"stage {calculationProgress.stageNum}/{calculationProgress.stageCount} {calculationProgress.stageName} {calculationProgress.percent}%");
	}

	#endregion
}
