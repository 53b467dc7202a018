namespace Global.SettingsManager.Enums
{
    /// <summary>
    /// The settings type.
    /// </summary>
    public enum SettingsType
    {
        /// <summary>
        /// The data.
        /// </summary>
        Data,

        /// <summary>
        /// The settings.
        /// </summary>
        Settings,

        /// <summary>
        /// The snippets.
        /// </summary>
        Snippets,

        /// <summary>
        /// The external assemblies.
        /// </summary>
        ExternalAssemblies
    }
}
