using System;

namespace ICSharpCode.SharpZipLib.Core
{
	/// <summary>
	/// Delegate invoked when a file has been completely scanned or
	/// when scanning has been terminated. The latter possibility is
	/// indicated by the value of <see cref="ScanEventArgs.ContinueRunning"/>.
	/// </summary>
	public delegate void CompletedFileHandler(object sender, ScanEventArgs e);
}
