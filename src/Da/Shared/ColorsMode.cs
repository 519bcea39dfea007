using System;
using System.Collections;

namespace Da.Shared
{
    /// <summary>
    /// How the charts colour their elements. Only the window builds its values, and the window is not rebuilt, so no case is
    /// named here.
    /// </summary>
    [Serializable]
    public sealed class ColorsMode
    {
        internal readonly int _tag;

        internal ColorsMode(int tag)
        {
            _tag = tag;
        }

        public int GetHashCode(IEqualityComparer comp) => _tag;
    }
}
