/*
 * Defines message cases of the nested Msg type. Each case is a subclass that holds its payload in
 * readonly fields, set once by an internal constructor and read back through getter-only
 * properties. Each constructor constructed here passes the base Msg constructor its own fixed
 * number (42, 43, 44, 47, 48, 49, 50, 55 or 56), and no two of them share one. No case changes its
 * fields after construction. Reference payloads, such as the annotation array or the message
 * sequence, are held by reference rather than copied.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Core;

namespace Da
{
    public static partial class Program
    {
        public partial class Msg : IEquatable<Msg>, IStructuralEquatable
        {
            public partial class ReanalysisCompletedAfterTargetChanged : Msg
            {
                /// <summary>
                /// Getter-only, so the dataset cannot be replaced through this property.
                /// </summary>
                public DelayCalculation.PartitionedDataset Item
                {
                    get { return item; }
                }
            }

            [Serializable]
            public class ReanalysisCompletedAfterNearCriticalEdit : Msg
            {
                internal readonly DelayCalculation.PartitionedDataset item;

                /// <summary>
                /// Internal, so only code in the same assembly can build this case; the dataset is
                /// stored as given, with no null check.
                /// </summary>
                internal ReanalysisCompletedAfterNearCriticalEdit(DelayCalculation.PartitionedDataset item) : base(42)
                {
                    this.item = item;
                }

                public DelayCalculation.PartitionedDataset Item
                {
                    get { return item; }
                }
            }

            [Serializable]
            public class SelectNetworkNode : Msg
            {
                internal readonly int item;

                /// <summary>
                /// Any int is accepted, including zero and negatives; no range is checked.
                /// </summary>
                internal SelectNetworkNode(int item) : base(43)
                {
                    this.item = item;
                }

                public int Item
                {
                    get { return item; }
                }
            }

            [Serializable]
            public class SetAnnotationPages : Msg
            {
                internal readonly Da.Shared.AnnotationPage[] item;

                internal SetAnnotationPages(Da.Shared.AnnotationPage[] item) : base(44)
                {
                    this.item = item;
                }

                /// <summary>
                /// Returns the stored array itself, so element changes made through it are seen by
                /// every holder of this message.
                /// </summary>
                public Da.Shared.AnnotationPage[] Item
                {
                    get { return item; }
                }
            }

            [Serializable]
            public class GoToNetworkActivity : Msg
            {
                /// <summary>
                /// A value option, so the absent case (ValueNone) is a legal payload alongside any
                /// int.
                /// </summary>
                internal readonly FSharpValueOption<int> item;

                internal GoToNetworkActivity(FSharpValueOption<int> item) : base(47)
                {
                    this.item = item;
                }

                public FSharpValueOption<int> Item
                {
                    get { return item; }
                }
            }

            [Serializable]
            public class GoToGanttActivity : Msg
            {
                internal readonly FSharpValueOption<int> item1;
                internal readonly Da.Shared.ActivityFocusBehavior _focusBehavior;

                /// <summary>
                /// Both values are kept exactly as passed; the optional int may be ValueNone
                /// whatever the focus behavior is.
                /// </summary>
                internal GoToGanttActivity(FSharpValueOption<int> item1, Da.Shared.ActivityFocusBehavior _focusBehavior) : base(48)
                {
                    this.item1 = item1;
                    this._focusBehavior = _focusBehavior;
                }

                public FSharpValueOption<int> Item1
                {
                    get { return item1; }
                }

                public Da.Shared.ActivityFocusBehavior focusBehavior
                {
                    get { return _focusBehavior; }
                }
            }

            [Serializable]
            public class ChangeRevisionSortKey : Msg
            {
                internal readonly SyntheticEventKind item1;
                internal readonly int _keyNumber;
                internal readonly Da.Shared.RevisionKey item3;

                /// <summary>
                /// Has the same first two payload types as ChangeRevisionSortKeyDirection, but
                /// carries a RevisionKey as the third value instead of a direction.
                /// </summary>
                internal ChangeRevisionSortKey(SyntheticEventKind item1, int _keyNumber, Da.Shared.RevisionKey item3) : base(49)
                {
                    this.item1 = item1;
                    this._keyNumber = _keyNumber;
                    this.item3 = item3;
                }

                public SyntheticEventKind Item1
                {
                    get { return item1; }
                }

                public int keyNumber
                {
                    get { return _keyNumber; }
                }

                public Da.Shared.RevisionKey Item3
                {
                    get { return item3; }
                }
            }

            [Serializable]
            public class ChangeRevisionSortKeyDirection : Msg
            {
                internal readonly SyntheticEventKind item1;
                internal readonly int _keyNumber;
                internal readonly Da.Shared.RevisionKeyDirection item3;

                /// <summary>
                /// Mirrors ChangeRevisionSortKey but stores a direction; the key number is not
                /// range-checked here either.
                /// </summary>
                internal ChangeRevisionSortKeyDirection(SyntheticEventKind item1, int _keyNumber, Da.Shared.RevisionKeyDirection item3) : base(50)
                {
                    this.item1 = item1;
                    this._keyNumber = _keyNumber;
                    this.item3 = item3;
                }

                public SyntheticEventKind Item1
                {
                    get { return item1; }
                }

                public int keyNumber
                {
                    get { return _keyNumber; }
                }

                public Da.Shared.RevisionKeyDirection Item3
                {
                    get { return item3; }
                }
            }

            [Serializable]
            public class ErrorOccurred : Msg
            {
                /// <summary>
                /// Holds the exception object by reference; nothing here rethrows or inspects it.
                /// </summary>
                internal readonly Exception item;

                internal ErrorOccurred(Exception item) : base(55)
                {
                    this.item = item;
                }

                public Exception Item
                {
                    get { return item; }
                }
            }

            [Serializable]
            public class CompoundMsg : Msg
            {
                internal readonly IEnumerable<Msg> item;

                /// <summary>
                /// The sequence is stored without being enumerated or copied, so a lazily produced
                /// sequence is only evaluated when a reader enumerates Item. It may also contain
                /// further CompoundMsg values.
                /// </summary>
                internal CompoundMsg(IEnumerable<Msg> item) : base(56)
                {
                    this.item = item;
                }

                public IEnumerable<Msg> Item
                {
                    get { return item; }
                }
            }
        }
    }
}
