using System;
using System.Collections;

namespace Da.Shared
{
    /// <summary>
    /// The direction a revision list sorts one key in. Only the window builds its values, and the window is not rebuilt, so no case is
    /// named here.
    /// </summary>
    [Serializable]
    public sealed class RevisionKeyDirection
    {
        internal readonly int _tag;

        internal RevisionKeyDirection(int tag)
        {
            _tag = tag;
        }

        public int GetHashCode(IEqualityComparer comp) => _tag;
    }
}
