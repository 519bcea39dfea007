using System;
using System.Collections;

namespace Da.Shared
{
    /// <summary>A chart element the user picked: the activity with this id in the unified schedule.</summary>
    [Serializable]
    public sealed class ElementHandle
    {
        public ElementHandle(int activityId)
        {
            this.activityId = activityId;
        }

        public int activityId { get; }

        public int GetHashCode(IEqualityComparer comp) => activityId;
        public override int GetHashCode() => activityId;
        public override bool Equals(object obj) => obj is ElementHandle other && activityId == other.activityId;
    }
}
