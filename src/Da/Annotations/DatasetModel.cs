using System;
using Primavera.Scheduling.Calendars;
using UtilFs.Collections;

namespace Da.Annotations
{
    /// <summary>
    /// An analysed dataset as the window shows it: the loaded snapshots, the analysis, the settings
    /// it was made with and those the user has set since, and the views' states.
    /// </summary>
    public sealed class DatasetModel<T>
    {
        public DatasetModel(Guid datasetId, string datasetName, SimulationSettings datasetModelGuiControlSettings,
            TypedIndexArray<ProcessedCalendar> processedCalendars, DelayCalculation.LoadedDataset loadedDataset,
            DelayCalculation.PartitionedDataset timelineState, DelayCalculation.ScheduleInputsOutputsCache scheduleInputsOutputsCache,
            Report.ReportData reportData, NetworkViewState networkModel, T ganttModel, Types.ApplicationContext creationContext,
            Simulation.SimulationParameters priorCreationOptions)
        {
            this.datasetId = datasetId;
            this.datasetName = datasetName;
            this.datasetModelGuiControlSettings = datasetModelGuiControlSettings;
            this.processedCalendars = processedCalendars;
            this.loadedDataset = loadedDataset;
            this.timelineState = timelineState;
            this.scheduleInputsOutputsCache = scheduleInputsOutputsCache;
            this.reportData = reportData;
            this.networkModel = networkModel;
            this.ganttModel = ganttModel;
            this.creationContext = creationContext;
            this.priorCreationOptions = priorCreationOptions;
        }

        public Guid datasetId { get; }
        public string datasetName { get; }
        /// <summary>The settings the user has set: target, self-sufficient group, near-critical limit.</summary>
        public SimulationSettings datasetModelGuiControlSettings { get; }
        public TypedIndexArray<ProcessedCalendar> processedCalendars { get; }
        public DelayCalculation.LoadedDataset loadedDataset { get; }
        /// <summary>The analysed dataset.</summary>
        public DelayCalculation.PartitionedDataset timelineState { get; }
        public DelayCalculation.ScheduleInputsOutputsCache scheduleInputsOutputsCache { get; }
        public Report.ReportData reportData { get; }
        public NetworkViewState networkModel { get; }
        public T ganttModel { get; }
        /// <summary>The context the dataset was created in; the report goes to its output folder.</summary>
        public Types.ApplicationContext creationContext { get; }
        /// <summary>The settings the dataset was analysed with: target and near-critical limit in minutes.</summary>
        public Simulation.SimulationParameters priorCreationOptions { get; }
    }
}
