/*
 * Describes the single undo action a cancelled dataset run applies, as a value with structural
 * equality and hashing over its two items. GetHashCode(comp) and Equals both read the items
 * through the one nested case.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;
using static Primavera.Scheduling.Engine;

namespace Da
{
    /// <summary>
    /// What cancelling a dataset's processing puts back. Its one case restores the backward-pass
    /// target and the self-sufficient group.
    /// </summary>
    [Serializable]
    public abstract class RestorationStep
    {
        internal RestorationStep()
        {
        }

        /// <summary>
        /// Mixes Item2 first, then Item1, with a fixed constant and shifts: num = C + h2, result =
        /// C + h1 + (num &lt;&lt; 6) + (num &gt;&gt; 2). Swapping the two items therefore changes
        /// the hash.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            var step = (RestoreBackwardPassTarget)this;
            var num = -1640531527 + step.Item2.GetHashCode(comp);
            return -1640531527 + (step.Item1.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        }

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Any object that is not the nested case compares unequal; otherwise both items must be
        /// equal by their own Equals.
        /// </summary>
        public override bool Equals(object obj) => obj is RestoreBackwardPassTarget other
            && ((RestoreBackwardPassTarget)this).Item1.Equals(other.Item1) && ((RestoreBackwardPassTarget)this).Item2.Equals(other.Item2);

        [Serializable]
        public sealed class RestoreBackwardPassTarget : RestorationStep
        {
            /// <summary>
            /// This constructor and the base one are internal, so only this assembly creates cases.
            /// </summary>
            internal RestoreBackwardPassTarget(BackwardPassTarget item1, FSharpValueOption<int> item2)
            {
                Item1 = item1;
                Item2 = item2;
            }

            public BackwardPassTarget Item1 { get; }
            public FSharpValueOption<int> Item2 { get; }
        }
    }
}
