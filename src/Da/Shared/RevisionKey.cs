using System;
using System.Collections;

namespace Da.Shared
{
    /// <summary>
    /// A key the revision lists sort by. Only the window builds its values, and the window is not rebuilt, so no case is
    /// named here.
    /// </summary>
    [Serializable]
    public sealed class RevisionKey
    {
        internal readonly int _tag;

        internal RevisionKey(int tag)
        {
            _tag = tag;
        }

        public int GetHashCode(IEqualityComparer comp) => _tag;
    }
}
