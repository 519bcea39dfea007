namespace Da
{
    /// <summary>A node of the timeline list, by its lsn.</summary>
    public sealed class TimelineNodePtr
    {
        public TimelineNodePtr(int nodeLsn)
        {
            this.nodeLsn = nodeLsn;
        }

        public int nodeLsn { get; }
    }
}
