namespace Global.ZenvalorExtensions
{
    /// <summary>
    /// The sync objects.
    /// </summary>
    public class SyncObjects
    {
        #region Static Fields

        /// <summary>
        /// The input syncer.
        /// </summary>
        public static readonly object InputSyncer = new object();

        /// <summary>
        /// The list syncer.
        /// </summary>
        public static readonly object ListSyncer = new object();

        /// <summary>
        /// The table syncer.
        /// </summary>
        public static readonly object TableSyncer = new object();

        #endregion
    }
}
