using System;

namespace ICSharpCode.SharpZipLib.Core
{
	/// <summary>
	/// Delegate invoked during processing of files when a failure occurs.
	/// </summary>
	public delegate void FileFailureHandler(object sender, ScanFailureEventArgs e);
}
