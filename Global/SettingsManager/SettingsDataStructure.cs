/*
 * Keeps application settings as rows of a five-column DataTable (main group, sub group, name, type
 * name, value text) and saves the whole table to a file with BinaryFormatter. Reads go through
 * ReadSetting, which checks a dictionary cache under a reader/writer lock, then scans the table,
 * converts the text back by its stored type name, and caches what it found. WriteSetting updates
 * the cache and either edits the matching row or appends one through AddSettings. Int32, Boolean
 * and String values are stored as plain text, and other types as single-line XML. A missing
 * setting read with a non-null default is written back, and it is saved at once if LoadFromFile
 * has recorded a file name. Bind connects a DevExpress editor to one setting, loading its value
 * and writing it back on change or lost focus.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using DevExpress.XtraEditors;
using NLog;
using CyneRex.LogLibrary;

namespace Global.SettingsManager
{
    public class SettingsDataStructure
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Column names; ReadSetting and WriteSetting look cells up by these names, while
        /// AddSettings writes through the column fields below.
        /// </summary>
        public const string CLN_MAIN_GROUP = "clnMainGroup";
        public const string CLN_SUB_GROUP = "clnSubGroup";
        public const string CLN_NAME = "clnName";
        public const string CLN_TYPE = "clnType";
        public const string CLN_VALUE = "clnValue";

        #region Объекты для данных

        /// <summary>
        /// References to the current DataSource's columns; LoadFromFile points them at the loaded
        /// table so AddSettings writes into it.
        /// </summary>
        private DataColumn _dataColumnMainGroup;
        private DataColumn _dataColumnSubGroup;
        private DataColumn _dataColumnName;
        private DataColumn _dataColumnType;
        private DataColumn _dataColumnValue;
        
        /// <summary>
        /// Set only by a successful LoadFromFile; when it is not empty, ReadSetting saves back to
        /// this file after storing a default value.
        /// </summary>
        private string _fileName;

        /// <summary>
        /// Maps mainGroup + subGroup + name, joined with no separator, to the value last read or
        /// written; it holds the object passed to WriteSetting, not its stored text.
        /// </summary>
        private readonly Dictionary<string, object> _cache;
        public DataTable DataSource { get; private set; }

        /// <summary>
        /// Recursion is required because ReadSetting holds the write lock while it calls
        /// WriteSetting, which enters the same lock again.
        /// </summary>
        private readonly ReaderWriterLockSlim _readerWriterLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        #endregion

        /// <summary>
        /// The columns are created without a DataType, so they default to string, which is why the
        /// lookups cast cells with (string).
        /// </summary>
        public SettingsDataStructure()
        {
            _cache = new Dictionary<string, object>();
            _dataColumnMainGroup = new DataColumn {ColumnName = CLN_MAIN_GROUP};
            _dataColumnSubGroup = new DataColumn {ColumnName = CLN_SUB_GROUP};
            _dataColumnName = new DataColumn {ColumnName = CLN_NAME};
            _dataColumnType = new DataColumn {ColumnName = CLN_TYPE};
            _dataColumnValue = new DataColumn {ColumnName = CLN_VALUE};

            DataSource = new DataTable();
            DataSource.Columns.AddRange(new[] {_dataColumnMainGroup, _dataColumnSubGroup, _dataColumnName, _dataColumnType, _dataColumnValue});
        }

        #region Сохранение и загрузка файла настроек

        /// <summary>
        /// Replaces DataSource with the table deserialized from the file and rebinds the column
        /// fields by position, so the file's columns must come in the order main group, sub group,
        /// name, type, value. It returns false and logs on any failure; if reading or deserializing
        /// fails, the previous table stays.
        /// </summary>
        public bool LoadFromFile(string fileName)
        {
            // Guards with the instance monitor, not the reader/writer lock used by the read and
            // write methods.
            lock (this)
            {
                try
                {
                    var stream = new MemoryStream(File.ReadAllBytes(fileName)) { Position = 0 };
                    var bFormatter = new BinaryFormatter();
                    DataSource = (DataTable)bFormatter.Deserialize(stream);

                    _dataColumnMainGroup = DataSource.Columns[0];
                    _dataColumnSubGroup = DataSource.Columns[1];
                    _dataColumnName = DataSource.Columns[2];
                    _dataColumnType = DataSource.Columns[3];
                    _dataColumnValue = DataSource.Columns[4];

                    // The name is kept only after the table and columns were taken, so a failed
                    // load leaves auto-save pointing at the earlier file, if there is one.
                    _fileName = fileName;

                    return true;
                }
                catch (Exception ex)
                {
                    Log.ErrorException("Загрузка файла настроек", ex);
                    Log.Error("File name: " + fileName);
                    return false;
                }
            }
        }

        /// <summary>
        /// Serializes the whole table into memory first and writes the file only after that, so a
        /// serialization exception leaves an existing file untouched; returns false on any failure.
        /// </summary>
        public bool SaveToFile(string fileName)
        {
            lock (this)
            {
                try
                {
                    var bFormatter = new BinaryFormatter();
                    byte[] buffer;
                    using (var stream = new MemoryStream())
                    {
                        bFormatter.Serialize(stream, DataSource);
                        buffer = stream.ToArray();
                    }
                    // An empty buffer skips the write but still reports true.
                    if (buffer.Length > 0)
                    {
                        File.WriteAllBytes(fileName, buffer);
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    Log.ErrorException("Сохранение файла настроек", ex);
                    Log.Error("File name: " + fileName);
                    return false;
                }
            }
        }

        #endregion

        #region Загрузка и Сохранение данных

        /// <summary>
        /// Read without deserialization; for types other than Int32 and Boolean, the stored text
        /// comes back as it is.
        /// </summary>
        public object ReadSetting(string mainGroup, string subGroup, string name, object defaultValue = null)
        {
            return ReadSetting(mainGroup, subGroup, name, false, defaultValue);
        }

        /// <summary>
        /// Reads the setting and, when it comes back as a string that is not already T,
        /// XML-deserializes that string into T. For example, a List&lt;int&gt; written by
        /// WriteSetting is stored as XML text, returned raw by the lookup and turned back into a
        /// List&lt;int&gt; here. A null result yields default(T), and a value of another type makes
        /// the cast throw.
        /// </summary>
        public T ReadSetting<T>(string mainGroup, string subGroup, string name, object defaultValue = null)
        {
            var value = ReadSetting(mainGroup, subGroup, name, false, defaultValue);
            if (value is string && !(value is T))
                value = new XmlSerializer(typeof(T)).Deserialize(new MemoryStream(Encoding.Default.GetBytes((string) value)));
            if (value != null)
                return (T)value;
            return default(T);
        }

        /// <summary>
        /// Looks a setting up in the cache, then in the table, and returns the converted value. On
        /// any lookup or conversion failure it logs at trace level and returns defaultValue,
        /// writing it into the table first when it is not null.
        /// </summary>
        public object ReadSetting(string mainGroup, string subGroup, string name, bool needDeserialization, object defaultValue)
        {
            var cacheKey = mainGroup + subGroup + name;
            object result = null;

            // The first check only needs a read lock, so concurrent cache hits do not block each
            // other.
            _readerWriterLock.EnterReadLock();
            try
            {
                if (_cache.TryGetValue(cacheKey, out result))
                {
                    return result;
                }
            }
            catch (Exception ex)
            {
                Log.TraceException(string.Format("Поиск настройки в кэше: {0}", name), ex);
            }
            finally
            {
                _readerWriterLock.ExitReadLock();
            }

            // The read lock is released before the write lock is taken, because
            // ReaderWriterLockSlim does not allow an upgrade. The second cache check covers
            // another thread filling the key in between.
            _readerWriterLock.EnterWriteLock();
            try
            {
                if (_cache.TryGetValue(cacheKey, out result))
                {
                    return result;
                }

                try
                {
                    // matchingRows is a lazy query, so each Count() and First() below scans the
                    // table again.
                    var rows = new LinqList<DataRow>(DataSource.Rows);
                    var matchingRows = rows.Where(r => (string) r[CLN_MAIN_GROUP] == mainGroup && (string) r[CLN_SUB_GROUP] == subGroup && (string) r[CLN_NAME] == name);

                    // Both the duplicate exception and the not-found exception are caught below,
                    // so either case ends in the default-value path.
                    if (matchingRows.Count() > 1)
                    {
                        throw new Exception("Найдено более одной настройки");
                    }
                    if (matchingRows.Count() != 1)
                    {
                        throw new Exception("Настройка не найдена");
                    }
                    // With needDeserialization, the stored type name is resolved through
                    // Type.GetType and the value text is parsed as XML of that type.
                    if (needDeserialization)
                    {
                        var xmlSerializer = new XmlSerializer(Type.GetType((string) matchingRows.First()[CLN_TYPE]));
                        var ms = new MemoryStream(Encoding.Default.GetBytes((string) matchingRows.First()[CLN_VALUE])) { Position = 0 };
                        result = xmlSerializer.Deserialize(ms);
                        return result;
                    }
                    // Only Boolean and Int32 are converted back; String and XML-serialized types
                    // return the raw cell text. For example, a row with type System.Int32 and
                    // value "42" yields the int 42.
                    switch ((string) matchingRows.First()[CLN_TYPE])
                    {
                        case "System.Boolean":
                            result = Convert.ToBoolean((string) matchingRows.First()[CLN_VALUE]);
                            break;
                        case "System.Int32":
                            result = Convert.ToInt32((string) matchingRows.First()[CLN_VALUE]);
                            break;
                        default:
                            result = matchingRows.First()[CLN_VALUE];
                            break;
                    }
                    return result;
                }
                catch (Exception ex)
                {
                    Log.TraceException(string.Format("Поиск настройки: {0}", name), ex);
                }
                finally
                {
                    // This finally runs on success and on failure. A found value is cached, and a
                    // failed lookup caches null, which later reads return at once unless
                    // WriteSetting below replaces it with the default.
                    if (_cache.ContainsKey(cacheKey))
                    {
                        _cache[cacheKey] = result;
                    }
                    else
                    {
                        _cache.Add(cacheKey, result);
                    }
                }

                // Reached only after a failed lookup, because every successful path has already
                // returned.
                if (defaultValue != null)
                {
                    // WriteSetting re-enters the write lock held here, and it also overwrites the
                    // cached null with defaultValue.
                    WriteSetting(mainGroup, subGroup, name, defaultValue);
                    if (!string.IsNullOrEmpty(_fileName))
                        SaveToFile(_fileName);
                }
            }
            finally
            {
                _readerWriterLock.ExitWriteLock();
            }
            return defaultValue;
        }

        /// <summary>
        /// Updates the cache first, then edits the single matching row or appends a new one. It
        /// returns false and reports through InternalError if more than one row matches or storing
        /// fails.
        /// </summary>
        public bool WriteSetting(string mainGroup, string subGroup, string name, object value)
        {
            _readerWriterLock.EnterWriteLock();
            try
            {
                var cacheKey = mainGroup + subGroup + name;
                // The cache takes the object itself, so later reads return it without converting
                // the stored text.
                if (_cache.ContainsKey(cacheKey))
                {
                    _cache[cacheKey] = value;
                }
                else
                {
                    _cache.Add(cacheKey, value);
                }

                var rows = new LinqList<DataRow>(DataSource.Rows);
                var matchingRows = rows.Where(r => (string) r[CLN_MAIN_GROUP] == mainGroup && (string) r[CLN_SUB_GROUP] == subGroup && (string) r[CLN_NAME] == name);

                // No matching row means a new setting, which AddSettings handles under the same
                // write lock.
                if (!matchingRows.Any())
                {
                    return AddSettings(mainGroup, subGroup, name, value);
                }
                if (matchingRows.Count() != 1)
                {
                    throw new Exception("Найдено более одной настройки");
                }

                // The full type name is stored so that ReadSetting can later pick a conversion or
                // an XML type.
                var type = value.GetType().ToString();
                matchingRows.First()[CLN_TYPE] = type;
                if (type == "System.Int32" || type == "System.Boolean" || type == "System.String")
                {
                    matchingRows.First()[CLN_VALUE] = value.ToString();
                }
                else
                {
                    var xmlSerializer = new XmlSerializer(value.GetType());
                    var ms = new MemoryStream();
                    xmlSerializer.Serialize(ms, value);
                    ms.Position = 0;
                    // Line breaks in the XML become spaces so each value stays on one line of
                    // text; the text is read back with the same Encoding.Default.
                    matchingRows.First()[CLN_VALUE] = Encoding.Default.GetString(ms.ToArray()).Replace("\r\n", " ");
                }
                return true;
            }
            catch (Exception ex)
            {
                InternalError.PutError(InternalErrorStruct.ErrorType.Basic, "Поиск настройки: " + name, ex.Message, "Менеджер настроек");
                return false;
            }
            finally
            {
                _readerWriterLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Appends one row for a new setting and encodes the value the same way WriteSetting does;
        /// callers hold the write lock. Returns false and reports through InternalError on failure.
        /// </summary>
        private bool AddSettings(string mainGroup, string subGroup, string name, object parameter)
        {
            try
            {
                // BeginLoadData turns off notifications, index upkeep and constraints while the
                // row is added; EndLoadData turns them back on.
                DataSource.BeginLoadData();

                var type = parameter.GetType().ToString();
                var row = DataSource.NewRow();
                row[_dataColumnMainGroup] = mainGroup;
                row[_dataColumnSubGroup] = subGroup;
                row[_dataColumnName] = name;
                row[_dataColumnType] = type;
                if (type == "System.Int32" || type == "System.Boolean" || type == "System.String")
                {
                    row[_dataColumnValue] = parameter.ToString();
                }
                else
                {
                    var xmlSerializer = new XmlSerializer(parameter.GetType());
                    var ms = new MemoryStream();
                    xmlSerializer.Serialize(ms, parameter);
                    ms.Position = 0;
                    row[_dataColumnValue] = Encoding.Default.GetString(ms.ToArray()).Replace("\r\n", " ");
                }

                DataSource.Rows.Add(row);
                DataSource.EndLoadData();
                return true;
            }
            catch (Exception ex)
            {
                InternalError.PutError(InternalErrorStruct.ErrorType.Basic, "Добавление настройки: " + name, ex.Message, "Менеджер настроек");
                return false;
            }
        }

        /// <summary>
        /// Loads the setting into the editor and subscribes a handler that writes the editor's
        /// value back and calls GlobalSettings.Save. Each call adds another handler, so binding the
        /// same control twice makes every change write twice.
        /// </summary>
        public void Bind<T>(BaseEdit control, string mainGroup, string subGroup, string name, object defaultValue = null)
        {
            if (control == null)
                return;

            try
            {
                control.EditValue = ReadSetting<T>(mainGroup, subGroup, name, defaultValue);
            }
            catch (Exception)
            {
                // Any read or cast failure falls back to defaultValue itself, without converting
                // it to T.
                control.EditValue = defaultValue;
            }

            // Check editors save on every value change.
            if (control is CheckEdit)
            {
                control.EditValueChanged += (o, e) =>
                {
                    WriteSetting(mainGroup, subGroup, name, control.EditValue);
                    GlobalSettings.Save();
                };
            }
            else if (control is SpinEdit)
            {
                // Spin editor values are cast to int before they are stored, so 3.7 is saved as 3
                // and the setting's type becomes System.Int32.
                control.EditValueChanged += (o, e) =>
                {
                    WriteSetting(mainGroup, subGroup, name, (int)((SpinEdit)control).Value);
                    GlobalSettings.Save();
                };
            }
            else
            {
                // Other editors save when they lose focus, not on each keystroke.
                control.LostFocus += (o, e) =>
                {
                    WriteSetting(mainGroup, subGroup, name, control.EditValue);
                    GlobalSettings.Save();
                };
            }
        }

        #endregion
    }
}
