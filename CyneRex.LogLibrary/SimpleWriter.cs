using System.IO;
using System.Reflection;

namespace CyneRex.LogLibrary
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class SimpleWriter
    {
        private static readonly object SynchObj = new object();

        private static StreamWriter _streamToFileWriter;

        public static void Create(string path)
        {
            lock (SynchObj)
            {
                // Any earlier writer is closed first. Write and Close throw if Create has not been
                // called.
                if (_streamToFileWriter != null)
                {
                    _streamToFileWriter.Close();
                }
                _streamToFileWriter = File.CreateText(path);
            }
        }
        
        public static void Write(string message)
        {
            lock (SynchObj)
            {
                _streamToFileWriter.Write(message);
            }
        }

        public static void Close()
        {
            lock (SynchObj)
            {
                _streamToFileWriter.Close();
            }
        }

        public static void AppendText(string path)
        {
            lock (SynchObj)
            {
                // The argument is the file to append to, not text to write.
                if (_streamToFileWriter != null)
                {
                    _streamToFileWriter.Close();
                }
                _streamToFileWriter = File.AppendText(path);
            }
        }
    }
}
