/*
 * Listens on a local named pipe for text messages of the form command|argument and turns each
 * message into an OnCommand event. Init starts a background thread running startInstanceWorker,
 * which creates a single-instance duplex pipe, waits for a client and reads its messages. Each
 * message goes to ExecuteCommand on the singleton, which parses the command name into
 * InstallerServiceCommand and raises the static OnCommand event. Each message that yields at least
 * one part gets an "OK" reply. The static IsClosing flag is shared by Close and the worker and
 * ends the outer loop.
 */
namespace SupportLib.Services
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Threading;

    using InstInterface;

    public class InstallerService
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr CreateNamedPipe(
           String lpName,
           UInt32 dwOpenMode,
           UInt32 dwPipeMode,
           UInt32 nMaxInstances,
           UInt32 nOutBufferSize,
           UInt32 nInBufferSize,
           UInt32 nDefaultTimeOut,
           IntPtr lpSecurityAttributes);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool ConnectNamedPipe(IntPtr hNamedPipe, IntPtr lpOverlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool ReadFile(IntPtr hFile, byte[] lpBuffer, uint nNumberOfBytesToRead, ref uint lpNumberOfBytesRead, IntPtr lpOverlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool WriteFile(IntPtr hFile, byte[] lpBuffer, uint nNumberOfBytesToWrite, ref uint lpNumberOfBytesWritten, IntPtr lpOverlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool FlushFileBuffers(IntPtr hFile);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool DisconnectNamedPipe(IntPtr hNamedPipe);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern uint GetLastError();

        const int PIPE_ACCESS_DUPLEX = 0x3;
        /// <summary>
        /// One pipe instance, so only one client can be connected at a time.
        /// </summary>
        const int MAX_INSTANCES = 1;
        const int PIPE_TYPE_BYTE = 0;
        const int PIPE_READMODE_BYTE = 0;
        const int PIPE_WAIT = 0;
        const uint NMPWAIT_USE_DEFAULT_WAIT = 0;
        const int PIPE_BUFFER_SIZE = 16384;
        /// <summary>
        /// Read chunk size: each ReadFile returns at most this many bytes, and each chunk is
        /// handled as one message.
        /// </summary>
        const int BUFSIZE = 1024;
        const uint ERROR_IO_PENDING = 997;
        const uint ERROR_PIPE_CONNECTED = 535;
        static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

        /// <summary>
        /// Set to false when the worker starts, set to true by Close, and checked before each wait
        /// for a client.
        /// </summary>
        private static bool IsClosing;
        private static InstallerService _instance;
        /// <summary>
        /// Static, so handlers subscribe on the class. Subscribe before commands arrive, because a
        /// command raised with no handler is dropped.
        /// </summary>
        public static event EventHandler<ServiceCommandArgs> OnCommand;        

        private void RaiseCommand(ServiceCommandArgs e)
        {             
            // Copied to a local so an unsubscribe between the null check and the call cannot leave
            // a null delegate.
            EventHandler<ServiceCommandArgs> handler = OnCommand;
            if (handler != null)
                handler(this, e);
        }

        private InstallerService()
        {
        }

        public static InstallerService Instance
        {
            get
            {
                // Creates the only instance on first access; the constructor is private.
                return _instance ?? (_instance = new InstallerService());
            }
        }

        public void Init()
        {
            // ConnectNamedPipe and ReadFile block, so the loop runs on its own thread;
            // IsBackground keeps that thread from holding the process open.
            Thread instThread = new Thread(startInstanceWorker);
            instThread.IsBackground = true;
            instThread.Start();
        }

        public void Close()
        {
            // Only sets the flag; the worker sees it when its outer loop re-checks the condition,
            // after the current client's reads end.
            IsClosing = true;
        }



        public void ExecuteCommand(string command, string argument = null)
        {
            ServiceCommandArgs args = null;
            try
            {
                InstallerServiceCommand parsedCommand;
                // Case-insensitive, so "next" maps to InstallerServiceCommand.Next; an unknown
                // name is logged and no event is raised.
                if (this.Parse(command, true, out parsedCommand))
                {
                    args = new ServiceCommandArgs(parsedCommand, argument);

                    RaiseCommand(args);
                }
                else
                {
                    Logger.WriteE(String.Format(@"Incorrect command in pipe ({0})", command));
                }
            }
            catch (Exception ex)
            {
                // Exceptions thrown by subscribers also land here, so a failing handler is logged
                // and the pipe loop goes on.
                Logger.WriteE(String.Format(@"Error pipe system. ({0}): {1}", command, ex));
            }
        }

        private bool Parse(string value, bool ignoreCase, out InstallerServiceCommand result)
        {
            // The out value must be assigned even on failure; callers ignore it when false is
            // returned.
            result = InstallerServiceCommand.Next;
            try
            {
                result = (InstallerServiceCommand)Enum.Parse(typeof(InstallerServiceCommand), value, ignoreCase);

                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }


        private static void startInstanceWorker()
        {
            try
            {
                const string PipeName = @"\\.\pipe\{D77AF2CA-3F29-4E97-997D-6C87D64D7A89}";

                byte[] buffer = new byte[BUFSIZE];
                IntPtr hPipe = CreateNamedPipe(PipeName,
                       PIPE_ACCESS_DUPLEX,
                       PIPE_TYPE_BYTE | PIPE_READMODE_BYTE | PIPE_WAIT,
                       MAX_INSTANCES,
                       PIPE_BUFFER_SIZE,
                       PIPE_BUFFER_SIZE,
                       NMPWAIT_USE_DEFAULT_WAIT,
                       IntPtr.Zero);
                IsClosing = false;

                // A zero or invalid handle means creation failed, so the loop body never runs.
                while (hPipe != IntPtr.Zero && hPipe != INVALID_HANDLE_VALUE && IsClosing == false)
                {
                    // ERROR_PIPE_CONNECTED means a client connected before this call, which counts
                    // as success.
                    if (!ConnectNamedPipe(hPipe, IntPtr.Zero) && GetLastError() != ERROR_PIPE_CONNECTED)
                    {
                        DisconnectNamedPipe(hPipe);
                        continue;
                    }

                    uint length = 0;
                    // Loops while the client keeps the pipe open; ReadFile returns false once the
                    // client disconnects or a read fails.
                    while (ReadFile(hPipe, buffer, (uint)buffer.Length, ref length, IntPtr.Zero))
                    {
                        // Decoded with Encoding.Default, so the client must write in that same
                        // encoding.
                        string data = Encoding.Default.GetString(buffer, 0, (int)length);

                        // Example: "Next|abc" gives cmd "Next" and arg "abc"; "|Next" gives just
                        // "Next" because empty parts are dropped; "Next|a|b" has three parts, so
                        // arg is null.
                        string[] args = data.Split(new[] { "|" },
                            StringSplitOptions.RemoveEmptyEntries);
                        if (args.Length <= 0)
                        {
                            Logger.WriteW(String.Format("Data array {0}", data));
                            continue;
                        }

                        var cmd = args[0];
                        string arg = args.Length == 2 ? args[1] : null;
                        Logger.Write(String.Format(@"Message received: {0}", cmd),
                            Logger.MessageStatus.None);
                        Instance.ExecuteCommand(cmd, arg);
                        Logger.Write(String.Format(@"Message processed: {0}", cmd),
                            Logger.MessageStatus.None);

                        uint dwWritten = 0;
                        // Sent after the command is handled, whether or not it parsed, so the
                        // client can wait for it as an acknowledgement.
                        byte[] message = Encoding.Default.GetBytes("OK".ToCharArray());
                        if (!WriteFile(hPipe, message, (uint)message.Length, ref dwWritten, IntPtr.Zero))
                        {
                            uint writeError = GetLastError();
                            if (writeError != ERROR_IO_PENDING)
                            {
                                Logger.WriteW(String.Format("WriteFile error: {0}", writeError));
                            }
                        }

                        // On a pipe this waits until the client has read the reply.
                        if (!FlushFileBuffers(hPipe))
                        {
                            uint flushError = GetLastError();
                            if (flushError != ERROR_IO_PENDING)
                            {
                                Logger.WriteW(String.Format("ERR: {0}", flushError));
                            }
                        }
                    }
                }

                if (hPipe != IntPtr.Zero)
                {
                    DisconnectNamedPipe(hPipe);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteE(String.Format(@"StartInstanceWorker: {0}", ex));
            }

        }



    }
}
