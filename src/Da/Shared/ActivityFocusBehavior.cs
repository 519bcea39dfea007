using System;
using System.Collections;

namespace Da.Shared
{
    /// <summary>
    /// How the Gantt chart brings an activity into view. Only the window builds its values, and the window is not rebuilt, so no case is
    /// named here.
    /// </summary>
    [Serializable]
    public sealed class ActivityFocusBehavior
    {
        internal readonly int _tag;

        internal ActivityFocusBehavior(int tag)
        {
            _tag = tag;
        }

        public int GetHashCode(IEqualityComparer comp) => _tag;
    }
}
