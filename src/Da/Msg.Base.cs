/*
 * Models the message type as a union of cases. A base Msg stores an integer tag, each case that
 * carries data is a nested subclass, and each case without data has one shared instance. Every
 * field is readonly, so a message never changes after construction. Equality runs in two stages:
 * tags are compared first, and only when they match does a switch on the runtime case compare the
 * fields. Equals(object) and Equals(Msg) both end in the comparer overload, supplying F#'s ER
 * comparer.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace Da
{
    public static partial class Program
    {
        public partial class Msg : IEquatable<Msg>, IStructuralEquatable
        {
            /// <summary>
            /// The case number. Equals compares it before any field, so instances of different
            /// cases are never equal, and for cases without fields it alone decides equality.
            /// </summary>
            internal readonly int _tag;

            /// <summary>
            /// Each case without fields has exactly one instance, built here with its tag, so such
            /// messages need no allocation. Gaps in the numbering belong to cases with fields, for
            /// example DatasetManagement (4), GoToReportSection (9) and SetGanttSortField (15).
            /// </summary>
            internal static readonly Msg _unique_Unnamed = new Msg(0);
            internal static readonly Msg _unique_ManageLicense = new Msg(1);
            internal static readonly Msg _unique_ChangeReportingSetting = new Msg(2);
            internal static readonly Msg _unique_OpenDataset = new Msg(3);
            internal static readonly Msg _unique_LaunchReportExport = new Msg(10);
            internal static readonly Msg _unique_ExportReport = new Msg(11);
            internal static readonly Msg _unique_CancelReportExport = new Msg(13);
            internal static readonly Msg _unique_CloseReportExport = new Msg(14);
            internal static readonly Msg _unique_UpdateGanttStructure = new Msg(22);
            internal static readonly Msg _unique_GanttCollapseAll = new Msg(23);
            internal static readonly Msg _unique_GanttExpandAll = new Msg(24);
            internal static readonly Msg _unique_StartNearCriticalEdit = new Msg(34);
            internal static readonly Msg _unique_CancelNearCriticalEdit = new Msg(36);
            internal static readonly Msg _unique_SubmitNearCriticalEdit = new Msg(37);
            internal static readonly Msg _unique_ClearNearCritical = new Msg(38);
            internal static readonly Msg _unique_PrevAnnotationPage = new Msg(45);
            internal static readonly Msg _unique_NextAnnotationPage = new Msg(46);
            internal static readonly Msg _unique_FlushLogs = new Msg(51);
            internal static readonly Msg _unique_FlushLogsCompleted = new Msg(52);
            internal static readonly Msg _unique_Exit = new Msg(53);
            internal static readonly Msg _unique_ShutDown = new Msg(54);
            internal static readonly Msg _unique_NoOp = new Msg(57);

            /// <summary>
            /// Internal, so only this assembly can create cases; each subclass passes its own tag
            /// through base(...).
            /// </summary>
            internal Msg(int tag)
            {
                _tag = tag;
            }

            /// <summary>
            /// Tag 0. No file names this case, so it keeps a neutral name.
            /// </summary>
            public static Msg Unnamed => _unique_Unnamed;

            /// <summary>
            /// A message of the window. There is no licence check in the program.
            /// </summary>
            public static Msg ManageLicense => _unique_ManageLicense;

            /// <summary>
            /// Same case and equal fields, field by field through the comparer. Cases without
            /// fields are equal when their tags are.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                // A null or non-Msg argument fails the type test and returns false. Once the tags
                // match, the casts of other below rely on every tag being used by a single
                // subclass.
                if (!(obj is Msg other) || _tag != other._tag)
                    return false;
                // A generic local helper that captures comp, so every structured field, including
                // nested options and tuples, goes through the comparer the caller supplied.
                bool eq<T>(T x, T y) => LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, x, y);
                // Matches on this, not on other, since the tag check above already ties other to
                // the same case.
                switch (this)
                {
                    case DatasetManagement a: return eq(a.item, ((DatasetManagement)other).item);
                    case DatasetInitialized a:
                        var b5 = (DatasetInitialized)other;
                        // Fields are compared in order with &&, so the first differing field ends
                        // the comparison, starting with the TimeSpan.
                        return eq(a.item1, b5.item1) && eq(a.item2, b5.item2) && eq(a.item3, b5.item3) && eq(a.item4, b5.item4) && eq(a.item5, b5.item5);
                    case CancelDatasetProcessing a: return eq(a.item, ((CancelDatasetProcessing)other).item);
                    case SelectTimelineNode a: return eq(a.item, ((SelectTimelineNode)other).item);
                    case SelectScreen a: return eq(a.item, ((SelectScreen)other).item);
                    // Ints, bools and other simple fields use == directly and bypass the comparer.
                    // For example, GoToReportSection 7 against 7 gives true, and 7 against 8 gives
                    // false.
                    case GoToReportSection a: return a._sectionId == ((GoToReportSection)other)._sectionId;
                    case OnReportExportComplete a: return eq(a.item, ((OnReportExportComplete)other).item);
                    case SetGanttSortField a: return eq(a.item, ((SetGanttSortField)other).item);
                    case SetGanttSortFieldIsAscending a: return a.item == ((SetGanttSortFieldIsAscending)other).item;
                    case SetGanttIsGroupedByWbs a: return a.item == ((SetGanttIsGroupedByWbs)other).item;
                    case SetGanttIsFilteringEnabled a: return a.item == ((SetGanttIsFilteringEnabled)other).item;
                    case SetGanttMustAllFiltersMatch a: return a.item == ((SetGanttMustAllFiltersMatch)other).item;
                    case SetGanttFilterIsActive a:
                        var b20 = (SetGanttFilterIsActive)other;
                        return eq(a.item1, b20.item1) && a.item2 == b20.item2;
                    case SetGanttShowExceptionLines a: return a.item == ((SetGanttShowExceptionLines)other).item;
                    case SetLabelsMode a: return eq(a.item, ((SetLabelsMode)other).item);
                    case SetColorsMode a: return eq(a.item, ((SetColorsMode)other).item);
                    case SetIsLegendPaneExpanded a: return a.item == ((SetIsLegendPaneExpanded)other).item;
                    case SetPartitionScheme a: return eq(a.item, ((SetPartitionScheme)other).item);
                    case SetShowDelayAnnotations a: return a.item == ((SetShowDelayAnnotations)other).item;
                    case SetNodeExpansion a:
                        var b30 = (SetNodeExpansion)other;
                        return a.item1 == b30.item1 && a.item2 == b30.item2;
                    case SetIsFindActive a:
                        var b31 = (SetIsFindActive)other;
                        return a._isActive == b31._isActive && a._openSearchAutomatically == b31._openSearchAutomatically;
                    case SetActivityToFind a:
                        var b32 = (SetActivityToFind)other;
                        return eq(a.item1, b32.item1) && a._focusOnActivity == b32._focusOnActivity;
                    case SetTargetActivityView a: return eq(a.item, ((SetTargetActivityView)other).item);
                    case EditNearCritical a: return eq(a.item, ((EditNearCritical)other).item);
                    case UpdatePanes a:
                        var b39 = (UpdatePanes)other;
                        // The string field uses string.Equals, which compares ordinally and
                        // returns true when both sides are null.
                        return eq(a.item1, b39.item1) && string.Equals(a._setting, b39._setting) && eq(a._state, b39._state);
                    case UpdateGanttColumns a: return eq(a.item, ((UpdateGanttColumns)other).item);
                    case ReanalysisCompletedAfterTargetChanged a: return eq(a.item, ((ReanalysisCompletedAfterTargetChanged)other).item);
                    case ReanalysisCompletedAfterNearCriticalEdit a: return eq(a.item, ((ReanalysisCompletedAfterNearCriticalEdit)other).item);
                    case SelectNetworkNode a: return a.item == ((SelectNetworkNode)other).item;
                    case SetAnnotationPages a: return eq(a.item, ((SetAnnotationPages)other).item);
                    case GoToNetworkActivity a: return eq(a.item, ((GoToNetworkActivity)other).item);
                    case GoToGanttActivity a:
                        var b48 = (GoToGanttActivity)other;
                        return eq(a.item1, b48.item1) && eq(a._focusBehavior, b48._focusBehavior);
                    case ChangeRevisionSortKey a:
                        var b49 = (ChangeRevisionSortKey)other;
                        return eq(a.item1, b49.item1) && a._keyNumber == b49._keyNumber && eq(a.item3, b49.item3);
                    case ChangeRevisionSortKeyDirection a:
                        var b50 = (ChangeRevisionSortKeyDirection)other;
                        return eq(a.item1, b50.item1) && a._keyNumber == b50._keyNumber && eq(a.item3, b50.item3);
                    case ErrorOccurred a: return eq(a.item, ((ErrorOccurred)other).item);
                    case CompoundMsg a: return eq(a.item, ((CompoundMsg)other).item);
                    // Reached by every case without fields, such as Exit with tag 53, whose tags
                    // already matched, so the result is true. A case with fields but no branch
                    // above also lands here and compares equal whenever its tags match.
                    default: return true;
                }
            }

            /// <summary>
            /// The same comparison with F#'s ER semantics, under which NaN equals NaN.
            /// </summary>
            public bool Equals(Msg obj)
            {
                // Supplies the ER comparer, so every field checked with eq follows its rules; a
                // null obj fails the type test in the overload and yields false.
                return Equals(obj, LanguagePrimitives.GenericEqualityERComparer);
            }

            public sealed override bool Equals(object obj)
            {
                // Sealed, so no case subclass can change equality; a null or non-Msg object
                // returns false before any tag is read.
                return obj is Msg other && Equals(other);
            }

            public partial class SetGanttSortField : Msg
            {
                internal readonly Da.Shared.ActivitySortField item;

                /// <summary>
                /// Fixes tag 15 for this case; equality compares item through the comparer.
                /// </summary>
                internal SetGanttSortField(Da.Shared.ActivitySortField item) : base(15)
                {
                    this.item = item;
                }
            }

            /// <summary>
            /// Wraps a message of Da.DatasetManagement so it travels inside this Msg type under tag
            /// 4.
            /// </summary>
            public class DatasetManagement : Msg
            {
                internal readonly Da.DatasetManagement.Msg item;

                internal DatasetManagement(Da.DatasetManagement.Msg item) : base(4)
                {
                    this.item = item;
                }
            }

            /// <summary>
            /// The analysis of the opened snapshots is done: how long it took, the dataset's id and
            /// name, the schedule cache it filled and the analysed dataset.
            /// </summary>
            public class DatasetInitialized : Msg
            {
                internal readonly TimeSpan item1;
                internal readonly Guid item2;
                internal readonly string item3;
                internal readonly DelayCalculation.ScheduleInputsOutputsCache item4;
                internal readonly DelayCalculation.PartitionedDataset item5;

                /// <summary>
                /// Fixes tag 5 and stores the five values as given, with no null checks on the
                /// string or objects.
                /// </summary>
                internal DatasetInitialized(TimeSpan item1, Guid item2, string item3, DelayCalculation.ScheduleInputsOutputsCache item4, DelayCalculation.PartitionedDataset item5) : base(5)
                {
                    this.item1 = item1;
                    this.item2 = item2;
                    this.item3 = item3;
                    this.item4 = item4;
                    this.item5 = item5;
                }
            }

            public class CancelDatasetProcessing : Msg
            {
                internal readonly RestorationStep item;

                internal CancelDatasetProcessing(RestorationStep item) : base(6)
                {
                    this.item = item;
                }
            }

            public class SelectTimelineNode : Msg
            {
                /// <summary>
                /// A nested optional value. eq compares the outer option and every tuple element
                /// structurally, including the inner optional int, so two messages built separately
                /// from equal parts are equal, and two built from ValueNone are equal too.
                /// </summary>
                internal readonly FSharpValueOption<ValueTuple<FSharpValueOption<int>, bool, int, Controls.SuperListBoxSelectionOffsetMode>> item;

                internal SelectTimelineNode(FSharpValueOption<ValueTuple<FSharpValueOption<int>, bool, int, Controls.SuperListBoxSelectionOffsetMode>> item) : base(7)
                {
                    this.item = item;
                }
            }

            public class SelectScreen : Msg
            {
                internal readonly Da.Shared.Screen item;

                internal SelectScreen(Da.Shared.Screen item) : base(8)
                {
                    this.item = item;
                }
            }

            public class GoToReportSection : Msg
            {
                /// <summary>
                /// Compared with == as an int rather than through the comparer.
                /// </summary>
                internal readonly int _sectionId;

                internal GoToReportSection(int _sectionId) : base(9)
                {
                    this._sectionId = _sectionId;
                }
            }

            public class OnReportExportComplete : Msg
            {
                /// <summary>
                /// A Types.Cancellable around an optional Report.ExportError, compared as a whole
                /// by eq.
                /// </summary>
                internal readonly Types.Cancellable<FSharpValueOption<Report.ExportError>> item;

                internal OnReportExportComplete(Types.Cancellable<FSharpValueOption<Report.ExportError>> item) : base(12)
                {
                    this.item = item;
                }
            }
        }
    }
}
