using System;
using System.Collections;

namespace Da.Shared
{
    /// <summary>
    /// How the charts label their elements. Only the window builds its values, and the window is not rebuilt, so no case is
    /// named here.
    /// </summary>
    [Serializable]
    public sealed class LabelsMode
    {
        internal readonly int _tag;

        internal LabelsMode(int tag)
        {
            _tag = tag;
        }

        public int GetHashCode(IEqualityComparer comp) => _tag;
    }
}
