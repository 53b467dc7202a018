/*
 * Pairs a text fragment with the integer indexes it relates to; a mutable holder with no logic of
 * its own.
 */
namespace CyneRex.AnalysisWords.Types
{
    using System.Collections.Generic;

    public class PartsData
    {
        #region Constructors

        public PartsData(string text, List<int> indexes)
        {
            this.Text    = text;
            this.Indexes = indexes;
        }

        #endregion

        #region Properties

        public string Text { get; set; }

        public List<int> Indexes { get; set; }

        #endregion
    }
}
