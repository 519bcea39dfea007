/*
 * Holds the main window's state as an immutable record, Model, with fourteen read-only fields: a
 * title, a PaneStates record of four pane states, a Gantt column array, the open modal, an
 * optional dataset, three controllers, the current screen, two flags, an optional open-project
 * model, a cancellation session manager and a progress view model. ModalDisplay is a closed
 * four-way choice keyed by an integer tag, where only the message case carries data and the other
 * three cases are shared single instances. All three types define structural equality and hashing
 * over their fields through FSharp.Core's generic primitives, and ModalDisplay also orders its
 * values by tag and then by text. Model's two Equals methods compare their leading fields inline
 * and then hand the rest to the two static helpers at the end, which chain so every field is
 * checked in declaration order. None of these members assigns a field outside a constructor.
 */
namespace Da
{
    using global::System;
    using Da.Shared;
    using Gantt;

    public static partial class Program
    {
        public partial class ModalDisplay : global::System.IEquatable<ModalDisplay>, global::System.Collections.IStructuralEquatable, global::System.IComparable<ModalDisplay>, global::System.IComparable, global::System.Collections.IStructuralComparable
        {
            /// <summary>
            /// Case discriminator: 0 is NoModal, 1 SimpleMessage, 2 CalculationProgress and 3
            /// ReportExport. Every Is… property, comparison and hash reads it, so these numbers
            /// must stay in step with the CompilationMapping indices and with the 1 that the
            /// SimpleMessage constructor passes.
            /// </summary>
            internal readonly int _tag;
            /// <summary>
            /// The three cases without data are built once here and handed out by their static
            /// properties, so every NoModal, CalculationProgress or ReportExport value is the same
            /// object. Tag 1 has no shared instance because each message carries its own text.
            /// </summary>
            internal static readonly ModalDisplay _unique_NoModal = new ModalDisplay(0);
            internal static readonly ModalDisplay _unique_CalculationProgress = new ModalDisplay(2);
            internal static readonly ModalDisplay _unique_ReportExport = new ModalDisplay(3);

            /// <summary>
            /// Internal, so code outside the assembly can only get values through the static
            /// members. A tag outside 0–3 would make every Is… property false and would hash as the
            /// raw tag.
            /// </summary>
            internal ModalDisplay(int tag)
            {
                _tag = tag;
            }

            /// <summary>
            /// No modal is open (tag 0).
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
            public static ModalDisplay NoModal => _unique_NoModal;

            /// <summary>
            /// Tests the tag rather than the reference, so it holds for any instance carrying tag
            /// 0, not only the shared one.
            /// </summary>
            public bool IsNoModal => Tag == 0;

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
            public static ModalDisplay NewSimpleMessage(string item)
            {
                // Allocates a new SimpleMessage on each call. Two messages with the same text are
                // distinct objects but still compare Equal and hash alike, because equality looks
                // at the text. A null item is accepted: it hashes as 0 and sorts before any
                // non-null text.
                return new SimpleMessage(item);
            }

            /// <summary>
            /// The debugger attributes on this and the following members only hide them from
            /// stepping and variable windows; they do not change behaviour.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCode]
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsSimpleMessage
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get { return Tag == 1; }
            }

            [global::System.Diagnostics.DebuggerNonUserCode]
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public static ModalDisplay CalculationProgress
            {
                // The case mapping sits on the getter. Callers see a plain static property that
                // returns the same shared instance on every read.
                [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)]
                get { return _unique_CalculationProgress; }
            }

            [global::System.Diagnostics.DebuggerNonUserCode]
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsCalculationProgress
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get { return Tag == 2; }
            }

            /// <summary>
            /// Case 3 follows the same pattern as CalculationProgress: a shared instance behind a
            /// static getter, with IsReportExport testing for tag 3.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCode]
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public static ModalDisplay ReportExport
            {
                [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 3)]
                get { return _unique_ReportExport; }
            }

            [global::System.Diagnostics.DebuggerNonUserCode]
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsReportExport
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get { return Tag == 3; }
            }

            /// <summary>
            /// Read-only view of _tag. Because CompareTo subtracts tags, the case order is NoModal
            /// &lt; SimpleMessage &lt; CalculationProgress &lt; ReportExport.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCode]
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public int Tag
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get { return _tag; }
            }

            /// <summary>
            /// Named by the DebuggerDisplay attribute on SimpleMessage. The nq specifier shows its
            /// string without quotes. It renders this value through FSharp.Core's %A structured
            /// formatter, using the flags and width given in the format string.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal object __DebugDisplay()
            {
                return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<ModalDisplay, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<ModalDisplay, string>, global::Microsoft.FSharp.Core.Unit, string, string, ModalDisplay>("%+0.8A")).Invoke(this);
            }

            public override string ToString()
            {
                // Builds a printf format object on each call and applies it to this value, giving
                // FSharp.Core's %A rendering of the case and any message text. Nothing is cached
                // between calls.
                return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<ModalDisplay, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<ModalDisplay, string>, global::Microsoft.FSharp.Core.Unit, string, string, ModalDisplay>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Orders first by tag. When the tags match, two messages are ordered by ordinal text
            /// comparison, and cases without data compare as 0. For example, CalculationProgress
            /// against NoModal gives 2 - 0 = 2, and messages "a" against "b" give a negative
            /// CompareOrdinal result. A non-null value sorts after a null argument.
            /// </summary>
            public int CompareTo(ModalDisplay obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        // Tags lie in 0–3, so the difference returned below stays between -3 and 3
                        // and cannot overflow.
                        int thisTag = _tag;
                        int otherTag = obj._tag;
                        if (thisTag == otherTag)
                        {
                            // Equal tags of 1 are taken to mean both objects are SimpleMessage.
                            // That holds while tag 1 is passed only by the SimpleMessage
                            // constructor; an instance given tag 1 by another route would make
                            // these casts throw InvalidCastException.
                            if (Tag == 1)
                            {
                                SimpleMessage self = (SimpleMessage)this;
                                SimpleMessage other = (SimpleMessage)obj;
                                // CompareOrdinal compares by character code and accepts nulls, so
                                // a null message text sorts before any non-null text, and two null
                                // texts compare as 0.
                                return string.CompareOrdinal(self.item, other.item);
                            }
                            return 0;
                        }
                        return thisTag - otherTag;
                    }
                    return 1;
                }
                if (obj != null)
                {
                    return -1;
                }
                return 0;
            }

            /// <summary>
            /// Non-generic entry. The hard cast throws InvalidCastException when the argument is
            /// not a ModalDisplay. A null argument passes through the cast and yields 1.
            /// </summary>
            public int CompareTo(object obj)
            {
                return CompareTo((ModalDisplay)obj);
            }

            /// <summary>
            /// Gives the same results as CompareTo(ModalDisplay), and comp is not used. The cast on
            /// entry throws when obj has another type, and a null obj is handled like a null typed
            /// argument.
            /// </summary>
            public int CompareTo(object obj, global::System.Collections.IComparer comp)
            {
                ModalDisplay other = (ModalDisplay)obj;
                if (this != null)
                {
                    if (other != null)
                    {
                        int thisTag = _tag;
                        int otherTag = other._tag;
                        if (thisTag == otherTag)
                        {
                            if (Tag == 1)
                            {
                                SimpleMessage selfMessage = (SimpleMessage)this;
                                SimpleMessage otherMessage = (SimpleMessage)other;
                                return string.CompareOrdinal(selfMessage.item, otherMessage.item);
                            }
                            return 0;
                        }
                        return thisTag - otherTag;
                    }
                    return 1;
                }
                if (other != null)
                {
                    return -1;
                }
                return 0;
            }

            /// <summary>
            /// Cases without data hash to their tag (0, 2 or 3). A message starts from num = 1 and
            /// mixes in its text's hash. The shift term is (1 &lt;&lt; 6) + (1 &gt;&gt; 2) = 64 + 0
            /// = 64, so the result is -1640531527 + textHash + 64, and a null text gives
            /// -1640531527 + 64. The comparer argument is not used.
            /// </summary>
            public int GetHashCode(global::System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    int num = 0;
                    if (Tag == 1)
                    {
                        SimpleMessage message = (SimpleMessage)this;
                        num = 1;
                        string item = message.item;
                        int itemHash = item == null ? 0 : item.GetHashCode();
                        // The additions run in C#'s default unchecked context, so a large text
                        // hash wraps around instead of throwing.
                        num = -1640531527 + (itemHash + ((num << 6) + (num >> 2)));
                        return num;
                    }
                    return _tag;
                }
                return 0;
            }

            /// <summary>
            /// Supplies FSharp.Core's GenericEqualityComparer to the comparer overload. It is
            /// sealed, so SimpleMessage and any other subclass share this hash and keep it
            /// consistent with the sealed Equals below.
            /// </summary>
            public sealed override int GetHashCode()
            {
                return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Two values match when their tags are equal and, for messages, their texts are equal
            /// under ordinal string equality. comp plays no part. A null obj or one of another type
            /// gives false.
            /// </summary>
            public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    // The is-pattern rejects both null and non-ModalDisplay objects in one test.
                    if (obj is ModalDisplay other)
                    {
                        if (_tag == other._tag)
                        {
                            if (Tag == 1)
                            {
                                SimpleMessage selfMessage = (SimpleMessage)this;
                                SimpleMessage otherMessage = (SimpleMessage)other;
                                return string.Equals(selfMessage.item, otherMessage.item);
                            }
                            return true;
                        }
                        return false;
                    }
                    return false;
                }
                return obj is null;
            }

            /// <summary>
            /// Uses the same rules as the comparer overload. Because cases without data are equal
            /// whenever their tags match, a second instance with the same tag still counts as equal
            /// to the shared one.
            /// </summary>
            public bool Equals(ModalDisplay obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (_tag == obj._tag)
                        {
                            if (Tag == 1)
                            {
                                SimpleMessage selfMessage = (SimpleMessage)this;
                                SimpleMessage otherMessage = (SimpleMessage)obj;
                                return string.Equals(selfMessage.item, otherMessage.item);
                            }
                            return true;
                        }
                        return false;
                    }
                    return false;
                }
                return obj is null;
            }

            /// <summary>
            /// Routes every object comparison through the typed overload, so hash-based collections
            /// and plain Equals calls see the same answer.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                if (obj is ModalDisplay other)
                {
                    return Equals(other);
                }
                return false;
            }

            /// <summary>
            /// The only case with data: tag 1 plus a text. Its constructor is internal, so code
            /// outside the assembly can create instances only through NewSimpleMessage.
            /// </summary>
            [global::System.Serializable]
            [global::System.Diagnostics.DebuggerTypeProxy(typeof(SimpleMessageDebugTypeProxy))]
            [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
            public class SimpleMessage : ModalDisplay
            {
                /// <summary>
                /// Hidden from the debugger in favour of the type proxy. The comparison, equality
                /// and hash members of ModalDisplay read this field directly after casting.
                /// </summary>
                [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
                internal readonly string item;

                /// <summary>
                /// Passing 1 to the base constructor is what makes IsSimpleMessage true and routes
                /// comparisons and hashing to the text.
                /// </summary>
                [global::System.Diagnostics.DebuggerNonUserCode]
                internal SimpleMessage(string item) : base(1) => this.item = item;

                [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
                [global::System.Diagnostics.DebuggerNonUserCode]
                public string Item
                {
                    [global::System.Diagnostics.DebuggerNonUserCode]
                    get { return this.item; }
                }
            }

            /// <summary>
            /// Named by DebuggerTypeProxy on SimpleMessage. When a message is inspected, the
            /// debugger shows this object's Item in place of the hidden field, and it reads the
            /// field at that moment.
            /// </summary>
            internal class SimpleMessageDebugTypeProxy
            {
                [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
                internal SimpleMessage _obj;

                [global::System.Diagnostics.DebuggerNonUserCode]
                public SimpleMessageDebugTypeProxy(SimpleMessage obj) => this._obj = obj;

                [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
                [global::System.Diagnostics.DebuggerNonUserCode]
                public string Item
                {
                    [global::System.Diagnostics.DebuggerNonUserCode]
                    get { return this._obj.item; }
                }
            }
        }

        /// <summary>
        /// Record of four ScreenPaneState values stored under the names gantt, ganttDetails,
        /// timeline and timelineDetails. It is built with all four at once and read through
        /// getters.
        /// </summary>
        [global::System.Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        public sealed class PaneStates : global::System.IEquatable<PaneStates>, global::System.Collections.IStructuralEquatable
        {
            /// <summary>
            /// Assigned only in the constructor here. Equality and hashing read these fields, so
            /// changing one after an instance is stored in a hashed collection would leave it under
            /// a stale hash.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal Da.Shared.ScreenPaneState _gantt;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal Da.Shared.ScreenPaneState _ganttDetails;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal Da.Shared.ScreenPaneState _timeline;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal Da.Shared.ScreenPaneState _timelineDetails;

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
            public Da.Shared.ScreenPaneState gantt
            {
                get { return this._gantt; }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
            public Da.Shared.ScreenPaneState ganttDetails
            {
                get { return this._ganttDetails; }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
            public Da.Shared.ScreenPaneState timeline
            {
                get { return this._timeline; }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
            public Da.Shared.ScreenPaneState timelineDetails
            {
                get { return this._timelineDetails; }
            }

            /// <summary>
            /// Stores the arguments as given, with no checks. The parameter order matches the field
            /// indices 0 to 3 in the mapping attributes, which is also the order used for printing.
            /// </summary>
            public PaneStates(Da.Shared.ScreenPaneState gantt, Da.Shared.ScreenPaneState ganttDetails, Da.Shared.ScreenPaneState timeline, Da.Shared.ScreenPaneState timelineDetails)
            {
                this._gantt = gantt;
                this._ganttDetails = ganttDetails;
                this._timeline = timeline;
                this._timelineDetails = timelineDetails;
            }

            public override string ToString()
            {
                // Formats all four pane states with FSharp.Core's %A on each call.
                return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<PaneStates, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<PaneStates, string>, global::Microsoft.FSharp.Core.Unit, string, string, PaneStates>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Folds the four fields from last to first, so timelineDetails goes in first and gantt
            /// last. Each step computes num = -1640531527 + (fieldHash + (num &lt;&lt; 6) + (num
            /// &gt;&gt; 2)). Starting at 0, the shift term is 0, so the first step yields
            /// -1640531527 + hash(timelineDetails). Changing the order changes the hash values but
            /// not correctness.
            /// </summary>
            public int GetHashCode(global::System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    int num = 0;
                    num = -1640531527 + ((global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Da.Shared.ScreenPaneState>(comp, this._timelineDetails) + ((num << 6) + (num >> 2))));
                    num = -1640531527 + ((global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Da.Shared.ScreenPaneState>(comp, this._timeline) + ((num << 6) + (num >> 2))));
                    num = -1640531527 + ((global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Da.Shared.ScreenPaneState>(comp, this._ganttDetails) + ((num << 6) + (num >> 2))));
                    num = -1640531527 + ((global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Da.Shared.ScreenPaneState>(comp, this._gantt) + ((num << 6) + (num >> 2))));
                    return num;
                }
                else
                {
                    return 0;
                }
            }

            public sealed override int GetHashCode()
            {
                return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Compares the four fields in declaration order through comp and stops at the first
            /// mismatch. A null or non-PaneStates obj gives false.
            /// </summary>
            public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj is PaneStates y)
                    {
                        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Da.Shared.ScreenPaneState>(comp, this._gantt, y._gantt))
                        {
                            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Da.Shared.ScreenPaneState>(comp, this._ganttDetails, y._ganttDetails))
                            {
                                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Da.Shared.ScreenPaneState>(comp, this._timeline, y._timeline))
                                {
                                    return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Da.Shared.ScreenPaneState>(comp, this._timelineDetails, y._timelineDetails);
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return obj is null;
                }
            }

            /// <summary>
            /// Uses the same field order but with FSharp.Core's ER equality in place of a
            /// caller-supplied comparer. Under ER equality, a NaN nested in the values counts as
            /// equal to itself. Equals(object) and IEquatable callers take this path.
            /// </summary>
            public bool Equals(PaneStates obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Da.Shared.ScreenPaneState>(this._gantt, obj._gantt))
                        {
                            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Da.Shared.ScreenPaneState>(this._ganttDetails, obj._ganttDetails))
                            {
                                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Da.Shared.ScreenPaneState>(this._timeline, obj._timeline))
                                {
                                    return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Da.Shared.ScreenPaneState>(this._timelineDetails, obj._timelineDetails);
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return obj is null;
                }
            }

            /// <summary>
            /// Any object other than a PaneStates, including null, is unequal. Everything else goes
            /// through the ER-based typed overload.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                if (obj is PaneStates y)
                {
                    return Equals(y);
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Fourteen-field record of window state. Several fields hold controllers and managers
        /// whose equality is whatever their own types define, so two Models count as equal only
        /// when those objects also compare equal.
        /// </summary>
        [global::System.Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        public sealed class Model : global::System.IEquatable<Model>, global::System.Collections.IStructuralEquatable
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal string _title;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal PaneStates _paneStates;

            /// <summary>
            /// An array, but FSharp.Core generic equality and hashing treat arrays element by
            /// element. Two distinct arrays with equal columns therefore give equal Models. If the
            /// array's contents change in place later, this record's hash changes as well.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal Da.Shared.GanttColumn[] _ganttColumns;

            /// <summary>
            /// Which modal is open. It is compared with ModalDisplay's own tag-and-text equality,
            /// so two separately built messages with the same text match.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal ModalDisplay _modalDisplay;

            /// <summary>
            /// A struct option: ValueNone when absent, otherwise ValueSome of the dataset. The
            /// option itself is never null, so equality and hashing need no null check for it.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal global::Microsoft.FSharp.Core.FSharpValueOption<Annotations.DatasetModel<Gantt.GanttViewState>> _dataset;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal Da.Views.GanttController _ganttController;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal Controls.SuperListBoxController _timelineListBox;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal Controls.SuperListBoxController _reportTableOfContentsListBox;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal Da.Shared.Screen _screen;

            /// <summary>
            /// A plain bool. It adds 1 or 0 to the hash and is compared with == in the static
            /// helper.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal bool _isNetworkScreenEnabled;

            /// <summary>
            /// Another struct option. ValueNone matches only ValueNone, and ValueSome values are
            /// compared by the project model's own equality.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal global::Microsoft.FSharp.Core.FSharpValueOption<DatasetManagement.OpenProjectModel> _openProjectModel;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal bool _isShuttingDown;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal CancellationSessionManager _cancellationSessionManager;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal CalculationProgressVM _calculationProgressVM;

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
            public string title
            {
                get { return this._title; }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
            public PaneStates paneStates
            {
                get { return this._paneStates; }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
            public Da.Shared.GanttColumn[] ganttColumns
            {
                get { return this._ganttColumns; }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
            public ModalDisplay modalDisplay
            {
                get { return this._modalDisplay; }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
            public global::Microsoft.FSharp.Core.FSharpValueOption<Annotations.DatasetModel<Gantt.GanttViewState>> dataset
            {
                get { return this._dataset; }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
            public Da.Views.GanttController ganttController
            {
                get { return this._ganttController; }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
            public Controls.SuperListBoxController timelineListBox
            {
                get { return this._timelineListBox; }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
            public Controls.SuperListBoxController reportTableOfContentsListBox
            {
                get { return this._reportTableOfContentsListBox; }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
            public Da.Shared.Screen screen
            {
                get { return this._screen; }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
            public bool isNetworkScreenEnabled
            {
                get { return this._isNetworkScreenEnabled; }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 10)]
            public global::Microsoft.FSharp.Core.FSharpValueOption<DatasetManagement.OpenProjectModel> openProjectModel
            {
                get { return this._openProjectModel; }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 11)]
            public bool isShuttingDown
            {
                get { return this._isShuttingDown; }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 12)]
            public CancellationSessionManager cancellationSessionManager
            {
                get { return this._cancellationSessionManager; }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 13)]
            public CalculationProgressVM calculationProgressVM
            {
                get { return this._calculationProgressVM; }
            }

            /// <summary>
            /// Takes all fourteen values in field order and stores them without checks. The mapping
            /// indices 0–13 and the printed output follow this same order.
            /// </summary>
            public Model(string title, PaneStates paneStates, Da.Shared.GanttColumn[] ganttColumns, ModalDisplay modalDisplay, global::Microsoft.FSharp.Core.FSharpValueOption<Annotations.DatasetModel<Gantt.GanttViewState>> dataset, Da.Views.GanttController ganttController, Controls.SuperListBoxController timelineListBox, Controls.SuperListBoxController reportTableOfContentsListBox, Da.Shared.Screen screen, bool isNetworkScreenEnabled, global::Microsoft.FSharp.Core.FSharpValueOption<DatasetManagement.OpenProjectModel> openProjectModel, bool isShuttingDown, CancellationSessionManager cancellationSessionManager, CalculationProgressVM calculationProgressVM)
            {
                this._title = title;
                this._paneStates = paneStates;
                this._ganttColumns = ganttColumns;
                this._modalDisplay = modalDisplay;
                this._dataset = dataset;
                this._ganttController = ganttController;
                this._timelineListBox = timelineListBox;
                this._reportTableOfContentsListBox = reportTableOfContentsListBox;
                this._screen = screen;
                this._isNetworkScreenEnabled = isNetworkScreenEnabled;
                this._openProjectModel = openProjectModel;
                this._isShuttingDown = isShuttingDown;
                this._cancellationSessionManager = cancellationSessionManager;
                this._calculationProgressVM = calculationProgressVM;
            }

            public override string ToString()
            {
                // Formats every field, including the controller and manager objects, through %A on
                // each call.
                return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<Model, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<Model, string>, global::Microsoft.FSharp.Core.Unit, string, string, Model>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Folds the fourteen fields from calculationProgressVM back to title with the same
            /// step as PaneStates. The booleans add 1 for true and 0 for false, and a null title
            /// adds 0. From num = 0 the shift term is 0, so the first step gives -1640531527 +
            /// hash(calculationProgressVM).
            /// </summary>
            public int GetHashCode(global::System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    int num = 0;
                    num = -1640531527 + ((global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<CalculationProgressVM>(comp, calculationProgressVM) + ((num << 6) + (num >> 2))));
                    num = -1640531527 + ((global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<CancellationSessionManager>(comp, cancellationSessionManager) + ((num << 6) + (num >> 2))));
                    // Booleans are hashed inline as 1 or 0 rather than through comp.
                    num = -1640531527 + (((isShuttingDown ? 1 : 0) + ((num << 6) + (num >> 2))));
                    num = -1640531527 + ((global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpValueOption<DatasetManagement.OpenProjectModel>>(comp, openProjectModel) + ((num << 6) + (num >> 2))));
                    num = -1640531527 + (((isNetworkScreenEnabled ? 1 : 0) + ((num << 6) + (num >> 2))));
                    num = -1640531527 + ((global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Da.Shared.Screen>(comp, screen) + ((num << 6) + (num >> 2))));
                    num = -1640531527 + ((global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Controls.SuperListBoxController>(comp, reportTableOfContentsListBox) + ((num << 6) + (num >> 2))));
                    num = -1640531527 + ((global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Controls.SuperListBoxController>(comp, timelineListBox) + ((num << 6) + (num >> 2))));
                    num = -1640531527 + ((global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Da.Views.GanttController>(comp, ganttController) + ((num << 6) + (num >> 2))));
                    num = -1640531527 + ((global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpValueOption<Annotations.DatasetModel<Gantt.GanttViewState>>>(comp, dataset) + ((num << 6) + (num >> 2))));
                    num = -1640531527 + ((global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<ModalDisplay>(comp, modalDisplay) + ((num << 6) + (num >> 2))));
                    num = -1640531527 + ((global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Da.Shared.GanttColumn[]>(comp, ganttColumns) + ((num << 6) + (num >> 2))));
                    num = -1640531527 + ((global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<PaneStates>(comp, paneStates) + ((num << 6) + (num >> 2))));
                    // title is last in the fold and uses string.GetHashCode directly, without
                    // comp.
                    num = -1640531527 + (((title == null ? 0 : title.GetHashCode()) + ((num << 6) + (num >> 2))));
                    return num;
                }
                else
                {
                    return 0;
                }
            }

            public sealed override int GetHashCode()
            {
                // Uses GenericEqualityComparer for the default hash. The same fold as the comparer
                // overload applies, so equal records hash alike as long as each field type's hash
                // agrees with its equality.
                return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// The first six fields are compared here in declaration order. The remaining decision
            /// is left to Program.modelFieldsFromTimelineListBoxEqual.
            /// </summary>
            public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj is Model y)
                    {
                        // title is compared with ordinal string.Equals rather than through comp,
                        // so a custom comparer has no effect on it.
                        if (string.Equals(this._title, y._title))
                        {
                            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<PaneStates>(comp, this._paneStates, y._paneStates))
                            {
                                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Da.Shared.GanttColumn[]>(comp, this._ganttColumns, y._ganttColumns))
                                {
                                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<ModalDisplay>(comp, this._modalDisplay, y._modalDisplay))
                                    {
                                        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpValueOption<Annotations.DatasetModel<Gantt.GanttViewState>>>(comp, this._dataset, y._dataset))
                                        {
                                            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Da.Views.GanttController>(comp, this._ganttController, y._ganttController))
                                            {
                                                // The unit argument carries no value, so null is
                                                // passed for it. The same comp continues into the
                                                // remaining eight fields.
                                                return Program.modelFieldsFromTimelineListBoxEqual(this, y, comp, null);
                                            }
                                            else
                                            {
                                                return false;
                                            }
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // When the receiver is null, the result is true only if obj is also null.
                    return obj is null;
                }
            }

            /// <summary>
            /// The typed path checks only the first four fields directly, then passes the rest to
            /// Program.modelFieldsFromDatasetEqual.
            /// </summary>
            public bool Equals(Model obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        // The == operator on strings tests ordinal value equality, matching
                        // string.Equals in the comparer overload.
                        if (this._title == obj._title)
                        {
                            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<PaneStates>(this._paneStates, obj._paneStates))
                            {
                                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Da.Shared.GanttColumn[]>(this._ganttColumns, obj._ganttColumns))
                                {
                                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<ModalDisplay>(this._modalDisplay, obj._modalDisplay))
                                    {
                                        // Continues with dataset and ganttController under ER
                                        // equality, then the last eight fields, so both Equals
                                        // paths cover the same fourteen fields.
                                        return Program.modelFieldsFromDatasetEqual(this, obj, null);
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return obj is null;
                }
            }

            /// <summary>
            /// Object equality always takes the typed ER path; the comparer overload is used only
            /// by callers that supply a comparer themselves.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                if (obj is Model y)
                {
                    return Equals(y);
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Finishes Model.Equals(object, IEqualityComparer): the fields from timelineListBox to
        /// calculationProgressVM, in declaration order, through the comparer.
        /// </summary>
        internal static bool modelFieldsFromTimelineListBoxEqual(Model x, Model y, global::System.Collections.IEqualityComparer comp, global::Microsoft.FSharp.Core.Unit unitVar)
        {
            // The && chain stops at the first unequal field. Both Equals paths end here, so a
            // field added after calculationProgressVM must be added to this chain, to the hash
            // fold and to the constructor, or equality will ignore it.
            return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Controls.SuperListBoxController>(comp, x._timelineListBox, y._timelineListBox)
                && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Controls.SuperListBoxController>(comp, x._reportTableOfContentsListBox, y._reportTableOfContentsListBox)
                && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Da.Shared.Screen>(comp, x._screen, y._screen)
                && x._isNetworkScreenEnabled == y._isNetworkScreenEnabled
                && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpValueOption<DatasetManagement.OpenProjectModel>>(comp, x._openProjectModel, y._openProjectModel)
                && x._isShuttingDown == y._isShuttingDown
                && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<CancellationSessionManager>(comp, x._cancellationSessionManager, y._cancellationSessionManager)
                && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<CalculationProgressVM>(comp, x._calculationProgressVM, y._calculationProgressVM);
        }

        /// <summary>
        /// Finishes Model.Equals(Model) with ER equality: dataset and ganttController here, the
        /// rest through modelFieldsFromTimelineListBoxEqual.
        /// </summary>
        internal static bool modelFieldsFromDatasetEqual(Model x, Model y, global::Microsoft.FSharp.Core.Unit unitVar)
        {
            // Under ER equality, ValueNone equals only ValueNone, and two ValueSome values are
            // compared by their DatasetModel equality. GenericEqualityERComparer is then passed
            // on, so the remaining fields keep ER rules as well.
            return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Core.FSharpValueOption<Annotations.DatasetModel<Gantt.GanttViewState>>>(x._dataset, y._dataset)
                && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Da.Views.GanttController>(x._ganttController, y._ganttController)
                && modelFieldsFromTimelineListBoxEqual(x, y, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityERComparer, unitVar);
        }
    }
}
