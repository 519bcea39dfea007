using System;
using System.Collections.Concurrent;
using Microsoft.FSharp.Core;
using Primavera;

namespace Da
{
    /// <summary>The store of parsed schedules, keyed by the cache id of the file they were parsed from.</summary>
    public static class Database
    {
        internal static FSharpValueOption<XerParser.Output> tryReadCachedParsedSchedule(
            ConcurrentDictionary<Guid, XerParser.Output> store, XerParser.ProjectInfo info, Guid cacheId)
        {
            return store.TryGetValue(cacheId, out var output)
                ? FSharpValueOption<XerParser.Output>.NewValueSome(output)
                : FSharpValueOption<XerParser.Output>.ValueNone;
        }
    }
}
