namespace Da
{
    public static class WbsTrees
    {
        /// <summary>The deepest node that lies on both nodes' paths to the root.</summary>
        internal static Types.UnifiedWbsNode getDeepestCommonAncestor(Types.UnifiedWbsNode a, Types.UnifiedWbsNode b)
        {
            while (a.dnj > b.dnj)
                a = a.dnm.Value;
            while (b.dnj > a.dnj)
                b = b.dnm.Value;
            while (a != b)
            {
                a = a.dnm.Value;
                b = b.dnm.Value;
            }
            return a;
        }
    }
}
