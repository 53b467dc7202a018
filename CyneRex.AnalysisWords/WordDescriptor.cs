/*
 * Holds a thesaurus word with its frequency; the private AnalyzerWords.Analysis builds these to
 * pick the most frequent closest match.
 */
namespace CyneRex.AnalysisWords
{
    class WordDescriptor
    {
        public string Word { get; set; }
        public int Frequency { get; set; }

        public WordDescriptor()
        {
            this.Word = string.Empty;
            this.Frequency = 0;
        }

        public WordDescriptor(string word, int frequency)
        {
            this.Word = word;
            this.Frequency = frequency;
        }
    }
}
