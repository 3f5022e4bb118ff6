/*
 * Collects the settings for importing, editing or converting one or more directory users, and
 * hands them back through public fields once the dialog closes with a true result. The constructor
 * builds the role list and an indented subgroup tree, and restores the last role and subgroup from
 * config. The Loaded handler then splits the account's remaining storage and download balance
 * evenly across the users, and shapes the form by its title: import, edit, or disable SSO. After
 * that it fills in the prefix, name and email. The quota, password and prefix rules are checked
 * again on OK, before the quota save is started in the background and the choices are written back
 * to config.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using TALRORO.ADAgent.Resource;
using TALRORO.ADAgent.Util;
using TALRORO.ADAgent.ViewModels;
using TALRORO.Common.Util;
using TALRORO.ControlLibrary;
using TALRORO.WindowsPhoneDataEntities.MOD;
namespace TALRORO.ADAgent.Windows
{
    /// <summary>
    /// WinImport.xaml 的交互逻辑
    /// </summary>
    public partial class WinImport : TALRORO.ADAgentLibrary.CustWindowBase
    {
        /// <summary>
        /// Settings view model used as the data context of the form root.
        /// </summary>
        VMSettings vm = new VMSettings();
        /// <summary>
        /// Working set of subgroup-type customers; the tree builder removes root entries from it as
        /// it goes.
        /// </summary>
        List<Customers> listSubGroups = new List<Customers>();
        List<Customers> lstCustomers;
        List<ADUser> adUsers;
        /// <summary>
        /// Display rows for the subgroup combo box; slot 0 is the "none" entry, so it lines up with
        /// the null in lstSubgroupID.
        /// </summary>
        List<string> lstSubgroup = new List<string> { "--Select Subgroup--" };
        /// <summary>
        /// Kept index-for-index parallel to lstSubgroup, so a combo index maps straight to its
        /// customer; slot 0 is null for "no subgroup".
        /// </summary>
        List<Customers> lstSubgroupID = new List<Customers> { null };
        /// <summary>
        /// Indent prefix for the row being added, rebuilt by SetSubgroupHead from the current depth.
        /// </summary>
        string subgrouphead = "";
        /// <summary>
        /// Current tree depth; it starts at 1 so that even root subgroups are indented once.
        /// </summary>
        int treeLevel = 1;
        /// <summary>
        /// The prefix and name are copied here on OK; userType and subGroupID are kept current by
        /// the combo-box selection handlers.
        /// </summary>
        public string usernamehead;
        public string username;
        public string userType;
        public string subGroupID;
        /// <summary>
        /// Setting SelectedIndex here fires comType_SelectionChanged, so userType is set before the
        /// window is shown. GetSubGroup must run before comSubgroup_Load, because the tree is built
        /// from the list it fills.
        /// </summary>
        public WinImport(List<ADUser> lstusers, List<Customers> lstAllCustomers)
        {
            InitializeComponent();
            vm.LoadData();
            spinfo.DataContext = vm;
            List<string> userTypes = new List<string> { "Regular Member", "Subgroup Admin", "Group Admin", "Guest User" };
            comType.ItemsSource = userTypes;
            string typeIndex = ConfigHelper.Instance.GetValue("UserType");
            if (string.IsNullOrEmpty(typeIndex))
            {
                comType.SelectedIndex = 0;
            }
            else
            {
                // The stored value is the combo index written by ButtonOK_Click.
                comType.SelectedIndex = int.Parse(typeIndex);
            }
            adUsers = lstusers;
            lstCustomers = lstAllCustomers;
            GetSubGroup();
            comSubgroup_Load();           

        }
        public VMSettings DefaultSetting { get { return vm; } }
        public string Password { get { return pswBox.Password; } }
        public int UsersCount { get; set; }
        /// <summary>
        /// Fills both parallel lists in depth-first order and then restores the remembered
        /// subgroup.
        /// </summary>
        private void comSubgroup_Load()
        {
            // Roots are subgroups whose SubGroupID is "0" or equal to their own CustomerID.
            var topSubgroups = listSubGroups.Where(r => r.SubGroupID == r.CustomerID.ToString() || r.SubGroupID == "0").ToList();
            for (int i = 0; i < topSubgroups.Count; i++)
            {
                var subgroup = topSubgroups[i];
                // A root is taken out of the working list before its children are searched.
                // Otherwise a self-referencing root would match itself in AddChildSubgroups and be listed
                // as its own child.
                listSubGroups.Remove(subgroup);
                SetSubgroupHead();
                // With treeLevel at 1, a root named Sales becomes "   |--Sales"; its child one
                // level down gets six spaces.
                lstSubgroup.Add(subgrouphead + "|--" + subgroup.Username);
                lstSubgroupID.Add(subgroup);
                AddChildSubgroups(subgroup);
            }

            // ItemsSource is assigned only after both lists are complete, so the SelectionChanged
            // fired below always finds a matching entry in lstSubgroupID.
            comSubgroup.ItemsSource = lstSubgroup;

            // The stored value is the full display string, indent included, so a subgroup that
            // moves to another depth no longer matches.
            string rememberedSubgroup = ConfigHelper.Instance.GetValue("Subgroup");
            if (string.IsNullOrEmpty(rememberedSubgroup))
            {
                comSubgroup.SelectedIndex = 0;
            }
            else
            {
                int i = 0;
                foreach (string name in lstSubgroup)
                {
                    if (name == rememberedSubgroup)
                    {
                        break;
                    }
                    i++;
                }
                // If no row matched, the loop ends with i equal to Count, and the selection falls
                // back to the "none" row.
                comSubgroup.SelectedIndex = i < lstSubgroup.Count ? i : 0;
            }
        }

        /// <summary>
        /// Adds every direct child of currentSub one level deeper, and recurses into each child
        /// before its next sibling. Depth is raised on entry and lowered on exit, so siblings share
        /// the same indent.
        /// </summary>
        private void AddChildSubgroups(Customers currentSub)
        {
            var childSubgroups = listSubGroups.Where(r => r.SubGroupID == currentSub.CustomerID.ToString()).ToList();
            treeLevel += 1;
            foreach (var subgroup in childSubgroups)
            {
                SetSubgroupHead();
                lstSubgroup.Add(subgrouphead + "|--" + subgroup.Username);
                lstSubgroupID.Add(subgroup);
                AddChildSubgroups(subgroup);
            }
            treeLevel -= 1;
        }

        /// <summary>
        /// Builds three spaces per depth level; depth 2 gives six spaces.
        /// </summary>
        private void SetSubgroupHead()
        {
            subgrouphead = "";
            for (int i = 0; i < treeLevel; i++)
            {
                subgrouphead += "   ";
            }

        }

        /// <summary>
        /// Keeps only customers whose UserType is J, K or L; Edit_Load maps these same codes to the
        /// "Subgroup Admin" role.
        /// </summary>
        private void GetSubGroup()
        {
            foreach (var customer in lstCustomers)
            {
                if (customer.UserType.Equals("J") || customer.UserType.Equals("K") || customer.UserType.Equals("L"))
                {
                    listSubGroups.Add(customer);
                }
            }
        }

        private void CustWindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Remaining balance for the whole account, in bytes.
                long residualspace = StaticView.VmBasicInfo.Balance.Maxspace - StaticView.VmBasicInfo.Balance.FileSpaceUsed;
                long residualbytes = StaticView.VmBasicInfo.Balance.MaxdownloadBytes - StaticView.VmBasicInfo.Balance.UsedDownloadBytes;
                if (UsersCount == 0)
                {
                    // A zero count is treated as one user, so the divisions below never divide by
                    // zero.
                    UsersCount = 1;
                }
                // Even share per user: 10 GB left across 4 users gives 2.5 GB each. The quota
                // checks compare against this share.
                eachspace = residualspace / UsersCount;
                eachbytes = residualbytes / UsersCount;
                if (this.Title == AppRes.TitleImport)
                {
                    // Import mode hides the password rows; pswBox visibility is what later turns
                    // the password checks on or off.
                    this.txtpsd.Visibility = Visibility.Collapsed;
                    this.txtpsdSure.Visibility = Visibility.Collapsed;
                    this.pswBox.Visibility = Visibility.Collapsed;
                    this.pswBoxSure.Visibility = Visibility.Collapsed;
                    this.PrefixPas.Visibility = Visibility.Collapsed;
                    this.Height = 385;
                }
                else if (this.Title == AppRes.TitleEdit)
                {
                    this.txtpsd.Visibility = Visibility.Collapsed;
                    this.txtpsdSure.Visibility = Visibility.Collapsed;
                    this.pswBox.Visibility = Visibility.Collapsed;
                    this.pswBoxSure.Visibility = Visibility.Collapsed;
                    this.PrefixPas.Visibility = Visibility.Collapsed;
                    // Edit mode locks the prefix and name and loads the existing quotas, role and
                    // subgroup from the first user.
                    txttitlename.IsEnabled = false;
                    txtname.IsEnabled = false;
                    Edit_Load();
                    if (adUsers.Count > 1)
                    {
                        // With several users, the name and email rows are replaced by a list of
                        // their emails. The height grows by 15 per line, capped at five users: 3
                        // users gives 370, 8 users gives 400.
                        int maxcount = adUsers.Count > 5 ? 5 : adUsers.Count;
                        txtUserName.Visibility = Visibility.Collapsed;
                        Prefix.Visibility = Visibility.Collapsed;
                        PrefixInfo.Visibility = Visibility.Collapsed;
                        txttitlename.Visibility = Visibility.Collapsed;
                        this.usersp.Visibility = Visibility.Collapsed;
                        txtname.Visibility = Visibility.Collapsed;
                        FullUserName.Visibility = Visibility.Collapsed;
                        txtEmail.Visibility = Visibility.Collapsed;
                        txtemail.Visibility = Visibility.Collapsed;
                        MoreSelected.Visibility = Visibility.Visible;
                        MoreSelectedHead.Visibility = Visibility.Visible;
                        this.Height = 325 + 15 * maxcount;
                        foreach (var item in adUsers)
                        {
                            if (string.IsNullOrEmpty(MoreSelected.Text))
                            {
                                MoreSelected.Text += item.Email;
                            }
                            else
                            {
                                MoreSelected.Text += "\n" + item.Email;
                            }
                        }
                    }
                    else
                    {
                        this.Height = 385;
                    }

                }
                else if (this.Title == AppRes.TitleDisableSSO)
                {
                    // Disable-SSO mode hides the whole user settings group but keeps the password
                    // rows, so a password is still required on OK.
                    this.GroupBasic.Margin = new Thickness(0, 10, 0, 0);
                    this.GroupType.Visibility = Visibility.Collapsed;
                    txttitlename.IsEnabled = false;
                    txtname.IsEnabled = false;
                    this.Height = 265;
                }
                // The hint shows the unit that matches the per-user share, with 1 GB as the
                // cut-off.
                if (eachspace >= 1073741824L)
                {
                    this.MaxSpace.Text = "0 GB - " + StringUtil.FormatSize(eachspace, "B");
                }
                else
                {
                    this.MaxSpace.Text = "0 MB - " + StringUtil.FormatSize(eachspace, "B");
                }
                if (eachbytes >= 1073741824L)
                {
                    this.MaxBytes.Text = "0 GB - " + StringUtil.FormatSize(eachbytes, "B");
                }
                else
                {
                    this.MaxBytes.Text = "0 MB - " + StringUtil.FormatSize(eachbytes, "B");
                }
                var usernameheadconfig = ConfigHelper.Instance.GetValue("ConfigHelper_TALROROUserNameHead");


                var checkBool = ConfigHelper.Instance.GetValue("IsRememberHead");
                // Only when no prefix has ever been saved is it taken from the customer whose
                // CustomerID equals its ParentID, or else from the dictionary default.
                if (string.IsNullOrEmpty(usernameheadconfig) && string.IsNullOrEmpty(checkBool))
                {
                    foreach (Customers item in lstCustomers)
                    {
                        if (item.CustomerID == item.ParentID)
                        {
                            txttitlename.Text = item.Username;
                            break;
                        }
                    }

                    if (string.IsNullOrEmpty(txttitlename.Text))
                    {
                        txttitlename.Text = DictUtil.GetValueWithDefault("usernamehead", "");
                    }
                }
                else
                {
                    txttitlename.Text = usernameheadconfig;
                }
                // This must come after the prefix setup: for a single user in edit or disable-SSO
                // mode it overwrites the prefix with the part split from the user name.
                SetNameAndEmail();
                // Runs on load so a quota that already exceeds the share shows its error right
                // away; password checks are skipped on this pass.
                validateInput(true);
                WinUtil.SaveWinSettings(this);
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex);
            }
        }
        /// <summary>
        /// Reads everything from adUsers[0], even when several users are being edited.
        /// </summary>
        private void Edit_Load()
        {
            txttitlename.Text = "";
            // The index counts the null first slot too, so it lands on the matching combo row.
            int index = 0;
            foreach (Customers item in lstSubgroupID)
            {
                if (null != item)
                {
                    if (item.CustomerID.ToString() == adUsers[0].SubGroupID)
                    {
                        // The user's UserType is overwritten with the type of the subgroup it
                        // belongs to.
                        adUsers[0].UserType = item.UserType;
                        this.comSubgroup.SelectedIndex = index;
                        break;
                    }
                }
                index++;
            }
            foreach (var customer in lstCustomers)
            {
                if (customer.CustomerID == adUsers[0].CustomerID)
                {
                    if (Convert.ToInt64(customer.TotalSpace) >= 1073741824L)
                    {
                        // Setting numspace fires numSpace_ValueChanged, which sets numbytes to
                        // four times the space. That is why numbytes is assigned after numspace,
                        // so the stored download quota wins.
                        this.numspace.Value = Convert.ToInt64(customer.TotalSpace);
                        this.numspace.SetSpaceIndex(0);
                    }
                    else
                    {
                        this.numspace.Value = Convert.ToInt64(customer.TotalSpace);
                        this.numspace.SetSpaceIndex(1);
                    }

                    if (Convert.ToInt64(customer.TotalDownload) >= 1073741824L)
                    {
                        this.numbytes.Value = Convert.ToInt64(customer.TotalDownload);
                        this.numbytes.SetSpaceIndex(0);
                    }
                    else
                    {
                        this.numbytes.Value = Convert.ToInt64(customer.TotalDownload);
                        this.numbytes.SetSpaceIndex(1);
                    }
                    // T/P/F map to Regular Member, J/K/L to Subgroup Admin, G/H/I to Group Admin,
                    // and any other code to Guest User.
                    if (customer.UserType.Equals("T") || customer.UserType.Equals("P") || customer.UserType.Equals("F"))
                    {
                        this.comType.SelectedIndex = 0;
                    }
                    else if (customer.UserType.Equals("J") || customer.UserType.Equals("K") || customer.UserType.Equals("L"))
                    {
                        this.comType.SelectedIndex = 1;
                    }
                    else if (customer.UserType.Equals("G") || customer.UserType.Equals("H") || customer.UserType.Equals("I"))
                    {
                        this.comType.SelectedIndex = 2;
                    }
                    else
                    {
                        this.comType.SelectedIndex = 3;
                    }
                    // The guest flag overrides whatever role the type code gave.
                    if (customer.IsGuestUser == "1")
                    {
                        this.comType.SelectedIndex = 3;
                    }
                    break;
                }
            }
        }
        /// <summary>
        /// In edit and disable-SSO modes the stored name is split at the first '-' into prefix and
        /// name: "abc-john-doe" gives prefix "abc" and name "john-doe".
        /// </summary>
        private void SetNameAndEmail()
        {
            if (adUsers.Count == 1)
            {
                if (this.Title == AppRes.TitleEdit || this.Title == AppRes.TitleDisableSSO)
                {

                    txttitlename.Text = "";
                    string[] names = adUsers[0].UserName.Split(new char[] { '-' });
                    if (names.Length == 1)
                    {
                        txtname.Text = names[0];
                    }
                    else
                    {
                        txttitlename.Text = names[0];
                        this.txtname.Text = string.Join("-", names, 1, names.Length - 1);
                    }
                }
                else
                {
                    this.txtname.Text = adUsers[0].UserName;
                }
                this.txtemail.Text = adUsers[0].Email;
            }
            else
            {
                // For several users, the names and emails are joined with a comma after each one,
                // and both boxes are locked. In disable-SSO mode the prefix ends up as the first
                // part of the last hyphenated name.
                if (this.Title == AppRes.TitleDisableSSO)
                {
                    this.txttitlename.Text = "";
                    foreach (ADUser user in adUsers)
                    {
                        string[] names = user.UserName.Split(new char[] { '-' });
                        if (names.Length == 1)
                        {
                            this.txtname.Text += names[0];
                        }
                        else
                        {
                            this.txttitlename.Text = names[0];
                            for (int i = 1; i < names.Length; i++)
                            {
                                this.txtname.Text += names[i];
                            }
                        }
                        this.txtname.Text += ",";
                        this.txtemail.Text += user.Email + ",";
                    }
                }
                else
                {
                    foreach (ADUser user in adUsers)
                    {
                        this.txtname.Text += user.UserName + ",";
                        this.txtemail.Text += user.Email + ",";
                    }
                }
                this.txtname.IsEnabled = false;
                this.txtemail.IsEnabled = false;

            }
        }
        /// <summary>
        /// Each prefix failure adds 15 to the height, so the window keeps growing with every failed
        /// click.
        /// </summary>
        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(txttitlename.Text) && txttitlename.Text.Length < 3)
            {
                txtError.Text = "The prefix will be appended before the user name; it can be empty or at least 3 characters.";
                this.Height += 15;
                return;
            }
            if (!validateInput(false))
            {
                return;
            }
            usernamehead = txttitlename.Text;
            username = txtname.Text;
            // The quota save runs in the background. The config writes and the close below do not
            // wait for its result.
            SaveData();
            ConfigHelper.Instance.SetValue("ConfigHelper_TALROROUserNameHead", usernamehead);
            ConfigHelper.Instance.SetValue("IsRememberHead", "true");
            ConfigHelper.Instance.SetValue("UserType", comType.SelectedIndex.ToString());
            // The display string, not the ID, is stored; comSubgroup_Load matches it back by text.
            ConfigHelper.Instance.SetValue("Subgroup", lstSubgroup[comSubgroup.SelectedIndex]);
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// 保存数据。  
        /// </summary>
        private void SaveData()
        {
            // Values are read on the UI thread before the background work starts, because controls
            // cannot be touched from that thread.
            long space = this.numspace.Value;
            long downloadbytes = this.numbytes.Value;
            AsyncUI.AsyncRun<string>(() =>
            {
                try
                {
                    FuncResult<bool> result = VMSettings.SaveDataToServer(space,
                        downloadbytes,
                        StaticView.VmDefaultSettings.IsCacheCredential,
                        StaticView.VmDefaultSettings.IsAutoCreateSubUser);

                    // An empty string means success. The completion callback persists the quotas
                    // locally only when it gets an empty string back.
                    if (result.Result)
                    {
                        return "";
                    }
                    else if (!string.IsNullOrEmpty(result.Description))
                    {
                        return result.Description;
                    }
                    else
                    {
                        return AppRes.UserNameOrPasswordError;
                    }
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
            }, (result) =>
            {
                if (string.IsNullOrEmpty(result))
                {
                    StaticView.VmDefaultSettings.SaveDataSpace(space, downloadbytes
                        , StaticView.VmDefaultSettings.IsAutoCreateSubUser, StaticView.VmDefaultSettings.IsAutoChangeServicePassword, StaticView.VmDefaultSettings.IsCacheCredential);
                }
            });
        }
        /// <summary>
        /// The per-user share of remaining space and download bytes; it stays zero until the Loaded
        /// handler sets it.
        /// </summary>
        long eachspace;
        long eachbytes;

        /// <summary>
        /// 判断用户输入的数据是否有效。
        /// </summary>
        /// <returns></returns>
        private bool validateInput(bool isFormLoad)
        {
            this.txtError.Text = "";
            if (this.numspace.Visibility == Visibility.Visible)
            {

                if (this.numspace.Value > eachspace && eachspace > 0)
                {
                    this.txtError.Text = AppRes.NoEnoughSpace;
                    this.numspace.Focus();
                    return false;
                }
                else if (this.numbytes.Value > eachbytes && eachbytes > 0)
                {
                    this.txtError.Text = AppRes.NoEnoughBytes;
                    this.numbytes.Focus();
                    return false;
                }
            }

            if (!isFormLoad)
            {
                // Password fields are visible only in modes other than import and edit, so those
                // modes skip these checks.
                if (pswBox.Visibility == Visibility.Visible)
                {
                    if (pswBox.Password == "")
                    {
                        txtError.Text = AppRes.PasswordMissed;
                        this.pswBox.Focus();
                        return false;
                    }
                    else if (pswBox.Password != pswBoxSure.Password)
                    {
                        txtError.Text = AppRes.PasswordNotMatch;
                        this.pswBoxSure.Focus();
                        return false;
                    }
                }
            }

            return true;
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// The download quota follows storage at four times its value: 2 GB of space sets 8 GB of
        /// download.
        /// </summary>
        private void numSpace_ValueChanged(object sender, RoutedPropertyChangedEventArgs<long> e)
        {
            this.txtError.Text = "";
            // This assignment runs numbytes_ValueChanged, which rewrites txtError. The space check
            // therefore comes after it, so its message takes precedence.
            numbytes.Value = numspace.Value * 4;
            if (this.numspace.Value > eachspace && eachspace > 0)
            {
                this.txtError.Text = AppRes.NoEnoughSpace;
            }
        }

        private void numbytes_ValueChanged(object sender, RoutedPropertyChangedEventArgs<long> e)
        {
            if (this.numbytes.Value > eachbytes && eachbytes > 0)
            {
                this.txtError.Text = AppRes.NoEnoughBytes;
            }
            else
            {
                this.txtError.Text = "";
            }
        }

        private void pswBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (pswBox.Password == "")
            {
                txtError.Text = AppRes.PasswordMissed;
            }
            else
            {
                this.txtError.Text = "";
            }
        }

        /// <summary>
        /// An empty first password is reported before any mismatch.
        /// </summary>
        private void pswBoxSure_LostFocus(object sender, RoutedEventArgs e)
        {
            if (pswBox.Password == "")
            {
                txtError.Text = AppRes.PasswordMissed;
            }
            else if (pswBox.Password != pswBoxSure.Password)
            {
                txtError.Text = AppRes.PasswordNotMatch;
            }
            else
            {
                this.txtError.Text = "";
            }
        }

        /// <summary>
        /// Both subgroup controls are shown first, and only the Group Admin role hides them; the
        /// letter codes are read back through the public userType field.
        /// </summary>
        private void comType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            txtAssignToSubgroup.Visibility = Visibility.Visible;
            comSubgroup.Visibility = Visibility.Visible;
            switch (comType.SelectedIndex)
            {
                case 0:
                    userType = "T";
                    break;
                case 1:
                    userType = "J";
                    break;
                case 2:
                    userType = "G";
                    txtAssignToSubgroup.Visibility = Visibility.Collapsed;
                    comSubgroup.Visibility = Visibility.Collapsed;
                    break;
                case 3:
                    userType = "guest";
                    break;
            }
        }

        private void comSubgroup_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Row 0 is the "none" entry, which is stored as "0". Other rows read the customer at
            // the same index in the parallel list.
            if (comSubgroup.SelectedIndex == 0)
            {
                subGroupID = "0";
            }
            else
            {
                subGroupID = lstSubgroupID[comSubgroup.SelectedIndex].CustomerID.ToString();
            }
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Both text handlers keep the full-name preview as "prefix-name", or just the name when
        /// the prefix is empty.
        /// </summary>
        private void txttitlename_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(txttitlename.Text))
            {

                FullUserName.Text = txtname.Text;
            }
            else
            {
                FullUserName.Text = txttitlename.Text + "-" + txtname.Text;
            }
        }

        private void txtname_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(txttitlename.Text))
            {
                FullUserName.Text = txtname.Text;
            }
            else
            {
                FullUserName.Text = txttitlename.Text + "-" + txtname.Text;
            }
        }
    }
}
