namespace InstResources
{
	/// <summary>
	/// Texts of the copy actions.
	/// </summary>
	public static class StringResources
	{
		public const string CopyFileAction = "Copy file";
		public const string CopyFolderAction = "Copy folder";
		public const string ActionCompleted = "Action completed";
		public const string UndoingAction = "Undoing action";
		/// <summary>{0} action name, {1} error.</summary>
		public const string InstallProcessError = "{0} failed: {1}";
	}

	/// <summary>
	/// Progress and log texts of the copy actions.
	/// </summary>
	public static class GlobalSettings
	{
		public const string CopyingFile = "Copying file...";
		/// <summary>{0} source folder, {1} destination folder.</summary>
		public const string CopyingFolder = "Copying folder {0} to {1}";
		/// <summary>{0} action name, {1} folder.</summary>
		public const string FolderDoesNotExist = "{0}: folder {1} does not exist";
	}

	/// <summary>
	/// Texts and registry names of SaveFileFromResourceAction. The saved file is recorded under the
	/// product's registration key, Software\Manufacturer\Locale\Name\Version\Files.
	/// </summary>
	public static class LocTable
	{
		public const string ProductFilesRegistryPath = "Software\\";
		public const string PathAssocProductFilesRegistry = "\\";
		/// <summary>{0} locale, {1} name, {2} version.</summary>
		public const string SubKeyName = "{0}\\{1}\\{2}";
		public const string ArrayKeyBasedOnRelativePath = "Files";
		public const string fileAssocSuffix = "\\Files";
		public const string RelativeFilePath = "File";
		public const string ExternalActionRegisterFiles = "Registering files...";
		public const string ExternalActionUnregisterFiles = "Unregistering files...";
		public const string Error = ": ";
		public const string ErrorCreationOfRegistryKey = "Cannot create the registry key: ";
	}
}
