/*
 * Checks the failure path of StackTracer.SaveStackTrace pointed at the test's own process: the
 * dump file must still be created but empty, and the failure, with the pid and a COMException,
 * must be appended to the diagnostic log under the application's startup folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using DiagnosticTools;
using Xunit;

namespace Tests.Smalllibs
{
    public class DiagnosticToolsTests
    {
        [Fact]
        public void StackDumpThatCannotAttachWritesAnEmptyFileAndLogsTheFailure()
        {
            int pid = Process.GetCurrentProcess().Id;
            string log = string.Format("{0}\\Diagnostic\\diagLog.txt", Application.StartupPath);
            // The dump goes into a fresh folder that SaveStackTrace has to create; finally deletes
            // it.
            string dump = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "stack.txt");
            // The log's length before the call marks where new text begins, so only what this call
            // added is read; a missing log counts as length 0.
            long before = File.Exists(log) ? new FileInfo(log).Length : 0;
            try
            {
                StackTracer.SaveStackTrace(pid, dump);

                Assert.Equal(string.Empty, File.ReadAllText(dump));
                string added;
                using (var stream = File.OpenRead(log))
                {
                    stream.Seek(before, SeekOrigin.Begin);
                    added = new StreamReader(stream).ReadToEnd();
                }
                Assert.Contains("Error of collect stack traces for pid " + pid, added);
                Assert.Contains("COMException", added);
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(dump), true);
            }
        }
    }
}
