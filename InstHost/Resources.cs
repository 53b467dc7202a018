/*
 * Constant English strings: some are whole sentences, and others are meant to be joined with more
 * text or formatted.
 */
namespace InstHost
{
    /// <summary>
    /// Texts the wizard shows and logs.
    /// </summary>
    internal static class Resources
    {
        internal const string STR_INSTALLATION_COMPLETED = "Installation completed.";
        internal const string STR_INSTALLATION_COMPLETED_WITH_ERRORS = "Installation completed with errors.";
        /// <summary>
        /// Ends with a colon and a space so that the failure reason can follow.
        /// </summary>
        internal const string STR_INSTALLATION_FAILED = "Installation failed: ";
        internal const string STR_ABORTING_INSTALLATION = "Installation aborted.";
        /// <summary>
        /// A format string: {0} is filled in through string.Format.
        /// </summary>
        internal const string STR_SHORTCUT_SECTION_HEADER = "Shortcuts of {0}";
        internal const string STR_PROCESS_CANCEL_QUESTION = "Do you really want to cancel the installation?";
        internal const string STR_INSTALLAITON_MENU = "Setup";
        internal const string STR_WARNING = "Warning";
    }
}
