// Stand-in for the WPF window's list-box controls (the window is not rebuilt).
using Microsoft.FSharp.Core;

namespace Da.Controls
{
    public sealed class SuperListBoxController
    {
        /// <summary>The timeline node selected in the list (SelectTimelineNode); the annotation paging reads it.</summary>
        internal FSharpValueOption<TimelineNodePtr> selectedNode;
    }

    public sealed class SuperListBoxSelectionOffsetMode
    {
    }
}
