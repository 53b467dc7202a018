namespace Global.ZenvalorExtensions
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// The control extensions.
    /// </summary>
    public static class ControlExtensions
    {
        /// <summary>
        /// Invokes if required.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="action">The action.</param>
        /// <param name="args">The arguments.</param>
        public static void InvokeIfRequired(this Control control, Action<object[]> action, params object[] args)
        {
            // Invoke is synchronous: the caller waits until the UI thread has run the action, and
            // exceptions are rethrown on the calling thread.
            if (control.InvokeRequired)
            {
                control.Invoke(action, new object[] { args });
            }
            else
            {
                action(args);
            }
        }

        /// <summary>
        /// Invokes the action in the context of the UI thread if required.
        /// </summary>
        /// <param name="control">
        /// The control.
        /// </param>
        /// <param name="action">
        /// The action to be executed.
        /// </param>
        public static void InvokeIfRequired(this Control control, Action action)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(action);
            }
            else
            {
                action();
            }
        }
    }
}
