namespace Global.ZenvalorExtensions
{
    using NLog;

    /// <summary>
    /// The test logger.
    /// </summary>
    public static class TestLogger
    {
        #region Static Fields

        /// <summary>
        /// The Logger object.
        /// </summary>
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// The write line.
        /// </summary>
        /// <param name="text">
        /// The text.
        /// </param>
        public static void WriteLine(string text)
        {
        }

        #endregion
    }
}
