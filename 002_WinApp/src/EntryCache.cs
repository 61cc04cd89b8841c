/*
 * Returns one RecordCache per distinct CacheOptions key, creating it on the first request and
 * handing back the same instance for equal keys later. Lookup and insertion share one lock, so two
 * threads cannot create separate caches for one key.
 */
using System;
using System.Collections.Generic;

sealed class EntryCache
{
    private Dictionary<CacheOptions, RecordCache> dictionary;
    private object syncRoot = new object();

    public EntryCache()
    {
    }

    internal RecordCache GetOrCreate(CacheOptions options)
    {
        if (options == null)
        {
            throw new ArgumentNullException();
        }
        object obj = syncRoot;
        bool lockTaken = false;
        RecordCache result;
        try
        {
            System.Threading.Monitor.Enter(obj, ref lockTaken);
            // The dictionary is created lazily inside the lock, so it is never built twice.
            if (dictionary == null)
            {
                dictionary = new Dictionary<CacheOptions, RecordCache>();
            }
            if (!dictionary.TryGetValue(options, out RecordCache recordCache))
            {
                recordCache = new RecordCache(options);
                dictionary[options] = recordCache;
            }
            result = recordCache;
        }
        finally
        {
            if (lockTaken)
            {
                System.Threading.Monitor.Exit(obj);
            }
        }
        return result;
    }
}
