/*
 * Checks a remote location for module updates and copies changed files into a local directory on a
 * background thread. Update starts UpdateSynch on a new thread. UpdateSynch reads and parses the
 * update.xml manifest into RemoteFiles, then picks entries whose local copy is missing or fails
 * its MD5 check and whose minimum software version is met. Each picked file is downloaded with
 * retries, its hash is checked, and it is moved into LocalDir, with progress reported through
 * events and WriteToLog. A 10-second timer, switched on by SetPeriodicUpdate, calls Update once
 * PeriodicUpdateInterval has passed since the last periodic run, and IsUpdating keeps runs from
 * overlapping.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Text;
using System.Threading;
using System.Timers;
using System.Xml.Serialization;
using CyneRex.ModulesInfo;

namespace CyneRex.ModulesUpdater
{
    public class UpdatesManager
    {
        #region Fields
        /// <summary>
        /// Текущая версия программы. Значение этого поля будет учитано при задании минимальной версии файла
        /// </summary>
        public Version SoftwareVersion { get; set; }
        /// <summary>
        /// Локальная директория для загрузки обновлений
        /// </summary>
        public string LocalDir { get; set; }

        public string RemoteDir { get; set; }
        /// <summary>
        /// Путь к файлу с информацией об обновлениях (логу обновлений)
        /// </summary>
        public string UpdatesLogPath { get; set; }

        public bool EnableUpdatesLog { get; set; }

        /// <summary>
        /// Defaults to one hour in the constructor; SetPeriodicInterval changes it only for values
        /// of 30 minutes or more.
        /// </summary>
        public TimeSpan PeriodicUpdateInterval { get; set; }

        /// <summary>
        /// Set to true at the start of UpdateSynch and back to false in its finally block, so it
        /// stays true for the whole worker run, including runs that fail.
        /// </summary>
        public bool IsUpdating { get; private set; }

        /// <summary>
        /// Количество попыток загрузки файла
        /// </summary>
        public int DownloadFileTryCount { get; set; }

        /// <summary>
        /// Thread started by the most recent Update call; Update replaces it on each call that gets
        /// past the IsUpdating check.
        /// </summary>
        private Thread updateThread;

        /// <summary>
        /// Polls every 10 seconds and does not start updates by itself; timer_Elapsed decides
        /// whether the periodic interval has passed. Elapsed runs on a thread-pool thread.
        /// </summary>
        private readonly System.Timers.Timer timer; 

        /// <summary>
        /// Reset when periodic updates are enabled and after each periodic run, so the first run
        /// comes one full interval after enabling.
        /// </summary>
        private DateTime previousPeriodicUpdateTime;

        /// <summary>
        /// Stays null until a manifest has been parsed once, and is replaced by the newly parsed
        /// list on each run.
        /// </summary>
        private List<ModuleInfo> remoteFiles;
        public List<ModuleInfo> RemoteFiles { get { return remoteFiles; }}
        #endregion

        #region Events
        /// <summary>
        /// Возникает при начале обновления
        /// </summary>
        public event EventHandler UpdateStarted;
        /// <summary>
        /// Возникает если обновление не требуется
        /// </summary>
        public event EventHandler UpdateNotRequired;
        /// <summary>
        /// Возникает по окончании успешного завершения обновления
        /// </summary>
        public event EventHandler<SuccessUpdateEventArgs> UpdateSuccess;

        /// <summary>
        /// Возникает при возникновении ошибок при загрузке или записи файлов
        /// </summary>
        public event EventHandler UpdateWarning;

        /// <summary>
        /// Возникает при возникновении критической ошибки
        /// </summary>
        public event EventHandler UpdateError;

        /// <summary>
        /// Возникает после загрузки файла и проверки контрольной суммы, но до записи файла на диск
        /// </summary>
        public event EventHandler<ModuleInfoEventArgs> BeforeUpdatedFileWrite;

        /// <summary>
        /// Возникает после записи файла на диск
        /// </summary>
        public event EventHandler<ModuleInfoEventArgs> FileUpdated;

        /// <summary>
        /// Возникает для каждой записи журнала обновлений
        /// </summary>
        public event EventHandler<UpdateLogEntryEventArgs> LogMessageEvent;
        #endregion

        /// <summary>
        /// The ServicePointManager settings below are process-wide, so they affect every web
        /// request in the application, not just this updater.
        /// </summary>
        public UpdatesManager()
        {
            UpdatesLogPath = "updates.log";
            EnableUpdatesLog = true;
            DownloadFileTryCount = 2;
            PeriodicUpdateInterval = new TimeSpan(1, 0, 0); //1 час
           
            ServicePointManager.ServerCertificateValidationCallback =
                        (senderX, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;

            timer = new System.Timers.Timer() { Interval = 10000 };
            timer.Elapsed += timer_Elapsed;
        }

        /// <summary>
        /// Запускает обновление в отдельном потоке
        /// </summary>
        public void Update()
        {
            // Returns without action while a worker run is in progress, so repeated or
            // timer-driven calls don't start a second run.
            if (IsUpdating)
            {
                return;
            }

            if (updateThread != null)
            {
                try
                {
                    // Any exception from aborting the previous thread is swallowed, so the new run
                    // still starts.
                    updateThread.Abort();
                }
                catch (Exception) { }
                updateThread = null;
            }

            // UpdateSynch runs on this thread, so every event below is raised on it rather than on
            // the caller's thread; UI subscribers must marshal back themselves.
            updateThread = new Thread(UpdateSynch);
            updateThread.Start();
        }

        public void SetPeriodicUpdate(bool isEnabled)
        {
            if (isEnabled)
            {
                previousPeriodicUpdateTime = DateTime.Now;
                timer.Enabled = true;
            }
            else
            {
                timer.Enabled = false;
            }
        }

        public void SetPeriodicInterval(int minutes)
        {
            // Values under 30 are ignored and leave the current interval unchanged; for example,
            // 45 gives a 45-minute interval, while 10 keeps the previous one.
            if (minutes >= 30)
            {
                // Subtracting two default dates yields a TimeSpan of exactly the given number of
                // minutes.
                PeriodicUpdateInterval = new DateTime().AddMinutes(minutes) - new DateTime();
            }
        }

        void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Example: enabled at 12:00 with a one-hour interval, ticks at 12:00:10 through
            // 12:59:50 return here, and the first tick at or after 13:00 starts an update.
            if (DateTime.Now < previousPeriodicUpdateTime + PeriodicUpdateInterval)
            {
                return;
            }

            previousPeriodicUpdateTime = DateTime.Now;
            Update();
        }

        private void UpdateSynch()
        {
            if (IsUpdating)
            {
                return;
            }

            // Guarding again here covers a worker that starts while another run is still active.
            IsUpdating = true;

            try
            {
                // Fixes this thread's culture, which governs the formatting and language of text
                // produced on it, including exception messages written to the log.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("ru");

                OnUpdateStarted();

                WriteToLog("Проверяем обновления", LogMessageType.Message);

                if (!Directory.Exists(LocalDir))
                {
                    Directory.CreateDirectory(LocalDir);
                }

                // Any download or parse failure from here on throws into the outer catch, which
                // logs it and raises UpdateError.
                var updateManifest = new Downloader().GetString(RemoteDir + "\\update.xml");
             
                var serializer = new XmlSerializer(typeof(List<ModuleInfo>));
                using (var sr = new StringReader(updateManifest))
                {
                    remoteFiles = (List<ModuleInfo>)serializer.Deserialize(sr);
                }

                // The manifest is saved locally only after it has deserialized without error.
                File.WriteAllText(Path.Combine(LocalDir, "update.xml"), updateManifest);

                if (!Directory.Exists(LocalDir))
                {
                    Directory.CreateDirectory(LocalDir);
                }

                //Для загрузки будем отбирать модули, которых нет или у которых не совпадает ни одна из контрольных сумм
                var localFiles = Directory.GetFiles(LocalDir).ToList();
                var preparedForDownloading = new List<ModuleInfo>();

                // A module is selected when no local file has its exact (case-sensitive) name or
                // its local hash differs, and only if its MinSoftwareVersion does not exceed
                // SoftwareVersion. A matching hash skips the module regardless of version.
                foreach (var remoteFile in remoteFiles)
                {
                    var localPath = localFiles.Find(item => (Path.GetFileName(item) == remoteFile.Name));

                    //если соответствующий локальный файл существует
                    if (localPath != null)
                    {
                        //не добавляем модуль если контрольные суммы совпадают
                        using (var md5 = System.Security.Cryptography.MD5.Create())
                        {
                            // MD5 hash of the local file is compared with the manifest value; a
                            // match means the copy is current.
                            if (ExtensionUtils.VerifyMd5Hash(md5, localPath, remoteFile.Hash))
                            {
                                continue;
                            }
                        }
                    }

                    //добавляем модуль если версия ПО подходит для данного файла
                    if (remoteFile.MinSoftwareVersion <= SoftwareVersion)
                    {
                        preparedForDownloading.Add(remoteFile);
                    }
                }

                //ничего не обнаружено
                if (preparedForDownloading.Count == 0)
                {
                    // An empty or fully up-to-date manifest ends the run here, raising
                    // UpdateNotRequired instead of UpdateSuccess.
                    WriteToLog("Обновление не требуется", LogMessageType.Message);
                    OnUpdateNotRequired();
                    return;
                }

                foreach (var file in preparedForDownloading)
                {
                    string downloadUri = RemoteDir + "/" + file.Name; 
                    string updatedFileName = Path.Combine(LocalDir, file.Name);
                    string tempFile = null;
                    bool isSuccessDownload = false;

                    //файл модуля должен располагаться внутри локальной директории
                    if (!IsInsideDirectory(LocalDir, updatedFileName))
                    {
                        // The name would resolve outside LocalDir (for example "..\x.dll"), so the
                        // module is skipped with a warning.
                        WriteToLog(string.Format("Недопустимое имя файла: \"{0}\"", file.Name), LogMessageType.Warning);
                        OnUpdateWarning();
                        continue;
                    }

                    //скачиваем файл, делая несколько попыток
                    for (int i = 0; i < DownloadFileTryCount; i++)
                    {
                        try
                        {
                            // Each attempt downloads afresh. A hash mismatch without an exception
                            // just moves on to the next attempt without a log entry, and a try
                            // count of zero or less skips the download entirely.
                            tempFile = new Downloader().DownloadFile(downloadUri);

                            //проверяем контрольную сумму скачанного файла
                            using (var md5 = System.Security.Cryptography.MD5.Create())
                            {
                                if (ExtensionUtils.VerifyMd5Hash(md5, tempFile, file.Hash))
                                {
                                    // Stopping at the first verified copy leaves tempFile pointing
                                    // to that copy for the move below.
                                    isSuccessDownload = true;
                                    break;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // The attempt number is logged from zero, so the first failure reads
                            // "Попытка 0".
                            WriteToLog(string.Format("Попытка {0}. Не удалось загрузить файл: \"{1}\": {2}", i, file.Name, e), LogMessageType.Warning);
                            OnUpdateWarning();
                        }
                    }

                    // When no attempt verified, the module is not written, and nothing more is
                    // reported for it beyond any warnings already logged.
                    if (isSuccessDownload)
                    {
                        // Raised after the hash check but before the existing file is touched, so
                        // handlers can act before it is replaced.
                        OnBeforeUpdatedFileWrite(file);
                        //перемещаем загруженный файл из временной папки в локальную директорию
                        try
                        {
                            //нужно удалить файл, иначе при существующем файле возникнет ошибка Cannot create a file when that file already exists
                            if (File.Exists(updatedFileName))
                            {
                                // File.Move fails if the target exists, so the old copy is deleted
                                // first. If the move then fails, the old file is already gone.
                                File.Delete(updatedFileName);
                            }

                            File.Move(tempFile, updatedFileName);
                            WriteToLog("Обновили файл: \"" + file.Name + "\"", LogMessageType.Message, file.Category, file.Comment);
                            OnFileUpdated(file);
                        }
                        catch (Exception e)
                        {
                            WriteToLog(string.Format("Не удалось записать файл: \"{0}\": {1}", file.Name, e), LogMessageType.Warning);
                            OnUpdateWarning();
                        }
                    }
                }

                WriteToLog("Обновление успешно завершено", LogMessageType.Message);
                // AffectedFiles lists every module selected for download, whether or not its
                // download and write succeeded.
                OnUpdateSuccess(preparedForDownloading.ConvertAll(m => m.Name));
            }
            catch (Exception e)
            {
                //перехватываем исключение дабы не закрывалась программа, если, например, нет интернета
                WriteToLog("Обновление завершено с ошибкой: " + e, LogMessageType.Error);
                // Catching here keeps failures such as a missing connection from reaching the
                // worker thread unhandled.
                OnUpdateError();
            }
            finally
            {
                // Clears the flag on every exit path, including the early return when nothing
                // needs updating.
                IsUpdating = false;
            }
        }

        private static bool IsInsideDirectory(string baseDir, string path)
        {
            try
            {
                // Appending a separator to the base keeps a sibling such as C:\mods2\a.dll from
                // matching a base of C:\mods.
                var fullBase = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                var fullPath = Path.GetFullPath(path);
                // The comparison ignores case, so C:\MODS\a.dll counts as inside C:\mods.
                return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // Paths that GetFullPath rejects, such as names with invalid characters, count as
                // outside.
                return false;
            }
        }

        /// <summary>
        /// Raises LogMessageEvent and then appends a line to UpdatesLogPath. Every exception is
        /// swallowed, so a logging failure never interrupts an update.
        /// </summary>
        private void WriteToLog(string message, LogMessageType type = LogMessageType.Message, string category = null, string comment = null)
        {
            try
            {
                if (LogMessageEvent != null)
                {
                    // The event carries only the time, type and message; category and comment go
                    // only to the file.
                    LogMessageEvent(this, new UpdateLogEntryEventArgs { TimeStamp = DateTime.Now, MessageType = type, Message = message });
                }

                // Opens the file in append mode and closes it after each entry, so each message is
                // written out before the update continues.
                using (var sw = new StreamWriter(UpdatesLogPath, true, Encoding.UTF8))
                {
                    string strType = "Message";
                    if (type == LogMessageType.Warning)
                    {
                        strType = "Warning";
                    }
                    if (type == LogMessageType.Error)
                    {
                        // Padded to seven characters, the width of "Message" and "Warning", so the
                        // log columns line up.
                        strType = "Error  ";
                    }

                    // Entries without category and comment get three fields; otherwise, five
                    // fields are written, with an empty string for whichever is missing.
                    if (string.IsNullOrEmpty(category) && string.IsNullOrEmpty(comment))
                    {
                        sw.WriteLine("{0:yy-MM-dd HH:mm:ss.fff} | {1} | {2} ", DateTime.Now, strType, message);
                    }
                    else
                    {
                        sw.WriteLine("{0:yy-MM-dd HH:mm:ss.fff} | {1} | {2} | {3} | {4}", DateTime.Now, strType, message, category, comment);
                    }
                }
            }
            catch
            {
            }
        }

        protected virtual void OnUpdateSuccess(List<string> affectedFiles)
        {
            // Copying the delegate first means a handler removed on another thread between the
            // null check and the call cannot cause a null invocation; every On method below
            // follows the same pattern.
            var handler = UpdateSuccess;
            if (handler != null)
            {
                handler(this, new SuccessUpdateEventArgs { AffectedFiles = affectedFiles });
            }
        }

        protected virtual void OnUpdateStarted()
        {
            var handler = UpdateStarted;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected virtual void OnUpdateError()
        {
            var handler = UpdateError;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected virtual void OnUpdateWarning()
        {
            var handler = UpdateWarning;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected virtual void OnBeforeUpdatedFileWrite(ModuleInfo module)
        {
            var handler = BeforeUpdatedFileWrite;
            if (handler != null)
            {
                handler(this, new ModuleInfoEventArgs { Module = module });
            }
        }

        protected virtual void OnFileUpdated(ModuleInfo module)
        {
            var handler = FileUpdated;
            if (handler != null)
            {
                handler(this, new ModuleInfoEventArgs { Module = module });
            }
        }

        protected virtual void OnUpdateNotRequired()
        {
            var handler = UpdateNotRequired;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Selects the label WriteToLog writes for an entry and is passed unchanged in
    /// UpdateLogEntryEventArgs.
    /// </summary>
    public enum LogMessageType
    {
        Message,
        Warning,
        Error
    }
}
