namespace ICSharpCode.SharpZipLib.Zip
{
	/// <summary>
	/// Contains the different values for the compression method
	/// </summary>
	public enum CompressionMethod
	{
		/// <summary>
		/// The data is just stored
		/// </summary>
		Stored = 0,
		/// <summary>
		/// Normal deflated data
		/// </summary>
		Deflated = 8,
		/// <summary>
		///  Reserved by PKZIP for enhanced deflating
		/// </summary>
		Deflate64 = 9,
		/// <summary>
		///  BZip2 data
		/// </summary>
		BZip2 = 11,
		/// <summary>
		/// WinZip AES Compression
		/// </summary>
		WinZipAES = 99,
	}
}
