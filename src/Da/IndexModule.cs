using UtilFs.Collections;

namespace Da
{
    internal static class IndexModule
    {
        /// <summary>The item at index; a negative index counts from the end, so -1 is the last item.</summary>
        internal static T Get<T>(int index, TypedIndexArray<T> items)
        {
            var raw = items.rawArrayUnsafe;
            return raw[index < 0 ? raw.Length + index : index];
        }
    }
}
