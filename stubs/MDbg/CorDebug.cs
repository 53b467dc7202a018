// Stand-in for Microsoft.Samples.Debugging.CorDebug (corapi.dll of the CLR managed debugger sample,
// MDbg), which no package registry serves. The real classes wrap the Windows CLR debugging API
// (mscoree/mscordbi, ICorDebug); this runtime has none, so only the version look-up works here.
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Microsoft.Samples.Debugging.CorDebug
{
    public sealed class CorDebugger
    {
        /// <summary>
        /// The runtime version a program asks for: the one in its CLI header, or for a native host
        /// (which loads whatever runtime is installed) the version of the installed runtime.
        /// </summary>
        public static string GetDebuggerVersionFromFile(string pathToExe)
        {
            try
            {
                return Assembly.ReflectionOnlyLoadFrom(pathToExe).ImageRuntimeVersion;
            }
            catch (BadImageFormatException)
            {
                return RuntimeEnvironment.GetSystemVersion();
            }
        }
    }

    public sealed class CorThread
    {
        private CorThread() { }
    }

    public sealed class CorProcess
    {
        internal CorProcess() { }

        public bool HasQueuedCallbacks(CorThread managedThread)
        {
            throw new InvalidOperationException("The process is not being debugged.");
        }
    }
}
