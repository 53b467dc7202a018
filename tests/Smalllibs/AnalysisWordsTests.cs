/*
 * Checks the word analyzer and the synonymizer on small inputs with known results. AnalyzerWords
 * keeps a thesaurus of word counts, fed by free text, by lines or by tab-separated word and count
 * lines, and uses it to correct a word or split words that run together. SynonymizerWords maps a
 * word, after stripping listed prefixes, back to its key.
 */
using System;
using System.IO;
using System.Linq;
using CyneRex.AnalysisWords;
using Xunit;

namespace Tests.Smalllibs
{
    public class AnalysisWordsTests
    {
        private static AnalyzerWords Build(string text)
        {
            var analyzer = new AnalyzerWords();
            analyzer.AddToThesaurus(text);
            return analyzer;
        }

        [Fact]
        public void CorrectsWordAndSplitsRunTogetherWords()
        {
            var analyzer = Build("hello world, hello there. the world is big");
            Assert.Equal("hello", analyzer.Analysis("helo", 0));
            Assert.Equal("hello world", analyzer.Analysis("helloworld", " ", 0));

            var withLetter = new AnalyzerWords();
            // Lines of word, tab and count load the thesaurus directly, so the single letter a is
            // known even though text input skips one-letter tokens.
            withLetter.LoadFromText("hello\t3\na\t2");
            Assert.Equal("hello a", withLetter.Analysis("hello a", " ", 0));
        }

        [Fact]
        public void TextIsSplitOnPunctuationAndDigitsAndShortTokensAreSkipped()
        {
            var analyzer = Build("abc12def, abc x");
            // Digits and punctuation split abc12def into abc and def; abc appears twice in all,
            // and the one-letter x is dropped.
            Assert.Equal(2, analyzer.Thesaurus["abc"]);
            Assert.Equal(1, analyzer.Thesaurus["def"]);
            Assert.False(analyzer.Thesaurus.ContainsKey("x"));
            Assert.Equal(2, analyzer.Thesaurus.Count);
        }

        [Fact]
        public void LinesRebuildTheThesaurusKeepingOldCounts()
        {
            var analyzer = Build("alpha alpha alpha beta");
            // After rebuilding from lines, alpha keeps its old count of 3 rather than 1, gamma
            // counts its two lines, and beta, absent from the lines, is gone.
            analyzer.AddLinesToThesaurus(new[] { "alpha", "gamma", "gamma" });
            Assert.Equal(3, analyzer.Thesaurus["alpha"]);
            Assert.Equal(2, analyzer.Thesaurus["gamma"]);
            Assert.False(analyzer.Thesaurus.ContainsKey("beta"));
        }

        [Fact]
        public void SaveWritesTabSeparatedLinesMostFrequentFirstAndLoadReadsThemBack()
        {
            var analyzer = Build("one two two three three three");
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            try
            {
                analyzer.SaveToFile(path);
                // SaveToFile appends .Thsr to the given path and writes nothing at the path
                // itself.
                Assert.False(File.Exists(path));
                // Lines are ordered by count, highest first, joined by newlines with none after
                // the last.
                Assert.Equal("three\t3\ntwo\t2\none\t1", File.ReadAllText(path + ".Thsr"));

                var loaded = new AnalyzerWords();
                loaded.LoadFromFile(path + ".Thsr");
                Assert.Equal(new[] { "one", "three", "two" }, loaded.Thesaurus.Keys.OrderBy(k => k));
                Assert.Equal(3, loaded.Thesaurus["three"]);
            }
            finally
            {
                File.Delete(path + ".Thsr");
            }
        }

        [Fact]
        public void NormalizeRescalesCountsTo0Through1000()
        {
            var analyzer = new AnalyzerWords();
            analyzer.LoadFromText("low\t1\nmid\t6\nhigh\t11");
            analyzer.Normalize();
            Assert.Equal(0, analyzer.Thesaurus["low"]);
            // Counts map linearly from the lowest to the highest onto 0 to 1000: with 1, 6 and 11,
            // mid becomes (6 - 1) / (11 - 1) * 1000 = 500.
            Assert.Equal(500, analyzer.Thesaurus["mid"]);
            Assert.Equal(1000, analyzer.Thesaurus["high"]);
        }

        [Fact]
        public void SynonymizerStripsPrefixesAndFindsTheKey()
        {
            var synonymizer = new SynonymizerWords();
            // Entries end with a semicolon and the key stands before the colon; the line break
            // inside the boat entry still leaves vessel as its synonym, and the bracketed entry
            // lists prefixes rather than a key, so Count is 2.
            synonymizer.LoadFromText("car: auto, automobile; Boat: ship\n vessel; [prefix]: [super],[mega];");
            Assert.Equal(2, synonymizer.Count);
            // SuperAuto. is lower-cased, loses the super prefix and the full stop, and matches
            // auto under car; keys come back lower-cased, as Boat becomes boat.
            Assert.Equal("car", synonymizer.Synonymize("SuperAuto."));
            Assert.Equal("boat", synonymizer.Synonymize("megavessel"));
            Assert.Equal(string.Empty, synonymizer.Synonymize("plane"));
        }
    }
}
