namespace Launcher
{
	/// <summary>
	/// Start-up work that runs once the licence is validated. None is known.
	/// </summary>
	public static class StartupTasks
	{
		public static void Run()
		{
		}
	}
}
