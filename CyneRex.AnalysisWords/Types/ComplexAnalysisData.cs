/*
 * Carries one analysis result: an answer string, an error count, the word it concerns and the part
 * indexes it covers, plus an Added flag that starts false. The part-lookup methods check
 * membership in that index list.
 */
namespace CyneRex.AnalysisWords.Types
{
    using System.Collections.Generic;
    using System.Linq;

    public class ComplexAnalysisData
    {
        #region Constructors

        public ComplexAnalysisData(string answer, int errorCount, string word, List<int> indexes)
        {
            this.Answer     = answer;
            this.ErrorCount = errorCount;
            this.Word       = word;
            this.Indexes    = indexes;
            this.Added      = false;
        }

        #endregion

        #region Properties

        public string Word { get; set; }
        public string Answer { get; set; }
        public int    ErrorCount { get; set; }
        public bool   Added { get; set; }

        public List<int> Indexes { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Formats as answer:errors:word[indexes], so a blank Answer with 2 errors gives
        /// "&lt;empty&gt;:2:cat[0;3]".
        /// </summary>
        public string ToString()
        {
            return string.Format("{0}:{1}:{2}[{3}]", string.IsNullOrWhiteSpace(this.Answer) ? "<empty>" : this.Answer, this.ErrorCount, this.Word, string.Join(";", this.Indexes));
        }

        /// <summary>
        /// True when every given index is in Indexes, so an empty argument list returns true; each
        /// lookup scans the list linearly.
        /// </summary>
        public bool ContainsParts(List<int> indexes)
        {
            return indexes.All(index => this.Indexes.Contains(index));
        }

        public bool ContainsPart(int index)
        {
            return this.Indexes.Contains(index);
        }

        #endregion
    }
}
