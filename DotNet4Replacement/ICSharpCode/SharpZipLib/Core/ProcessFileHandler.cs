using System;

namespace ICSharpCode.SharpZipLib.Core
{
	/// <summary>
	/// Delegate to invoke when processing files.
	/// </summary>
	public delegate void ProcessFileHandler(object sender, ScanEventArgs e);
}
