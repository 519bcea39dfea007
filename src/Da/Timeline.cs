using System;

namespace Da
{
    /// <summary>
    /// The analysed timeline: its name, the timeline unit (minutes and name), and the data dates of
    /// its snapshots, in minutes.
    /// </summary>
    [Serializable]
    public sealed class Timeline
    {
        internal string name;
        internal int unitMinutes;
        internal string unitName;
        internal int[] dataDates;

        public Timeline(string name, int unitMinutes, string unitName, int[] dataDates)
        {
            this.name = name;
            this.unitMinutes = unitMinutes;
            this.unitName = unitName;
            this.dataDates = dataDates;
        }
    }
}
