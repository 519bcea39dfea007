/*
 * Represents the ways a schedule load can fail, plus three small record-like types, all with
 * structural equality, hashing and ordering. LoadFailure is a closed set of three cases: a parse
 * error, a report of unsupported schedule features, and an array of activities that form a cycle.
 * Each case is built through a NewX factory and is told apart by Tag or the IsX checks. Equals and
 * GetHashCode use the same numbering as Tag. VisitState compares, equates and hashes only by its
 * integer tag, while SubArrayRef and SnapshotToLoad compare field by field in declaration order.
 * LoadFailure, SubArrayRef and SnapshotToLoad build hashes with the same shift-and-add fold.
 */
namespace Da
{
    using System;
    using System.Collections;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using Microsoft.FSharp.Core;

    public static partial class DelayCalculation
    {
        #region Load Classes

        [Serializable]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [CompilationMapping(SourceConstructFlags.SumType)]
        public abstract partial class LoadFailure : IEquatable<LoadFailure>, IStructuralEquatable
        {
            /// <summary>
            /// The constructor is internal, so outside the assembly no new cases can derive from
            /// LoadFailure, and callers must use the NewX factories below.
            /// </summary>
            [DebuggerNonUserCode]
            internal LoadFailure()
            {
            }

            /// <summary>
            /// Wraps a parse error in the ParseError case, which is numbered 0 by Tag, Equals and
            /// GetHashCode.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
            public static LoadFailure NewParseError(Primavera.XerParser.ParseScheduleError item)
            {
                return new ParseError(item);
            }

            /// <summary>
            /// Answers by runtime type test, so it agrees with Tag reporting 0 for a ParseError
            /// instance.
            /// </summary>
            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public bool IsParseError
            {
                [DebuggerNonUserCode]
                get
                {
                    return this is ParseError;
                }
            }

            /// <summary>
            /// Wraps the feature statistics in the UsesUnsupportedFeatures case, which is numbered
            /// 1 everywhere the case index is computed.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
            public static LoadFailure NewUsesUnsupportedFeatures(Primavera.XerParser.AdvancedScheduleFeatureStats item)
            {
                return new UsesUnsupportedFeatures(item);
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public bool IsUsesUnsupportedFeatures
            {
                [DebuggerNonUserCode]
                get
                {
                    return this is UsesUnsupportedFeatures;
                }
            }

            /// <summary>
            /// Builds the HasCycle case, numbered 2, from the activities that take part in the
            /// cycle.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
            public static LoadFailure NewHasCycle(Primavera.Activity[] item)
            {
                return new HasCycle(item);
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public bool IsHasCycle
            {
                [DebuggerNonUserCode]
                get
                {
                    return this is HasCycle;
                }
            }

            /// <summary>
            /// Derives the case index from the runtime type, testing HasCycle first, then
            /// UsesUnsupportedFeatures, and using 0 for anything else. The numbers match the
            /// indexes in the CompilationMapping attributes on the factories, and Equals repeats
            /// the same tests inline.
            /// </summary>
            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public int Tag
            {
                [DebuggerNonUserCode]
                get
                {
                    int result;
                    if (this is HasCycle)
                    {
                        result = 2;
                    }
                    else if (this is UsesUnsupportedFeatures)
                    {
                        result = 1;
                    }
                    else
                    {
                        result = 0;
                    }
                    return result;
                }
            }

            /// <summary>
            /// Backs the DebuggerDisplay attribute, formatting the value with F# structured
            /// printing ("%+0.8A"), which includes the case name and its payload.
            /// </summary>
            [SpecialName]
            [DebuggerNonUserCode]
            internal object __DebugDisplay()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<LoadFailure, string>>(new PrintfFormat<FSharpFunc<LoadFailure, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
            }

            /// <summary>
            /// Uses F# "%+A" structured formatting, so the text shows the case name and the wrapped
            /// value rather than the type name.
            /// </summary>
            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<LoadFailure, string>>(new PrintfFormat<FSharpFunc<LoadFailure, string>, Unit, string, string, LoadFailure>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Seeds the hash with the case index and then folds in the payload hash as constant +
            /// (itemHash + (seed &lt;&lt; 6) + (seed &gt;&gt; 2)). Tracing the seeds: for case 1
            /// the seed adds 64 + 0, for case 2 it adds 128 + 0, and for case 0 it adds nothing.
            /// Equal payloads in different cases therefore hash differently. Sums beyond the int
            /// range wrap in the default unchecked context.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                int num;
                if (this is UsesUnsupportedFeatures usesUnsupportedFeatures)
                {
                    num = 1;
                    num = -1640531527 + (usesUnsupportedFeatures.item.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                    return num;
                }
                if (this is HasCycle hasCycle)
                {
                    num = 2;
                    // Hashes the activity array by its elements through comp, so two distinct
                    // arrays with equal contents get the same hash.
                    int genericHashWithComparerIntrinsic = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Primavera.Activity[]>(comp, hasCycle.item);
                    num = -1640531527 + (genericHashWithComparerIntrinsic + ((num << 6) + (num >> 2)));
                    return num;
                }
                // Reached only when the instance is neither UsesUnsupportedFeatures nor HasCycle,
                // which under the three cases leaves ParseError.
                ParseError parseError = (ParseError)this;
                num = 0;
                num = -1640531527 + (parseError.item.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                return num;
            }

            /// <summary>
            /// Delegates to the comparer overload with the F# generic equality comparer, so this
            /// hash stays consistent with structural Equals.
            /// </summary>
            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Returns false for null or a non-LoadFailure argument before any case test, so the
            /// casts below never see a null.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                LoadFailure loadFailure = obj as LoadFailure;
                if (loadFailure == null)
                {
                    return false;
                }
                // Computes the case index of both sides the same way Tag does. A mismatch returns
                // false at once, which guarantees that each cast below targets the case already
                // matched on this.
                int num = (!(this is HasCycle)) ? ((this is UsesUnsupportedFeatures) ? 1 : 0) : 2;
                int num2 = (!(loadFailure is HasCycle)) ? ((loadFailure is UsesUnsupportedFeatures) ? 1 : 0) : 2;
                if (num != num2)
                {
                    return false;
                }
                if (this is UsesUnsupportedFeatures usesUnsupportedFeatures)
                {
                    UsesUnsupportedFeatures usesUnsupportedFeatures2 = (UsesUnsupportedFeatures)loadFailure;
                    return usesUnsupportedFeatures.item.Equals(usesUnsupportedFeatures2.item, comp);
                }
                if (this is HasCycle hasCycle)
                {
                    HasCycle hasCycle2 = (HasCycle)loadFailure;
                    // Compares the two activity arrays element by element through comp, not by
                    // reference.
                    return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Primavera.Activity[]>(comp, hasCycle.item, hasCycle2.item);
                }
                ParseError parseError = (ParseError)this;
                ParseError parseError2 = (ParseError)loadFailure;
                return parseError.item.Equals(parseError2.item, comp);
            }

            /// <summary>
            /// Follows the same case-then-payload steps as the comparer overload, but uses each
            /// payload's own Equals. Arrays are compared with F# equivalence-relation equality,
            /// under which NaN values compare equal to themselves.
            /// </summary>
            public bool Equals(LoadFailure obj)
            {
                if (obj == null)
                {
                    return false;
                }
                int num = (!(this is HasCycle)) ? ((this is UsesUnsupportedFeatures) ? 1 : 0) : 2;
                int num2 = (!(obj is HasCycle)) ? ((obj is UsesUnsupportedFeatures) ? 1 : 0) : 2;
                if (num != num2)
                {
                    return false;
                }
                if (this is UsesUnsupportedFeatures usesUnsupportedFeatures)
                {
                    UsesUnsupportedFeatures usesUnsupportedFeatures2 = (UsesUnsupportedFeatures)obj;
                    return usesUnsupportedFeatures.item.Equals(usesUnsupportedFeatures2.item);
                }
                if (this is HasCycle hasCycle)
                {
                    HasCycle hasCycle2 = (HasCycle)obj;
                    return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Primavera.Activity[]>(hasCycle.item, hasCycle2.item);
                }
                ParseError parseError = (ParseError)this;
                ParseError parseError2 = (ParseError)obj;
                return parseError.item.Equals(parseError2.item);
            }

            /// <summary>
            /// Sealed and delegating to the typed overload, so every equality path on a LoadFailure
            /// goes through the same case check.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                LoadFailure loadFailure = obj as LoadFailure;
                return loadFailure != null && Equals(loadFailure);
            }

            /// <summary>
            /// Case 0 of the union. Hashing and equality read its field item directly, while
            /// callers read the payload through Item.
            /// </summary>
            [Serializable]
            [SpecialName]
            [DebuggerTypeProxy(typeof(LoadFailure.ParseErrorDebugTypeProxy))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            public class ParseError : LoadFailure
            {
                [DebuggerNonUserCode]
                internal ParseError(Primavera.XerParser.ParseScheduleError item) : base()
                {
                    this.item = item;
                }

                /// <summary>
                /// Read-only access to the wrapped parse error. The value is fixed at construction
                /// by NewParseError.
                /// </summary>
                [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
                [DebuggerNonUserCode]
                public Primavera.XerParser.ParseScheduleError Item
                {
                    [DebuggerNonUserCode]
                    get
                    {
                        return item;
                    }
                }

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly Primavera.XerParser.ParseScheduleError item;
            }

            [Serializable]
            [SpecialName]
            [DebuggerTypeProxy(typeof(LoadFailure.UsesUnsupportedFeaturesDebugTypeProxy))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            public partial class UsesUnsupportedFeatures : LoadFailure
            {
                /// <summary>
                /// Internal, so NewUsesUnsupportedFeatures is the only public way to create this
                /// case. The field is readonly, so the payload cannot change after construction.
                /// </summary>
                [DebuggerNonUserCode]
                internal UsesUnsupportedFeatures(Primavera.XerParser.AdvancedScheduleFeatureStats item) : base()
                {
                    this.item = item;
                }

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly Primavera.XerParser.AdvancedScheduleFeatureStats item;
            }
        }

        public partial struct VisitState : IEquatable<VisitState>, IStructuralEquatable, IComparable<VisitState>, IComparable, IStructuralComparable
        {
            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<VisitState, string>>(new PrintfFormat<FSharpFunc<VisitState, string>, Unit, string, string, VisitState>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Orders states only by their tag, returning the tag difference. For example, tags 2
            /// and 0 give 2 (after), and 0 and 2 give -2 (before). Equal tags give 0.
            /// </summary>
            public int CompareTo(VisitState obj)
            {
                int tag = _tag;
                int otherTag = obj._tag;
                return tag == otherTag ? 0 : tag - otherTag;
            }

            /// <summary>
            /// Unboxes without a type check, so passing anything other than a boxed VisitState
            /// makes the cast throw.
            /// </summary>
            public int CompareTo(object obj)
            {
                return CompareTo((VisitState)obj);
            }

            /// <summary>
            /// The comparer is not consulted, because only the integer tag takes part in the
            /// ordering.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                VisitState other = (VisitState)obj;
                int tag = _tag;
                int otherTag = other._tag;
                return tag == otherTag ? 0 : tag - otherTag;
            }

            /// <summary>
            /// The tag itself is the hash, which keeps equal states (same tag) hashing alike.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                return _tag;
            }

            public override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Unlike CompareTo(object), a null or foreign object yields false here instead of
            /// throwing.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                if (!(obj is VisitState))
                {
                    return false;
                }
                VisitState other = (VisitState)obj;
                return _tag == other._tag;
            }

            public bool Equals(VisitState obj)
            {
                return _tag == obj._tag;
            }

            public override bool Equals(object obj)
            {
                return obj is VisitState && Equals((VisitState)obj);
            }
        }

        /// <summary>
        /// Describes a slice of some array by start index and length. The constructor stores both
        /// values as given, with no range or sign check.
        /// </summary>
        [Serializable]
        [Struct]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public struct SubArrayRef : IEquatable<SubArrayRef>, IStructuralEquatable, IComparable<SubArrayRef>, IComparable, IStructuralComparable
        {
            public SubArrayRef(int startIdx, int length)
            {
                _startIdx = startIdx;
                _length = length;
            }

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            public int startIdx
            {
                get
                {
                    return _startIdx;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            public int length
            {
                get
                {
                    return _length;
                }
            }

            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SubArrayRef, string>>(new PrintfFormat<FSharpFunc<SubArrayRef, string>, Unit, string, string, SubArrayRef>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Orders lexicographically, first by start index and then by length. For example,
            /// (2,5) against (2,7) ties on start and returns -1 because 5 &lt; 7. (3,1) against
            /// (2,9) returns 1 on start alone.
            /// </summary>
            public int CompareTo(SubArrayRef obj)
            {
                int num = _startIdx;
                int num2 = obj._startIdx;
                int num3 = (num < num2) ? -1 : ((num > num2) ? 1 : 0);
                int num4 = num3;
                if (num4 < 0)
                {
                    return num4;
                }
                if (num4 > 0)
                {
                    return num4;
                }
                num = _length;
                num2 = obj._length;
                if (num >= num2)
                {
                    return (num <= num2) ? 0 : 1;
                }
                return -1;
            }

            /// <summary>
            /// Direct unbox cast, so a non-SubArrayRef argument throws rather than comparing.
            /// </summary>
            public int CompareTo(object obj)
            {
                return CompareTo((SubArrayRef)obj);
            }

            /// <summary>
            /// Same ordering as the typed overload. The comparer is ignored because both fields are
            /// plain ints.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                SubArrayRef subArrayRef = (SubArrayRef)obj;
                int num = _startIdx;
                int num2 = subArrayRef._startIdx;
                int num3 = (num < num2) ? -1 : ((num > num2) ? 1 : 0);
                int num4 = num3;
                if (num4 < 0)
                {
                    return num4;
                }
                if (num4 > 0)
                {
                    return num4;
                }
                num = _length;
                num2 = subArrayRef._length;
                if (num >= num2)
                {
                    return (num <= num2) ? 0 : 1;
                }
                return -1;
            }

            /// <summary>
            /// Folds length first and start index second, the reverse of the comparison order.
            /// Swapped pairs such as (1,2) and (2,1) therefore pass through different intermediate
            /// values.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                int num = 0;
                num = -1640531527 + (_length + ((num << 6) + (num >> 2)));
                num = -1640531527 + (_startIdx + ((num << 6) + (num >> 2)));
                return num;
            }

            public override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Field-wise int equality. Comp is not needed, and a non-SubArrayRef argument gives
            /// false.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                if (!(obj is SubArrayRef))
                {
                    return false;
                }
                SubArrayRef subArrayRef = (SubArrayRef)obj;
                return _startIdx == subArrayRef._startIdx && _length == subArrayRef._length;
            }

            public bool Equals(SubArrayRef obj)
            {
                return _startIdx == obj._startIdx && _length == obj._length;
            }

            public override bool Equals(object obj)
            {
                return obj is SubArrayRef && Equals((SubArrayRef)obj);
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int _startIdx;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int _length;
        }

        /// <summary>
        /// Pairs two node ids with the project info to load for them. As a reference type, its
        /// comparisons treat null explicitly.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed class SnapshotToLoad : IEquatable<SnapshotToLoad>, IStructuralEquatable, IComparable<SnapshotToLoad>, IComparable, IStructuralComparable
        {
            public SnapshotToLoad(int xerNodeId, int snapshotNodeId, Types.ProjectInfoSDA projectInfo)
            {
                _xerNodeId = xerNodeId;
                _snapshotNodeId = snapshotNodeId;
                _projectInfo = projectInfo;
            }

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            public int xerNodeId
            {
                get
                {
                    return _xerNodeId;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            public int snapshotNodeId
            {
                get
                {
                    return _snapshotNodeId;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 2)]
            public Types.ProjectInfoSDA projectInfo
            {
                get
                {
                    return _projectInfo;
                }
            }

            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SnapshotToLoad, string>>(new PrintfFormat<FSharpFunc<SnapshotToLoad, string>, Unit, string, string, SnapshotToLoad>("%+A")).Invoke(this);
            }

            /// <summary>
            /// A null argument sorts before this instance (returns 1). Otherwise the order is
            /// xerNodeId, then snapshotNodeId, then project info. For example, ids (1,5) against
            /// (1,3) tie on the first and return 1 on the second.
            /// </summary>
            public int CompareTo(SnapshotToLoad obj)
            {
                if (obj == null)
                {
                    return 1;
                }
                int num = _xerNodeId;
                int num2 = obj._xerNodeId;
                int num3 = (num < num2) ? -1 : ((num > num2) ? 1 : 0);
                int num4 = num3;
                if (num4 < 0)
                {
                    return num4;
                }
                if (num4 > 0)
                {
                    return num4;
                }
                // The locals are reused with swapped roles here: num2 now holds this side and num
                // the other, so the sign still reads as this compared with the argument.
                num2 = _snapshotNodeId;
                num = obj._snapshotNodeId;
                num3 = ((num2 < num) ? -1 : ((num2 > num) ? 1 : 0));
                num4 = num3;
                if (num4 < 0)
                {
                    return num4;
                }
                if (num4 > 0)
                {
                    return num4;
                }
                // Reached only when both ids tie. The project info decides the order using the F#
                // generic comparer.
                IComparer genericComparer = LanguagePrimitives.GenericComparer;
                Types.ProjectInfoSDA projectInfoSDA = _projectInfo;
                Types.ProjectInfoSDA other = obj._projectInfo;
                return projectInfoSDA.CompareTo(other, genericComparer);
            }

            public int CompareTo(object obj)
            {
                return CompareTo((SnapshotToLoad)obj);
            }

            /// <summary>
            /// Casts without a type check, so a foreign type throws. A null argument casts to null
            /// and returns 1, matching the typed overload.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                SnapshotToLoad snapshotToLoad = (SnapshotToLoad)obj;
                if (snapshotToLoad == null)
                {
                    return 1;
                }
                int num = _xerNodeId;
                int num2 = snapshotToLoad._xerNodeId;
                int num3 = (num < num2) ? -1 : ((num > num2) ? 1 : 0);
                int num4 = num3;
                if (num4 < 0)
                {
                    return num4;
                }
                if (num4 > 0)
                {
                    return num4;
                }
                num2 = _snapshotNodeId;
                num = snapshotToLoad._snapshotNodeId;
                num3 = ((num2 < num) ? -1 : ((num2 > num) ? 1 : 0));
                num4 = num3;
                if (num4 < 0)
                {
                    return num4;
                }
                if (num4 > 0)
                {
                    return num4;
                }
                // Unlike the typed CompareTo, this overload passes the caller's comparer on to the
                // project info comparison.
                return _projectInfo.CompareTo(snapshotToLoad._projectInfo, comp);
            }

            /// <summary>
            /// Folds project info first, then snapshotNodeId, then xerNodeId, each step as constant
            /// + (value + (acc &lt;&lt; 6) + (acc &gt;&gt; 2)), starting from 0. The last fold is
            /// returned directly.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                int num = 0;
                num = -1640531527 + (_projectInfo.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (_snapshotNodeId + ((num << 6) + (num >> 2)));
                return -1640531527 + (_xerNodeId + ((num << 6) + (num >> 2)));
            }

            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Short-circuits, so project info is compared through comp only after both ids match.
            /// A null or foreign argument gives false.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                SnapshotToLoad snapshotToLoad = obj as SnapshotToLoad;
                return snapshotToLoad != null && _xerNodeId == snapshotToLoad._xerNodeId && _snapshotNodeId == snapshotToLoad._snapshotNodeId && _projectInfo.Equals(snapshotToLoad._projectInfo, comp);
            }

            /// <summary>
            /// Same field order as the comparer overload, but uses the project info's own Equals.
            /// </summary>
            public bool Equals(SnapshotToLoad obj)
            {
                return obj != null && _xerNodeId == obj._xerNodeId && _snapshotNodeId == obj._snapshotNodeId && _projectInfo.Equals(obj._projectInfo);
            }

            public sealed override bool Equals(object obj)
            {
                SnapshotToLoad snapshotToLoad = obj as SnapshotToLoad;
                return snapshotToLoad != null && Equals(snapshotToLoad);
            }

            /// <summary>
            /// Internal backing fields read directly by the comparison, hashing and equality
            /// members above. The public properties expose them read-only.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int _xerNodeId;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int _snapshotNodeId;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal Types.ProjectInfoSDA _projectInfo;
        }

        #endregion
    }
}
