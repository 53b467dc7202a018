/*
 * Writes a string to a file, replacing any earlier contents.
 */
using System.IO;

namespace CyneRex.AnalysisWords
{
    internal static class FileMgr
    {
        public static void WriteToFile(string path, string text)
        {
            File.WriteAllText(path, text);
        }
    }
}
