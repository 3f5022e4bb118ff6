/*
 * Runs the agent's settings window in two modes, chosen by whether a parent window is passed. With
 * a parent, it loads four shared view models (basic account, group account, domain server, default
 * settings) and rebinds each tab's controls when that model raises Loaded. Without a parent, it
 * acts as a first-run domain server setup: only the domain server model is loaded, most tabs are
 * disabled, and a successful save opens the main window. Tab switching shows one content grid and
 * its matching button row, both picked by the header button's Tag. The window detaches its Loaded
 * handlers from the shared view models when it closes, and a static flag reports whether the
 * window is open.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using TALRORO.ADAgent.Resource;
using TALRORO.ADAgent.Util;
using TALRORO.ADAgent.ViewModels;
using TALRORO.Common;
using TALRORO.Common.ActiveDirectory;
using TALRORO.Common.Util;
using TALRORO.ControlLibrary.Controls;
using TALRORO.DriveMapping.Control;
using TALRORO.WindowsPhoneDataEntities.MOD;


namespace TALRORO.ADAgent.Windows
{
    /// <summary>
    /// Interaction logic for WinSettings.xaml
    /// </summary>
    public partial class WinSettings : TALRORO.ADAgentLibrary.CustWindowBase
    {
        /// <summary>
        /// Set true once the window has loaded and false after it closes, so other code can check
        /// for an open settings window.
        /// </summary>
        private static bool isShowing = false;

        public static bool IsShowing
        {
            get { return isShowing; }
        }

        /// <summary>
        /// Built once per process by the static constructor. It stays null if reading the assembly
        /// version fails, in which case the About text is left empty.
        /// </summary>
        private static string version;
        static WinSettings()
        {
            try
            {
                System.Version v = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                version = AppRes.Version + v.Major.ToString() + "." + v.Minor.ToString() + AppRes.VersionBuild + v.Build.ToString();
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex);
            }
        }

        /// <summary>
        /// Windows service name passed to every troubleshooting check, restart and stop call.
        /// </summary>
        private string svcName = "WellaNo Active Directory Agent Service";

        /// <summary>
        /// lstTabGrids and lstBtnsStackPanel are parallel lists in the same order, so one index
        /// shows a content grid and its button row: 0 basic, 1 group, 2 domain server, 3 settings,
        /// 4 about, 5 troubleshooting.
        /// </summary>
        private List<Grid> lstTabGrids = null;
        private List<StackPanel> lstBtnsStackPanel = null;
        public WinSettings(int tabIndex,Window parent)
        {
            this.InitializeComponent();
            try
            {
                txtVersion.Text = version;
                this.Closed += new EventHandler(WinSettings_Closed);
                this.CloseButtonClosing += new System.ComponentModel.CancelEventHandler(WinSettings_Closing);

                // A null parent is what switches the window into first-run domain server mode. The
                // Closing, Loaded and save handlers all test Owner for this.
                this.Owner = parent;
                if (this.Owner != null)
                {
                    // The handlers given here are removed again in WinSettings_Closed, so the two
                    // lists must stay in step.
                    StaticView.InitialAll(new EventHandler(VmDomainServer_Loaded), new EventHandler(VmBasicInfo_Loaded)
                        , new EventHandler(VmGroupAccount_Loaded), new EventHandler(VmSettings_Loaded));
                }
                else
                {
                    this.Title = AppRes.DomainServerSettingsTitle;
                    StaticView.InitialDomainServer(new EventHandler(VmDomainServer_Loaded));
                }
                lstTabGrids = new List<Grid>(){gridBasic,gridGroupAccount,gridDomainServer,gridSettings,gridAbout,gridEventLog};
                lstBtnsStackPanel = new List<StackPanel>() { gridBasicBtns, gridGroupBtns, gridDomainBtns, gridSettingsBtns, gridAboutBtns, gridEventLogBtns };
                // Called last because the Selected handler reads both lists, which must exist
                // before any tab is selected.
                setTab(tabIndex);
            }
            catch(Exception ex)
            {
                LogUtil.LogError(ex);
            }
        }

        /// <summary>
        /// Only in first-run mode does the close button ask for confirmation. The default answer is
        /// No, and No cancels the close.
        /// </summary>
        void WinSettings_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (this.Owner == null 
                && MessageBox.Show(AppRes.SettingDomainServerWarning, AppRes.Warning, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No)==MessageBoxResult.No)
            {
                e.Cancel = true;
            }
        }
        
        private void CustWindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.Owner == null)
                {
                    // Header positions 0, 1, 3 and 4 are Basic, Group, Settings and
                    // Troubleshooting. This leaves only Domain Server (position 2) and About
                    // (position 5) usable in first-run mode.
                    spHeader.Children[0].IsEnabled = false;
                    spHeader.Children[1].IsEnabled = false;
                    spHeader.Children[3].IsEnabled = false;
                    spHeader.Children[4].IsEnabled = false;
                }

                // ActualWidth is only known after layout, which is why the landing URL width is
                // copied here rather than in the constructor.
                this.txtLandingUrl.Width = this.txtcb.ActualWidth;

                isShowing = true;
                WinUtil.SaveWinSettings(this);
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex);
            }


        }

        private void WinSettings_Closed(object sender, EventArgs e)
        {
            try
            {
                // The view models are static and outlive this window. Without removing the
                // handlers, a closed window would stay referenced and its controls would still be
                // updated. Creating a new delegate works for removal because delegates compare by
                // target and method.
                if (this.Owner != null)
                {
                    
                    StaticView.VmBasicInfo.Loaded -= new EventHandler(VmBasicInfo_Loaded);
                    StaticView.VmDefaultSettings.Loaded -= new EventHandler(VmSettings_Loaded);
                    StaticView.VmDomainServer.Loaded -= new EventHandler(VmDomainServer_Loaded);
                    StaticView.VmGroupAccount.Loaded -= new EventHandler(VmGroupAccount_Loaded);
                }
                else
                {
                    StaticView.VmDomainServer.Loaded -= new EventHandler(VmDomainServer_Loaded);
                }
                isShowing = false;
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex);
            }
        }




        #region Head

        /// <summary>
        /// Picks the header by its position in spHeader, while the shown grid comes from the
        /// header's Tag. These differ for the last two headers: position 4 has Tag 5 and position 5
        /// has Tag 4, so setTab(4) shows the troubleshooting grid.
        /// </summary>
        private void setTab(int tabIndex)
        {
            (spHeader.Children[tabIndex] as ControlTabHeaderButton).IsSelected = true;
        }

        private void ControlTabHeaderButton_Selected(object sender, EventArgs e)
        {
            try
            {
                // A Tag that cannot be parsed falls back to 0, the basic account tab. The
                // troubleshooting buttons also call this handler directly, with null event args.
                int index = StringUtil.StrToInt((sender as ControlTabHeaderButton ).Tag, 0);
                for (int i = 0; i < lstTabGrids.Count; i++)
                {
                    if (i == index)
                    {
                        lstTabGrids[i].Visibility = Visibility.Visible;
                        lstBtnsStackPanel[i].Visibility = Visibility.Visible;
                    }
                    else
                    {
                        lstTabGrids[i].Visibility = Visibility.Collapsed;
                        lstBtnsStackPanel[i].Visibility = Visibility.Collapsed;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex);
            }

        }

        #endregion

        #region Settings

        private void VmSettings_Loaded(object sender, EventArgs e)
        {
            // BeginInvoke moves the work onto the window's UI thread, whatever thread raised
            // Loaded.
            this.Dispatcher.BeginInvoke(new DelegateDispatcher(() =>
            {
                try
                {
                    gridSettings.DataContext = StaticView.VmDefaultSettings;
                    // numSpace is assigned first so that the next line overrides any download
                    // value that numSpace_ValueChanged derives from it. Swapping the two lines
                    // would replace the saved download limit with four times the space.
                    numSpace.Value = StaticView.VmDefaultSettings.DefaultMaxSpace;

                    numDownloadBytes.Value = StaticView.VmDefaultSettings.DefaultMaxDownloadBytes;
                  
                    // The button text, not a separate field, records which action the button does
                    // next. ButtonStopService_Click reads it back.
                    if (StaticView.VmDefaultSettings.ServiceState == AppRes.Stopped)
                    {
                        btnStartService.Text = AppRes.btnStartService;
                    }
                    else
                    {
                        btnStartService.Text = AppRes.btnStopService;
                    }
                }
                catch (Exception ex)
                {
                    LogUtil.LogError(ex);
                }
            }));

        }
        /// <summary>
        /// Toggles the service depending on the current button text, then flips the text. For
        /// example, with "Stop" showing, it stops the service and shows "Start".
        /// </summary>
        private void ButtonStopService_Click(object sender, RoutedEventArgs e)
        {
            if (btnStartService.Text == AppRes.btnStopService)
            {
                StaticView.VmDefaultSettings.StopService();
                btnStartService.Text = AppRes.btnStartService;
            }
            else
            {
                StaticView.VmDefaultSettings.StartService();
                btnStartService.Text = AppRes.btnStopService;
            }
        }

        private void numSpace_ValueChanged(object sender, RoutedPropertyChangedEventArgs<long> e)
        {
            // Keeps the download limit at four times the space limit whenever space changes; for
            // example, a space of 10 sets download bytes to 40.
            numDownloadBytes.Value = numSpace.Value * 4;
        }

        private void ButtonSaveSpaceDownloadBytes_Click(object sender, RoutedEventArgs e)
        {
            SaveData(numSpace.Value, numDownloadBytes.Value);
        }

        public void SaveData(long space, long downloadbytes, bool iscachecredential = false, bool isautocreatesubuser = false)
        {
            // The checkbox states are read here on the UI thread, before the background work
            // starts, because the background lambda must not touch controls.
            iscachecredential = cbEnableServerCacheCredential.IsChecked.Value;
            isautocreatesubuser = cbAutoCreateSubUser.IsChecked.Value;

            loadingCircle.Start();
            // The first lambda runs the server call in the background and returns an error text,
            // with an empty string meaning success. The second lambda gets that text back on the
            // UI side.
            AsyncUI.AsyncRun(() =>
            {
                try
                {
                    FuncResult<bool> answer = VMSettings.SaveDataToServer(space, downloadbytes, iscachecredential, isautocreatesubuser);
                    if (answer.Result) { 
                        return "";
                    }
                    if (!String.IsNullOrEmpty(answer.Description))
                    {
                        return answer.Description;
                    }
                    // Used when the server rejects the save without giving a description.
                    return AppRes.UserNameOrPasswordError;
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
            }, result =>
            {
                loadingCircle.Stop();
                // A non-empty result is shown to the user and the local copy is not updated.
                if (!String.IsNullOrEmpty(result))
                {
                    CustomMsgBox.Show(result, this);
                    return;
                }
                // Stores the values locally only after the server accepted them. The
                // auto-change-password flag is saved here but is not sent to the server.
                StaticView.VmDefaultSettings.SaveDataSpace(numSpace.Value, numDownloadBytes.Value, cbAutoCreateSubUser.IsChecked.Value, cbAutoChangePassword.IsChecked.Value, cbEnableServerCacheCredential.IsChecked.Value);
                MessageBox.Show(AppRes.SaveSettingsSuccess);
            });
        }

        private void cbAutoCreateSubUser_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // The landing page URL is fetched in the background, and the panel appears only if
                // the fetch returns a non-null value. The text shown is the view model's
                // LandingPageUrl property rather than the returned string.
                loadingCircle.Start();

                AsyncUI.AsyncRun(() =>
                {
                    return StaticView.VmDefaultSettings.GetLandingPageUrl();
                }, (string url) =>
                {
                    loadingCircle.Stop();
                    if (url != null && cbAutoCreateSubUser.IsChecked == true)
                    {
                        this.spLandingUrl.Visibility = Visibility.Visible;
                        this.txtLandingUrl.Text = StaticView.VmDefaultSettings.LandingPageUrl;
                    }
                });
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex);
            }
        }

        private void cbAutoCreateSubUser_Unchecked(object sender, RoutedEventArgs e)
        {
            this.spLandingUrl.Visibility = Visibility.Collapsed;
            // Also stops the spinner, in case the URL fetch started by the Checked handler has not
            // finished yet.
            loadingCircle.Stop();
        }

        private void txtLandingUrl_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (StaticView.VmDefaultSettings != null)
            {
                BrowserUtil.Navigate(StaticView.VmDefaultSettings.LandingPageUrl);
            }
        }

        #endregion

        #region Basic account
        private void VmBasicInfo_Loaded(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(new DelegateDispatcher(() =>
            {
                try
                {
                    // Bound to the account singleton's customer object rather than to a view model
                    // property.
                    gridUserInfo.DataContext = WellaNoSystem.Instance.Customer;
                    gridBalance.DataContext = StaticView.VmBasicInfo.Balance;
                }
                catch (Exception ex)
                {
                    LogUtil.LogError(ex);
                }
            }));
        }
        private void ButtonRefreshBasicInfo_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the DataContexts blanks the old values until the refreshed model raises
            // Loaded and VmBasicInfo_Loaded binds them again.
            gridUserInfo.DataContext = null;
            gridBalance.DataContext = null;
            StaticView.VmBasicInfo.Refresh();
        }
        private void ButtonGotoTALRORO_Click(object sender, RoutedEventArgs e)
        {
           BrowserUtil.Navigate(WellaNoSystem.Instance.GetWellaNoUri());
        }
        #endregion

        #region Group account

        private void VmGroupAccount_Loaded(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(new DelegateDispatcher(() =>
            {
                try
                {
                    gridgroupInfo.DataContext = StaticView.VmGroupAccount.GroupAccountInfo;
                }
                catch (Exception ex)
                {
                    LogUtil.LogError(ex);
                }
            }));

        }

        private void ButtonRefreshGroupAccount_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern as the basic refresh: the panel stays empty until VmGroupAccount_Loaded
            // rebinds it.
            gridgroupInfo.DataContext = null;
            StaticView.VmGroupAccount.Refresh();
        }

        private void ButtonUpgradeGroupAccount_Click(object sender, RoutedEventArgs e)
        {
            BrowserUtil.Navigate(WellaNoSystem.Instance.GetSubscribeUri());
        }
        #endregion

        #region Domain server
        private void VmDomainServer_Loaded(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(new DelegateDispatcher(() =>
            {
                try
                {
                    gridDomainServer.DataContext = StaticView.VmDomainServer;
                    // PasswordBox.Password cannot be data bound, so the stored password is copied
                    // in by hand.
                    this.pswBox.Password = StaticView.VmDomainServer.Password;

                    // When no server has been saved, the textbox is prefilled with the detected
                    // current domain server. Only the textbox changes; the view model keeps its
                    // empty value until the user saves.
                    if (StaticView.VmDomainServer.Server == "" )
                    {
                        txtServer.Text = ActiveDirectoryAPI.TryGetCurrentDomainServer();
                    }
                  

                }
                catch (Exception ex)
                {
                    LogUtil.LogError(ex);
                }
            }));

        }


        private void ButtonSaveDomain_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!checkInput())
                    return;
                // The field values are copied into locals on the UI thread so the background test
                // never reads controls. The button is disabled to block a second submit while the
                // test runs.
                string newserver = txtServer.Text.Trim();
                string newadmin = txtAdmin.Text.Trim();
                string newpsd = this.pswBox.Password;
                FrameworkElement btn = sender as FrameworkElement;
                btn.IsEnabled = false;
                AsyncUI.AsyncRun<FuncResult<ActiveDirectoryAPI>>(() =>
                {
                    return VMDomainServer.TestDomainServer(newserver, newadmin, newpsd);
                }, (FuncResult<ActiveDirectoryAPI> adapi) =>
                {
                    // Returns to the Domain Server tab so the result message matches the visible
                    // tab.
                    setTab(2);

                    if (adapi.Result)
                    {
                        // Captured before SaveData overwrites it, so the comparison below can tell
                        // whether the server actually changed.
                        string oldserver = StaticView.VmDomainServer.Server;

                        StaticView.VmDomainServer.SaveData(newserver, newadmin, newpsd);
                        if (this.Owner == null)
                        {
                            // In first-run mode, the tested connection is handed to a new main
                            // window and this window closes.
                            WindowMain win = new WindowMain(adapi.ObjValue);
                            win.Show();
                            this.Close();
                        }
                        else
                        {
                            // With a parent, the main window is reinitialized with the new
                            // connection only when the server name changed. Saving new credentials
                            // for the same server closes the tested connection and shows the
                            // success message.
                            if (oldserver != newserver)
                            {
                                WindowMain owner = this.Owner as WindowMain;
                                if (owner != null)
                                {
                                    owner.InitialData(adapi.ObjValue);
                                }
                            }
                            else
                            {
                                adapi.ObjValue.Close();
                            }
                            MessageBox.Show(AppRes.SaveDomainServerSuccess);
                        }
                    }
                    else
                    {
                        MessageBox.Show(adapi.Description);
                    }
                    // Runs on every path, including after this window has closed in first-run
                    // mode.
                    btn.IsEnabled = true;
                });

            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex);
            }

        }

        private void ButtonTestDomain_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!checkInput())
                    return;
                string strser = txtServer.Text.Trim();
                string stradmin = txtAdmin.Text.Trim();
                string strpsd = this.pswBox.Password;

                FrameworkElement btn = sender as FrameworkElement;
                btn.IsEnabled = false;
                AsyncUI.AsyncRun<FuncResult<ActiveDirectoryAPI>>(() =>
                {

                    return VMDomainServer.TestDomainServer(strser, stradmin, strpsd);

                }, (FuncResult<ActiveDirectoryAPI> adapi) =>
                {
                    setTab(2);
                    if (adapi.Result)
                    {
                        // A test only needs the result, so the connection object it opened is
                        // closed straight away.
                        if (adapi.ObjValue != null)
                            adapi.ObjValue.Close();
                        MessageBox.Show(AppRes.TestDomainServerSuccess);
                    }
                    else
                    {
                        MessageBox.Show(adapi.Description);
                    }
                    btn.IsEnabled = true;
                });

            }
            catch (Exception ex)
            {
                // The full exception text is shown to the user as well as logged.
                MessageBox.Show(ex.ToString());
                LogUtil.LogError(ex);
            }

        }

        /// <summary>
        /// Checks the fields in order and reports only the first empty one. The password is trimmed
        /// just for this check; the untrimmed value is what gets tested and saved.
        /// </summary>
        private bool checkInput()
        {
            if (txtServer.Text.Trim() == "")
            {
                MessageBox.Show(AppRes.DomainServerMissed);
                return false;
            }
            if (txtAdmin.Text.Trim() == "")
            {
                MessageBox.Show(AppRes.AdministratorMissed);
                return false;
            }
            if (this.pswBox.Password.Trim() == "")
            {
                MessageBox.Show(AppRes.PasswordMissed);
                return false;
            }
            return true;
        }
        #endregion

        #region Event log

        private void btnEventLogSend_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string strsupport = "support@mail.example";
                // A non-empty "supportEmail" setting replaces the default recipient. The user is
                // told this is test mode.
                string supportemail = DictUtil.GetValueWithDefault("supportEmail", "");
                if(!string.IsNullOrEmpty(supportemail))
                {
                    strsupport = supportemail;
                    MessageBox.Show("You are in test mode, your logs will send to your test email (" + supportemail + ")!\rIf you want to quit test mode, just remove the 'supportEmail' in your settings.");
                }

                string title = "AD Agent Event Log  --" + WebDAVConfigHelper.Singleton.GetValue("Username");
                string body = "This is the event log of " + WebDAVConfigHelper.Singleton.GetValue("Username");
                string logpath = LogUtil.GetLogRoot();
                string infopath = logpath + "\\info.log";
                string errpath = logpath + "\\err.log";
                string infolog = "";
                string errlog = "";
                // A missing log file contributes an empty section instead of failing.
                if (System.IO.File.Exists(infopath))
                {
                    infolog = FileSystemUtil.ReadText(infopath);
                }
                if (System.IO.File.Exists(errpath))
                {
                    errlog = FileSystemUtil.ReadText(errpath);
                }
                body += "\r\n------------------Info log-----------------------------\r\n" + infolog + "\r\n" +
                        "------------------Error log-----------------------------\r\n" + errlog;

                // Collapses doubled line breaks. For example, "a\n\nb" becomes "a\nb", and
                // "x\r\n\n\r\ny" becomes "x\r\ny".
                body = body.Replace("\r\n\n\r\n", "\r\n").Replace("\n\n", "\n");

                // Opened as a modal dialog owned by and centered on this window, so the settings
                // window waits until the email page closes.
                SendEmailPage sendEmailPage = new SendEmailPage(strsupport, title, body)
                {
                    Owner = this,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner
                };
                sendEmailPage.ShowDialog();
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex.Message + "---" + ex.StackTrace);
            }
        }

        private void btnEventLogView_Click(object sender, RoutedEventArgs e)
        {
             // Starting a process on a folder path opens that folder in the Windows shell.
             System.Diagnostics.Process.Start(LogUtil.GetLogRoot());
        }

        #endregion

        #region Troubleshooting
        private void btnADDomainSet_Click(object sender, RoutedEventArgs e)
        {
            // Both domain troubleshooting buttons do the same thing. The direct call shows the
            // domain server grid, and setTab marks its header (position 2, Tag 2) as selected.
            ControlTabHeaderButton_Selected(ctbTabDomainServer, null);
            setTab(2);
        }

        private void btnADDomainCheck_Click(object sender, RoutedEventArgs e)
        {
            ControlTabHeaderButton_Selected(ctbTabDomainServer, null);
            setTab(2);
        }

        /// <summary>
        /// These service checks run synchronously on the UI thread. The progress indicator is
        /// hidden on every path before a message box appears.
        /// </summary>
        private void btnCheckADSvc_Click(object sender, RoutedEventArgs e)
        {
            ShowProgress("Checking AD Agent Service...");
            // Existence is checked first, because asking for the running state of a service that
            // does not exist has no meaningful answer.
            bool svcExists = ServiceSelfInstaller.ServiceExists(svcName);
            if (!svcExists)
            {
                HideProgress();
                string message = "AD Agent service does not exist, please reinstall WellaNo AD Agent software.";
                LogUtil.LogInfo(message);
                MessageBox.Show(message);
                return;
            }

            bool svcStatus = ServiceSelfInstaller.IsRunning(svcName);
            string svcStatusStr = "The AD Agent service status is currently set to " + (svcStatus ? "running" : "stopped");
            LogUtil.LogInfo(svcStatusStr);
            HideProgress();

            MessageBox.Show(svcStatusStr);
        }

        private void btnRestartADSvc_Click(object sender, RoutedEventArgs e)
        {
            String strResult = "";
            ShowProgress("Checking AD Agent Service...");

            bool svcExists = ServiceSelfInstaller.ServiceExists(svcName);
            if (!svcExists)
            {
                strResult = "AD Agent service does not exist, please reinstall WellaNo AD Agent software.";
                LogUtil.LogInfo(strResult);
                HideProgress();
                MessageBox.Show(strResult);
                return;
            }

            ShowProgress("Restarting AD Agent Service...");
            // RestartService reports success or failure as a bool. The outcome text is logged and
            // then shown.
            if (ServiceSelfInstaller.RestartService(svcName))
            {
                strResult = "The AD Agent service has been restarted successfully.";
            }
            else
            {
                strResult = "Failed to restart AD Agent service.";
            }
            
            LogUtil.LogInfo(strResult);
            HideProgress();
            MessageBox.Show(strResult);

        }

        private void btnStopADSvc_Click(object sender, RoutedEventArgs e)
        {
            String strResult = "";
            ShowProgress("Checking AD Agent Service...");

            bool svcExists = ServiceSelfInstaller.ServiceExists(svcName);
            if (!svcExists)
            {
                strResult = "AD Agent service does not exist, please reinstall WellaNo AD Agent software.";
                LogUtil.LogInfo(strResult);
                HideProgress();
                MessageBox.Show(strResult);
                return;
            }
            ShowProgress("Stopping AD Agent Service...");
            // The same existence check, progress and message flow as the restart handler, but
            // stopping the service instead.
            if (ServiceSelfInstaller.StopService(svcName))
            {
                strResult = "The AD Agent service has been stopped successfully.";
            }
            else
            {
                strResult = "Failed to stop AD Agent service.";
            }
            HideProgress();
            LogUtil.LogInfo(strResult);
            MessageBox.Show(strResult);

        }
        #endregion
    }

}
