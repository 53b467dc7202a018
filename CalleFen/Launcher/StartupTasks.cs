namespace Launcher
{
	/// <summary>
	/// Start-up work that runs once the licence is validated. It has nothing to do.
	/// </summary>
	public static class StartupTasks
	{
		public static void Run()
		{
		}
	}
}
