/*
 * Provides the token splitter and the edit-distance tests behind thesaurus matching. Split cuts
 * text at single separator characters. Distance computes a Levenshtein distance, lowercased by
 * default, using one row of costs. IsAlike wraps it with a length pre-check and a threshold that
 * grows with the first word's length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CyneRex.AnalysisWords.AnalyzerWordsTypes
{
    class FuzzySearch
    {
        /// <summary>
        /// Token boundary characters; Split uses only the first character of each entry.
        /// </summary>
        public static readonly string[] Separators = new string[]
        {
            " ",
            ",",
            ".",
            ":",
            ";",
            "!",
            "?",
            "\t",
            "-",
            "\\",
            "/",
            "*",
            "+",
            "=",
            "_",
            "(",
            ")",
            "[",
            "]",
            "<",
            ">",
            "\r",
            "\n",
            "'",
            "\"",
            "@",
            "#",
            "№",
            "~",
            "$",
            "^",
            "%",
            "&"
        };
        /// <summary>
        /// Separators plus the ten ASCII digits, so numbers also break tokens; AddToThesaurus
        /// splits with this set.
        /// </summary>
        public static readonly string[] SeparatorsAndDigits = new string[]
        {
            " ",
            ",",
            ".",
            ":",
            ";",
            "!",
            "?",
            "\t",
            "-",
            "\\",
            "/",
            "*",
            "+",
            "=",
            "_",
            "(",
            ")",
            "[",
            "]",
            "<",
            ">",
            "\r",
            "\n",
            "'",
            "\"",
            "@",
            "#",
            "№",
            "~",
            "$",
            "^",
            "%",
            "&",
            "0",
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9",
        };
        #region
        
        /// <summary>
        /// Returns the runs of non-separator characters in order, dropping empty runs: "a,,b" gives
        /// ["a","b"], and text made only of separators gives an empty array. Each separator must be
        /// non-empty, since its first character is read.
        /// </summary>
        public static string[] Split(string text, string[] sep)
        {
            List<string> result = new List<string>();
            StringBuilder sb = new StringBuilder();

            SortedList<Char, Char> sepMap = new SortedList<Char, Char>();
            lock (sepMap)
            {
                if (sepMap.Count == 0)
                {
                    foreach (string s in sep)
                    {
                        if (!sepMap.ContainsKey(s[0]))
                        {
                            sepMap.Add(s[0], s[0]);
                        }
                    }
                }
            }

            foreach (Char ch in text)
            {
                if (sepMap.ContainsKey(ch))
                {
                    string token = sb.ToString();
                    sb.Clear();

                    if (!String.IsNullOrEmpty(token))
                    {
                        result.Add(token);
                    }
                }
                else
                {
                    sb.Append(ch);
                }
            }

            string total = sb.ToString();
            if (!String.IsNullOrEmpty(total))
            {
                result.Add(total);
            }

            return result.ToArray();
        }
        #endregion

        #region Weights    

        private static int ZeroIfEqual(char ch1, char ch2)
        {
            return (ch1 == ch2) ? 0 : Change;
        }

        private static int SmallestOf(int x, int y, int z)
        {
            return (x < y) ? Math.Min(x, z) : Math.Min(y, z);
        }
        
        /// <summary>
        /// Unit costs for insertion, deletion and substitution; IsAlike thresholds are counted in
        /// these same units, so changing a cost changes which words count as alike.
        /// </summary>
        private const int Addition = 1;
        
        private const int Deletion = 1;

        private const int Change = 1;
        #endregion
        #region Distance and IsAlike


        /// <summary>        
        /// Calculates the approximate distance between two words
        /// </summary>
        public static int Distance(string str1, string str2, bool inLower = true)
        {
            //to lower if inLower == true
            string str1L = inLower ? str1.ToLower() : str1;
            string str2L = inLower ? str2.ToLower() : str2;

            int i;
            int maxLength = Math.Max(str1L.Length, str2L.Length);
            // One row, sized to the longer word, starts as 0,1,2,…, the cost of building each
            // prefix of str2 from nothing.
            int[] row = new int[maxLength + 1];
            int D = 0;

            for (i = 1; i <= maxLength; ++i)            	
                row[i] = row[i - 1] + Addition;

            // For each character of str1, C carries the cell to the left, starting at i. Each new
            // cell is the cheapest of match-or-substitute, delete or insert, and row[B-1] is
            // overwritten only after its use as the diagonal.
            for (int A = 0, C = i = 1; i <= str1L.Length; ++i)
            {
                C = ++A;

                for (int B = 1; B <= str2L.Length; ++B)
                {
                    D = SmallestOf(
                        row[B - 1] + ZeroIfEqual(str1L[i - 1], str2L[B - 1]),
                        C + Deletion,
                        row[B] + Addition
                        );

                    row[B - 1] = C;
                    C = D;
                }

                row[str2L.Length] = D;
            }

            // D is the last cell computed, the full distance; "kitten" and "sitting" give 3.
            return D;
        }
        
        /// <summary>
        /// Returns true if there is words is similar
        /// </summary>
        /// <param name="threshold">
        ///     -1 auto select (1+(strlen+2)/4)
        ///     otherwise the greatest distance still considered alike
        /// </param>
        public static bool IsAlike(string str1, string str2, out int distance, int threshold = -1, bool inLower = true)
        {
            // Distance reported when the length check rules the pair out.
            distance = int.MaxValue - 1;
            int lenStr1 = str1.Length;
            int lenStr2 = str2.Length;
            
            // The automatic threshold depends only on str1's length: 3 characters give 1+5/4 = 2,
            // and 8 give 1+10/4 = 3.
            if (threshold < 0)
            {
                //auto select
                threshold = 1 + (lenStr1 + 2) / 4;
            }

            // The length difference is a lower bound on the edit distance, so pairs further apart
            // than the threshold skip the Distance call.
            if (Math.Abs(lenStr1 - lenStr2) <= threshold)
            {
                distance = Distance(str1, str2, inLower);
                if (distance <= threshold)
                {
                    return true;
                }
            }


            return false;
        }
        #endregion
    }
}
