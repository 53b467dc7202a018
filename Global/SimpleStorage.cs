/*
 * Keeps named string variables and numeric counters in a static dictionary guarded by a lock, and
 * mirrors them to one text file per entry in a Logs\GS folder for each ProgramPrefix. The public
 * accessors append a _variable or _counter suffix to the key, so both kinds share one dictionary
 * and one folder without clashing, and SimpleDS reads its category from that suffix. Values are
 * loaded from disk lazily on first read, or all at once by TryToLoadAllStorage. Changes stay in
 * memory until Save writes each entry stamped before the current time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CyneRex.LogLibrary;

namespace Global
{
    /// <summary>
    /// One stored entry; _key holds the internal key with its suffix and must be set before Value,
    /// because the Value setter checks it.
    /// </summary>
    public class SimpleDS
    {
        internal string _value = string.Empty;
        internal string _key;

        public string Key
        {
            // Strips both suffixes wherever they occur; for example, the internal key
            // orders_counter shows as orders.
            get { return _key.Replace("_variable", "").Replace("_counter", ""); }
            // Keeps the current suffix when renaming; a key with neither suffix is left unchanged.
            set
            {
                if (_key.EndsWith("_variable"))
                {
                    _key = value + "_variable";
                }
                if (_key.EndsWith("_counter"))
                {
                    _key = value + "_counter";
                }
            }
        }
        public string GetInternalKey()
        {
            return _key;
        }

        public string Value
        {
            get { return _value; }
            set
            {
                if (_key.EndsWith("_counter"))
                {
                    try
                    {
                        Convert.ToDouble(value);
                        _value = value;
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                    _value = value;
            }
        }

        /// <summary>
        /// Save writes entries whose Date is before the moment it runs; loaded entries get a date
        /// ten years ahead, so they are not written back.
        /// </summary>
        internal DateTime Date { get; set; }

        internal string Category
        {
            get
            {
                if (_key.EndsWith("_variable"))
                    return "Variable";
                if (_key.EndsWith("_counter"))
                    return "Counter";
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// Глобальные переменные и Глобальные счетчики
    /// </summary>
    public static class SimpleStorage
    {
        /// <summary>
        /// Keyed by the suffixed internal key; every public method and list property except
        /// TryToLoadAllStorage locks on this dictionary.
        /// </summary>
        private static readonly Dictionary<string, SimpleDS> Data = new Dictionary<string, SimpleDS>();

        /// <summary>
        /// Names the subfolder under Logs\GS, so separate programs keep separate files; it is read
        /// each time a path is built.
        /// </summary>
        public static string ProgramPrefix { get; set; }

        public static string GetVariable(string key)
        {
            lock (Data)
            {
                key += "_variable";
                    return GetValueFromStorage(key);
            }
        }

        public static void SetVariable(string key, string value)
        {
            lock (Data)
            {
                key += "_variable";
                SetValueToGlobalStorageVariable(key, value);
            }
        }

        public static string GetCounter(string key)
        {
            lock (Data)
            {
                key += "_counter";
                return GetValueFromStorage(key);
            }
        }

        public static void SetCounter(string key, string value)
        {
            lock (Data)
            {
                key += "_counter";
                SetValueToGlobalStorageVariable(key, value);
            }
        }

        /// <summary>
        /// Adds value to the counter and returns the new total as text; an empty or missing counter
        /// counts as 0, and for example stored "5" plus 2.5 gives "7.5". A stored value that cannot
        /// be parsed returns "Error: " plus the message and leaves the counter unchanged.
        /// </summary>
        public static string AddCounter(string key, double value)
        {
            try
            {
                lock (Data)
                {
                    key += "_counter";
                    var stored = GetValueFromStorage(key);
                    var counter = stored.Length == 0 ? 0 : Convert.ToDouble(stored);
                    var result = (counter + value).ToString();
                    SetValueToGlobalStorageVariable(key, result);
                    return result;
                }
            }
            catch (Exception ex)
            {
                InternalError.PutError(InternalErrorStruct.ErrorType.Basic, "Add counter", ex.Message, "ZenvalorPoster");
                return "Error: " + ex.Message;
            }
        }

        /// <summary>
        /// Multiplies the counter by value; for example, stored "4" times 1.5 gives "6". An empty
        /// counter counts as 0, so the result stays "0".
        /// </summary>
        public static string MultipleCounter(string key, double value)
        {
            try
            {
                lock (Data)
                {
                    key += "_counter";
                    var stored = GetValueFromStorage(key);
                    var counter = stored.Length == 0 ? 0 : Convert.ToDouble(stored);
                    var result = (counter*value).ToString();
                    SetValueToGlobalStorageVariable(key, result);
                    return result;
                }
            }
            catch (Exception ex)
            {
                InternalError.PutError(InternalErrorStruct.ErrorType.Basic, "Add counter", ex.Message, "ZenvalorPoster");
                return "Error: " + ex.Message;
            }
        }

        /// <summary>
        /// Writes each entry stamped before now to its file. Entries are not restamped, so they are
        /// written again on every later Save until they are replaced. A failure on one file is
        /// reported and the other files are still written.
        /// </summary>
        public static void Save()
        {
            lock (Data)
            {
                try
                {
                    var now = DateTime.Now;
                    var toBeSaved = Data.Keys.Where(q => Data[q].Date < now)
                        .ToDictionary(q => q, q => Data[q]);
                    foreach (var key in toBeSaved.Keys)
                    {
                        try
                        {
                            // The file name is the internal key, for example orders_counter.data;
                            // the folder must already exist, because nothing here creates it.
                            var filePath = string.Format(@"{0}\Logs\GS\{2}\{1}.data", Variables.StartupPath,
                                key, ProgramPrefix);
                            File.WriteAllText(filePath, toBeSaved[key].Value);
                        }
                        catch (Exception ex)
                        {
                            InternalError.PutError(InternalErrorStruct.ErrorType.Warning,
                                "Global Storage", ex.Message, "ZenvalorPoster");
                        }
                    }
                }
                catch (Exception ex)
                {
                    InternalError.PutError(InternalErrorStruct.ErrorType.Warning,
                        "Global Storage", ex.Message, "ZenvalorPoster");
                }
            }
        }

        /// <summary>
        /// Callers hold the lock. On a cache miss it reads the entry's file and caches it with a
        /// far-future date; a missing file returns empty and caches nothing.
        /// </summary>
        private static string GetValueFromStorage(string key)
        {
            try
            {
                if (!Data.ContainsKey(key))
                {
                    var filePath = string.Format(@"{0}\Logs\GS\{2}\{1}.data", Variables.StartupPath,
                        key, ProgramPrefix);
                    if (!File.Exists(filePath))
                        return string.Empty;
                    Data.Add(key, new SimpleDS { Date = DateTime.Now.AddYears(10), _key = key, Value = File.ReadAllText(filePath) });
                    return Data[key].Value;
                }
                return Data[key].Value;
            }
            catch (Exception ex)
            {
                InternalError.PutError(InternalErrorStruct.ErrorType.Warning,
                    "Global Storage", ex.Message, "ZenvalorPoster");
            }
            return string.Empty;
        }
        /// <summary>
        /// Replaces or adds the entry with a new SimpleDS stamped now, which marks it for the next
        /// Save. The initializer sets _key before Value so the counter check can see the suffix; a
        /// non-numeric counter value leaves the new entry empty.
        /// </summary>
        private static void SetValueToGlobalStorageVariable(string key, string value)
        {
            try
            {
                if (Data.ContainsKey(key))
                {
                    Data[key] = new SimpleDS { Date = DateTime.Now, _key = key, Value = value };
                }
                else
                    Data.Add(key, new SimpleDS { Date = DateTime.Now, _key = key, Value = value });
            }
            catch (Exception ex)
            {
                InternalError.PutError(InternalErrorStruct.ErrorType.Warning,
                    "Global Storage", ex.Message, "ZenvalorPoster");
            }
        }
        /// <summary>
        /// Expects the internal key with its suffix, for example orders_counter; the file is
        /// deleted only when the key is currently in memory.
        /// </summary>
        public static void DeleteValueFromGlobalStorage(string key)
        {
            lock (Data)
            {
                try
                {
                    if (Data.ContainsKey(key))
                    {
                        Data.Remove(key);
                        var filePath = string.Format(@"{0}\Logs\GS\{2}\{1}.data", Variables.StartupPath,
                            key, ProgramPrefix);
                        if (File.Exists(filePath))
                            File.Delete(filePath);
                    }
                }
                catch (Exception ex)
                {
                    InternalError.PutError(InternalErrorStruct.ErrorType.Warning,
                        "Global Storage", ex.Message, "ZenvalorPoster");
                }
            }
        }

        /// <summary>
        /// Loads every .data file in this program's folder into the dictionary and keeps entries
        /// that are already present. File names become internal keys, so orders_counter.data gives
        /// orders_counter.
        /// </summary>
        public static void TryToLoadAllStorage()
        {
            try
            {
                var dir = string.Format(@"{0}\Logs\GS\{1}", Variables.StartupPath,
                    ProgramPrefix);
                foreach (var file in Directory.GetFiles(dir, "*.data"))
                {
                    var info = new FileInfo(file);
                    var name = info.Name.Replace(info.Extension, "");
                    if (!Data.ContainsKey(name))
                        Data.Add(name, new SimpleDS { Date = DateTime.Now.AddYears(10), _key = name, Value = File.ReadAllText(file) });
                }
            }
            catch (Exception ex)
            {
                InternalError.PutError(InternalErrorStruct.ErrorType.Warning,
                    "Global Storage", ex.Message, "ZenvalorPoster");
            }
        }

        /// <summary>
        /// Returns a new list, but its SimpleDS objects are the stored ones.
        /// </summary>
        public static List<SimpleDS> DataSource
        {
            get
            {
                lock (Data)
                {
                    return new List<SimpleDS>(Data.Values.ToArray());
                }
            }
        }

        public static List<SimpleDS> DataSourceVariables
        {
            get
            {
                lock (Data)
                {
                    // Filtered by the category taken from the key suffix.
                    return new List<SimpleDS>(Data.Where(q => q.Value.Category == "Variable").Select(q => q.Value));
                }
            }
        }

        public static List<SimpleDS> DataSourceCounters
        {
            get
            {
                lock (Data)
                {
                    return new List<SimpleDS>(Data.Where(q => q.Value.Category == "Counter").Select(q => q.Value));
                }
            }
        }
    }
}
