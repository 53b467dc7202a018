namespace Global.SettingsManager
{
    using Global.SettingsManager.Enums;

    /// <summary>
    /// The base settings file manager answer.
    /// </summary>
    public enum BaseSetingsFileManagerAnswer
    {
        /// <summary>
        /// The success.
        /// </summary>
        Success,

        /// <summary>
        /// The file already exists in the list.
        /// </summary>
        FileAlreadyExistsInTheList,

        /// <summary>
        /// The file does not exists.
        /// </summary>
        FileDoesNotExists,

        /// <summary>
        /// The file does not contain settings.
        /// </summary>
        FileDoesNotContainSettings,

        /// <summary>
        /// The general error.
        /// </summary>
        GeneralError
    }
}
