/*
 * Keeps two independent caches keyed by offset, each behind its own lock. The first is a fixed
 * pool of DataChunk blocks, refilled by evicting the least recently stamped block, with a
 * dictionary from offset to block. The second maps offsets to byte entries held through weak
 * references, and a small ring of strong references keeps recently used entries alive. Both caches
 * are built lazily on first write, so reads return a miss until a Put or CacheBytes has run.
 */
using System;
using System.Collections.Generic;

internal sealed partial class RecordCache {
    DataChunk[] blocks;
    private Dictionary<int, DataChunk> blocksByOffset;
    /// <summary>
    /// The flag is read outside the lock, so it is volatile and set last, after every field is
    /// built.
    /// </summary>
    volatile bool initialized;
    CacheOptions options;
    Dictionary<int, System.WeakReference> entries;
    readonly object syncRoot = new object();
    object entriesLock;
    int entriesCleanupThreshold;
    object[] retainedEntries;
    int retainedIndex;

    public RecordCache(CacheOptions parameters) {
        options = parameters;
    }

    /// <summary>
    /// Double-checked: the first test skips the lock once the cache is ready, and the second stops
    /// two racing threads from building it twice.
    /// </summary>
    void Initialize() {
        if (initialized) {
            return;
        }

        lock (syncRoot) {
            if (initialized) {
                return;
            }

            blocks = new DataChunk[options.GetBlockCount()];
            for (int i = 0; i < options.GetBlockCount(); i++) {
                blocks[i] = new DataChunk();
            }
            blocksByOffset = new Dictionary<int, DataChunk>();
            entries = new Dictionary<int, System.WeakReference>();
            entriesLock = new object();
            entriesCleanupThreshold = options.GetEntryCleanupThreshold();
            retainedEntries = new object[options.GetRetainedEntryCount()];
            initialized = true;
        }
    }

    public void Put(DataChunk item) {
        Initialize();
        lock (syncRoot) {
            DataChunk oldItem;
            // An offset that is already cached only refreshes its timestamp, so the new bytes are
            // not stored.
            if (blocksByOffset.TryGetValue(item.Offset, out oldItem) && oldItem != null) {
                oldItem.Timestamp = item.Timestamp;
                return;
            }

            // A linear scan picks the smallest Timestamp, e.g. times [t3, t1, t2] with t1 the
            // oldest evict slot 1.
            int oldestIndex = 0;
            DateTime oldestPrefetchedBlockTime = blocks[0].Timestamp;
            for (int i = 1; i < options.GetBlockCount(); i++) {
                if (blocks[i].Timestamp < oldestPrefetchedBlockTime) {
                    oldestIndex = i;
                    oldestPrefetchedBlockTime = blocks[i].Timestamp;
                }
            }

            oldItem = blocks[oldestIndex];
            // A slot with no buffer has never held data, so it has no dictionary key to retire.
            if (oldItem.Bytes == null) {
                oldItem.Bytes = new byte[options.GetBlockSize()];
            } else {
                // The old key is set to null rather than removed, so lookups treat it as a miss
                // until RemoveEvictedBlocks prunes it.
                blocksByOffset[oldItem.Offset] = null;
            }

            CopyBlock(item, oldItem);
            blocksByOffset[oldItem.Offset] = oldItem;

            // Null keys pile up as blocks are recycled; with 8 blocks the pruning runs once the
            // dictionary holds 17 keys.
            if (blocksByOffset.Count > options.GetBlockCount() * 2) {
                RemoveEvictedBlocks();
            }
        }
    }

    void RemoveEvictedBlocks() {
        var items = blocksByOffset;
        var keysToDelete = new List<int>();
        foreach (var item in items) {
            if (item.Value == null) {
                keysToDelete.Add(item.Key);
            }
        }
        foreach (var key in keysToDelete) {
            items.Remove(key);
        }
    }

    /// <summary>
    /// The caller's item must already own a buffer of at least the block size. A hit also restamps
    /// the cached block, marking it recently used.
    /// </summary>
    public bool TryGet(int offset, ref DataChunk item) {
        if (!initialized) {
            return false;
        }

        lock (syncRoot) {
            DataChunk foundItem;
            if (blocksByOffset.TryGetValue(offset, out foundItem) && foundItem != null) {
                CopyBlock(foundItem, item);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Stamping the source with the current UTC time is what makes both Put and TryGet count as a
    /// use for eviction. The copy always spans the full block size, whatever Length is.
    /// </summary>
    void CopyBlock(DataChunk source, DataChunk dest) {
        source.Timestamp = DateTime.UtcNow;
        dest.Offset = source.Offset;
        dest.Length = source.Length;
        dest.Timestamp = source.Timestamp;

        Buffer.BlockCopy(source.Bytes, 0, dest.Bytes, 0, (int)options.GetBlockSize());
    }

    /// <summary>
    /// A ring of strong references keeps entries alive against collection. An object already in the
    /// ring is skipped; otherwise it overwrites the next slot, e.g. with 3 slots the fourth
    /// distinct object replaces the first.
    /// </summary>
    void Retain(object obj) {
        for (int i = 0; i < retainedEntries.Length; i++) {
            if (retainedEntries[i] == obj) {
                return;
            }
        }
        retainedEntries[retainedIndex] = obj;
        retainedIndex++;
        if (retainedIndex == retainedEntries.Length) {
            retainedIndex = 0;
        }
    }

    /// <summary>
    /// Purging runs only once the count reaches the threshold. It rebuilds the map from live
    /// entries and sets the threshold to twice that count, with a floor of 10, e.g. 7 live entries
    /// give 14 and 3 give 10.
    /// </summary>
    void PurgeDeadEntries() {
        KeyValuePair<int, System.WeakReference> pair = default(KeyValuePair<int, System.WeakReference>);
        if (entries.Count >= entriesCleanupThreshold) {
            var newItems = new Dictionary<int, System.WeakReference>();
            foreach (var item in entries) {
                pair = item;
                if (!pair.Value.IsAlive) {
                    continue;
                }
                newItems.Add(pair.Key, pair.Value);
            }
            entries = newItems;
            entriesCleanupThreshold = Math.Max(newItems.Count * 2, 10);
        }
    }

    public void CacheBytes(int offset, byte[] array, int index, int count, bool cumulative) {
        Initialize();
        lock (entriesLock) {
            System.WeakReference wr;
            CacheEntry item = null;
            if (entries.TryGetValue(offset, out wr)) {
                item = wr.Target as CacheEntry;
            }

            // A live entry is stored again only when the new count exceeds its current length, so
            // a cached entry never shrinks.
            if (item != null) {
                if (item.Data.Length < count) {
                    item.Store(array, index, count, cumulative);
                }
            } else {
                PurgeDeadEntries();
                item = new CacheEntry(array, index, count, cumulative);
                entries[offset] = new System.WeakReference(item);
            }

            Retain(item);
        }
    }

    /// <summary>
    /// A missing or collected entry is a miss. If the entry is shorter than count, it hits only
    /// when complete, e.g. count 100 and 60 bytes complete read 60, while the same entry incomplete
    /// returns false.
    /// </summary>
    public bool TryGetBytes(int offset, byte[] array, int index, int count, out int read) {
        read = 0;
        if (!initialized) {
            return false;
        }

        lock (entriesLock) {
            System.WeakReference wr;
            if (!entries.TryGetValue(offset, out wr)) {
                return false;
            }

            var item = wr.Target as CacheEntry;
            if (item == null) {
                return false;
            }

            var length = item.Data.Length;
            read = count;
            if (length < count) {
                if (!item.IsComplete) {
                    return false;
                }
                read = length;
            }
            Buffer.BlockCopy(item.Data, 0, array, index, read);

            Retain(item);
            return true;
        }
    }

    sealed partial class CacheEntry {
        public byte[] Data;
        public bool IsComplete;

        public CacheEntry(byte[] bytes, int start, int count, bool cumulative) {
            Store(bytes, start, count, cumulative);
        }
    }
}
