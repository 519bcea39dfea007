/*
 * Provides the cases of the Msg union numbered 36 through 57, along with the members shared by the
 * whole type. A case without data is read from a static property that returns a cached `_unique_…`
 * field. A case with data is built by a `New…` factory that wraps its arguments in a nested
 * subclass of the same name. Each case also has an `Is…` property that compares the private `_tag`
 * field with that case's number. The number in a case's CompilationMapping attribute and the one
 * in its `_tag` test must agree, or `Is…` checks and switches on `Tag` will pick the wrong case.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;
using UtilFs;
using static Da.DelayCalculation;
using Da.Shared;

namespace Da {
  public static partial class Program {
    public partial class Msg : IEquatable<Msg>, IStructuralEquatable
    {
        /// <summary>
        /// True only when `_tag` is 36. The two debugger attributes here, repeated on every case
        /// member below, hide the property from debugger views and skip it when stepping.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsCancelNearCriticalEdit
        {
            
            [DebuggerNonUserCode]
            get
            {
                return _tag == 36;
            }
        }
        
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static Msg SubmitNearCriticalEdit
        {
            
            // Returns the cached `_unique_SubmitNearCriticalEdit` field instead of allocating, so
            // every read yields the object that field holds. Case 37 carries no data, so one
            // shared value serves all senders.
            [CompilationMapping(SourceConstructFlags.UnionCase, 37)]
            get
            {
                return _unique_SubmitNearCriticalEdit;
            }
        }
        
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsSubmitNearCriticalEdit
        {
            
            [DebuggerNonUserCode]
            get
            {
                // Case 37 is a separate tag from the cancel case (36), so a receiver branching on
                // `Tag` or these `Is…` properties treats submit and cancel as different messages.
                return _tag == 37;
            }
        }
        
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static Msg ClearNearCritical
        {
            
            // Case 38 is another data-free case taken from its cached `_unique_` field.
            [CompilationMapping(SourceConstructFlags.UnionCase, 38)]
            get
            {
                return _unique_ClearNearCritical;
            }
        }
        
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsClearNearCritical
        {
            
            [DebuggerNonUserCode]
            get
            {
                return _tag == 38;
            }
        }
        
        /// <summary>
        /// Wraps the pane states, the setting string and the screen pane state in a
        /// `Msg.UpdatePanes` in that argument order. Nothing is checked here, so a null setting
        /// reaches the case object as given.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 39)]
        public static Msg NewUpdatePanes(PaneStates item1, string _setting, ScreenPaneState _state)
        {
            return new Msg.UpdatePanes(item1, _setting, _state);
        }
        
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsUpdatePanes
        {
            
            [DebuggerNonUserCode]
            get
            {
                return _tag == 39;
            }
        }
        
        /// <summary>
        /// Hands the array to the `Msg.UpdateGanttColumns` constructor without any length or null
        /// check in this factory.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 40)]
        public static Msg NewUpdateGanttColumns(GanttColumn[] item)
        {
            return new Msg.UpdateGanttColumns(item);
        }
        
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsUpdateGanttColumns
        {
            
            [DebuggerNonUserCode]
            get
            {
                return _tag == 40;
            }
        }
        
        /// <summary>
        /// Cases 41 and 42 carry the same payload type, a `PartitionedDataset`. Only the tag tells
        /// a receiver whether the reanalysis followed a target change or a near-critical edit.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 41)]
        public static Msg NewReanalysisCompletedAfterTargetChanged(PartitionedDataset item)
        {
            return new Msg.ReanalysisCompletedAfterTargetChanged(item);
        }
        
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsReanalysisCompletedAfterTargetChanged
        {
            
            [DebuggerNonUserCode]
            get
            {
                return _tag == 41;
            }
        }
        
        /// <summary>
        /// Same payload as case 41 but tagged 42. Building the wrong one of the two sends the
        /// dataset down the other completion path.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 42)]
        public static Msg NewReanalysisCompletedAfterNearCriticalEdit(PartitionedDataset item)
        {
            return new Msg.ReanalysisCompletedAfterNearCriticalEdit(item);
        }
        
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsReanalysisCompletedAfterNearCriticalEdit
        {
            
            [DebuggerNonUserCode]
            get
            {
                return _tag == 42;
            }
        }
        
        /// <summary>
        /// The int is passed straight through with no range check, so negative or out-of-bounds
        /// values reach the case unchanged.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 43)]
        public static Msg NewSelectNetworkNode(int item)
        {
            return new Msg.SelectNetworkNode(item);
        }
        
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsSelectNetworkNode
        {
            
            [DebuggerNonUserCode]
            get
            {
                return _tag == 43;
            }
        }
        
        /// <summary>
        /// Wraps an array of annotation pages as case 44. The paging cases 45 and 46 below carry no
        /// data of their own.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 44)]
        public static Msg NewSetAnnotationPages(AnnotationPage[] item)
        {
            return new Msg.SetAnnotationPages(item);
        }
        
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsSetAnnotationPages
        {
            
            [DebuggerNonUserCode]
            get
            {
                return _tag == 44;
            }
        }
        
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static Msg PrevAnnotationPage
        {
            
            // Case 45 is a shared cached instance, like the next-page case 46 below.
            [CompilationMapping(SourceConstructFlags.UnionCase, 45)]
            get
            {
                return _unique_PrevAnnotationPage;
            }
        }
        
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsPrevAnnotationPage
        {
            
            [DebuggerNonUserCode]
            get
            {
                return _tag == 45;
            }
        }
        
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static Msg NextAnnotationPage
        {
            
            [CompilationMapping(SourceConstructFlags.UnionCase, 46)]
            get
            {
                return _unique_NextAnnotationPage;
            }
        }
        
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsNextAnnotationPage
        {
            
            [DebuggerNonUserCode]
            get
            {
                return _tag == 46;
            }
        }
        
        [CompilationMapping(SourceConstructFlags.UnionCase, 47)]
        public static Msg NewGoToNetworkActivity(FSharpValueOption<int> item)
        {
            return new Msg.GoToNetworkActivity(item);
        }
        
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsGoToNetworkActivity
        {
            
            [DebuggerNonUserCode]
            get
            {
                return _tag == 47;
            }
        }
        
        [CompilationMapping(SourceConstructFlags.UnionCase, 48)]
        public static Msg NewGoToGanttActivity(FSharpValueOption<int> item1, ActivityFocusBehavior _focusBehavior)
        {
            return new Msg.GoToGanttActivity(item1, _focusBehavior);
        }
        
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsGoToGanttActivity
        {
            
            [DebuggerNonUserCode]
            get
            {
                return _tag == 48;
            }
        }
        
        [CompilationMapping(SourceConstructFlags.UnionCase, 49)]
        public static Msg NewChangeRevisionSortKey(SyntheticEventKind item1, int _keyNumber, RevisionKey item3)
        {
            return new Msg.ChangeRevisionSortKey(item1, _keyNumber, item3);
        }
        
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsChangeRevisionSortKey
        {
            
            [DebuggerNonUserCode]
            get
            {
                return _tag == 49;
            }
        }
        
        [CompilationMapping(SourceConstructFlags.UnionCase, 50)]
        public static Msg NewChangeRevisionSortKeyDirection(SyntheticEventKind item1, int _keyNumber, RevisionKeyDirection item3)
        {
            return new Msg.ChangeRevisionSortKeyDirection(item1, _keyNumber, item3);
        }
        
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsChangeRevisionSortKeyDirection
        {
            
            [DebuggerNonUserCode]
            get
            {
                return _tag == 50;
            }
        }
        
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static Msg FlushLogs
        {
            
            // FlushLogs (51) and FlushLogsCompleted (52) are distinct cached cases, so a request
            // and its completion are told apart by tag alone.
            [CompilationMapping(SourceConstructFlags.UnionCase, 51)]
            get
            {
                return _unique_FlushLogs;
            }
        }
        
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsFlushLogs
        {
            
            [DebuggerNonUserCode]
            get
            {
                return _tag == 51;
            }
        }
        
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static Msg FlushLogsCompleted
        {
            
            [CompilationMapping(SourceConstructFlags.UnionCase, 52)]
            get
            {
                return _unique_FlushLogsCompleted;
            }
        }
        
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsFlushLogsCompleted
        {
            
            [DebuggerNonUserCode]
            get
            {
                return _tag == 52;
            }
        }
        
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static Msg Exit
        {
            
            // Exit (53) and ShutDown (54) are separate cached cases with their own tags. Code
            // matching on one does not react to the other.
            [CompilationMapping(SourceConstructFlags.UnionCase, 53)]
            get
            {
                return _unique_Exit;
            }
        }
        
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsExit
        {
            
            [DebuggerNonUserCode]
            get
            {
                return _tag == 53;
            }
        }
        
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static Msg ShutDown
        {
            
            [CompilationMapping(SourceConstructFlags.UnionCase, 54)]
            get
            {
                return _unique_ShutDown;
            }
        }
        
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsShutDown
        {
            
            [DebuggerNonUserCode]
            get
            {
                return _tag == 54;
            }
        }
        
        [CompilationMapping(SourceConstructFlags.UnionCase, 55)]
        public static Msg NewErrorOccurred(Exception item)
        {
            return new Msg.ErrorOccurred(item);
        }
        
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsErrorOccurred
        {
            
            [DebuggerNonUserCode]
            get
            {
                return _tag == 55;
            }
        }
        
        [CompilationMapping(SourceConstructFlags.UnionCase, 56)]
        public static Msg NewCompoundMsg(IEnumerable<Msg> item)
        {
            return new Msg.CompoundMsg(item);
        }
        
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsCompoundMsg
        {
            
            [DebuggerNonUserCode]
            get
            {
                return _tag == 56;
            }
        }
        
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static Msg NoOp
        {
            
            // Case 57 is the highest tag in this range and, like the other data-free cases, comes
            // from a cached field.
            [CompilationMapping(SourceConstructFlags.UnionCase, 57)]
            get
            {
                return _unique_NoOp;
            }
        }
        
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsNoOp
        {
            
            [DebuggerNonUserCode]
            get
            {
                return _tag == 57;
            }
        }
        
        /// <summary>
        /// Exposes the raw `_tag` so callers can switch on a number instead of testing each `Is…`
        /// property. In this part the values run from 36 to 57.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag
        {
            
            [DebuggerNonUserCode]
            get
            {
                return _tag;
            }
        }
        
        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            // Formats this value with F#'s `%A` structured printing, using the `%+0.8A` pattern
            // rather than the `%+A` used by ToString. A new format object is built on every call.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Msg, string>>(new PrintfFormat<FSharpFunc<Msg, string>, Unit, string, string, Msg>("%+0.8A")).Invoke(this);
        }
        
        public override string ToString()
        {
            // Renders the value with `%+A` structured formatting, building the formatter afresh
            // each time. The output therefore includes whatever the payload of the current case
            // prints, such as arrays or nested messages.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Msg, string>>(new PrintfFormat<FSharpFunc<Msg, string>, Unit, string, string, Msg>("%+A")).Invoke(this);
        }
    }
}
}
