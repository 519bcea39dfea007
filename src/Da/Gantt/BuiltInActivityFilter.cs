using System;
using System.Collections;

namespace Da.Gantt
{
    /// <summary>
    /// A filter the Gantt chart offers. Only the window builds its values, and the window is not
    /// rebuilt, so no case is named here.
    /// </summary>
    [Serializable]
    public sealed class BuiltInActivityFilter
    {
        internal readonly int _tag;

        internal BuiltInActivityFilter(int tag)
        {
            _tag = tag;
        }

        public int GetHashCode(IEqualityComparer comp) => _tag;
    }
}
