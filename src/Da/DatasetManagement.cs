// Stand-in for the WPF window's dataset-management pane (the window is not rebuilt).
using System;
using System.Collections;

namespace Da
{
    public static class DatasetManagement
    {
        /// <summary>The pane's messages. Only the pane builds them, so no case is named here.</summary>
        [Serializable]
        public sealed class Msg
        {
            internal readonly int _tag;

            internal Msg(int tag)
            {
                _tag = tag;
            }

            public int GetHashCode(IEqualityComparer comp) => _tag;
        }

        public sealed class OpenProjectModel
        {
        }
    }
}
