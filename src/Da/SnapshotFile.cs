using System;

namespace Da
{
    /// <summary>A snapshot file as read: its bytes, last write time and length.</summary>
    [Serializable]
    public sealed class SnapshotFile<T1, T2, T3>
    {
        internal T1 item1;
        internal T2 item2;
        internal T3 item3;

        public SnapshotFile(T1 item1, T2 item2, T3 item3)
        {
            this.item1 = item1;
            this.item2 = item2;
            this.item3 = item3;
        }
    }

    /// <summary>A snapshot to load with the cache id of its file.</summary>
    [Serializable]
    public sealed class CacheKeyedSnapshot<T1, T2>
    {
        public CacheKeyedSnapshot(T1 cacheId, T2 snapshot)
        {
            this.cacheId = cacheId;
            this.snapshot = snapshot;
        }

        public T1 cacheId { get; }
        public T2 snapshot { get; }
    }
}
