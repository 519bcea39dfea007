using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Primavera;
using UtilFs.Collections;

namespace Da.Types
{
    /// <summary>
    /// A WBS node of the unified schedule, keyed by its full code path (fullCode): "*" for the root and
    /// "{parent}\u200B.{short code}" below it, with its depth
    /// (root 0), name id, parent and children.
    /// </summary>
    [Serializable]
    public sealed class UnifiedWbsNode
    {
        internal int globalId;
        internal string shortCode;
        internal string fullCode;
        internal int nameId;
        internal int depth;
        internal FSharpValueOption<UnifiedWbsNode> parent;
        internal List<UnifiedWbsNode> children;

        public UnifiedWbsNode(int globalId, string shortCode, string fullCode, int nameId, int depth, FSharpValueOption<UnifiedWbsNode> parent, List<UnifiedWbsNode> children)
        {
            this.globalId = globalId;
            this.shortCode = shortCode;
            this.fullCode = fullCode;
            this.nameId = nameId;
            this.depth = depth;
            this.parent = parent;
            this.children = children;
        }
    }

    /// <summary>A relationship of the unified schedule: id (relId), predecessor (predActId), successor (succActId), type (type).</summary>
    [Serializable]
    public sealed class UnifiedRel
    {
        internal int relId;
        internal int predActId;
        internal int succActId;
        internal RelationshipType type;

        public UnifiedRel(int relId, int predActId, int succActId, RelationshipType type)
        {
            this.relId = relId;
            this.predActId = predActId;
            this.succActId = succActId;
            this.type = type;
        }
    }

    /// <summary>The block of relationship ids held for one activity's predecessors: first id (firstRelId) and count (count).</summary>
    [Serializable]
    public sealed class RelsHandle
    {
        internal int firstRelId;
        internal int count;

        public RelsHandle(int firstRelId, int count)
        {
            this.firstRelId = firstRelId;
            this.count = count;
        }
    }

    /// <summary>
    /// Every activity and relationship that appears in any snapshot, under unified ids: the
    /// relationships by id (rels), each activity's predecessor block, its first known original
    /// duration, its code, and the activity names by name id.
    /// </summary>
    [Serializable]
    public sealed class UnifiedNetwork
    {
        internal TypedIndexArray<UnifiedRel> rels;

        public UnifiedNetwork(TypedIndexArray<UnifiedRel> rels, TypedIndexArray<RelsHandle> dependencies, TypedIndexArray<int> durations, string[] activityCodes, string[] activityNames)
        {
            this.rels = rels;
            this.dependencies = dependencies;
            this.durations = durations;
            this.activityCodes = activityCodes;
            this.activityNames = activityNames;
        }

        public TypedIndexArray<RelsHandle> dependencies { get; }
        public TypedIndexArray<int> durations { get; }
        public string[] activityCodes { get; }
        public string[] activityNames { get; }
    }

    /// <summary>The unified WBS: its nodes by unified id, and the node names by name id.</summary>
    [Serializable]
    public sealed class UnifiedWbs
    {
        public UnifiedWbs(TypedIndexArray<UnifiedWbsNode> nodes, string[] names)
        {
            this.nodes = nodes;
            this.names = names;
        }

        public TypedIndexArray<UnifiedWbsNode> nodes { get; }
        public string[] names { get; }
    }

    /// <summary>One distinct definition of a calendar; the unified calendars hold one per definition seen.</summary>
    [Serializable]
    public sealed class UnifiedCalendarVersion
    {
    }

    /// <summary>The calendar versions (versions) and the calendar processed from each (processed), by version index.</summary>
    [Serializable]
    public sealed class UnifiedCalendars<TCalendar>
    {
        internal TypedIndexArray<UnifiedCalendarVersion> versions;
        internal TypedIndexArray<TCalendar> processed;

        public UnifiedCalendars(TypedIndexArray<UnifiedCalendarVersion> versions, TypedIndexArray<TCalendar> calendars)
        {
            this.versions = versions;
            processed = calendars;
        }
    }

    /// <summary>
    /// The schedule every snapshot is expressed in: the base date that minute 0 stands for (baseDate),
    /// the unified network (network), the calendars (calendars) and the WBS.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class UnifiedSchedule<TCalendar> : IEquatable<UnifiedSchedule<TCalendar>>, IStructuralEquatable
    {
        internal DateTime baseDate;
        internal UnifiedNetwork network;
        internal UnifiedCalendars<TCalendar> calendars;
        internal UnifiedWbs _unifiedWbs;

        public UnifiedSchedule(DateTime baseDate, UnifiedNetwork network, UnifiedCalendars<TCalendar> calendars, UnifiedWbs unifiedWbs)
        {
            this.baseDate = baseDate;
            this.network = network;
            this.calendars = calendars;
            _unifiedWbs = unifiedWbs;
        }

        public UnifiedWbs unifiedWbs => _unifiedWbs;

        public int GetHashCode(IEqualityComparer comp)
        {
            int num = 0;
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, _unifiedWbs) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, calendars) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, network) + ((num << 6) + (num >> 2)));
            return -1640531527 + (baseDate.GetHashCode() + ((num << 6) + (num >> 2)));
        }

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public bool Equals(object obj, IEqualityComparer comp) => obj is UnifiedSchedule<TCalendar> other && baseDate.Equals(other.baseDate)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, network, other.network)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, calendars, other.calendars)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, _unifiedWbs, other._unifiedWbs);

        public bool Equals(UnifiedSchedule<TCalendar> obj) => Equals(obj, LanguagePrimitives.GenericEqualityERComparer);

        public override bool Equals(object obj) => Equals(obj as UnifiedSchedule<TCalendar>);
    }
}
