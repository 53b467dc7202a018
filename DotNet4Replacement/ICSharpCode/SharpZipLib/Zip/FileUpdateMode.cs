namespace ICSharpCode.SharpZipLib.Zip
{
	/// <summary>
	/// Defines the contents of the central directory used by the zip.
	/// </summary>
	public enum FileUpdateMode
	{
		/// <summary>
		/// Both the index and offset of previously added data can be updated.
		/// This is the default and preferred mode.
		/// </summary>
		Safe,
		/// <summary>
		/// Only the index is changed allowing for smaller footprint but data
		/// offset changes may cause verification to fail.
		/// </summary>
		Direct
	}
}
