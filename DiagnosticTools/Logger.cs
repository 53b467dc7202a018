/*
 * Appends lines to diagLog.txt in a Diagnostic folder under the application's startup directory,
 * through one lazily created shared instance. Each call creates the folder first if it is absent,
 * then opens the file in append mode, writes one line and closes it. Any failure is silently
 * dropped.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace DiagnosticTools
{
    public class Logger
    {
        private static readonly Lazy<Logger> Inst = new Lazy<Logger>(()=> new Logger());
        public static Logger Instance { get { return Inst.Value; } }

        private readonly string _path;
        private readonly string _parentDir;
        private bool _existDir;

        private Logger()
        {
            _path = $"{Application.StartupPath}\\Diagnostic\\diagLog.txt";
            _parentDir = $"{Application.StartupPath}\\Diagnostic";
        }

        /// <summary>
        /// Write text in physist storage (file)
        /// </summary>
        /// <param name="record"></param>
        public void WriteRecord(string record)
        {            
            try
            {
                // The flag is set only when this instance created the folder, so a folder that
                // already existed is checked again on every call.
                if (!_existDir && !Directory.Exists(_parentDir))
                {
                    Directory.CreateDirectory(_parentDir);
                    _existDir = true;
                }
                using (var stream = new StreamWriter(_path, true))
                {
                    stream.WriteLine(record);
                }
            }
            catch
            {
                /* we don't have any channel to inform user */
            }
        }
    }
}
