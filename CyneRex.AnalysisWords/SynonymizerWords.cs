/*
 * Maps a word to a canonical key through a synonym list loaded from text. LoadFromText fills a
 * key-to-variants table and a list of strings to strip. Synonymize strips those strings, cleans
 * the word, finds the first key whose variants contain it and returns that key, or an empty
 * string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CyneRex.AnalysisWords
{
    public class SynonymizerWords
    {
        public int Count
        {
            get
            {
                return this.data.Count;
            }
        }
        /// <summary>
        /// Key to its variants, all trimmed and lowercased; Count reports the number of keys only.
        /// </summary>
        readonly Dictionary<string, List<string>> data;
        readonly List<string> prefixs;
        public SynonymizerWords()
        {
            this.data = new Dictionary<string, List<string>>();
            this.prefixs = new List<string>();
        }
        public void LoadFromText(string text)
        {
            try
            {
                // Both tables are cleared first, so a failure midway leaves only the entries read
                // so far.
                this.data.Clear();
                this.prefixs.Clear();

                // Entries are separated by ";", each as "key: v1, v2" with variants split at
                // commas, tabs or line breaks; the key "[prefix]" instead lists bracketed strings
                // such as "[un],[re]". Entries that do not split into exactly two non-empty parts
                // at ":" are ignored, and a repeated key appends to its list.
                string[] pairs = text.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);   //разделяем на пары
                foreach (string p in pairs)
                {
                    string[] kwords = p.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);   //делим на значения
                    if (kwords.Length == 2)
                    {
                        string key = kwords[0].Trim().ToLower();

                        if (key != "[prefix]")
                        {
                            if (!this.data.ContainsKey(key))
                            {
                                this.data.Add(key, new List<string>());
                            }
                            string[] subWords = kwords[kwords.Length - 1].Split(new string[] { "\t", "\r\n", "\n", "\r", "," }, StringSplitOptions.RemoveEmptyEntries);
                            foreach (string w in subWords)
                            {
                                this.data[key].Add(w.Trim().ToLower());
                            }
                        }
                        else
                        {
                            string[] subWords = kwords[kwords.Length - 1].Split(new string[] { "[", "],", "]" }, StringSplitOptions.RemoveEmptyEntries);
                            foreach (string w in subWords)
                            {
                                if (!string.IsNullOrWhiteSpace(w))
                                {
                                    this.prefixs.Add(w.Trim().ToLower());
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.ErrorException("SynonymizerWords LoadFromText", e);
            }
        }
        public void LoadFromFile(string path)
        {
            // A missing file leaves the current tables untouched.
            if (File.Exists(path))
            {
                LoadFromText(File.ReadAllText(path));
            }
        }
        public string Synonymize(string text)
        {
            try
            {
                // Replace removes each string anywhere in the text, not only at the start, so "re"
                // also turns "more" into "mo".
                string newText = this.prefixs.Aggregate(text.ToLower(), (current, s) => current.Replace(s, string.Empty));   //удаляем приставки
                string word = newText.Replace(".", string.Empty).Replace(",", string.Empty).Trim();     //удаляем запятые и т.д.

                foreach (KeyValuePair<string, List<string>> pair in this.data)
                {
                    List<string> subData = pair.Value;
                    // Exact match against the variants only, so a key is not found unless it is
                    // also listed as its own variant. A word listed under several keys resolves to
                    // whichever comes first in dictionary enumeration.
                    if (subData.Any(item => item == word))
                    {
                        return pair.Key;
                    }
                }
            }
            catch (Exception e)
            {
                Log.ErrorException("SynonymizerWords Synonymize", e);
            }

            // An empty string means no match or a failure.
            return string.Empty;
        }
        static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();
    }
}
