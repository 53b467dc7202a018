namespace Resources
{
    /// <summary>
    /// Texts of the installer actions. The uninstall paths are relative to the folder
    /// UninstallPathFormat builds from install path, locale, product name and version.
    /// </summary>
    public static class Strings
    {
        public const string CustomAction = "Custom action";
        public const string DebugDelayAction = "Debug delay";
        public const string CreateUninstallerAction = "Create uninstaller";
        public const string SaveUninstallSettingsAction = "Save uninstall settings";
        public const string SaveUninstallSettingsActionError = "Cannot save the uninstall settings to {0}";

        public const string UninstallPathFormat = "{0}\\{1}\\{2}\\{3}";
        public const string UninstallFolderName = "\\Uninstall";
        public const string UninstallSettingsFileName = "\\Uninstall\\inst_host.config";
        public const string UninstallSourceFileName = "\\Uninstall\\InstHost.exe";
        public const string UninstallFileName = "\\Uninstall\\Uninstall.exe";
    }
}
