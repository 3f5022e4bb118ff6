/*
 * Starts the desktop app as a single instance. On startup it sets up the shared system object and
 * the API user agent. It then either brings the running instance's window forward and exits, or
 * opens the sign-in window. Exceptions that reach the dispatcher are logged, and on exit the
 * user-scoped settings go back to their defaults.
 */
using System;
using System.Threading;
using System.Windows;
using TALRORO.Common;
using TALRORO.Common.Util;

namespace TALRORO.ADAgent
{
	public partial class App : Application
	{
		public const string LOGINFOHEADER = "";

		public App()
		{
			DispatcherUnhandledException += App_DispatcherUnhandledException;
		}

		private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
		{
			LogUtil.LogError(e.Exception);
			Thread.Sleep(200);
		}

		protected override void OnStartup(StartupEventArgs e)
		{
			WellaNoSystem.Instance.StartApp(App.LOGINFOHEADER, "www.wellano.example", "YOUR_APP_ID", "10", true, true);

            TALRORO.APILibrary.APIConfig.UserAgent = "ADAgent " + GetVersion()
                + ";Microsoft Windows [Version " + Environment.OSVersion.Version?.ToString() + "]"
                + (Environment.Is64BitOperatingSystem ? " 64bit" : " 32bit")
                + ";" + Environment.MachineName;

			LogUtil.LogInfo("ADAgent Start!");
			LogUtil.LogInfo("SettingsPath:" + DictUtil.SettingsFilePath);

			base.OnStartup(e);
		}

		protected override void OnExit(ExitEventArgs e)
		{
			ADAgent.Properties.Settings settings = new ADAgent.Properties.Settings();
			// Reset restores the saved user settings, including w, to their defaults when the app
			// closes.
			settings.Reset();

			LogUtil.LogInfo("ADAgent Exit!");
			System.Threading.Thread.Sleep(200);
			base.OnExit(e);
		}

		protected void Application_Startup(object sender, StartupEventArgs e)
		{
			try
			{
				if (Win32APIUtil.IsProgramRuning("ADAgentMutex"))
				{
					ADAgent.Properties.Settings settings = new ADAgent.Properties.Settings();
					// The handle comes from the user-scoped long setting w, which defaults to 0;
					// it is cast to IntPtr and passed to ShowWindow.
					var intPtr = (IntPtr)settings.w;
					LogUtil.LogInfo("WindowIntPtr:" + intPtr.ToString());

					Win32APIUtil.ShowWindow(intPtr);
					Environment.Exit(0);
				}
				else
				{
					StartupUri = new Uri("/Logon.xaml", UriKind.Relative);
				}
			}
			catch (Exception ex)
			{
				LogUtil.LogError(ex);
				return;
			}
		}

		public static string GetVersion()
		{
			try
			{
				String version1 = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
				version1 = version1.Substring(0, version1.LastIndexOf('.'));
				return "V" + version1;
			}
			catch
			{
				return "";
			}
		}
	}
}
