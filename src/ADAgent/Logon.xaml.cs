/*
 * Signs in over two background stages. The button, the Enter key and the load handler all call
 * btnLogon_Click, which checks the connection and the input before calling
 * LogonByUserNameAndPassword. The first stage checks the account; on success the credentials are
 * saved and the second stage reads the domain server settings and builds the directory API object
 * kept in _adAPI. Every failure goes through showMessage, which brings back the sign-in form.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using TALRORO.ADAgentLibrary;
using TALRORO.Common;
using TALRORO.Common.ActiveDirectory;
using TALRORO.Common.Util;
using TALRORO.WindowsPhoneDataEntities.MOD;
using TALRORO.DriveMapping.Control;
using TALRORO.ADAgent.Util;
using TALRORO.ADAgent.Resource;
using TALRORO.ADAgent.ViewModels;

namespace TALRORO.ADAgent
{
	public partial class Logon : CustWindowBase
	{
		bool islogoff = false;
		string username = String.Empty;
		string password = String.Empty;

		ActiveDirectoryAPI _adAPI;

		public Logon()
		{
			InitializeComponent();
			hyperlinkSignUp.Inlines.Add(new Run(AppRes.SignUpRemain));
		}

		public Logon(bool logoff)
			: this()
		{
			islogoff = logoff;

			StaticView.VmBasicInfo = null;
		}

		private void WinLogon_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				this.txtUsername.Text = Singleton<ConfigHelper>.Instance.GetValue("ConfigHelper_TALROROGroupUserName");
				this.txtPassword.Password = Singleton<ConfigHelper>.Instance.GetValue("ConfigHelper_TALROROUserPassword");

				WinUtil.SaveWinSettings(this);

				if (!islogoff && !string.IsNullOrEmpty(this.txtUsername.Text) && !string.IsNullOrEmpty(this.txtPassword.Password))
				{
					// When both saved values are present and this is no log-off, sign-in starts without a click; the null
					// sender and args are fine because the handler never reads them.
					this.btnLogon_Click(null, null);
				}
			}
			catch (Exception ex)
			{
				LogUtil.LogError(ex);
			}
		}

		public void btnLogon_Click(Object sender, RoutedEventArgs e)
		{
			try
			{
				if (!InternetUtil.IsConnected())
				{
					MessageBox.Show(AppRes.NetError);
					return;
				}

				this.username = this.txtUsername.Text.Trim();
				this.password = this.txtPassword.Password;

				string message = "";
				if (string.IsNullOrEmpty(this.username))
				{
					message = AppRes.UsernameMissed + "\r\n";
				}
				if (string.IsNullOrEmpty(this.password))
				{
					// Messages accumulate, so when both fields are empty the box shows two lines,
					// user name first.
					message += AppRes.PasswordMissed + "\r\n";
				}

				if (!string.IsNullOrEmpty(message))
				{
					this.showMessage(message);
					return;
				}

				this.LogonByUserNameAndPassword();
			}
			catch (Exception ex)
			{
				LogUtil.LogError(ex);
			}
		}

		private void showMessage(string message)
		{
			// The window may be hidden when a failure is reported, so it is shown first, and the
			// form is re-enabled so the user can retry.
			if (!this.IsVisible)
			{
				this.Show();
			}

			this.enableUI(true);

			CustomMsgBox.Show(message, this);
		}

		private void enableUI(bool isenable)
		{
			// Both grids sit in the same row, so only one of the progress view and the sign-in
			// form is visible at a time.
			this.btnLogon.IsEnabled = isenable;

			if (isenable)
			{
				this.gridProgress.Visibility = System.Windows.Visibility.Collapsed;
				this.gridSignIn.Visibility = System.Windows.Visibility.Visible;
				this.loadingCircle.Stop();
			}
			else
			{
				this.gridProgress.Visibility = System.Windows.Visibility.Visible;
				this.gridSignIn.Visibility = System.Windows.Visibility.Collapsed;
				this.loadingCircle.Start();
			}
		}

		private void LogonByUserNameAndPassword()
		{
			this.enableUI(false);
			this.txtProgress.Text = AppRes.SignInProgressTALRORO;

			AsyncUI.AsyncRun(() =>
			{
                FuncResult<bool> logonResult = Singleton<APIUtil>.Instance.APILogonSync(this.username, this.password);

				// An empty string from this stage means success; otherwise it is the error text,
				// falling back to the generic message when the service gives no description.
				if (!logonResult.Result)
				{
					if (!string.IsNullOrEmpty(logonResult.Description))
						return logonResult.Description;
					else
						return AppRes.UserNameOrPasswordError;
				}

				return "";
			}, (string result) =>
			{
				if (!string.IsNullOrEmpty(result))
				{
					this.showMessage(result);
					return;
				}

				string userType = WellaNoSystem.Instance.Customer.UserType.ToUpper();
				if (userType != "G" && userType != "H" && userType != "I" && userType != "V")
				{
					this.showMessage(AppRes.NotGroupAdminUser);
					return;
				}

				this.txtProgress.Text = AppRes.SignInProgressAD;

				// Credentials and status are saved only after both the account check and the
				// user-type check pass, and these saved values are what the load handler reads for
				// automatic sign-in.
				Singleton<ConfigHelper>.Instance.SetValue("ConfigHelper_TALROROGroupUserName", this.username);
				Singleton<ConfigHelper>.Instance.SetValue("ConfigHelper_TALROROUserPassword", this.password);
				Singleton<ConfigHelper>.Instance.SetValue("ConfigHelper_Status", AppRes.Start);

				AsyncUI.AsyncRun<bool>(() =>
				{
					try
					{
						StaticView.InitialDomainServer(null);

						string server = StaticView.VmDomainServer.Server;
						string adminuser = StaticView.VmDomainServer.Administrator;
						string adminpassword = StaticView.VmDomainServer.Password;

						// An empty server, administrator or password, or any exception, yields
						// false and no API object is built.
						if (server == "" || adminuser == "" || adminpassword == "")
						{
							return false;
						}

						_adAPI = new ActiveDirectoryAPI(server, adminuser, adminpassword, true);

						return true;
					}
					catch
					{
						return false;
					}

				}, (bool apiresult) =>
				{
					if (apiresult)
					{
						TALRORO.ADAgent.Windows.WindowMain windowmain = new TALRORO.ADAgent.Windows.WindowMain(_adAPI);
						windowmain.Show();
					}
					else
					{
						// Without a usable domain configuration the settings window opens with
						// argument 2 instead of the main window; either way this window then
						// closes.
						WinUtil.ShowSettingsWindow(2, null);
					}
					this.Close();
				});
			});

		}

		void InputBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				this.btnLogon_Click(null, null);
			}
		}

		private void hyperlinkSignUp_Click(object sender, RoutedEventArgs e)
		{
			BrowserUtil.Navigate(WellaNoSystem.Instance.GetSignUpUri());
		}
	}
}
