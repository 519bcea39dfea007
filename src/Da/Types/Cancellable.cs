/*
 * A two-case union for the outcome of cancellable work, with F#-style structural equality and
 * hashing. Completed holds the value, and Cancelled is one shared instance per T, created once
 * when the static property is first used. Equality compares tags first and then, only for
 * Completed, the held values through the F# generic comparers.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace Da.Types
{
    /// <summary>
    /// The result of work that the user can cancel: Completed with its value (tag 0) or Cancelled
    /// (tag 1).
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public abstract class Cancellable<T> : IEquatable<Cancellable<T>>, IStructuralEquatable
    {
        internal Cancellable()
        {
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        public static Cancellable<T> NewCompleted(T item) => new Completed(item);

        /// <summary>
        /// Every Cancelled for a given T is this same object, so reference tests and Equals agree
        /// for it.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        public static Cancellable<T> Cancelled { get; } = new CancelledCase();

        public abstract int Tag { get; }
        public bool IsCompleted => Tag == 0;
        public bool IsCancelled => Tag == 1;

        /// <summary>
        /// A Completed value hashes as -1640531527 plus the item's hash, because num is 0 and both
        /// shifts add nothing. Cancelled always hashes to 1.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this is Completed completed)
            {
                var num = 0;
                return -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, completed.item) + ((num << 6) + (num >> 2)));
            }
            return 1;
        }

        public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public bool Equals(object obj, IEqualityComparer comp)
        {
            // The casts to Completed are reached only when both tags are 0, because tag 1
            // short-circuits the check first.
            return obj is Cancellable<T> other && Tag == other.Tag
                && (Tag == 1 || LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, ((Completed)this).item, ((Completed)other).item));
        }

        public bool Equals(Cancellable<T> obj)
        {
            // Null gives false. This overload uses F#'s ER equality rather than a passed comparer,
            // which can differ for floating-point NaN items.
            return obj != null && Tag == obj.Tag
                && (Tag == 1 || LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(((Completed)this).item, ((Completed)obj).item));
        }

        public sealed override bool Equals(object obj) => Equals(obj as Cancellable<T>);

        [Serializable]
        public class Completed : Cancellable<T>
        {
            internal readonly T item;

            internal Completed(T item)
            {
                this.item = item;
            }

            public T Item => item;
            public override int Tag => 0;
        }

        [Serializable]
        internal class CancelledCase : Cancellable<T>
        {
            public override int Tag => 1;
        }
    }
}
