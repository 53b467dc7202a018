using System;

namespace ICSharpCode.SharpZipLib.Core
{
	/// <summary>
	/// Delegate invoked during processing to indicate progress has been made.
	/// This has no meaning for scanning directories.
	/// </summary>
	public delegate void ProgressHandler(object sender, ProgressEventArgs e);
}
