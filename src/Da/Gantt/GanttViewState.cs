// Stand-in for the Gantt chart's view state, which only the WPF window fills (the window is not rebuilt).
using System.Threading.Tasks;

namespace Da.Gantt
{
    public sealed class GanttViewState
    {
        public readonly GanttState ganttState = new GanttState();
    }

    public sealed class GanttState
    {
        /// <summary>The stand-in queues no drawing requests, so there is nothing to stop.</summary>
        public Task StopProcessingRequestsAndClearQueue() => Task.CompletedTask;
    }
}
