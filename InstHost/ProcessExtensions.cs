using System;
using System.Diagnostics;
using System.IO;

namespace InstHost
{
    internal static class ProcessExtensions
    {
        /// <summary>
        /// The process that started the given one, read from /proc/[pid]/stat; null when it has
        /// exited or cannot be read.
        /// </summary>
        public static Process Parent(this Process process)
        {
            try
            {
                string stat = File.ReadAllText("/proc/" + process.Id + "/stat");
                // The command name in parentheses may hold spaces, so the fields are counted
                // after its closing parenthesis: state, then the parent id.
                string[] fields = stat.Substring(stat.LastIndexOf(')') + 2).Split(' ');
                return Process.GetProcessById(int.Parse(fields[1]));
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
