using System;
using System.Collections;

namespace Da
{
    /// <summary>
    /// A kind of synthetic event, by which the revision lists sort. Only the window builds its
    /// values, and the window is not rebuilt, so no case is named here.
    /// </summary>
    [Serializable]
    public sealed class SyntheticEventKind
    {
        internal readonly int _tag;

        internal SyntheticEventKind(int tag)
        {
            _tag = tag;
        }

        public int GetHashCode(IEqualityComparer comp) => _tag;
    }
}
