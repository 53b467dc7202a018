namespace ICSharpCode.SharpZipLib.Core
{
	/// <summary>
	/// Scanning filters support filtering of names.
	/// </summary>
	public interface IScanFilter
	{
		/// <summary>
		/// Test a name for a match.
		/// </summary>
		/// <param name="name">The name to test.</param>
		/// <returns>True if the scan should continue, false otherwise.</returns>
		bool IsMatch(string name);
	}
}
