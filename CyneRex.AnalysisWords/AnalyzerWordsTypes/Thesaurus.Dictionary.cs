/*
 * Maps words to integers through the IDictionary interface, backed by a private Dictionary. Most
 * reads and writes take one shared lock, so several threads can use the same instance. Adding
 * keeps the first value stored for a key, while the indexer setter replaces it.
 */
namespace CyneRex.AnalysisWords.AnalyzerWordsTypes
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml;

    using NLog;

    public partial class Thesaurus : IDictionary<string, int>
    {
        /// <summary>
        /// Single lock object shared by every locking member, so adds, removes and lookups on
        /// different threads exclude each other.
        /// </summary>
        private readonly object                   syncObject = new object();
        /// <summary>
        /// Backing store built with the default string comparer, so keys are ordinal and
        /// case-sensitive.
        /// </summary>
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

        /// <summary>
        /// A key that is already present is skipped instead of throwing: adding ("cat", 1) then
        /// ("cat", 5) leaves 1 stored.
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

        /// <summary>
        /// Same first-value-wins rule as the pair overload; the key check and the add happen under
        /// one lock, so no other thread can insert between them.
        /// </summary>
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
        /// True only when the key exists and its stored value equals the pair's value; ("cat", 5)
        /// against a stored ("cat", 1) gives false.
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

        /// <summary>
        /// Goes through the ICollection interface because Dictionary implements this CopyTo
        /// explicitly; it throws if the array has too little room from arrayIndex on.
        /// </summary>
        public void CopyTo(KeyValuePair<string, int>[] array, int arrayIndex)
        {
            lock (this.syncObject)
            {
                ((ICollection<KeyValuePair<string, int>>)this.words).CopyTo(array, arrayIndex);
            }
        }

        public bool Remove(string key)
        {
            lock (this.syncObject)
            {
                return this.words.Remove(key);
            }
        }

        /// <summary>
        /// Matches on the key alone; the pair's value is not compared before removal.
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
            lock (this.syncObject)
            {
                return this.words.TryGetValue(key, out value);
            }
        }

        /// <summary>
        /// Getter throws KeyNotFoundException for a missing key; setter adds or overwrites, unlike
        /// Add, which keeps the first value.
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
