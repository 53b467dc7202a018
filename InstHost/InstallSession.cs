/*
 * Keeps the current install run in a static field. Start replaces it with a session bound to a
 * processor, and IsAborted asks that processor.
 */
using InstInterface;

namespace InstHost
{
    /// <summary>
    /// The install run in progress: whether its processor was asked to abort.
    /// </summary>
    internal class InstallSession
    {
        /// <summary>
        /// Starting with a session without a processor means Current is never null and IsAborted
        /// reads false before any Start.
        /// </summary>
        private static InstallSession current = new InstallSession(null);
        private readonly IProductInstallInstructionProcessor processor;

        private InstallSession(IProductInstallInstructionProcessor processor)
        {
            this.processor = processor;
        }

        public static InstallSession Current
        {
            get { return current; }
        }

        public bool IsAborted
        {
            // Without a processor there is nothing to abort, so the answer is false.
            get { return processor != null && processor.IsAbortedByUser; }
        }

        public static void Start(IProductInstallInstructionProcessor processor)
        {
            current = new InstallSession(processor);
        }
    }
}
