using System;

namespace Da.Shared
{
    /// <summary>
    /// A stretch of time, in minutes, during which a WBS node has driving (or, when NearCritical,
    /// near-critical) work.
    /// </summary>
    [Serializable]
    public sealed class CriticalInterval
    {
        public CriticalInterval(int start, int finish, bool nearCritical)
        {
            Start = start;
            Finish = finish;
            NearCritical = nearCritical;
        }

        public int Start { get; }
        public int Finish { get; }
        public bool NearCritical { get; }
    }
}
