using System;
using System.Collections;

namespace Da.Shared
{
    /// <summary>
    /// The screen the main window shows: the timeline (tag 0), the Gantt chart (tag 1), the
    /// network chart (tag 2) or the report (tag 3).
    /// </summary>
    [Serializable]
    public sealed class Screen
    {
        internal readonly int _tag;
        internal static readonly Screen _unique_Timeline = new Screen(0);
        internal static readonly Screen _unique_Gantt = new Screen(1);
        internal static readonly Screen _unique_Network = new Screen(2);
        internal static readonly Screen _unique_Report = new Screen(3);

        internal Screen(int tag)
        {
            _tag = tag;
        }

        public static Screen Timeline => _unique_Timeline;
        public static Screen Gantt => _unique_Gantt;
        public static Screen Network => _unique_Network;
        public static Screen Report => _unique_Report;

        /// <summary>Each case is one shared instance, so its tag is its whole hash.</summary>
        public int GetHashCode(IEqualityComparer comp) => _tag;
    }
}
