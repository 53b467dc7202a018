namespace ICSharpCode.SharpZipLib.Tar
{
	/// <summary>
	/// Defines a delegate used to process extraction/writing tar progress messages
	/// in a standard way.
	/// </summary>
	public delegate void ProgressMessageHandler(TarArchive archive, TarEntry entry, string message);
}
