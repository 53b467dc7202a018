namespace Launcher
{
	/// <summary>
	/// The obfuscator's string table: every look-up gives an empty string.
	/// </summary>
	public static class ModuleRegistry
	{
		public static void Initialize()
		{
		}

		public static string GetString(int id)
		{
			return string.Empty;
		}
	}
}
