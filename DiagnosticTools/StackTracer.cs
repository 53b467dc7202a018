/*
 * Captures the managed call stacks of another process by attaching the MDbg debugger, then writes
 * them to a text file. SaveStackTrace queues the work on a thread-pool thread and keeps the
 * calling thread pumping Windows Forms messages until the shared _performed flag turns true.
 * StackTraces attaches, lets DrainAttach settle the debuggee, lists each thread's frames, and then
 * detaches whether or not the capture failed. Failures are logged, so a failed attach usually
 * still writes a file, possibly an empty one.
 */
using System;
using System.Text;
using System.Threading;
using Microsoft.Samples.Debugging.CorDebug;
using Microsoft.Samples.Debugging.MdbgEngine;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;

namespace DiagnosticTools
{
    public class StackTracer
    {        
        public static void SaveStackTrace(int pid, string path)
        {
            // The flag is reset before queuing so that the wait loop cannot exit on a true value
            // left by an earlier call.
            _performed = false;
            
            ThreadPool.QueueUserWorkItem(o =>
                {
                    try
                    {
                        var trace = StackTraces(pid);
                        var info = new FileInfo(path);
                        if (!string.IsNullOrWhiteSpace(info.DirectoryName) && !Directory.Exists(info.DirectoryName))
                        {
                            Directory.CreateDirectory(info.DirectoryName);
                        }                     
                        File.WriteAllText(path, trace);
                    }
                    catch (Exception ex)
                    {
                        Logger.Instance.WriteRecord(string.Format("Error of collect stack traces pid = {1} path = {2}:\r\n {0}", ex, pid, path));
                    }
                    finally
                    {
                        // The flag is set in finally so that the wait loop ends even when tracing
                        // or writing throws.
                        _performed = true;
                    }
                   
                });        

            // DoEvents keeps the caller's window responsive while it is blocked, and the 30 ms
            // sleep stops the loop from spinning.
            while (!_performed)
            {
                Application.DoEvents();
                Thread.Sleep(30);
            }
                      
        }

        private static string StackTraces(int pid)
        {
            var debugger = new MDbgEngine();            
            MDbgProcess proc=null;
            var stackTrace = new StringBuilder();
            try
            {
                // A pid with no running process throws here; the catch logs it and an empty string
                // is returned.
                var version = CorDebugger.GetDebuggerVersionFromFile(Process.GetProcessById(pid).MainModule.FileName);
                proc = debugger.Attach(pid, version);

                DrainAttach(debugger, proc);

                // now actually output the states                 
                var threads = proc.Threads;
                foreach (MDbgThread thread in threads)
                {
                    try
                    {
                        stackTrace.AppendLine(string.Format("Callstack for Thread {0}", thread.Id));                        
                        foreach (var frame in thread.Frames)
                        {
                            stackTrace.AppendLine(string.Format("\t{0}", frame));
                        }
                    }
                    catch (Exception ex)
                    {
                        stackTrace.AppendLine(string.Format("ERROR: {0}", ex));                        
                    }
                    stackTrace.AppendLine();
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteRecord(string.Format("Error of collect stack traces for pid {1} :\r\n {0}", ex, pid));
            }
            finally
            {
                if (proc != null)
                {
                    // Waits for the detach to finish before the text is returned.
                    proc.Detach().WaitOne();
                }
            }
            return stackTrace.ToString();
        }

        private static void DrainAttach(MDbgEngine debugger, MDbgProcess proc)
        {
            bool oldSOT = debugger.Options.StopOnNewThread;
            debugger.Options.StopOnNewThread = false;

            proc.Go().WaitOne(); // first, drain off any Continue events from LoaderBP until we're really stopped             
            debugger.Options.StopOnNewThread = true;

            while (proc.CorProcess.HasQueuedCallbacks(null))
                proc.Go().WaitOne();    // Drain off everything leftover etc.

            // Restoring the caller's setting keeps the option change local to this drain.
            debugger.Options.StopOnNewThread = oldSOT;
        }

        /// <summary>
        /// The field is volatile so that the polling thread sees the write made on the pool thread.
        /// </summary>
        private static volatile bool _performed;
    }
}
