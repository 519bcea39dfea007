/*
 * Defines the members of the tagged message type Msg that build and test its cases. Cases with
 * data get a static New… factory that wraps the values, and cases without data return a stored
 * _unique_ instance. Each Is… property compares the shared Tag value with one fixed integer, so a
 * Msg is tested for one case at a time. Callers build messages through these factories, and code
 * that consumes a message checks the Is… properties.
 */
using Microsoft.FSharp.Core;
using System;
using System.Diagnostics;

namespace Da
{
    public static partial class Program
    {
        public partial class Msg
        {
            /// <summary>
            /// Each Is… property is true only when Tag equals its own number. Two cases must never
            /// share a number, or one message would pass both tests.
            /// </summary>
            public bool IsManageLicense => Tag == 1;
            /// <summary>
            /// A case with no data returns whatever the _unique_ field holds rather than
            /// allocating, so every call gets the same stored object.
            /// </summary>
            public static Msg ChangeReportingSetting => _unique_ChangeReportingSetting;
            public bool IsChangeReportingSetting => Tag == 2;
            public static Msg OpenDataset => _unique_OpenDataset;
            /// <summary>
            /// This wraps a message of the nested DatasetManagement type, so that type's messages
            /// can travel through this one unchanged.
            /// </summary>
            public static Msg NewDatasetManagement(Da.DatasetManagement.Msg item) => new DatasetManagement(item);
            public bool IsDatasetManagement => Tag == 4;
            /// <summary>
            /// The five values are passed in a fixed order: elapsed time, identifier, text,
            /// schedule cache, then partitioned dataset.
            /// </summary>
            public static Msg NewDatasetInitialized(TimeSpan item1, Guid item2, string item3, DelayCalculation.ScheduleInputsOutputsCache item4, DelayCalculation.PartitionedDataset item5) => new DatasetInitialized(item1, item2, item3, item4, item5);
            public bool IsDatasetInitialized => Tag == 5;
            public static Msg NewCancelDatasetProcessing(RestorationStep item) => new CancelDatasetProcessing(item);
            public bool IsCancelDatasetProcessing => Tag == 6;
            /// <summary>
            /// The payload is optional. ValueNone carries no selection, and ValueSome holds a tuple
            /// whose first item is itself an optional int, followed by a flag, an int and an offset
            /// mode.
            /// </summary>
            public static Msg NewSelectTimelineNode(FSharpValueOption<ValueTuple<FSharpValueOption<int>, bool, int, Controls.SuperListBoxSelectionOffsetMode>> item) => new SelectTimelineNode(item);
            public bool IsSelectTimelineNode => Tag == 7;
            public static Msg NewSelectScreen(Shared.Screen item) => new SelectScreen(item);
            public bool IsSelectScreen => Tag == 8;
            /// <summary>
            /// The single int argument is named _sectionId and is passed straight to the case.
            /// </summary>
            public static Msg NewGoToReportSection(int _sectionId) => new GoToReportSection(_sectionId);
            public bool IsGoToReportSection => Tag == 9;
            public static Msg LaunchReportExport => _unique_LaunchReportExport;
            public bool IsLaunchReportExport => Tag == 10;
            public static Msg ExportReport => _unique_ExportReport;
            public bool IsExportReport => Tag == 11;
            /// <summary>
            /// The payload is a Cancellable that wraps an optional ExportError.
            /// </summary>
            public static Msg NewOnReportExportComplete(Types.Cancellable<FSharpValueOption<Report.ExportError>> item) => new OnReportExportComplete(item);
            public bool IsOnReportExportComplete => Tag == 12;
            public static Msg CancelReportExport => _unique_CancelReportExport;
            public bool IsCancelReportExport => Tag == 13;
            public static Msg CloseReportExport => _unique_CloseReportExport;
            public bool IsCloseReportExport => Tag == 14;
            public static Msg NewSetGanttSortField(Da.Shared.ActivitySortField item) => new SetGanttSortField(item);
            public bool IsSetGanttSortField => Tag == 15;
            public static Msg NewSetGanttSortFieldIsAscending(bool item) => new SetGanttSortFieldIsAscending(item);
            public bool IsSetGanttSortFieldIsAscending => Tag == 16;
            public static Msg NewSetGanttIsGroupedByWbs(bool item) => new SetGanttIsGroupedByWbs(item);
            public bool IsSetGanttIsGroupedByWbs => Tag == 17;
            public static Msg NewSetGanttIsFilteringEnabled(bool item) => new SetGanttIsFilteringEnabled(item);
            public bool IsSetGanttIsFilteringEnabled => Tag == 18;
            public static Msg NewSetGanttMustAllFiltersMatch(bool item) => new SetGanttMustAllFiltersMatch(item);
            public bool IsSetGanttMustAllFiltersMatch => Tag == 19;
            /// <summary>
            /// This pairs one built-in filter with a bool, so each message carries one filter and
            /// one flag.
            /// </summary>
            public static Msg NewSetGanttFilterIsActive(Gantt.BuiltInActivityFilter item1, bool item2) => new SetGanttFilterIsActive(item1, item2);
            public bool IsSetGanttFilterIsActive => Tag == 20;
            public static Msg NewSetGanttShowExceptionLines(bool item) => new SetGanttShowExceptionLines(item);
            public bool IsSetGanttShowExceptionLines => Tag == 21;
            public static Msg UpdateGanttStructure => _unique_UpdateGanttStructure;
            public bool IsUpdateGanttStructure => Tag == 22;
            public static Msg GanttCollapseAll => _unique_GanttCollapseAll;
            public bool IsGanttCollapseAll => Tag == 23;
            public static Msg GanttExpandAll => _unique_GanttExpandAll;
            public bool IsGanttExpandAll => Tag == 24;
            public static Msg NewSetLabelsMode(Shared.LabelsMode item) => new SetLabelsMode(item);
            public bool IsSetLabelsMode => Tag == 25;
            public static Msg NewSetColorsMode(Shared.ColorsMode item) => new SetColorsMode(item);
            public bool IsSetColorsMode => Tag == 26;
            public static Msg NewSetIsLegendPaneExpanded(bool item) => new SetIsLegendPaneExpanded(item);
            public bool IsSetIsLegendPaneExpanded => Tag == 27;
            public static Msg NewSetPartitionScheme(Shared.TimelinePartitionScheme item) => new SetPartitionScheme(item);
            public bool IsSetPartitionScheme => Tag == 28;
            public static Msg NewSetShowDelayAnnotations(bool item) => new SetShowDelayAnnotations(item);
            public bool IsSetShowDelayAnnotations => Tag == 29;
            /// <summary>
            /// The int and the bool are positional, and nothing here checks the range of the int.
            /// </summary>
            public static Msg NewSetNodeExpansion(int item1, bool item2) => new SetNodeExpansion(item1, item2);
            public bool IsSetNodeExpansion => Tag == 30;
            /// <summary>
            /// The two flags are easy to swap: _isActive comes first and _openSearchAutomatically
            /// second.
            /// </summary>
            public static Msg NewSetIsFindActive(bool _isActive, bool _openSearchAutomatically) => new SetIsFindActive(_isActive, _openSearchAutomatically);
            public bool IsSetIsFindActive => Tag == 31;
            /// <summary>
            /// The handle is optional, and ValueNone is accepted; _focusOnActivity travels with it.
            /// </summary>
            public static Msg NewSetActivityToFind(FSharpValueOption<Shared.ElementHandle> item1, bool _focusOnActivity) => new SetActivityToFind(item1, _focusOnActivity);
            public bool IsSetActivityToFind => Tag == 32;
            public static Msg NewSetTargetActivityView(Shared.ElementHandle item) => new SetTargetActivityView(item);
            public bool IsSetTargetActivityView => Tag == 33;
            public static Msg StartNearCriticalEdit => _unique_StartNearCriticalEdit;
            public bool IsStartNearCriticalEdit => Tag == 34;
            /// <summary>
            /// The double is passed through with no range check at this point.
            /// </summary>
            public static Msg NewEditNearCritical(double item) => new EditNearCritical(item);
            public bool IsEditNearCritical => Tag == 35;
            /// <summary>
            /// Like the other cases without data, this returns its stored _unique_ instance.
            /// </summary>
            public static Msg CancelNearCriticalEdit => _unique_CancelNearCriticalEdit;

            /// <summary>
            /// This attribute hides the property from debugger views, and its test reads Tag 3,
            /// between the tests for 2 and 4.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public bool IsOpenDataset => Tag == 3;
        }
    }
}
