/*
 * An F# record of one dataset snapshot, with structural equality, hashing and ordering over
 * filePath, dataDate and knownDataDate. Two snapshots are equal only when all three fields agree,
 * including whether knownDataDate has a value.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace Da.Types
{
    /// <summary>
    /// One snapshot of the dataset: its file (filePath) and data date (dataDate), and the data date as an
    /// option (knownDataDate), ValueNone until the file has been read.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class ProjectInfoSDA : IEquatable<ProjectInfoSDA>, IStructuralEquatable, IComparable<ProjectInfoSDA>, IComparable, IStructuralComparable
    {
        internal string filePath;
        internal DateTime dataDate;
        internal FSharpValueOption<DateTime> knownDataDate;

        public ProjectInfoSDA(string filePath, DateTime dataDate, FSharpValueOption<DateTime> knownDataDate)
        {
            this.filePath = filePath;
            this.dataDate = dataDate;
            this.knownDataDate = knownDataDate;
        }

        public int CompareTo(object obj, IComparer comp)
        {
            // The cast throws InvalidCastException when obj is some other type; only null gets the
            // early result of 1.
            var other = (ProjectInfoSDA)obj;
            if (other == null)
                return 1;
            // Ordering is by ordinal path first, then data date, then knownDataDate; for example,
            // two snapshots of the same file sort by dataDate.
            int c = string.CompareOrdinal(filePath, other.filePath);
            if (c != 0)
                return c;
            c = dataDate.CompareTo(other.dataDate);
            return c != 0 ? c : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, knownDataDate, other.knownDataDate);
        }

        public int CompareTo(object obj) => CompareTo(obj, LanguagePrimitives.GenericComparer);
        public int CompareTo(ProjectInfoSDA obj) => CompareTo(obj, LanguagePrimitives.GenericComparer);

        public int GetHashCode(IEqualityComparer comp)
        {
            int num = 0;
            // Fields are folded in reverse order with the shift-and-add mix: starting from 0, the
            // first step gives -1640531527 plus the option's hash. That result then feeds the
            // dataDate and filePath steps.
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, knownDataDate) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (dataDate.GetHashCode() + ((num << 6) + (num >> 2)));
            return -1640531527 + ((filePath == null ? 0 : filePath.GetHashCode()) + ((num << 6) + (num >> 2)));
        }

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// string.Equals compares paths ordinally and case-sensitively, matching the ordinal order
        /// used by CompareTo.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp) => obj is ProjectInfoSDA other && string.Equals(filePath, other.filePath)
            && dataDate.Equals(other.dataDate) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, knownDataDate, other.knownDataDate);

        /// <summary>
        /// Unlike the comparer overload, the option here is compared through its own Equals.
        /// </summary>
        public bool Equals(ProjectInfoSDA obj) => obj != null && string.Equals(filePath, obj.filePath) && dataDate.Equals(obj.dataDate) && knownDataDate.Equals(obj.knownDataDate);

        public override bool Equals(object obj) => Equals(obj as ProjectInfoSDA);
    }
}
