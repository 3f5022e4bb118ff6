/*
 * Shows the directory domain tree, lists the users of the chosen domain in a paged grid, and runs
 * group-account actions on the users the administrator ticks. Tree and user loads run in the
 * background through AsyncUI.AsyncRun. A 50 ms timer drives a progress bar while users arrive.
 * Every user-list change runs the same steps: radio-button filter, then text search, then paging
 * into dgrid. The ticked users are kept in _lstSelectUser, and the action buttons are enabled from
 * that list. Actions run on the thread pool and report back through Api_Complete for progress and
 * operate_Complete when done; both return to the UI thread through the Dispatcher, and
 * operate_Complete reloads the users.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

using System.Threading;
using System.Windows.Threading;

using TALRORO.ADAgent.ViewModels;
using TALRORO.Common.ActiveDirectory;
using TALRORO.Common;
using TALRORO.Common.Util;
using TALRORO.ADAgent.Resource;
using TALRORO.WindowsPhoneDataEntities.MOD;
using TALRORO.Common.Enums;
using TALRORO.ControlLibrary.Controls;
using TALRORO.ADAgent.Util;
using System.Collections;

namespace TALRORO.ADAgent.Windows
{
    /// <summary>
    /// Interaction logic for mainwindow.xaml
    /// </summary>
    public partial class WindowMain : TALRORO.ADAgentLibrary.CustWindowBase
    {
        /// <summary>
        /// Config key read and written by FirstLoad; its stored value decides whether the first-run
        /// prompt appears.
        /// </summary>
        public const string STRFIRSTLOAD = "FirstLoad";
        /// <summary>
        /// Polls user-load progress every 50 ms; it is started before each load and stopped when
        /// the load's result returns.
        /// </summary>
        private DispatcherTimer _timer = null;
        private ActiveDirectoryAPI _adAPI = null;
        private ViewModels.VMDomain _viewDomain = null;
        private UserView _userView = null;
        /// <summary>
        /// Tree node whose users are loaded; getDomainTree resets it to null, so a load started
        /// after that passes null to GetUserByItem.
        /// </summary>
        private DomainItem _selectedDomainItem = null;
        /// <summary>
        /// Deferred query over _userView.ListUsers after the radio filter and search; each Count,
        /// Skip or foreach runs the query again against the current list.
        /// </summary>
        private IEnumerable<ADUser> _lstAllusers = null;
        /// <summary>
        /// All action buttons, so disableAllButtons can switch them off together before
        /// enableButtons turns some back on.
        /// </summary>
        private List<ControlImageTextButton> _lstbtns;
        /// <summary>
        /// Select-all checkbox taken from the header of the grid's first column; may be null if
        /// that header is not a CheckBox.
        /// </summary>
        private CheckBox _checkAll = null;//check all checkbox in dgrid

        /// <summary>
        /// Users whose checkbox is ticked; it drives the action buttons, the selected-count label
        /// and every bulk action, and it holds no duplicates.
        /// </summary>
        private List<ADUser> _lstSelectUser = new List<ADUser>();
        private bool _isSelection = false;

        public WindowMain(ActiveDirectoryAPI adapi)
        {
            InitializeComponent();
            // Order does not matter here; the list only needs to contain every action button so
            // none stays enabled by mistake.
            _lstbtns = new List<ControlImageTextButton>()
            {
                btnImport,
                btnImportNoSSO,
                btnAllocate,
                btnEnableSSO,
                btnDelete
            };

            // Removes this window's handler from the shared group-account view model once the
            // window closes.
            this.Closed += WindowMain_Closed;
            _adAPI = adapi;
            // The timer is only created here and is not started; InitialData and
            // tree_SelectedItemChanged start it for each load.
            _timer = new DispatcherTimer();
            _timer.Interval = new TimeSpan(0, 0, 0, 0, 50);
            _timer.Tick += timer_Tick;
        }

        private void CustWindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The select-all checkbox lives in the header of the column at display index 0,
                // the same column dgrid_MouseLeftButtonUp treats as the tick column.
                _checkAll = dgrid.ColumnFromDisplayIndex(0).Header as CheckBox;
                if (_checkAll != null)
                {
                    _checkAll.IsChecked = false;
                }

                // Registers the handlers that fill the header, warnings and first-run prompt when
                // each shared view model finishes loading; they marshal to the UI thread
                // themselves.
                StaticView.InitialGroupAccount(vmGroupAccount_Loaded);
                StaticView.InitialBasicInfo(vmBasicInfo_Loaded);
                StaticView.InitialVMSettings(vmSettings_Loaded);

                StaticView.InitialDomainServer(null);
                // Loads the domain tree and a first user list, then saves window settings; an
                // exception anywhere in this sequence is logged and the window stays open.
                InitialData();
                WinUtil.SaveWinSettings(this);
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex);
            }
        }

        private void WindowMain_Closed(object sender, EventArgs e)
        {
            // Deferred through the Dispatcher and wrapped in try so a failure while detaching is
            // logged rather than thrown from the Closed event.
            this.Dispatcher.BeginInvoke(new DelegateDispatcher(() =>
            {
                try
                {
                    if (StaticView.VmGroupAccount != null)
                    {
                        StaticView.VmGroupAccount.Loaded -= vmGroupAccount_Loaded;
                    }
                }
                catch (Exception ex)
                {
                    LogUtil.LogError(ex);
                }
            }));
        }

        private void FirstLoad()
        {
            // Reads the flag off the UI thread, then acts on it in the callback; a missing or
            // unparsable value counts as true, so a fresh install is treated as a first run.
            AsyncUI.AsyncRun<bool>(() =>
            {
                return StringUtil.StrToBool(ConfigHelper.Instance.GetValue(STRFIRSTLOAD), true);
            }, (bool res) =>
            {
                if (res)
                {
                    // The flag is written as false before the question is asked, so the prompt
                    // appears once whatever the answer.
                    ConfigHelper.Instance.SetValue(STRFIRSTLOAD, "false");
                    if (MessageBox.Show(AppRes.AutoCreateSubUserRemind, "", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        ConfigHelper.Instance.SetValue("ConfigHelper_AutoCreateSubUser", "true");
                        StaticView.VmDefaultSettings.IsAutoCreateSubUser = true;
                        // On Yes, auto-creation is stored in three places: the local config key,
                        // the server through SaveDataToServer, and the settings view model through
                        // SaveData.
                        VMSettings.SaveDataToServer(StaticView.VmDefaultSettings.DefaultMaxSpace, StaticView.VmDefaultSettings.DefaultMaxDownloadBytes, StaticView.VmDefaultSettings.IsCacheCredential, StaticView.VmDefaultSettings.IsAutoCreateSubUser);
                        StaticView.VmDefaultSettings.SaveData();
                        // Opens settings page 3 only when no settings window is already on screen,
                        // so a second copy is never opened.
                        if (!WinSettings.IsShowing)
                        {
                            WinUtil.ShowSettingsWindow(3,this);
                        }
                    }
                }
            });
        }
        private void dgrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                // Any height change sets the navigator's page size to 1000;
                // pageNavigate_PageSizePropertyChanged rebuilds the page when the navigator
                // reports a size change.
                if (e.HeightChanged)
                {
                    pageNavigate.PageSize = 1000;
                }
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex);
            }
        }

        /// <summary>
        /// while the domain is changed, get user and show them
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                // Only DomainItem nodes start a load; a selection of any other node type is
                // ignored.
                DomainItem dm = e.NewValue as DomainItem;
                if (dm != null)
                {
                    lblSelectedCount.Content = String.Empty;
                    _selectedDomainItem = dm;
                    // Resets paging and clears the grid before loading, because timer_Tick only
                    // moves the progress bar while dgrid.ItemsSource is null.
                    pageNavigate.TotalCount = 0;
                    _timer.Start();
                    dgrid.ItemsSource = null;
                    getUserData();
                }
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex);
            }
        }

        /// <summary>
        /// filter the dgrid's items a new source while checked radiobutton
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Re-runs filter, search and paging on the loaded list without fetching from the
            // directory again; selection on the new page is cleared.
            showUserData();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Progress is shown only while a load is in flight: grid empty, the view not yet
                // loaded, and some users already read.
                if (dgrid.ItemsSource == null && _userView != null && !_userView.IsLoaded && _userView.ListUsers != null && _userView.ListUsers.Count > 0)
                {
                    // Integer percent of users read so far; for example, 250 of 1000 gives
                    // 100*250/1000 = 25.
                    int percent = 100 * _userView.ListUsers.Count / _userView.UserCount;
                    progressBar.Value = percent;
                }
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex);
            }
        }

        private void vmBasicInfo_Loaded(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(new DelegateDispatcher(() =>
            {
                try
                {
                    // Shows the customer name when basic info arrives; vmGroupAccount_Loaded sets
                    // the same text.
                    txtCustomName.Text = WellaNoSystem.Instance.Customer.Username;
                }
                catch (Exception ex)
                {
                    LogUtil.LogError(ex);
                }
            }));

        }

        private void vmSettings_Loaded(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(new DelegateDispatcher(() =>
            {
                try
                {
                    // The first-run prompt waits for settings to load because a Yes answer writes
                    // to StaticView.VmDefaultSettings.
                    FirstLoad();
                }
                catch (Exception ex)
                {
                    LogUtil.LogError(ex);
                }
            }));
        }

        private void vmGroupAccount_Loaded(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(new DelegateDispatcher(() =>
            {
                try
                {
                    txtCustomName.Text = WellaNoSystem.Instance.Customer.Username;
                    gridInfo.DataContext = StaticView.VmGroupAccount.GroupAccountInfo;
                    // Licence text is used/total, e.g. 45 of 50 shows "45/50".
                    license.Text = StaticView.VmGroupAccount.GroupAccountInfo.UserCount + "/" + StaticView.VmGroupAccount.GroupAccountInfo.TotalUserLicense;
                    // The warning starts at 90% of licences; with 50 licences, 45 or more users
                    // turns the text red.
                    if (StaticView.VmGroupAccount.GroupAccountInfo.UserCount >= StaticView.VmGroupAccount.GroupAccountInfo.TotalUserLicense * 0.9)
                    {
                        license.Foreground = Brushes.Red;
                        warning.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        license.Foreground = Brushes.Black;
                        warning.Visibility = Visibility.Hidden;
                    }

                    // Storage details appear only at 90% use or more; for a 100 GB total that
                    // means 90 GB used.
                    if (StaticView.VmGroupAccount.GroupAccountInfo.UsedSpace >= StaticView.VmGroupAccount.GroupAccountInfo.TotalSpace * 0.9)
                    {
                        // 1024^4 bytes is one tebibyte (1099511627776); values at or above it are
                        // shown divided by it with a " T" suffix, otherwise the view model's
                        // preformatted string is used.
                        long scale = 1024;
                        if (StaticView.VmGroupAccount.GroupAccountInfo.UsedSpace >= scale * scale * scale * scale)
                        {
                            // For example, 1.5 × 1024^4 bytes used passes 1.5 to FormatCurrency
                            // with 2 decimals, followed by " T".
                            Storage.Text = StringUtil.FormatCurrency((double)StaticView.VmGroupAccount.GroupAccountInfo.UsedSpace / (scale * scale * scale * scale), 2) + " T";
                        }
                        else { Storage.Text = StaticView.VmGroupAccount.GroupAccountInfo.FormatedUsedSpace; }

                        if (StaticView.VmGroupAccount.GroupAccountInfo.TotalSpace >= scale * scale * scale * scale)
                        {
                            Storage.Text = Storage.Text + "/" + StringUtil.FormatCurrency((double)StaticView.VmGroupAccount.GroupAccountInfo.TotalSpace / (scale * scale * scale * scale), 2) + " T";
                        }
                        else { Storage.Text = Storage.Text + "/" + StaticView.VmGroupAccount.GroupAccountInfo.FormatedTotalSpace; }

                        // The three checks run in order licence, storage, download; a check below
                        // 90% hides warning only when no earlier check showed it.
                        warning.Visibility = Visibility.Visible;
                        TBStorage.Visibility = Visibility.Visible;
                        Storage.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        warning.Visibility = license.Foreground == Brushes.Red ? Visibility.Visible : Visibility.Hidden;
                        TBStorage.Visibility = Visibility.Hidden;
                        Storage.Visibility = Visibility.Hidden;

                    }

                    // Same 90% rule and tebibyte formatting as storage, applied to download
                    // allowance.
                    if (StaticView.VmGroupAccount.GroupAccountInfo.UsedDownloadBytes >= StaticView.VmGroupAccount.GroupAccountInfo.TotalDownloadBytes * 0.9)
                    {
                        long scale = 1024;

                        if (StaticView.VmGroupAccount.GroupAccountInfo.UsedDownloadBytes >= scale * scale * scale * scale)
                        {
                            Downloadbytes.Text = StringUtil.FormatCurrency((double)StaticView.VmGroupAccount.GroupAccountInfo.UsedDownloadBytes / (scale * scale * scale * scale), 2) + " T";

                        }
                        else { Downloadbytes.Text = StaticView.VmGroupAccount.GroupAccountInfo.FormatedUsedDownloadBytes; }

                        if (StaticView.VmGroupAccount.GroupAccountInfo.TotalDownloadBytes >= scale * scale * scale * scale)
                        {
                            Downloadbytes.Text = Downloadbytes.Text + "/" + StringUtil.FormatCurrency((double)StaticView.VmGroupAccount.GroupAccountInfo.TotalDownloadBytes / (scale * scale * scale * scale), 2) + " T";

                        }
                        else { Downloadbytes.Text = Downloadbytes.Text + "/" + StaticView.VmGroupAccount.GroupAccountInfo.FormatedTotalDownloadBytes; }

                        warning.Visibility = Visibility.Visible;
                        TBDownloadbytes.Visibility = Visibility.Visible;
                        Downloadbytes.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        warning.Visibility = license.Foreground == Brushes.Red || Storage.Visibility == Visibility.Visible ? Visibility.Visible : Visibility.Hidden;
                        TBDownloadbytes.Visibility = Visibility.Hidden;
                        Downloadbytes.Visibility = Visibility.Hidden;

                    }
                }
                catch (Exception ex)
                {
                    LogUtil.LogError(ex);
                }
            }));

        }

        /// <summary>
        /// Can be called again with a new API object to switch directories; null keeps the current
        /// one.
        /// </summary>
        public void InitialData(ActiveDirectoryAPI adapi = null)
        {
            try
            {
                if (adapi != null)
                {
                    _adAPI = adapi;
                }
                // Resets the user filter to All before loading.
                radAll.IsChecked = true;
                _timer.Start();
                // getDomainTree clears _selectedDomainItem before the user load starts.
                getDomainTree();
                getUserData();
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex);
            }
        }

        //get and show domain tree by active directory api
        private void getDomainTree()
        {
            // Unbinds the old tree and forgets the selected node so nothing points into the
            // previous VMDomain.
            tree.ItemsSource = null;
            _selectedDomainItem = null;
            treeLoadingCircle.Start();
            // A fresh view model per load, so an earlier background load cannot fill the tree
            // being shown.
            _viewDomain = new ViewModels.VMDomain(_adAPI);
            AsyncUI.AsyncRun<string>(() =>
            {
                try
                {
                    _viewDomain.LoadData();
                    // An empty string signals success; any exception is logged and its message
                    // becomes the result shown to the user.
                    return "";
                }
                catch (Exception ex)
                {
                    LogUtil.LogError(ex);
                    return ex.Message;
                }
            }, (result) =>
            {
                if (result == "")
                {
                    try
                    {
                        treeLoadingCircle.Stop();
                        tree.ItemsSource = _viewDomain.DomainTree;
                        // ContainerFromItem returns null when the tree has not yet generated a
                        // container for the first root, so expanding it is skipped in that case.
                        TreeViewItem tvitem = tree.ItemContainerGenerator.ContainerFromItem(_viewDomain.DomainTree[0]) as TreeViewItem;
                        if (tvitem != null)
                        {
                            tvitem.IsExpanded = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogUtil.LogError(ex);
                    }
                }
                else
                {
                    MessageBox.Show(result);
                }
            });
        }

        private void getUserData()
        {
            try
            {
                if (_userView != null)
                {
                    // Flags the previous load as canceled before replacing it, so a user switching
                    // domains quickly does not get two loads filling in.
                    _userView.IsCanceled = true;
                }
                progressBar.Value = 0;
                progressBar.Visibility = Visibility.Visible;
                // Select-all and the grid stay disabled during loading; the old selection and all
                // action buttons are cleared first.
                _checkAll.IsEnabled = false;
                enabledRefreshUI(false);
                initialGridSelected();
                _userView = new UserView(_adAPI);
                AsyncUI.AsyncRun<string>(() =>
                {
                    // GetUserByItem returns an error message, or an empty string on success.
                    return _userView.GetUserByItem(_selectedDomainItem);
                }, (result) =>
                {
                    _timer.Stop();
                    progressBar.Visibility = Visibility.Hidden;
                    // A non-empty result is an error: it is shown and the grid stays disabled; the
                    // UI is enabled and users shown only on an exact empty string, so a null
                    // result enables neither.
                    if (!String.IsNullOrEmpty(result))
                    {
                        MessageBox.Show(result);
                        return;
                    }
                    if (result == "")
                    {
                        _checkAll.IsEnabled = true;
                        // isGetNewData true makes the page keep the IsSelected values just loaded
                        // and re-enables the refresh controls.
                        showUserData(true);
                    }
                });
                if (StaticView.VmGroupAccount != null)
                {
                    // Each user reload also refreshes group-account figures, which in turn runs
                    // vmGroupAccount_Loaded to update licence and storage warnings.
                    StaticView.VmGroupAccount.Refresh();
                }
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex);
            }
        }

        private void showUserData(bool isGetNewData = false, bool bClearSelected = true)
        {
            try
            {
                // Order matters: the radio filter sets _lstAllusers fresh, search narrows it, then
                // the count is taken from it before paging.
                getUserDataByCheckedRadioButton();
                search();
                pageNavigate.TotalCount = (uint)(_lstAllusers.Count());
                // After a fresh load the selection was already reset in getUserData, so the page
                // is not cleared; after a filter or search change it is.
                getCurrentPageData(!isGetNewData);
                if (isGetNewData)
                {
                    loadingCircle.Stop();

                    enabledRefreshUI(true);
                }
                ShowlblCount();
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex);
            }
        }

        private void enabledRefreshUI(bool isenabled)
        {
            // Disabling also turns off every action button, but enabling does not turn them back
            // on; they come back only through setButtonsEnable after the user ticks rows.
            btnRefresh.IsEnabled = isenabled;
            dgrid.IsEnabled = isenabled;

            if (!isenabled)
            {
                disableAllButtons();
            }
        }

        /// <summary>
        /// Wider lock used around actions: also freezes the domain tree and search box and shows
        /// the loading circle.
        /// </summary>
        private void enableOperateUI(bool isEnabled)
        {
            tree.IsEnabled = isEnabled;
            gridSearch.IsEnabled = isEnabled;

            if (isEnabled)
            {
                loadingCircle.Stop();
            }
            else
            {
                loadingCircle.Start();
            }
            enabledRefreshUI(isEnabled);
        }

        //get datasource from _viewUser by checked radiobutton
        private void getUserDataByCheckedRadioButton()
        {
            try
            {
                // Before any load has produced a list, _lstAllusers is left as it was.
                if (_userView == null || _userView.ListUsers == null)
                {
                    return;
                }

                if (radTALRORO.IsChecked == true)
                {
                    // Three filters: group users only, non-group users only, or everyone.
                    _lstAllusers = _userView.ListUsers.Where(x => x.IsTALROROUser);
                }
                else if (radNoTALRORO.IsChecked == true)
                {
                    _lstAllusers = _userView.ListUsers.Where(x => !x.IsTALROROUser);
                }
                else
                {
                    _lstAllusers = _userView.ListUsers;
                }

                LogUtil.LogInfo("checked by radio button result count:" + _lstAllusers.Count().ToString());
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex);
            }
        }

        private void search()
        {
            if (_lstAllusers == null)
            {
                return;
            }

            // Search is case-insensitive and trimmed; for example, " Ann " becomes "ann" and
            // matches a first name of "Joanna". Blank text applies no search filter.
            string searchContent = txtSearch.Text.Trim().ToLower();
            if (searchContent != "")
            {
                _lstAllusers = _lstAllusers.Where(x =>
                    x.UserName.ToLower().Contains(searchContent) ||
                    x.Email.ToLower().Contains(searchContent) ||
                    x.FirstName.ToLower().Contains(searchContent) ||
                    x.LastName.ToLower().Contains(searchContent));
            }
        }

        private void getCurrentPageData(bool bClearSelected = true)
        {
            try
            {
                int pagesize = (int)pageNavigate.PageSize;
                // CurrentIndex is 1-based; page 3 with a page size of 1000 skips 2000 users and
                // takes the next 1000.
                int skip = ((int)pageNavigate.CurrentIndex - 1) * (int)pageNavigate.PageSize;
                if (_lstAllusers != null)
                {
                    IEnumerable<ADUser> lstCurrents = _lstAllusers.Skip(skip).Take(pagesize);
                    // Clearing untick users on the new page and empties _lstSelectUser, so ticks
                    // never carry across pages or filters.
                    if (bClearSelected)
                    {
                        foreach (ADUser user in lstCurrents)
                        {
                            user.IsSelected = false;
                        }
                        initialGridSelected();
                    }
                    dgrid.ItemsSource = lstCurrents;
                    LogUtil.LogInfo("current page count:" + lstCurrents.Count().ToString());
                }
                // Row highlight is separate from the tick state; it is cleared so only IsSelected
                // and _lstSelectUser mark chosen users.
                dgrid.SelectedItems.Clear();
                ShowlblCount();
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex);
            }
        }

        private void showSettings(Object sender)
        {
            // The sender's Tag picks the settings page; a Tag that does not parse gives 0. Tags 0
            // to 3 open that page, and 4 or more logs off, e.g. "2" opens page 2 and "4" logs off.
            int index = StringUtil.StrToInt((sender as FrameworkElement).Tag, 0);
            if (index < 4)
            {
                WinUtil.ShowSettingsWindow(index,this);
            }
            else
            {
                WinUtil.Logoff(this);
            }
        }

        private void ControlBackgroundButton_Click(object sender, RoutedEventArgs e)
        {
            showSettings(sender);
        }

        private void txtCustomName_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            WinUtil.ShowSettingsWindow(0,this);
        }

        private void operateItems(ADActionType type, ControlImageTextButton button)
        {
            try
            {
                // With nothing ticked, only a reminder is shown and the button stays enabled.
                if (_lstSelectUser.Count > 0)
                {
                    // The pressed button is disabled so a second click cannot start the same
                    // action twice.
                    button.IsEnabled = false;
                    if (type == ADActionType.Delete)
                    {
                        if (MessageBox.Show(AppRes.DeleteWarning, "", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                        {
                            enableOperateUI(false);
                            // Delete and Enable SSO need no dialog; after locking the UI they run
                            // on the thread pool and report through operate_Complete and
                            // Api_Complete.
                            ThreadPool.QueueUserWorkItem(obj =>
                            {
                                _userView.DeleteUsers(_lstSelectUser, operate_Complete, Api_Complete);
                            });
                        }
                        else
                        {
                            button.IsEnabled = true;
                        }
                    }
                    else if (type == ADActionType.EnableSSO)
                    {
                        enableOperateUI(false);
                        ThreadPool.QueueUserWorkItem(obj =>
                        {
                            // Enabling SSO passes an empty password.
                            _userView.EnableSSO(_lstSelectUser, true, "", operate_Complete, Api_Complete);
                        });
                    }
                    else
                    {
                        // Import, import without SSO, edit and disable SSO share one dialog; only
                        // the title differs.
                        WinImport winimport = new WinImport(_lstSelectUser, _userView.ListAllUsers);
                        winimport.ShowInTaskbar = false;
                        if (type == ADActionType.Import)
                        {
                            winimport.Title = AppRes.TitleImport;
                        }
                        else if (type == ADActionType.ImportWithNoSSO)
                        {
                            winimport.Title = AppRes.TitleImportWithoutSSO;
                        }
                        else if (type == ADActionType.Edit)
                        {
                            winimport.Title = AppRes.TitleEdit;
                        }
                        else if (type == ADActionType.DisableSSO)
                        {
                            winimport.Title = AppRes.TitleDisableSSO;
                        }
                        winimport.Owner = this;
                        winimport.UsersCount = _lstSelectUser.Count;
                        // On Cancel the pressed button is re-enabled and nothing runs.
                        if (winimport.ShowDialog() == true)
                        {
                            enableOperateUI(false);
                            // Quotas and password are copied into locals on the UI thread before
                            // the work is queued.
                            long maxspace = winimport.DefaultSetting.DefaultMaxSpace;
                            long maxdownloadbytes = winimport.DefaultSetting.DefaultMaxDownloadBytes;
                            string password = winimport.Password;
                            ThreadPool.QueueUserWorkItem(obj =>
                            {
                                if (type == ADActionType.Import)
                                {
                                    // Import with SSO passes an empty password; ImportWithNoSSO
                                    // below passes the one typed in the dialog.
                                    _userView.ImportUsers(_lstSelectUser, winimport.usernamehead, winimport.username, winimport.userType, winimport.subGroupID, operate_Complete, maxspace, maxdownloadbytes,"",Api_Complete);
                                }
                                else if (type == ADActionType.Edit)
                                {
                                    _userView.AllocateStorage(_lstSelectUser, winimport.username, winimport.userType, winimport.subGroupID, operate_Complete, maxspace, maxdownloadbytes, Api_Complete);
                                }
                                else if (type == ADActionType.ImportWithNoSSO)
                                {
                                    _userView.ImportUsers(_lstSelectUser, winimport.usernamehead, winimport.username, winimport.userType, winimport.subGroupID, operate_Complete, maxspace, maxdownloadbytes, password, Api_Complete);
                                }
                                else if (type == ADActionType.DisableSSO)
                                {
                                    _userView.EnableSSO(_lstSelectUser, false, password, operate_Complete,Api_Complete);
                                }
                            });
                        }
                        else
                        {
                            button.IsEnabled = true;
                        }
                    }
                }
                else
                {
                    MessageBox.Show(AppRes.SelectRemind);
                    button.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex);
            }
        }

        /// <summary>
        /// Called from the worker for progress; it moves to the UI thread, shows the loading panel,
        /// and for a successful step labels it by action with the user name and succeeded/total
        /// counts.
        /// </summary>
        private void Api_Complete(ResultInfo result)
        {
            this.Dispatcher.BeginInvoke(new DelegateDispatcher(() =>
            {
                loading.Visibility = Visibility.Visible;
                string state = "";

                // A failed step shows the panel but leaves its text as it was.
                if (result.Result)
                {
                    switch (result.Action)
                    {
                        case ADActionType.Import:
                            state = "Importing";
                            break;
                        case ADActionType.ImportWithNoSSO:
                            state = "Importing with no SSO";
                            break;
                        case ADActionType.EnableSSO:
                            state = "Enable SSO";
                            break;
                        case ADActionType.DisableSSO:
                            state = "Disable SSO";
                            break;
                        case ADActionType.Delete:
                            state = "Deleting";
                            break;
                        case ADActionType.Edit:
                            state = "Editing";
                            break;
                    }
                    loading.SetMessage(state, result.Name, result.SucceedCount, result.TotalCount);
                }
            }));
        }

        //after operate to the selected user ,re-get data
        private void operate_Complete(ResultInfo result)
        {
            this.Dispatcher.BeginInvoke(new DelegateDispatcher(() =>
            {
                // Final result of an action: the loading panel hides and a message is built from
                // the action and outcome.
                loading.Visibility = Visibility.Hidden;
                ADActionType action = result.Action;
                string msg = result.Description;
                if (result.Result)
                {
                    switch (action)
                    {
                        case ADActionType.Import:
                            // More than one success uses the plural wording; 0 or 1 uses the
                            // singular forms.
                            if (result.SucceedCount > 1)
                            {
                                msg = String.Format(AppRes.ImportSuccess, "users", "their", "");
                            }
                            else
                            {
                                msg = String.Format(AppRes.ImportSuccess, "user", "his", " a");
                            }
                            break;
                        case ADActionType.ImportWithNoSSO:
                            if (result.SucceedCount > 1)
                            {
                                msg = String.Format(AppRes.ImportWithoutSSOSuccess, "users", "their", "");
                            }
                            else
                            {
                                msg = String.Format(AppRes.ImportWithoutSSOSuccess, "user", "his", " a");
                            }
                            break;
                        case ADActionType.EnableSSO:
                            if (result.SucceedCount > 1)
                            {
                                msg = String.Format(AppRes.EnableSSOSuccess, "users", "their");
                            }
                            else
                            {
                                msg = String.Format(AppRes.EnableSSOSuccess, "user", "his");
                            }
                            break;
                        case ADActionType.DisableSSO:
                            if (result.SucceedCount > 1)
                            {
                                msg = String.Format(AppRes.DisableSSOSuccess, "users", "their");
                            }
                            else
                            {
                                msg = String.Format(AppRes.DisableSSOSuccess, "user", "his");
                            }
                            break;
                        case ADActionType.Delete:
                            if (result.SucceedCount > 1)
                            {
                                msg = String.Format(AppRes.DeleteSuccess, "users");
                            }
                            else
                            {
                                msg = String.Format(AppRes.DeleteSuccess, "user");
                            }

                            break;
                        case ADActionType.Edit:
                            msg = AppRes.NoError;
                            break;
                    }
                }
                else
                {
                    msg = AppRes.WithError + msg;
                    // One failure text from the server is replaced with AppRes.ImportFailed.
                    if (msg.Contains("you have reached maximum number of group license"))
                    {
                        msg = AppRes.ImportFailed;
                    }
                }

                // The UI is unlocked and the users reloaded before the message box, so the grid is
                // refreshing while the message is open.
                enableOperateUI(true);
                getUserData();
                // Basic info is refreshed after every action except the two SSO changes.
                if (action != ADActionType.EnableSSO && action != ADActionType.DisableSSO)
                {
                    StaticView.VmBasicInfo.Refresh();
                }
                MessageBox.Show(msg);
            }));
        }

        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            operateItems(ADActionType.Import, btnImport);
        }

        private void btnImportNoSSO_Click(object sender, RoutedEventArgs e)
        {
            operateItems(ADActionType.ImportWithNoSSO, btnImportNoSSO);
        }

        /// <summary>
        /// This handler runs the Edit action on the Allocate button.
        /// </summary>
        private void btnAllocate_Click(object sender, RoutedEventArgs e)
        {
            operateItems(ADActionType.Edit, btnAllocate);
        }

        private void btnEnableSSO_Click(object sender, RoutedEventArgs e)
        {
            // The button's text decides the action; enableTALROROUserButtons sets it to the
            // disable text when every ticked user has IsAuthByAD true.
            if (btnEnableSSO.Text == AppRes.BtnDisableSSO)
            {
                operateItems(ADActionType.DisableSSO, btnEnableSSO);
            }
            else
            {
                operateItems(ADActionType.EnableSSO, btnEnableSSO);
            }
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            operateItems(ADActionType.Delete, btnDelete);
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            getUserData();
        }

        private void pageNavigate_CurrentIndexPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Changing page or page size rebuilds the page and clears ticks.
            getCurrentPageData();
        }

        private void pageNavigate_PageSizePropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            getCurrentPageData();
        }

        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            showUserData();
        }

        private void ButtonSearch_Click(object sender, RoutedEventArgs e)
        {
            showUserData();
        }

        /// <summary>
        /// Unticks select-all, empties the ticked list and disables all action buttons; it does not
        /// touch IsSelected on users.
        /// </summary>
        private void initialGridSelected()
        {
            if (_checkAll != null)
            {
                _checkAll.IsChecked = false;
            }
            _lstSelectUser.Clear();
            disableAllButtons();
        }

        private void disableAllButtons()
        {
            foreach (ControlImageTextButton button in _lstbtns)
            {
                button.IsEnabled = false;
            }
        }

        private void enableButtons(List<ControlImageTextButton> lstEnableButtons)
        {
            try
            {
                // Everything is switched off first so buttons from a previous selection never stay
                // enabled.
                disableAllButtons();
                foreach (ControlImageTextButton button in lstEnableButtons)
                {
                    button.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex);
            }
        }

        private void enableTALROROUserButtons(IEnumerable<ADUser> lstselectedusers)
        {
            try
            {
                // Ticked users that are all group users can always be edited or deleted.
                List<ControlImageTextButton> lstbuttons = new List<ControlImageTextButton>()
                {
                    btnAllocate,
                    btnDelete
                };
                // The SSO button is offered only when every ticked user has the same IsAuthByAD
                // value: none gives Enable, all gives Disable, a mix leaves it off.
                if (lstselectedusers.Where(x => x.IsAuthByAD).Count() == 0)
                {
                    btnEnableSSO.Text = AppRes.BtnEnableSSO;
                    lstbuttons.Add(btnEnableSSO);
                }
                else if (lstselectedusers.Where(x => !x.IsAuthByAD).Count() == 0)
                {
                    btnEnableSSO.Text = AppRes.BtnDisableSSO;
                    lstbuttons.Add(btnEnableSSO);
                }

                enableButtons(lstbuttons);
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex);
            }
        }

        private void enableNoTALROROUserButtons()
        {
            enableButtons(new List<ControlImageTextButton>()
            {
                btnImportNoSSO,
                btnImport
            });
        }

        private void setButtonsEnable()
        {
            try
            {
                // Buttons follow the ticked users: all non-group users gives the two import
                // buttons, all group users gives edit, delete and maybe SSO, a mix or none gives
                // nothing.
                if (_lstSelectUser.Count > 0)
                {
                    if (_lstSelectUser.Where(x => x.IsTALROROUser).Count() == 0)
                    {
                        enableNoTALROROUserButtons();
                    }
                    else if (_lstSelectUser.Where(x => !x.IsTALROROUser).Count() == 0)
                    {
                        enableTALROROUserButtons(_lstSelectUser);
                    }
                    else
                    {
                        disableAllButtons();
                    }
                }
                else
                {
                    disableAllButtons();
                }
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex);
            }
        }

        private void setAll(bool value)
        {
            try
            {
                // Works only on the current page, the grid's ItemsSource, not on all filtered
                // users.
                IEnumerable<ADUser> ds = dgrid.ItemsSource as IEnumerable<ADUser>;
                if (ds == null || ds.Count() == 0)
                {
                    disableAllButtons();
                    return;
                }

                foreach (ADUser user in ds)
                {
                    if (user != null)
                    {
                        user.IsSelected = value;
                    }
                }

                if (value)
                {
                    // Select-all replaces the ticked list with a new list of this page's users;
                    // clear empties it.
                    _lstSelectUser = ds.ToList<ADUser>();
                }
                else
                {
                    _lstSelectUser.Clear();
                }
                ShowlblCount();
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex);
            }
            // Runs even if the loop above threw, so buttons always match whatever is ticked.
            setButtonsEnable();
        }

        private void updateListSelectedUsers(ADUser user)
        {
            // Keeps _lstSelectUser in step with one user's IsSelected without adding duplicates.
            if (user.IsSelected)
            {
                if (!_lstSelectUser.Contains(user))
                {
                    _lstSelectUser.Add(user);
                }
            }
            else
            {
                if (_lstSelectUser.Contains(user))
                {
                    _lstSelectUser.Remove(user);
                }
            }
            ShowlblCount();
        }

        private void ShowlblCount()
        {
            if (_lstSelectUser.Count > 0)
            {
                // dgrid.Items.Count is the current page size, not the filtered total; e.g. 3
                // ticked on a page of 1000 shows "Selected items: 3/1000".
                lblSelectedCount.Content = "Selected items: " + _lstSelectUser.Count.ToString() + "/" + dgrid.Items.Count.ToString();
            }
            else
            {
                lblSelectedCount.Content = "Total items: " + dgrid.Items.Count.ToString();
            }
        }

        private void dgrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void dgrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only a click in the first column, the tick column, toggles a user, and only when
            // exactly one row is selected.
            if (dgrid.CurrentCell.Column != null && dgrid.CurrentCell.Column.DisplayIndex == 0)
            {
                if (dgrid.SelectedItems.Count == 1)
                {
                    ADUser user = dgrid.SelectedItems[0] as ADUser;
                    if (user != null)
                    {
                        user.IsSelected = !user.IsSelected;
                        updateListSelectedUsers(user);
                    }
                    setButtonsEnable();
                }
                // The row highlight is cleared so a second click on the same row toggles it again.
                dgrid.SelectedItems.Clear();
            }


        }

        private void dgrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void ButClear_Click(object sender, RoutedEventArgs e)
        {
            setAll(false);
            dgrid.SelectedItems.Clear();
        }

        private void ButSelectAll_Click(object sender, RoutedEventArgs e)
        {
            setAll(true);
        }

        private void warning_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opens the URL from GetHQSubscribeUrl via BrowserUtil, so the administrator can act
            // on the licence, storage or download warning.
            BrowserUtil.Navigate(WellaNoSystem.Instance.GetHQSubscribeUrl());
        }

        private void dgrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click acts on the first selected row alone, ignoring ticks and
            // _lstSelectUser.
            if (dgrid.SelectedItems.Count == 0)
            {
                return;
            }
            ADUser adUser = dgrid.SelectedItems[0] as ADUser;
            if (adUser == null)
            {
                return;
            }
            List<ADUser> listuser = new List<ADUser>();
            listuser.Add(adUser);
            // Group users open the edit dialog and run AllocateStorage; other users open the
            // import dialog and are imported with SSO and an empty password.
            if (adUser.IsTALROROUser)
            {
                WinImport winimport = new WinImport(listuser, _userView.ListAllUsers);
                winimport.ShowInTaskbar = false;
                winimport.Title = AppRes.TitleEdit;
                winimport.Owner = this;
                winimport.UsersCount = listuser.Count;
                if (winimport.ShowDialog() == true)
                {
                    enableOperateUI(false);
                    long maxspace = winimport.DefaultSetting.DefaultMaxSpace;
                    long maxdownloadbytes = winimport.DefaultSetting.DefaultMaxDownloadBytes;
                    string password = winimport.Password;
                    ThreadPool.QueueUserWorkItem(obj =>
                    {
                        _userView.AllocateStorage(listuser, winimport.username, winimport.userType, winimport.subGroupID, operate_Complete, maxspace, maxdownloadbytes, Api_Complete);
                    });
                }
            }
            else
            {
                WinImport winimport = new WinImport(listuser, _userView.ListAllUsers);
                winimport.ShowInTaskbar = false;
                winimport.Title = AppRes.TitleImport;
                winimport.Owner = this;
                winimport.UsersCount = listuser.Count;
                if (winimport.ShowDialog() == true)
                {
                    enableOperateUI(false);
                    long maxspace = winimport.DefaultSetting.DefaultMaxSpace;
                    long maxdownloadbytes = winimport.DefaultSetting.DefaultMaxDownloadBytes;
                    string password = winimport.Password;
                    ThreadPool.QueueUserWorkItem(obj =>
                    {
                        _userView.ImportUsers(listuser, winimport.usernamehead, winimport.username, winimport.userType, winimport.subGroupID, operate_Complete, maxspace, maxdownloadbytes,"",Api_Complete);
                    });
                }
            }
        }
    }
}
