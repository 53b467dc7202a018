// Stand-in for Microsoft.Samples.Debugging.MdbgEngine (mdbgeng.dll of the CLR managed debugger
// sample, MDbg), which no package registry serves. Attaching needs the Windows CLR debugging
// services (ICorDebug) for the target's runtime; this runtime has none, so Attach fails as MDbg
// fails when it cannot load them: with a COMException (CLR_E_SHIM_RUNTIMELOAD). No MDbgProcess
// is ever handed out, so its members are never reached.
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Samples.Debugging.CorDebug;

namespace Microsoft.Samples.Debugging.MdbgEngine
{
    public sealed class MDbgOptions
    {
        public bool StopOnNewThread { get; set; }
    }

    public sealed class MDbgEngine
    {
        private const int CLR_E_SHIM_RUNTIMELOAD = unchecked((int)0x80131700);

        public MDbgEngine()
        {
            Options = new MDbgOptions();
        }

        public MDbgOptions Options { get; private set; }

        public MDbgProcess Attach(int processId, string version)
        {
            throw new COMException(string.Format("Cannot attach to process {0}: the debugging services of runtime {1} (ICorDebug) cannot be loaded on this platform.", processId, version), CLR_E_SHIM_RUNTIMELOAD);
        }
    }

    public sealed class MDbgProcess
    {
        internal MDbgProcess() { }

        public IEnumerable Threads { get { throw NotAttached(); } }

        public CorProcess CorProcess { get { throw NotAttached(); } }

        public WaitHandle Go() { throw NotAttached(); }

        public WaitHandle Detach() { throw NotAttached(); }

        internal static Exception NotAttached()
        {
            return new InvalidOperationException("The process is not being debugged.");
        }
    }

    public sealed class MDbgThread
    {
        internal MDbgThread() { }

        public int Id { get { throw MDbgProcess.NotAttached(); } }

        public IEnumerable Frames { get { throw MDbgProcess.NotAttached(); } }
    }
}
