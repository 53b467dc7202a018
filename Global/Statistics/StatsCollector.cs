/*
 * Holds one process-wide set of statistics keyed by StatType, and locks every read and write on
 * the single instance. Values are untyped; IncreaseStats adds with dynamic dispatch, so it works
 * for any stored type that supports + with the appended value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Global.Statistics
{
    public class StatsCollector
    {
        private readonly Dictionary<StatType, object> _dictionary;

        public static StatsCollector Instance => _instance.Value;
        private static readonly Lazy<StatsCollector> _instance = new Lazy<StatsCollector>(() => new StatsCollector());
        private StatsCollector()
        {
            _dictionary = new Dictionary<StatType, object>();
        }

        public object this[StatType type]
        {
            get
            {
                lock (this)
                {
                    if (_dictionary.ContainsKey(type))
                        return _dictionary[type];
                }

                // A missing key yields a new empty object rather than null or an exception.
                return new object();
            }
            set
            {
                lock (this)
                {
                    if (_dictionary.ContainsKey(type))
                        _dictionary[type] = value;
                    else
                        _dictionary.Add(type, value);
                }
            }
        }

        public object IncreaseStats(StatType type, dynamic valueToAppend)
        {
            lock (this)
            {
                if (_dictionary.ContainsKey(type))
                {
                    dynamic dictElement = _dictionary[type];

                    // Runtime-bound addition: a stored 3 plus 2 gives 5. The first call for a key
                    // stores the value unchanged.
                    _dictionary[type] = dictElement + valueToAppend;
                }
                else
                    _dictionary.Add(type, valueToAppend);

                return _dictionary[type];
            }
        }

        public object SetStats(StatType type, dynamic valueToAppend)
        {
            lock (this)
            {
                if (_dictionary.ContainsKey(type))
                    _dictionary[type] = valueToAppend;
                else
                    _dictionary.Add(type, valueToAppend);

                return _dictionary[type];
            }
        }

        public List<KeyValuePair<StatType, object>> DataSource
        {
            get
            {
                lock (this)
                    return _dictionary.ToList();
            }
        }
    }
}
