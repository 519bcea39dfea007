using System;

namespace Da
{
    /// <summary>A snapshot file as read: its bytes, last write time and length.</summary>
    [Serializable]
    public sealed class SnapshotFile<T1, T2, T3>
    {
        internal T1 bytes;
        internal T2 lastWriteTime;
        internal T3 length;

        public SnapshotFile(T1 bytes, T2 lastWriteTime, T3 length)
        {
            this.bytes = bytes;
            this.lastWriteTime = lastWriteTime;
            this.length = length;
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
