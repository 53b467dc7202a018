using System;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;

namespace InstInterface
{
    /// <summary>
    /// Лекговесный логгер для инсталлятора
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// Статус сообщения
        /// </summary>
        public enum MessageStatus
        {
            None,
            Debug,
            Warning,
            Error,
        }

        private static string _defaultLogPath;
        private static readonly CultureInfo _cultInfo;
        private static int _processId;
        private static string _logPath;
        private static readonly object _lockThread;

        public static int ProcessId { [MethodImpl(MethodImplOptions.NoInlining)] get { return _processId; } [MethodImpl(MethodImplOptions.NoInlining)] set { _processId = value; } }
        public static string LogPath { [MethodImpl(MethodImplOptions.NoInlining)] get { return _logPath; } [MethodImpl(MethodImplOptions.NoInlining)] set { _logPath = value; } }

        /// <summary>
        /// Записывает сообщение в лог-файл
        /// </summary>
        /// <param name="message">Сообщение для записи в файл</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Write(string message)
        {
            Write(message, MessageStatus.None);
        }

        /// <summary>
        /// Записывает сообщение в лог-файл
        /// </summary>
        /// <param name="message">Сообщение для записи в файл</param>
        /// <param name="status">Статус сообщения</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Write(string message, MessageStatus status)
        {
            // One lock serializes every caller in this process, so lines from different threads
            // never interleave inside the file; other processes are not covered, which is why each
            // line carries the process id.
            lock (_lockThread)
            {
                // Находим путь к логу
                var logPath = string.IsNullOrEmpty(LogPath) ? _defaultLogPath : LogPath;

                try
                {
                    // The file is opened in append mode and closed for every message, so each line
                    // is flushed before the lock is released.
                    using (var fileWriter = new StreamWriter(logPath, true))
                    {
                        // Example: "05.03.2024 9:07:41 [1234] ". The format string has three y's,
                        // which still prints the full year for years above 999.
                        var line = DateTime.Now.ToString("dd.MM.yyy H:mm:ss", _cultInfo) + " " + ProcessId.ToString("[0]") + " ";

                        // Unknown enum values and None both become "Info", so every line carries a
                        // severity word.
                        switch (status)
                        {
                            case MessageStatus.Debug: line += " Debug "; break;
                            case MessageStatus.Warning: line += " Warning "; break;
                            case MessageStatus.Error: line += " Error "; break;
                            default: line += " Info "; break;
                        }

                        // CR and LF each become "[n]", so one message always stays on one line and
                        // a CRLF pair shows as "[n][n]". A null message throws here and is
                        // swallowed below, so nothing is written.
                        line += " " + message.Replace("\r", "[n]").Replace("\n", "[n]");

                        fileWriter.WriteLine(line);
                    }
                }
                catch
                {
                    // Логгер не должен влиять на работу инсталлятора
                }
            }
        }

        /// <summary>
        /// Записывает предупреждение в лог-файл
        /// </summary>
        /// <param name="message">Сообщение предупреждения</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteW(string message)
        {
            Write(message, MessageStatus.Warning);
        }

        /// <summary>
        /// Записывает сообщение-ошибки в лог-файл
        /// </summary>
        /// <param name="message">Сообщение ошибки</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteE(string message)
        {
            Write(message, MessageStatus.Error);
        }

        /// <summary>
        /// Записывает сообщение в лог-файл
        /// </summary>
        /// <param name="message">Сообщение для записи в лог</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ToLog(string message)
        {
            Write(message, MessageStatus.None);
        }

        /// <summary>
        /// Записывает сообщение в лог-файл
        /// </summary>
        /// <param name="message">Сообщение для записи в лог</param>
        /// <param name="status">Статус сообщения</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ToLog(string message, MessageStatus status)
        {
            Write(message, status);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static Logger()
        {
            // The fixed culture keeps the timestamp layout the same whatever the machine's
            // regional settings are.
            _cultInfo = new CultureInfo("ru-RU");
            _defaultLogPath = "MSIInstaller.log";
            _lockThread = new object();
        }
    }
}
