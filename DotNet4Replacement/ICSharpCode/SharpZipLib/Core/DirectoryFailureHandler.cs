namespace ICSharpCode.SharpZipLib.Core
{
	/// <summary>
	/// Directory failure handler delegate type
	/// </summary>
	public delegate void DirectoryFailureHandler(object sender, ScanFailureEventArgs e);
}
