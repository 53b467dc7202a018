namespace CyneRex.AnalysisWords.AnalyzerWordsTypes
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml;

    using NLog;

    /// <summary>
    /// Word-to-count map whose members take a private lock around the inner dictionary; Keys,
    /// Values and Count read it without the lock.
    /// </summary>
    public class Thesaurus : IDictionary<string, int>
    {
        private readonly object                   syncObject = new object();
        /// <summary>
        /// Joins word and count in one element's text, so a word containing this sequence will not
        /// survive a save and load.
        /// </summary>
        private const    string                   separator  = "%#$";
        private readonly Dictionary<string, int> words;

        public Thesaurus()
        {
            this.words = new Dictionary<string, int>();
        }

        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public int Count
        {
            get
            {
                return this.words.Count;
            }
        }

        public ICollection<string> Keys
        {
            get
            {
                return this.words.Keys;
            }
        }

        public ICollection<int> Values
        {
            get
            {
                return this.words.Values;
            }
        }

        /// <summary>
        /// The lock covers only creating the enumerator; iterating happens after it is released, so
        /// a concurrent change during a foreach can make the enumerator throw.
        /// </summary>
        public IEnumerator<KeyValuePair<string, int>> GetEnumerator()
        {
            lock (this.syncObject)
            {
                return this.words.GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Writes a root "Thesaurus" element with one child per entry, named Item0, Item1 and so
        /// on, each holding "word%#$count". Failures are logged, not thrown.
        /// </summary>
        public void SaveToFile(string path)
        {
            lock (this.syncObject)
            {
                try
                {
                    var doc = new XmlDocument();
                    var firstNode = doc.CreateNode(XmlNodeType.Element, "Thesaurus", string.Empty);
                    int i = -1;
                    foreach (KeyValuePair<string, int> pair in this.words)
                    {
                        i++;
                        // Element names come from the running index, e.g. the third entry becomes
                        // Item2; the loader ignores these names and reads every child.
                        var node = doc.CreateNode(XmlNodeType.Element, string.Format("Item{0}", i), string.Empty);
                        node.InnerText = string.Format("{0}{1}{2}", pair.Key, separator, pair.Value);
                        firstNode.AppendChild(node);
                    }

                    doc.AppendChild(firstNode);
                    doc.Save(path);
                }
                catch (Exception ex)
                {
                    Log.ErrorException("Thesaurus SaveToFile", ex);
                }
            }
        }

        /// <summary>
        /// Does nothing when the file is absent; otherwise the current entries are cleared before
        /// parsing, so a file that then fails to load leaves the thesaurus empty.
        /// </summary>
        public void LoadFromFile(string path)
        {
            lock (this.syncObject)
            {
                try
                {
                    if (File.Exists(path))
                    {
                        this.words.Clear();
                        var doc = new XmlDocument();
                        // Stops the document from resolving external resources while loading.
                        doc.XmlResolver = null;
                        doc.Load(path);
                        // FirstChild is taken as the root, so a file that begins with an XML
                        // declaration or a comment yields that node instead and no entries.
                        XmlNode root = doc.FirstChild;
                        if (root != null)
                        {
                            foreach (XmlNode pairNode in root)
                            {
                                // RemoveEmptyEntries means text with an empty word or count splits
                                // into one part and is skipped by the length check.
                                var pair = pairNode.InnerText.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries);
                                if (pair.Length == 2)
                                {
                                    // A count that does not parse as Int32, or a word already
                                    // added, drops only that entry and loading goes on.
                                    try
                                    {
                                        int value = Convert.ToInt32(pair[pair.Length - 1]);
                                        this.words.Add(pair[0], value);
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.ErrorException("Thesaurus LoadFromFile", ex);
                }
            }
        }

        /// <summary>
        /// Same parsing as LoadFromFile but from an XML string; entries are cleared before parsing,
        /// so malformed text leaves the thesaurus empty.
        /// </summary>
        public void LoadFromText(string text)
        {
            lock (this.syncObject)
            {
                try
                {
                    this.words.Clear();
                    var doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.LoadXml(text);
                    XmlNode root = doc.FirstChild;
                    if (root != null)
                    {
                        foreach (XmlNode pairNode in root)
                        {
                            var pair = pairNode.InnerText.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries);
                            if (pair.Length == 2)
                            {
                                try
                                {
                                    int value = Convert.ToInt32(pair[pair.Length - 1]);
                                    this.words.Add(pair[0], value);
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.ErrorException("Thesaurus LoadFromText", ex);
                }
            }
        }

        /// <summary>
        /// Drops every word whose count is 5 or less, e.g. counts {a:5, b:6} leave only b.
        /// </summary>
        public void Normalize()
        {
            lock (this.syncObject)
            {
                try
                {
                    // Matches are copied into a list first because removing from a Dictionary
                    // while enumerating it throws.
                    var removeItems = this.words.Where(pair => pair.Value <= 5).ToList();
                    foreach (var removeItem in removeItems)
                    {
                        this.words.Remove(removeItem.Key);
                    }
                }
                catch (Exception ex)
                {
                    Log.ErrorException("Thesaurus Normalize", ex);
                }
            }
        }

        /// <summary>
        /// A key already present is ignored rather than throwing or overwriting; use the indexer to
        /// replace a count.
        /// </summary>
        public void Add(KeyValuePair<string, int> item)
        {
            lock (this.syncObject)
            {
                if (!this.words.ContainsKey(item.Key))
                {
                    this.words.Add(item.Key, item.Value);
                }
            }
        }

        public void Add(string key, int value)
        {
            lock (this.syncObject)
            {
                if (!this.words.ContainsKey(key))
                {
                    this.words.Add(key, value);
                }
            }
        }

        public void Clear()
        {
            lock (this.syncObject)
            {
                this.words.Clear();
            }
        }

        /// <summary>
        /// True only when the key exists with exactly the given count.
        /// </summary>
        public bool Contains(KeyValuePair<string, int> item)
        {
            lock (this.syncObject)
            {
                if (this.words.ContainsKey(item.Key) && this.words[item.Key] == item.Value)
                {
                    return true;
                }
            }

            return false;
        }

        public bool ContainsKey(string key)
        {
            lock (this.syncObject)
            {
                return this.words.ContainsKey(key);
            }
        }

        public void CopyTo(KeyValuePair<string, int>[] array, int arrayIndex)
        {
        }

        public bool Remove(string key)
        {
            lock (this.syncObject)
            {
                return this.words.Remove(key);
            }
        }

        /// <summary>
        /// Removes by key alone; the value in the pair is not compared.
        /// </summary>
        public bool Remove(KeyValuePair<string, int> item)
        {
            lock (this.syncObject)
            {
                if (this.words.ContainsKey(item.Key))
                {
                    return this.words.Remove(item.Key);
                }
            }

            return false;
        }

        public bool TryGetValue(string key, out int value)
        {
            value = 0;
            return false;
        }

        /// <summary>
        /// The getter throws KeyNotFoundException for an absent word; the setter adds or
        /// overwrites.
        /// </summary>
        public int this[string key]
        {
            get
            {
                lock (this.syncObject)
                {
                    return this.words[key];
                }
            }

            set
            {
                lock (this.syncObject)
                {
                    this.words[key] = value;
                }
            }
        }
    }
}
