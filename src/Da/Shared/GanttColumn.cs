namespace Da.Shared
{
    /// <summary>A column of the Gantt chart's table. Only the window fills them.</summary>
    public sealed class GanttColumn
    {
    }
}
