// Stand-in for the maker's utility library UtilFs (not served by any registry): only the members
// the program calls, written from their callers.
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Core;

namespace UtilFs.Collections
{
    /// <summary>
    /// An array indexed by a typed id. Records compare and hash it through F# generic equality, so
    /// it is structural: element by element through the comparer given.
    /// </summary>
    [Serializable]
    public sealed class TypedIndexArray<T> : IEquatable<TypedIndexArray<T>>, IStructuralEquatable
    {
        public TypedIndexArray(T[] rawArray)
        {
            rawArrayUnsafe = rawArray;
        }

        public T[] rawArrayUnsafe { get; }

        public int GetHashCode(IEqualityComparer comp)
        {
            return LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, rawArrayUnsafe);
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            return obj is TypedIndexArray<T> other
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, rawArrayUnsafe, other.rawArrayUnsafe);
        }

        public bool Equals(TypedIndexArray<T> obj)
        {
            return obj != null && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(rawArrayUnsafe, obj.rawArrayUnsafe);
        }

        public override bool Equals(object obj)
        {
            return obj is TypedIndexArray<T> other && Equals(other);
        }
    }

    public static class ResizeArray
    {
        /// <summary>
        /// Sorts the list in place by the projected key. The sort is stable: items with equal keys
        /// keep their order.
        /// </summary>
        public static void sortBy<T, TKey>(FSharpFunc<T, TKey> projection, List<T> list)
        {
            var keyed = new List<(TKey key, int idx, T item)>(list.Count);
            for (var i = 0; i < list.Count; i++)
                keyed.Add((projection.Invoke(list[i]), i, list[i]));
            var comparer = LanguagePrimitives.FastGenericComparer<TKey>();
            keyed.Sort((a, b) =>
            {
                var c = comparer.Compare(a.key, b.key);
                return c != 0 ? c : a.idx.CompareTo(b.idx);
            });
            for (var i = 0; i < keyed.Count; i++)
                list[i] = keyed[i].item;
        }
    }

    public static class Array
    {
        /// <summary>
        /// Splits the array into runs of consecutive elements. An element joins the run of the
        /// element before it when belongsWith(previous)(current) is true, and starts a new run
        /// otherwise. An empty array gives no runs.
        /// </summary>
        public static T[][] chunk<T>(FSharpFunc<T, FSharpFunc<T, bool>> belongsWith, T[] array)
        {
            var chunks = new List<T[]>();
            var current = new List<T>();
            for (var i = 0; i < array.Length; i++)
            {
                if (i > 0 && !belongsWith.Invoke(array[i - 1]).Invoke(array[i]))
                {
                    chunks.Add(current.ToArray());
                    current.Clear();
                }
                current.Add(array[i]);
            }
            if (current.Count > 0)
                chunks.Add(current.ToArray());
            return chunks.ToArray();
        }
    }
}

namespace UtilFs
{
    public static class ValueOption
    {
        public static T getOrElse<T>(T defaultValue, FSharpValueOption<T> option)
        {
            return option.IsSome ? option.Value : defaultValue;
        }
    }

    public static class General
    {
        /// <summary>
        /// Dictionary look-up as a value option: ValueSome with the value when the key is present.
        /// </summary>
        public static FSharpValueOption<TValue> __neced109b72586d28fcac4bd5<TKey, TValue>(Dictionary<TKey, TValue> dictionary, TKey key)
        {
            return dictionary.TryGetValue(key, out var value)
                ? FSharpValueOption<TValue>.NewValueSome(value)
                : FSharpValueOption<TValue>.ValueNone;
        }
    }
}
