/*
 * Saves and loads a word-to-count map as text, rescales its counts, and writes them out sorted by
 * count. SaveToFile and LoadFromFile pass through SerializeToText and LoadFromText. Each public
 * step catches its own exceptions and logs them through the shared logger, so callers get no
 * failure signal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;


namespace CyneRex.AnalysisWords.AnalyzerWordsTypes
{
    /// <summary>
    /// Word to frequency map stored as tab-separated lines.
    /// </summary>
    public partial class Thesaurus
    {
        #region Save and Load
        public void SaveToFile(string path)
        {
            try
            {
                // The suffix check is case-sensitive, so "words.thsr" becomes "words.thsr.Thsr".
                // LoadFromFile adds no suffix, so its caller must pass the full name.
                if (!path.EndsWith(".Thsr"))
                {
                    path += ".Thsr";
                }
                FileMgr.WriteToFile(path, this.SerializeToText());
            }
            catch (Exception e)
            {
                Log.ErrorException("Thesaurus SaveToFile", e);
            }
        }
        public void LoadFromFile(string path)
        {
            try
            {
                // A missing file leaves the current contents as they are, because Clear runs only
                // inside LoadFromText.
                if (File.Exists(path))
                {
                    this.LoadFromText(File.ReadAllText(path));
                }
            }
            catch (Exception e)
            {
                Log.ErrorException("Thesaurus LoadFromFile", e);
            }
        }
        #endregion

        /// <summary>
        /// Rescales frequencies to 0..1000 relative to min and max, where min is never above 1.
        /// Values 1 and 11 become 0 and 1000. When every value equals min, the range is 0 and every value
        /// becomes 0.
        /// </summary>
        public void Normalize()
        {
            try
            {
                int min = 1;
                int max = Int32.MinValue;
                object locker = new object();

                ParallelOptions po = new ParallelOptions();
                po.MaxDegreeOfParallelism = Environment.ProcessorCount;
                // Several threads read and write min and max, so each compare-and-update pair runs
                // under locker.
                Parallel.ForEach(this, po, pair =>
                {
                    lock (locker)
                    {
                        if (pair.Value > max)
                        {
                            max = pair.Value;
                        }
                        if (pair.Value < min)
                        {
                            min = pair.Value;
                        }
                    }
                });

                double range = max - min;
                // Scaled values go into a separate dictionary because this instance cannot be
                // changed while Parallel.ForEach is enumerating it.
                Dictionary<string, int> keyValues = new Dictionary<string, int>();

                Parallel.ForEach(this, po, pair =>
                {
                    // With min 1 and max 11, a count of 6 gives (6 - 1) / 10 * 1000 = 500. The
                    // cast truncates, so 6.66 becomes 6. On an empty map this pass has no entries,
                    // so nothing changes.
                    double scaled = range == 0 ? 0 : (((double)pair.Value - min) / range) * 1000.0;
                    lock (locker)
                    {
                        keyValues.Add(pair.Key, (int)scaled);
                    }
                });

                // Clear and each Add take the lock separately, so another thread can see a partly
                // refilled map here.
                this.Clear();
                foreach (KeyValuePair<string, int> pair in keyValues)
                {
                    this.Add(pair.Key, pair.Value);
                }
            }
            catch (Exception e)
            {
                Log.ErrorException("Thesaurus Normalize", e);
            }
        }
        
        #region Helpers
        /// <summary>
        /// Replaces the contents. Duplicate words keep the first count; a line without a tab or
        /// number throws, and entries before it remain.
        /// </summary>
        internal void LoadFromText(string text)
        {
            try
            {
                this.Clear();

                // Only '\n' splits lines. A '\r' left at the end of a count is still accepted,
                // because Int32.Parse's default style allows trailing white space. An empty text
                // or a trailing newline gives a line with no tab, which throws at kwords[1].
                string[] pairs = text.Split('\n');
                foreach (string p in pairs)
                { 
                    string[] kwords = p.Split('\t');
                    if (!this.ContainsKey(kwords[0]))
                    {
                        this.Add(kwords[0], Int32.Parse(kwords[1]));
                    }
                }
            }
            catch (Exception e)
            {
                Log.ErrorException("Thesaurus LoadFromText", e);
            }
        }
        /// <summary>
        /// Writes the most frequent words first, one "word&lt;TAB&gt;count" per line, so
        /// LoadFromText can read it back.
        /// </summary>
        public string SerializeToText()
        {
            string result = string.Empty;
            try
            {
                var orderedCollection = from w in this orderby w.Value descending select w;
                foreach (KeyValuePair<string, int> pair in orderedCollection)
                {
                    // The first entry is written without a leading newline. An empty map returns
                    // an empty string, and LoadFromText logs a failure when it reads that string
                    // back.
                    if (string.IsNullOrWhiteSpace(result))
                    {
                        result = string.Format("{0}\t{1}", pair.Key, pair.Value);
                    }
                    else
                    {
                        result += string.Format("\n{0}\t{1}", pair.Key, pair.Value);
                    }
                }
            }
            catch (Exception e)
            {
                Log.ErrorException("Thesaurus SerializeToText", e);                    
            }

            return result;
        }
        #endregion
        static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();
    }
}
