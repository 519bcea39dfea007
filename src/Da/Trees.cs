using System;

namespace Da
{
    public static class Trees
    {
        /// <summary>An activity (NodeId) of a chain and its distance from the chain's end.</summary>
        [Serializable]
        public sealed class ChainLink
        {
            public ChainLink(int dist, int nodeId)
            {
                Dist = dist;
                NodeId = nodeId;
            }

            public int Dist { get; }
            public int NodeId { get; }
        }
    }
}
