/*
 * Represents the two pane states as shared instances that are told apart only by their integer
 * tag.
 */
using System;
using System.Collections;

namespace Da.Shared
{
    /// <summary>Whether a pane of a screen is expanded (tag 0) or collapsed (tag 1).</summary>
    [Serializable]
    public sealed class ScreenPaneState
    {
        internal readonly int _tag;
        internal static readonly ScreenPaneState _unique_Expanded = new ScreenPaneState(0);
        internal static readonly ScreenPaneState _unique_Collapsed = new ScreenPaneState(1);

        internal ScreenPaneState(int tag)
        {
            _tag = tag;
        }

        public static ScreenPaneState Expanded => _unique_Expanded;
        public static ScreenPaneState Collapsed => _unique_Collapsed;

        /// <summary>
        /// Returns the tag and ignores the comparer, so Expanded hashes to 0 and Collapsed to 1.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) => _tag;
    }
}
