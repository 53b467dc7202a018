/*
 * Chooses a file path that does not exist yet. It inserts or raises a "(n)" counter before the
 * extension and shortens the file name when the full path would reach maxLen. CreatePath
 * serializes callers twice: with a lock on this instance's _syncObject, and by holding a lock file
 * open exclusively under GlobalSettings.TrashFolder\syncDirName. GenerateScope derives that lock
 * file's name from tempPath, so calls for paths with the same abbreviated segments wait on the
 * same file. The lock file is closed and deleted in finally, and only the chosen path is returned;
 * the target file itself is not created.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using NLog;

namespace Global.FileSystem
{
    public class FileHelper
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        private readonly object _syncObject = new object();

        /// <summary>
        /// tempPath is the desired full path and dirPath the folder that renamed results are placed
        /// in. If the lock file cannot be obtained within 15 seconds, the method continues without
        /// it.
        /// </summary>
        public string CreatePath(string tempPath, string dirPath, string syncDirName,int maxLen = 255)
        {
	        lock (_syncObject)
	        {
                FileStream fs = null;
                string syncDir = Path.Combine(GlobalSettings.TrashFolder, syncDirName);
                if (!Directory.Exists(syncDir))
                    Directory.CreateDirectory(syncDir);
	            var fileSync = Path.Combine(syncDir, GenerateScope(tempPath));
                try
                {
                    try
                    {
                        var haveSync = false;
                        var syncStart = DateTime.Now;            
                        // Retries every 50 ms while another thread or process holds the lock file
                        // open with FileShare.None, for at most 15 seconds.
                        while (!haveSync && (DateTime.Now - syncStart) < new TimeSpan(0,0,15))
                        {
                            try
                            {
                                fs = File.Open(fileSync, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                                haveSync = true;
                            }
                            catch
                            {
                                Thread.Sleep(50);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.DebugException("Error in FileHelper.CreatePath. Couldn't get sync file.", ex);
                    }

                    string name = string.Empty;
                    string extention = string.Empty;
                    // Get file name and extention
                    Regex segmentRegex = new Regex(@"(?<=[\\/])[^\\/]+");
                    MatchCollection segments = segmentRegex.Matches(tempPath);
                    if (segments.Count > 0)
                    {
                        Match lastSegment = segments[segments.Count - 1];
                        name = lastSegment.Value;
                        var dotIndex = name.LastIndexOf(".", StringComparison.Ordinal);
                        // dotIndex > 0 keeps a leading dot as part of the name, so ".gitignore"
                        // has no extension. "report.tar.gz" splits into "report.tar" and ".gz".
                        if (dotIndex > 0)
                        {
                            extention = name.Substring(dotIndex, name.Length - dotIndex);
                            name = name.Substring(0, dotIndex);
                        }
                    }

                    if (tempPath.Length >= maxLen)
                    {
                        // Removes just enough characters from the name to make the rebuilt path
                        // one shorter than maxLen, provided dirPath is the folder tempPath was in.
                        // Example: with maxLen 255 and a 260-character path, 260 - 255 + 1 = 6
                        // characters are removed, giving 254.
                        name = name.Substring(0, name.Length - (tempPath.Length - maxLen + 1));
                        tempPath = Path.Combine(dirPath, string.Format("{0}{1}", name, extention));
                    }


                    // If file exists
                    if (File.Exists(tempPath))
                    {
                        while (true)
                        {
                            // Get all files, that starts with file name, in path dir
                            // Then we get int number from last open braces in every file
                            // And finally we increment max value
                            var allFiles = Directory.GetFiles(dirPath).Where(o => new FileInfo(o).Name.StartsWith(name, StringComparison.OrdinalIgnoreCase)).ToList();

                            var escapedName = Regex.Escape(name);
                            var escapedExtention = Regex.Escape(extention);

                            // The lookbehind needs the name followed by "(", and the lookahead
                            // needs ")" followed by the extension. So for name "a" and ".txt", the
                            // file "a(3).txt" yields "3". Matching runs on full paths, ignores
                            // case, and skips non-numeric contents through TryParse.
                            var numberRegex = new Regex(string.Format(@"(?<=.*{0}\().*(?=\){1})", escapedName, escapedExtention), RegexOptions.IgnoreCase);
                            var countNum = 0;
                            foreach (var file in allFiles)
                            {
                                var numberMatch = numberRegex.Match(file);
                                int number;
                                if (numberMatch.Success && int.TryParse(numberMatch.Value, out number) && countNum < number)
                                    countNum = number;
                            }

                            // With no file in dirPath starting with the name, the plain name is
                            // tried. Otherwise the counter becomes one more than the highest
                            // found, so "a(3).txt" leads to "a(4).txt".
                            if (allFiles.Count == 0)
                                tempPath = Path.Combine(dirPath, string.Format("{0}{1}", name, extention));
                            else
                                tempPath = Path.Combine(dirPath, string.Format("{0}({1}){2}", name, ++countNum, extention));

                            // A numbered path that is too long trims the name by the excess plus
                            // the counter's digits and two parentheses, then the loop repeats. The
                            // loop only exits once a path shorter than maxLen does not exist.
                            if (tempPath.Length >= maxLen)
                                name = name.Substring(0, name.Length - (tempPath.Length - maxLen + 1) - (countNum > 0 ? countNum.ToString(CultureInfo.InvariantCulture).Length + 2: 0));
                            else if (!File.Exists(tempPath))
                                break;
                        }
                    }
                }
                finally
                {
                    if (fs != null)
                        fs.Close();
                    try
                    {
                        // Deleting the lock file may fail, for example if another caller has it
                        // open. Any such error is ignored.
                        File.Delete(fileSync);
                    }
                    catch
                    {
                    }
                }
	            return tempPath;
	        }
        }

        /// <summary>
        /// Reserved filename characters and line breaks are removed, not replaced, so "a/b:c"
        /// becomes "abc".
        /// </summary>
        public string ConvertToWinFormat(string text)
        {
            return text.Replace("\\", "").Replace("/", "").Replace(":", "").Replace("*", "").
                    Replace("?", "").Replace("<", "").Replace(">", "").Replace("\"", "").Replace("|", "").Replace("\r", "").Replace("\r\n", "").Replace("\n", "");
        }

        private string GenerateScope(string filePath)
        {
            // Splits only on backslashes and keeps the first three characters of each segment,
            // joined by underscores. Example: C:\Users\Docs\x.txt gives "C:_Use_Doc_x.t", which
            // cleaning turns into "C_Use_Doc_x.t". Results over 70 characters are cut before
            // cleaning, and paths with at most one segment all share "commonSync".
            var dirs = filePath.Split(new[] { "\\" }, StringSplitOptions.RemoveEmptyEntries);
            if (dirs.Length <= 1)
                return "commonSync";
            var res = string.Join("_", dirs.Select(t => t.Length > 3 ? t.Substring(0, 3) : t));
            if (res.Length > 70)
                res = res.Substring(0, 70);
            return ConvertToWinFormat(res);
        }
    }
}
