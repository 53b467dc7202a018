namespace Global.SettingsManager.Enums
{
    /// <summary>
    /// The products.
    /// </summary>
    public enum Products
    {
        /// <summary>
        /// The zenvalor poster.
        /// </summary>
        ZenvalorPoster,

        /// <summary>
        /// The proxy checker.
        /// </summary>
        ProxyChecker,

        /// <summary>
        /// The zenvalor box.
        /// </summary>
        ZenvalorBox,

        /// <summary>
        /// The Twitter automation.
        /// </summary>
        TwitterAutomation,

        /// <summary>
        /// Global GallaNo
        /// </summary>
        GallaNo,

        /// <summary>
        /// The zenvalor droid.
        /// </summary>
        ZenvalorDroid
    }
}
