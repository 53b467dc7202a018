namespace Launcher
{
	/// <summary>
	/// Start-up of the obfuscator's runtime. There is nothing to start, so both callers (the static
	/// constructor and Main) may call it any number of times.
	/// </summary>
	public static class Bootstrapper
	{
		public static void Initialize()
		{
		}
	}
}
