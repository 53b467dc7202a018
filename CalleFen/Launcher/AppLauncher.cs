/*
 * Starts the desktop application. The static constructor runs first, setting up the registry that
 * supplies strings and creating the logger. Main then scans the arguments for a test-mode flag,
 * checks the license, runs startup tasks, hooks the exception handlers, sets the thread cultures,
 * creates a key pair and starts a background thread. A splash is shown while components load, then
 * the main form runs.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using CalleFen;
using NLog;
using InstUniPacker;

namespace Launcher
{
	[LicenseProvider(typeof(AppLicenseProvider))]
	internal static class AppLauncher
	{
		private static readonly object logger;
		private static object keyPair;

		[STAThread]
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void Main(string[] args)
		{
			Bootstrapper.Initialize();
			// Matching is an exact, case-sensitive comparison, and the loop stops at the first
			// match.
			foreach (string text in args)
			{
				if (text == ModuleRegistry.GetString(56840))
				{
					Global.Variables.IsTestSystem = true;
					Process.GetCurrentProcess().StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
					break;
				}
			}
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			// Uses the provider named in the class's LicenseProvider attribute and throws
			// LicenseException if no license is granted, which stops startup here.
			LicenseManager.Validate(typeof(AppLauncher));
			StartupTasks.Run();
			DevExpress.UserSkins.OfficeSkins.Register();
			// The handlers are attached only after the license check and startup tasks, so
			// exceptions thrown before this point bypass them.
			AppDomain.CurrentDomain.UnhandledException += AppLauncher.OnUnhandledException;
			Application.ThreadException += AppLauncher.OnThreadException;
			Thread.CurrentThread.CurrentCulture = new CultureInfo(ModuleRegistry.GetString(56866));
			Thread.CurrentThread.CurrentUICulture = new CultureInfo(ModuleRegistry.GetString(56880));
			// Replaces the empty string set by the static constructor.
			AppLauncher.keyPair = new RsaUniPacker((string)null).GenKeysPair();
			Thread thread = new Thread(AppLauncher.RunBackgroundWork);
			thread.Start();
			((Logger)AppLauncher.logger).Trace(ModuleRegistry.GetString(56888));
			Global.GlobalSettings.Init();
			Global.SpecialForms.Splash splash = new Global.SpecialForms.Splash(ModuleRegistry.GetString(56970), true, default(Point));
			// The finally block disposes the splash even if loading throws.
			try
			{
				AppLauncher.LoadComponents(true);
			}
			finally
			{
				if (splash != null)
				{
					splash.Dispose();
				}
			}
			Global.SpecialForms.Splash.LoadingForm.Message = ModuleRegistry.GetString(57020);
			Global.SpecialForms.Splash.LoadingForm.Show();
			Application.DoEvents();
			// Blocks until the main form closes.
			Application.Run(new NewMainForm());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void OnThreadException(object sender, object e)
		{
			// The argument is typed as object, so it is cast to reach the exception.
			Exception exception = ((ThreadExceptionEventArgs)e).Exception;
			((Logger)AppLauncher.logger).Error(exception.ToString());
			DevExpress.XtraEditors.XtraMessageBox.Show(exception.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void OnUnhandledException(object sender, object e)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void LoadComponents(bool showProgress)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RunBackgroundWork()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static AppLauncher()
		{
			Bootstrapper.Initialize();
			ModuleRegistry.Initialize();
			AppLauncher.logger = AppLauncher.CreateLogger();
			AppLauncher.keyPair = string.Empty;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object CreateLogger()
		{
			return LogManager.GetCurrentClassLogger();
		}
	}
}
