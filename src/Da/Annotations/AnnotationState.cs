using System.Collections.Generic;

namespace Da.Annotations
{
    /// <summary>
    /// The annotation pages and the page shown: index for the chart, and per timeline node (by its
    /// lsn) when it shows another page than the first.
    /// </summary>
    public sealed class AnnotationState
    {
        public AnnotationState(string key, string emptyText, Shared.AnnotationPage[] annotationByIndex, int index,
            Dictionary<int, int> pipIndexByLsn)
        {
            this.key = key;
            this.emptyText = emptyText;
            this.annotationByIndex = annotationByIndex;
            this.index = index;
            this.pipIndexByLsn = pipIndexByLsn;
        }

        public string key { get; }
        /// <summary>What is shown where a page has no annotation.</summary>
        public string emptyText { get; }
        public Shared.AnnotationPage[] annotationByIndex { get; }
        public int index { get; }
        public Dictionary<int, int> pipIndexByLsn { get; }
    }
}
