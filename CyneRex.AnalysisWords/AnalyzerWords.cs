/*
 * Corrects words against a shared frequency thesaurus by fuzzy matching. AddToThesaurus and
 * AddLinesToThesaurus fill the thesaurus with word counts, and every Analysis overload reads it.
 * The single-word path scores each entry with FuzzySearch, keeps the smallest distance and picks
 * the most frequent word at that distance, falling back to the input when nothing matches. The
 * phrase path first cuts the text into words with GetWords. It then matches runs of one, two,
 * three and more consecutive words built by GetNewParts, keeps the runs with the lowest error and
 * joins their answers with the delimiter.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CyneRex.AnalysisWords.Types;
using CyneRex.AnalysisWords.AnalyzerWordsTypes;

namespace CyneRex.AnalysisWords
{
    public class AnalyzerWords
    {
        /// <summary>
        /// Word-to-count table read by every analysis; AddLinesToThesaurus replaces the whole
        /// object, so a reference taken earlier from the Thesaurus property then points at the old
        /// table.
        /// </summary>
        AnalyzerWordsTypes.Thesaurus thesaurus = null;
        public Thesaurus Thesaurus { get { return thesaurus; } }
        public AnalyzerWords()
        {
            this.thesaurus = new AnalyzerWordsTypes.Thesaurus();
        }
        public void SaveToFile(string path)
        {
            this.thesaurus.SaveToFile(path);
        }
        public void LoadFromFile(string path)
        {
            this.thesaurus.LoadFromFile(path);
        }
        public void LoadFromText(string text)
        {
            this.thesaurus.LoadFromText(text);
        }
        public void Clear()
        {
            this.thesaurus.Clear();
        }
        /// <summary>
        /// Counts each token in the text, splitting at whitespace, punctuation, symbols and digits.
        /// Case is kept, so "Hi" and "hi" become separate keys even though matching later compares
        /// in lower case. Example: "Hi, hi 2x" adds "Hi" and "hi" with 1 each and drops "x".
        /// </summary>
        public void AddToThesaurus(string text)
        {
            //add
            try
            {
                string[] subWords = FuzzySearch.Split(text, FuzzySearch.SeparatorsAndDigits);
                foreach (string s in subWords)
                {
                    // Single-character tokens are skipped, so letters left between digits or
                    // symbols never become keys.
                    if (s.Length > 1)
                    {
                        if (this.thesaurus.ContainsKey(s))
                        {
                            this.thesaurus[s] = this.thesaurus[s] + 1;
                        }
                        else
                        {
                            this.thesaurus.Add(s, 1);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The error is logged, not rethrown; counts added before the failure stay.
                Log.ErrorException("AnalyzerWords AddToThesaurus", e);
            }
        }
        /// <summary>
        /// Rebuilds the thesaurus from exactly these lines, each used whole as a key with no
        /// splitting or length filter, so entries absent from lines are dropped. The first
        /// occurrence of a line keeps its old count, or 1 if it is new, and each repeat adds 1.
        /// Example: old "cat"=5 with lines ["cat","cat","dog"] gives cat=6 and dog=1.
        /// </summary>
        public void AddLinesToThesaurus(string[] lines)
        {
            //add
            try
            {
                Thesaurus oldThesaurus = this.thesaurus;
                // Swapped before the loop so old counts stay readable from oldThesaurus while the new table
                // is filled; an exception midway leaves the partly built table in place.
                this.thesaurus = new Thesaurus();
                foreach (string s in lines)
                {
                    int frequency = 1;
                    // Seeding from the old count keeps a known word's weight instead of resetting
                    // it to 1.
                    if (oldThesaurus.ContainsKey(s))
                    {
                        frequency = oldThesaurus[s];
                    }
                    // Only the first occurrence copies the seed; later duplicates fall through to
                    // the increment.
                    if (!this.thesaurus.ContainsKey(s))
                    {
                        this.thesaurus.Add(s, frequency);
                        continue;
                    }
                    this.thesaurus[s] = this.thesaurus[s] + 1;
                }
            }
            catch (Exception e)
            {
                Log.ErrorException("AnalyzerWords AddLinesToThesaurus", e);
            }
        }
        public void Normalize()
        {
            thesaurus.Normalize();
        }
        #region Complex analysis
        /// <summary>
        /// Cuts a string into words by growing a character window and asking the thesaurus, after
        /// each character, how close the window is to a known word. A word is cut off, minus its
        /// last character, when matching stops improving: mainly when the window was an exact match
        /// and the next character makes it worse, or when no entry is alike any more and one more
        /// character would not help. Example with thesaurus {cat, dog}: "catdog" reaches distance 0
        /// at "cat" and "catd" is worse, so "cat" is emitted and the window restarts at "d", ending
        /// with ["cat","dog"].
        /// </summary>
        string[] GetWords(string words, string delimeter, bool parallel = true)
        {
            List<string> result = new List<string>();
            StringBuilder windowWord = new StringBuilder();
            // Thesaurus word the window is currently tracking (empty when none) and its distance,
            // with Int32.MaxValue meaning no tracked word.
            string currentWordInWindow = string.Empty;
            int lastDist = Int32.MaxValue;

            int idx = -1;
            foreach (char ch in words)
            {
                idx++;
                windowWord.Append(ch);

                int lComplexDist;
                // Method 0 uses IsAlike's automatic threshold, so an empty result means no entry
                // is within its threshold of the window.
                string lComplexWord = Analysis(windowWord.ToString(), 0, out lComplexDist, parallel);

                if (string.IsNullOrWhiteSpace(currentWordInWindow))
                {
                    // A match is adopted only if its distance is below the window length: "c" is 2
                    // edits from "cat", too far for a 1-character window, while "ca" at distance 1
                    // is accepted. A match that is too far is ignored and the window just keeps
                    // growing.
                    if (!(string.IsNullOrWhiteSpace(lComplexWord) || lComplexDist >= windowWord.Length))
                    {
                        currentWordInWindow = lComplexWord;
                        lastDist = lComplexDist;

                        continue;
                    }
                    else if (string.IsNullOrWhiteSpace(lComplexWord))
                    {
                        // With no alike entry, fall back to the raw distance over the whole
                        // thesaurus and accept the nearest word only if fewer than half the window
                        // differs; a 6-character window needs distance 2 or less.
                        lComplexWord = Analysis(windowWord.ToString(), int.MaxValue, out lComplexDist, parallel);
                        if (lComplexDist < (double)windowWord.Length * 0.5)
                        {
                            currentWordInWindow = lComplexWord;
                            lastDist = lComplexDist;
                        }
                    }
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(lComplexWord))
                    {
                        // Before cutting, look one character ahead. If the window plus the next
                        // character is no further from the thesaurus than the window alone,
                        // tracking is dropped and the window keeps growing instead of splitting.
                        if (idx + 1 < words.Length)
                        {
                            int dist;
                            Analysis(windowWord.ToString(), int.MaxValue, out dist, parallel);
                            int ldist;
                            Analysis(string.Format("{0}{1}", windowWord, words[idx + 1]), Int32.MaxValue, out ldist, parallel);
                            if (ldist <= dist)
                            {
                                currentWordInWindow = string.Empty;
                                lastDist = Int32.MaxValue;

                                continue;
                            }
                        }

                        // Emits the window without the character just appended, trimming the
                        // delimiter's first character from both ends, so delimeter must be
                        // non-empty. The window then restarts from the current character and is
                        // re-evaluated with the method 0 rule only.
                        result.Add(windowWord.ToString(0, windowWord.Length - 1).Trim(delimeter[0]));
                        currentWordInWindow = string.Empty;
                        lastDist = Int32.MaxValue;

                        windowWord.Clear();
                        windowWord.Append(ch);
                        
                        lComplexWord = Analysis(windowWord.ToString(), 0, out lComplexDist, parallel);
                        if (!(string.IsNullOrWhiteSpace(lComplexWord) || lComplexDist >= windowWord.Length))
                        {
                            currentWordInWindow = lComplexWord;
                            lastDist = lComplexDist;
                        }
                    }
                    else
                    {
                        // The same word got worse with this character: cut if the character is the
                        // delimiter or the previous window matched exactly, otherwise keep growing
                        // with the new distance.
                        if (lastDist < lComplexDist && currentWordInWindow == lComplexWord)
                        {
                            // Compared as strings, so a delimiter longer than one character never
                            // triggers this cut.
                            if (delimeter == ch.ToString())
                            {
                                result.Add(windowWord.ToString(0, windowWord.Length - 1).Trim(delimeter[0]));
                                currentWordInWindow = string.Empty;
                                lastDist = Int32.MaxValue;

                                windowWord.Clear();
                                windowWord.Append(ch);

                                lComplexWord = Analysis(windowWord.ToString(), 0, out lComplexDist, parallel);
                                if (!(string.IsNullOrWhiteSpace(lComplexWord) || lComplexDist >= windowWord.Length))
                                {
                                    currentWordInWindow = lComplexWord;
                                    lastDist = lComplexDist;
                                }
                            }
                            else if (lastDist == 0)
                            {
                                // Previous window was an exact match ("cat" at 0 before "catd" at
                                // 1), so that exact word is emitted.
                                result.Add(windowWord.ToString(0, windowWord.Length - 1).Trim(delimeter[0]));
                                currentWordInWindow = string.Empty;
                                lastDist = Int32.MaxValue;

                                windowWord.Clear();
                                windowWord.Append(ch);

                                lComplexWord = Analysis(windowWord.ToString(), 0, out lComplexDist, parallel);
                                if (!(string.IsNullOrWhiteSpace(lComplexWord) || lComplexDist >= windowWord.Length))
                                {
                                    currentWordInWindow = lComplexWord;
                                    lastDist = lComplexDist;
                                }
                            }
                            else
                            {
                                // The word got worse but was never exact; keep the window growing
                                // on the new distance.
                                currentWordInWindow = lComplexWord;
                                lastDist = lComplexDist;
                            }
                        }
                        else
                        {
                            // A different best word, or an equal or better distance: a window that
                            // was an exact match is closed as soon as another character still
                            // yields a match.
                            if (lastDist == 0)
                            {
                                result.Add(windowWord.ToString(0, windowWord.Length - 1).Trim(delimeter[0]));
                                currentWordInWindow = string.Empty;
                                lastDist = Int32.MaxValue;

                                windowWord.Clear();
                                windowWord.Append(ch);

                                lComplexWord = Analysis(windowWord.ToString(), 0, out lComplexDist, parallel);
                                if (!(string.IsNullOrWhiteSpace(lComplexWord) || lComplexDist >= windowWord.Length))
                                {
                                    currentWordInWindow = lComplexWord;
                                    lastDist = lComplexDist;
                                }
                            }
                            else
                            {
                                currentWordInWindow = lComplexWord;
                                lastDist = lComplexDist;
                            }
                        }
                    }
                }
            }

            // Flushes the remaining window: a leftover single character is kept only if it exactly
            // matches an entry under method 0, while longer leftovers are kept even when
            // unmatched.
            if (!string.IsNullOrWhiteSpace(windowWord.ToString()))
            {
                string lastW = windowWord.ToString().Trim(delimeter[0]);
                if (lastW.Length == 1)
                {
                    int dist;
                    Analysis(lastW, 0, out dist, parallel);
                    if (dist == 0)
                    {
                        result.Add(lastW);
                    }                    
                }
                else
                {
                    result.Add(lastW);
                }
            }

            return result.ToArray();
        }
        /// <summary>
        /// Builds each run of index+1 consecutive words, joined by the delimiter, together with the
        /// word positions it covers. Index 0 or below gives each word alone. For [a,b,c] with index
        /// 1 it gives "a b" {0,1} and "b c" {1,2}. An index at or above the word count gives an
        /// empty list, which ends the level loop in the phrase Analysis.
        /// </summary>
        List<PartsData> GetNewParts(string[] words, int index, string delimeter)
        {
            List<PartsData> result = new List<PartsData>();
            try
            {
                if (index > 0)
                {
                    if (index < words.Length)
                    {
                        Queue<KeyValuePair<int, string>> _queueWords = new Queue<KeyValuePair<int, string>>();

                        for (int i = 0; i < words.Length; i++)
                        {
                            _queueWords.Enqueue(new KeyValuePair<int, string>(i, words[i]));
                        }

                        while (_queueWords.Count != 0)
                        {
                            StringBuilder sb = new StringBuilder();
                            List<int> parts = new List<int>();
                            // Each pass copies the queue and reads up to index+1 items from its
                            // front, so the run starts at the current front; removing the front
                            // afterwards slides the start by one word.
                            Queue<KeyValuePair<int, string>> _tempSet = new Queue<KeyValuePair<int, string>>(_queueWords);

                            // A run that reaches the end of the words before index+1 items is
                            // discarded rather than returned short.
                            for (int i = 0; i <= index; i++)
                            {
                                if (_tempSet.Count > 0)
                                {
                                    if (string.IsNullOrWhiteSpace(sb.ToString()))
                                    {
                                        var _tempPair = _tempSet.Dequeue();

                                        sb.Append(_tempPair.Value);
                                        parts.Add(_tempPair.Key);
                                    }
                                    else
                                    {
                                        var _tempPair = _tempSet.Dequeue();

                                        sb.AppendFormat("{0}{1}", delimeter, _tempPair.Value);
                                        parts.Add(_tempPair.Key);
                                    }
                                }
                                else
                                {
                                    sb.Clear();
                                    parts.Clear();
                                    break;
                                }
                            }

                            if (!string.IsNullOrWhiteSpace(sb.ToString()))
                            {
                                result.Add(new PartsData(sb.ToString(), parts));
                            }

                            _queueWords.Dequeue();
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < words.Length; i++)
                    {
                        result.Add(new PartsData(words[i], new List<int>() { i }));
                    }
                }
            }
            catch (Exception e)
            {
                // The error is logged and the runs built so far are returned.
                Log.ErrorException("AnalyzerWords GetNewParts", e);
            }

            return result;
        }
        /// <summary>
        /// Finds the thesaurus word closest to word. method selects the test: 0 or Int32.MinValue
        /// use IsAlike's automatic threshold, Int32.MaxValue takes the raw Distance so every entry
        /// qualifies, and any other value is passed as IsAlike's threshold, where a negative one
        /// also means automatic. errorCount gets the smallest distance found. The result is the
        /// most frequent word at that distance, or empty with errorCount Int32.MaxValue if the
        /// thesaurus is empty or nothing qualifies.
        /// </summary>
        string Analysis(string word, int method, out int errorCount, bool parallel = true)
        {
            string answer = string.Empty;
            errorCount = Int32.MaxValue;
            object locker = new object();

            if (thesaurus.Count > 0)
            {
                try
                {
                    // Keyed by distance; each list holds every qualifying entry at that distance.
                    ConcurrentDictionary<int, List<WordDescriptor>> results = new ConcurrentDictionary<int, List<WordDescriptor>>();

                    if (parallel)
                    {
                        ParallelOptions po = new ParallelOptions();
                        po.MaxDegreeOfParallelism = Environment.ProcessorCount;
                        Parallel.ForEach(thesaurus, po, pair =>
                        {
                            int lDist;
                            bool lIsAlike = true;
                            switch (method)
                            {
                                case Int32.MinValue:
                                case 0:
                                    lIsAlike = FuzzySearch.IsAlike(pair.Key, word, out lDist);
                                    break;
                                case Int32.MaxValue:
                                    lDist = FuzzySearch.Distance(pair.Key, word);
                                    break;
                                default:
                                    lIsAlike = FuzzySearch.IsAlike(pair.Key, word, out lDist, method);
                                    break;
                            }                              

                            if (lIsAlike)
                            {
                                // The lock makes the check-then-add and the List.Add atomic, since
                                // List<T> does not support concurrent writes even when stored in a
                                // ConcurrentDictionary.
                                lock (locker)
                                {
                                    if (results.ContainsKey(lDist))
                                    {
                                        results[lDist].Add(new WordDescriptor(pair.Key, pair.Value));
                                    }
                                    else
                                    {
                                        results.GetOrAdd(lDist, new List<WordDescriptor>() { new WordDescriptor(pair.Key, pair.Value) });
                                    }
                                }
                            }
                        });
                    }
                    else
                    {
                        // Same scoring as the parallel branch, without locking.
                        foreach (KeyValuePair<string, int> pair in thesaurus)
                        {
                            int lDist;
                            bool lIsAlike = true;
                            switch (method)
                            {
                                case Int32.MinValue:
                                case 0:
                                    lIsAlike = FuzzySearch.IsAlike(pair.Key, word, out lDist);
                                    break;
                                case Int32.MaxValue:
                                    lDist = FuzzySearch.Distance(pair.Key, word);
                                    break;
                                default:
                                    lIsAlike = FuzzySearch.IsAlike(pair.Key, word, out lDist, method);
                                    break;
                            }

                            if (lIsAlike)
                            {
                                if (results.ContainsKey(lDist))
                                {
                                    results[lDist].Add(new WordDescriptor(pair.Key, pair.Value));
                                }
                                else
                                {
                                    results.GetOrAdd(lDist, new List<WordDescriptor>() { new WordDescriptor(pair.Key, pair.Value) });
                                }
                            }
                        }
                    }

                    if (results.Count > 0)
                    {
                        // The appended Int32.MaxValue only guards Min against an empty sequence;
                        // results is non-empty here.
                        int min = results.Select(pair => pair.Key).Concat(new int[] { Int32.MaxValue }).Min();
                        errorCount = min;
                        int bestFrequency = 0;
                        // Ties on frequency keep the first word seen, and in the parallel path
                        // list order follows thread timing, so a tie can resolve differently
                        // between runs. Entries with frequency 0 or below are never chosen, which
                        // leaves the answer empty while errorCount is still set.
                        foreach (WordDescriptor wd in results[min])
                        {
                            if (wd != null && wd.Frequency > bestFrequency)
                            {
                                bestFrequency = wd.Frequency;
                                answer = wd.Word;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Errors are logged, not thrown; the outputs keep whatever was set before the
                    // failure.
                    Log.ErrorException("AnalyzerWords Analysis", e);
                }
            }

            return answer;
        }
        /// <summary>
        /// Routes to phrase analysis when complexAnalysis is true, otherwise to single-word
        /// correction, which returns the input when nothing matches.
        /// </summary>
        public string Analysis(string word, bool complexAnalysis, string delimeter, int method, bool parallel = true)
        {
            if (complexAnalysis)
            {
                return Analysis(word, delimeter, method, parallel);
            }
            else
            {
                return Analysis(word, method, parallel);
            }            
        }
        /// <summary>
        /// Returns the best match, or the word itself when the match is empty or whitespace.
        /// </summary>
        public string Analysis(string word, int method, bool parallel = true)
        {
            int error;
            string answer = Analysis(word, method, out error, parallel);
            if (!string.IsNullOrWhiteSpace(answer))
            {
                return answer;
            }
            else
            {
                return word;
            }
        }
        /// <summary>
        /// Corrects a phrase as a whole. It segments the text with GetWords, then matches every run
        /// of consecutive words at every length and filters the matches by error. Each word
        /// position is then filled from the first surviving match covering it, or keeps its
        /// segmented word. Example with {cat, dog}: "catdog" segments to ["cat","dog"], "cat dog"
        /// has no match, and the singles give "cat dog".
        /// </summary>
        public string Analysis(string words, string delimeter, int method, bool parallel = true)
        {
            string answer = words;
            if (thesaurus.Count > 0)
            {
                try
                {
                    // Segmentation also consults the thesaurus, so text without delimiters can
                    // still be split into words.
                    string[] _words = GetWords(words, delimeter, parallel);

                    Queue<ComplexAnalysisData> results = new Queue<ComplexAnalysisData>();
                    // Level k tries runs of k+1 words; the loop ends when GetNewParts returns
                    // nothing, which happens once level reaches the word count or when there are
                    // no words.
                    int level = -1;
                    while (true)
                    {
                        level++;
                        List<PartsData> newParts = GetNewParts(_words, level, delimeter);
                        if (newParts.Count == 0) break;

                        foreach (PartsData pData in newParts)
                        {
                            int error;
                            // Each run, delimiter included, is matched as one string with the
                            // caller's method.
                            string txtWord = Analysis(pData.Text, method, out error, parallel);
                            if (!string.IsNullOrWhiteSpace(txtWord))
                            {
                                results.Enqueue(new ComplexAnalysisData(txtWord, error, pData.Text, pData.Indexes));
                            }
                        }
                    }

                    List<ComplexAnalysisData> listResults = new List<ComplexAnalysisData>();
                    while (results.Count > 0)
                    {
                        ComplexAnalysisData item = results.Dequeue();
                        // An entry is dropped if any entry still queued after it satisfies
                        // ContainsParts for its indexes with a strictly smaller error. Entries
                        // already dequeued are not compared again, so queue order, shorter runs
                        // first, matters.
                        bool skip = results.Any(data => data.ContainsParts(item.Indexes) && item.ErrorCount > data.ErrorCount);

                        if (!skip)
                        {
                            listResults.Add(item);
                        }
                    }

                    List<string> result = new List<string>();
                    // Rebuild in word order; the first kept entry covering a position decides it.
                    for (int i = 0; i < _words.Length; i++)
                    {
                        bool added = false;
                        foreach (ComplexAnalysisData item in listResults)
                        {
                            if (item.ContainsPart(i))
                            {
                                if (!item.Added)
                                {
                                    // An entry whose Word is one character with error count 1
                                    // suppresses this position: nothing is output for it.
                                    if (item.Word.Length == 1 && item.ErrorCount == 1)
                                    {
                                        added = true;
                                        break;
                                    }

                                    // An entry's answer is written once, at its first covered
                                    // position; Added makes later positions it covers contribute
                                    // nothing.
                                    result.Add(item.Answer);
                                    item.Added = true;
                                }

                                added = true;
                                break;
                            }
                        }

                        // No kept entry covers this position, so the segmented word stays as it
                        // is.
                        if (!added)
                        {
                            result.Add(_words[i]);
                        }
                    }

                    // Pieces are joined with the delimiter, so text with no matches comes back
                    // segmented rather than as given.
                    answer = string.Join(delimeter, result);
                }

                catch (Exception e)
                {
                    // On failure the original text is returned, since answer is only replaced at
                    // the join.
                    Log.ErrorException("AnalyzerWords Analysis", e);
                }
            }

            return answer;
        }
        #endregion
        
        /// <summary>
        /// NLog logger shared by all instances and used by every catch block here.
        /// </summary>
        static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();
    }
}
