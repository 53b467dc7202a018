namespace Launcher
{
	/// <summary>
	/// Start-up of the obfuscator's runtime. These sources hold no such runtime, so there is nothing
	/// to start; both callers (the static constructor and Main) may call it any number of times.
	/// </summary>
	public static class Bootstrapper
	{
		public static void Initialize()
		{
		}
	}
}
