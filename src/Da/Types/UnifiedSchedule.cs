using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Primavera;
using UtilFs.Collections;

namespace Da.Types
{
    /// <summary>
    /// A WBS node of the unified schedule, keyed by its full code path (dnn): "*" for the root and
    /// "{parent}\u200B.{short code}" below it. dnj is the depth (root 0), dnk the name id, dnm the
    /// parent and dnl the children.
    /// </summary>
    [Serializable]
    public sealed class UnifiedWbsNode
    {
        internal int dnh;
        internal string dni;
        internal string dnn;
        internal int dnk;
        internal int dnj;
        internal FSharpValueOption<UnifiedWbsNode> dnm;
        internal List<UnifiedWbsNode> dnl;

        public UnifiedWbsNode(int globalId, string shortCode, string fullCode, int nameId, int depth, FSharpValueOption<UnifiedWbsNode> parent, List<UnifiedWbsNode> children)
        {
            dnh = globalId;
            dni = shortCode;
            dnn = fullCode;
            dnk = nameId;
            dnj = depth;
            dnm = parent;
            dnl = children;
        }
    }

    /// <summary>A relationship of the unified schedule: id (dns), predecessor (dnt), successor (dnu), type (dnv).</summary>
    [Serializable]
    public sealed class UnifiedRel
    {
        internal int dns;
        internal int dnt;
        internal int dnu;
        internal RelationshipType dnv;

        public UnifiedRel(int relId, int predActId, int succActId, RelationshipType type)
        {
            dns = relId;
            dnt = predActId;
            dnu = succActId;
            dnv = type;
        }
    }

    /// <summary>The block of relationship ids held for one activity's predecessors: first id (dnw) and count (dnx).</summary>
    [Serializable]
    public sealed class RelsHandle
    {
        internal int dnw;
        internal int dnx;

        public RelsHandle(int firstRelId, int count)
        {
            dnw = firstRelId;
            dnx = count;
        }
    }

    /// <summary>
    /// Every activity and relationship that appears in any snapshot, under unified ids: the
    /// relationships by id (dny), each activity's predecessor block, its first known original
    /// duration, its code, and the activity names by name id.
    /// </summary>
    [Serializable]
    public sealed class UnifiedNetwork
    {
        internal TypedIndexArray<UnifiedRel> dny;

        public UnifiedNetwork(TypedIndexArray<UnifiedRel> rels, TypedIndexArray<RelsHandle> dependencies, TypedIndexArray<int> durations, string[] activityCodes, string[] activityNames)
        {
            dny = rels;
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

    /// <summary>The calendar versions (dnd) and the calendar processed from each (dne), by version index.</summary>
    [Serializable]
    public sealed class UnifiedCalendars<TCalendar>
    {
        internal TypedIndexArray<UnifiedCalendarVersion> dnd;
        internal TypedIndexArray<TCalendar> dne;

        public UnifiedCalendars(TypedIndexArray<UnifiedCalendarVersion> versions, TypedIndexArray<TCalendar> calendars)
        {
            dnd = versions;
            dne = calendars;
        }
    }

    /// <summary>
    /// The schedule every snapshot is expressed in: the base date that minute 0 stands for (doi),
    /// the unified network (doj), the calendars (dok) and the WBS.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class UnifiedSchedule<TCalendar> : IEquatable<UnifiedSchedule<TCalendar>>, IStructuralEquatable
    {
        internal DateTime doi;
        internal UnifiedNetwork doj;
        internal UnifiedCalendars<TCalendar> dok;
        internal UnifiedWbs _unifiedWbs;

        public UnifiedSchedule(DateTime baseDate, UnifiedNetwork network, UnifiedCalendars<TCalendar> calendars, UnifiedWbs unifiedWbs)
        {
            doi = baseDate;
            doj = network;
            dok = calendars;
            _unifiedWbs = unifiedWbs;
        }

        public UnifiedWbs unifiedWbs => _unifiedWbs;

        public int GetHashCode(IEqualityComparer comp)
        {
            int num = 0;
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, _unifiedWbs) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, dok) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, doj) + ((num << 6) + (num >> 2)));
            return -1640531527 + (doi.GetHashCode() + ((num << 6) + (num >> 2)));
        }

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public bool Equals(object obj, IEqualityComparer comp) => obj is UnifiedSchedule<TCalendar> other && doi.Equals(other.doi)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, doj, other.doj)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, dok, other.dok)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, _unifiedWbs, other._unifiedWbs);

        public bool Equals(UnifiedSchedule<TCalendar> obj) => Equals(obj, LanguagePrimitives.GenericEqualityERComparer);

        public override bool Equals(object obj) => Equals(obj as UnifiedSchedule<TCalendar>);
    }
}
