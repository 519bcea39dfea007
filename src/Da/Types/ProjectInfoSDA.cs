using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace Da.Types
{
    /// <summary>
    /// One snapshot of the dataset: its file (dmj) and data date (dmm), and the data date as an
    /// option (dmo), ValueNone until the file has been read.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class ProjectInfoSDA : IEquatable<ProjectInfoSDA>, IStructuralEquatable, IComparable<ProjectInfoSDA>, IComparable, IStructuralComparable
    {
        internal string dmj;
        internal DateTime dmm;
        internal FSharpValueOption<DateTime> dmo;

        public ProjectInfoSDA(string filePath, DateTime dataDate, FSharpValueOption<DateTime> knownDataDate)
        {
            dmj = filePath;
            dmm = dataDate;
            dmo = knownDataDate;
        }

        public int CompareTo(object obj, IComparer comp)
        {
            var other = (ProjectInfoSDA)obj;
            if (other == null)
                return 1;
            int c = string.CompareOrdinal(dmj, other.dmj);
            if (c != 0)
                return c;
            c = dmm.CompareTo(other.dmm);
            return c != 0 ? c : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, dmo, other.dmo);
        }

        public int CompareTo(object obj) => CompareTo(obj, LanguagePrimitives.GenericComparer);
        public int CompareTo(ProjectInfoSDA obj) => CompareTo(obj, LanguagePrimitives.GenericComparer);

        public int GetHashCode(IEqualityComparer comp)
        {
            int num = 0;
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, dmo) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (dmm.GetHashCode() + ((num << 6) + (num >> 2)));
            return -1640531527 + ((dmj == null ? 0 : dmj.GetHashCode()) + ((num << 6) + (num >> 2)));
        }

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public bool Equals(object obj, IEqualityComparer comp) => obj is ProjectInfoSDA other && string.Equals(dmj, other.dmj)
            && dmm.Equals(other.dmm) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, dmo, other.dmo);

        public bool Equals(ProjectInfoSDA obj) => obj != null && string.Equals(dmj, obj.dmj) && dmm.Equals(obj.dmm) && dmo.Equals(obj.dmo);

        public override bool Equals(object obj) => Equals(obj as ProjectInfoSDA);
    }
}
