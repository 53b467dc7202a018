namespace InstInterface.InstallerActions
{
    /// <summary>
    /// Names in a product's registration key (HKCU Software\Manufacturer\Locale\Name\Version).
    /// </summary>
    public static class Constants
    {
        public const string INSTALLER_INSTALL_DIR = "InstallDir";
        public const string INSTALLER_FILES_KEY = "Files";
        public const string INSTALLER_FILES_KEY_VALUE = "Dir";
    }
}
