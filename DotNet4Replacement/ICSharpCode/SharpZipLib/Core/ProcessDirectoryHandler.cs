using System;

namespace ICSharpCode.SharpZipLib.Core
{
	/// <summary>
	/// Delegate to invoke when processing directories.
	/// </summary>
	public delegate void ProcessDirectoryHandler(object sender, DirectoryEventArgs e);
}
