namespace Da
{
    public static class WbsTrees
    {
        /// <summary>The deepest node that lies on both nodes' paths to the root.</summary>
        internal static Types.UnifiedWbsNode getDeepestCommonAncestor(Types.UnifiedWbsNode a, Types.UnifiedWbsNode b)
        {
            while (a.depth > b.depth)
                a = a.parent.Value;
            while (b.depth > a.depth)
                b = b.parent.Value;
            while (a != b)
            {
                a = a.parent.Value;
                b = b.parent.Value;
            }
            return a;
        }
    }
}
