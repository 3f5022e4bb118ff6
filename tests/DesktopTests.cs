/*
 * Drives the desktop app's view models and StaticView helpers the way its windows call them,
 * against the CloudService program and a test Active Directory domain. It covers testing and
 * saving domain settings, the domain tree, listing users per node and matching them to cloud
 * sub-users by email. It also covers import, quota edits, single sign-on switching, deletion,
 * default quotas and header data. Each test signs the administrator on again and clears
 * StaticView's cached view models, so nothing loaded by an earlier test is reused. Outcomes are
 * read back from the cloud sub-user list or from ServiceConfig.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TALRORO.ADAgent.ViewModels;
using TALRORO.ADAgentLibrary;
using TALRORO.Common;
using TALRORO.Common.ActiveDirectory;
using TALRORO.Common.Enums;
using TALRORO.Common.Util;
using TALRORO.WindowsPhoneDataEntities.MOD;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The desktop app's jobs below its windows: the view models and StaticView calls that the windows make,
    /// against the cloud stand-in and the Samba domain.
    /// </summary>
    [Collection("Cloud")]
    public class DesktopTests
    {
        const long GB = 1024L * 1024 * 1024;

        public DesktopTests(CloudFixture cloud)
        {
            Assert.True(APIUtil.Instance.APILogonSync(CloudFixture.Admin, CloudFixture.AdminPassword).Result);
            StaticView.ClearView();
        }

        /// <summary>
        /// Opens a new connection to the test domain on each call with the credentials shared with
        /// ActiveDirectoryTests.
        /// </summary>
        static ActiveDirectoryAPI Domain()
        {
            return new ActiveDirectoryAPI(ActiveDirectoryTests.Server, ActiveDirectoryTests.Admin, ActiveDirectoryTests.AdminPassword, true);
        }

        /// <summary>
        /// GetUserByItem fills view.ListUsers and returns an error text that must be empty; the
        /// tests pass null to list users without choosing a node.
        /// </summary>
        static List<ADUser> UsersOf(UserView view, DomainItem item)
        {
            Assert.Equal("", view.GetUserByItem(item));
            return view.ListUsers.ToList();
        }

        [Fact]
        public void DomainSettingsSavedInTheSettingsWindowOpenTheDomainAtSignIn()
        {
            // A wrong password must fail with a non-empty message before the right one is tried.
            FuncResult<ActiveDirectoryAPI> wrong = VMDomainServer.TestDomainServer(ActiveDirectoryTests.Server, ActiveDirectoryTests.Admin, "wrong");
            Assert.False(wrong.Result);
            Assert.NotEqual("", wrong.Description);
            FuncResult<ActiveDirectoryAPI> tested = VMDomainServer.TestDomainServer(ActiveDirectoryTests.Server, ActiveDirectoryTests.Admin, ActiveDirectoryTests.AdminPassword);
            Assert.True(tested.Result);
            // Saving writes server, administrator and password to the settings.
            // InitialDomainServer then loads them into the cached view model, and the loaded
            // values are used to open the domain again.
            new VMDomainServer().SaveData(ActiveDirectoryTests.Server, ActiveDirectoryTests.Admin, ActiveDirectoryTests.AdminPassword);

            StaticView.InitialDomainServer(null);
            Assert.True(StaticView.VmDomainServer.IsLoaded);
            Assert.Equal(ActiveDirectoryTests.Admin, StaticView.VmDomainServer.Administrator);
            new ActiveDirectoryAPI(StaticView.VmDomainServer.Server, StaticView.VmDomainServer.Administrator, StaticView.VmDomainServer.Password, true);

            VMBase shared = null;
            // InitialVMBase creates and loads the view model into the variable passed by ref while
            // it is null.
            StaticView.InitialVMBase<VMDomainServer>(ref shared, null);
            Assert.True(shared.IsLoaded);
        }

        [Fact]
        public void TheDomainTreeHasTheServerAsItsRoot()
        {
            // The tree's single root node is the server itself, with node type 0.
            VMDomain view = new VMDomain(Domain());
            view.LoadData();
            DomainItem root = view.DomainTree.Single();
            Assert.Equal(ActiveDirectoryTests.Server, root.Name);
            Assert.Equal(0, root.TypeId);
        }

        [Fact]
        public void UsersOfANodeAreMatchedToTheGroupsSubUsersByEmail()
        {
            ActiveDirectoryAPI domain = Domain();
            // The nodes as VMDomain builds them: OUs with their path, a group under its OU.
            DomainItem sales = new DomainItem() { Name = "Sales", TypeId = 1, OuPath = "OU=Sales," };
            // OuPath lists relative names child first with a trailing comma, so this node sits
            // inside the Sales node.
            DomainItem east = new DomainItem() { Name = "East", TypeId = 2, OuPath = "OU=East,OU=Sales,", Parent = sales };
            DomainItem team = new DomainItem() { Name = "Sales Team", TypeId = 3, Parent = sales };
            // The sub-user is created with an upper-case email, so matching it to the domain
            // user's lower-case address has to ignore case.
            APIUtil.Instance.CreateSubUsersSync("ALICE@corp.test", "alice-cloud", GB, GB);
            try
            {
                // At the root node, a domain user with no matching sub-user is listed but not
                // marked as a cloud user.
                List<ADUser> all = UsersOf(new UserView(domain), new DomainItem() { Name = ActiveDirectoryTests.Server, TypeId = 0 });
                Assert.Contains(all, u => u.Email == "carol@corp.test" && !u.IsTALROROUser);
                // Inside the OU, the matched user takes the cloud username and customer ID and is
                // marked as authenticated by AD.
                ADUser alice = UsersOf(new UserView(domain), sales).Single(u => u.Email == "alice@corp.test");
                Assert.True(alice.IsTALROROUser);
                Assert.True(alice.IsAuthByAD);
                Assert.Equal("alice-cloud", alice.UserName);
                Assert.NotEqual(0L, alice.CustomerID);
                // The group node lists both of its members, while the nested OU lists only the
                // user inside it.
                Assert.Equal(new[] { "alice@corp.test", "bob@corp.test" }, UsersOf(new UserView(domain), team).Select(u => u.Email).OrderBy(e => e));
                Assert.Equal(new[] { "bob@corp.test" }, UsersOf(new UserView(domain), east).Select(u => u.Email));
            }
            finally
            {
                // Cleanup runs in finally, so a failed assertion does not leave the sub-user
                // behind for later tests.
                APIUtil.Instance.APIDeleteUserSync("alice@corp.test");
            }
        }

        [Fact]
        public void ImportEditSsoAndDeleteReportTheActionsTheMainWindowShows()
        {
            ActiveDirectoryAPI domain = Domain();
            UserView view = new UserView(domain);
            List<ADUser> users = UsersOf(view, null).Where(u => u.Email == "bob@corp.test" || u.Email == "dave@corp.test").ToList();
            List<ResultInfo> steps = new List<ResultInfo>();
            ResultInfo done = null;

            // Imports two users with the prefix 'corp' and quotas of 1 GB and 2 GB. The callback
            // gets the summary, and steps.Add gets a result for each step, all marked Import. The
            // username read back shows the prefix joined to the account name with a hyphen.
            view.ImportUsers(users, "corp", "", "T", "0", r => done = r, GB, 2 * GB, "", steps.Add);
            Assert.Equal(ADActionType.Import, done.Action);
            Assert.True(done.Result);
            Assert.Equal(2, done.SucceedCount);
            Assert.All(steps, s => Assert.Equal(ADActionType.Import, s.Action));
            List<Customers> members = APIUtil.Instance.GetSubUsersSync().ObjValue;
            Assert.Equal("corp-bob", members.Single(c => c.EmailAddress == "bob@corp.test").Username);

            // The list is loaded again so the users carry their new customer IDs and cloud flag
            // before they are edited.
            users = UsersOf(view, null).Where(u => u.IsTALROROUser && (u.Email == "bob@corp.test" || u.Email == "dave@corp.test")).ToList();
            Assert.Equal(2, users.Count);
            // AllocateStorage reports an Edit action; the quota and the new user type 'J' are read
            // back from the cloud.
            view.AllocateStorage(users, "", "J", "0", r => done = r, 3 * GB, 4 * GB);
            Assert.Equal(ADActionType.Edit, done.Action);
            Assert.True(done.Result);
            Customers bob = APIUtil.Instance.GetSubUsersSync().ObjValue.Single(c => c.EmailAddress == "bob@corp.test");
            Assert.Equal((3 * GB).ToString(), bob.TotalSpace);
            Assert.Equal("J", bob.UserType);

            // With an empty password, turning single sign-on off fails under DisableSSO. Given a
            // password it succeeds, and the sub-user is no longer authenticated by AD.
            view.EnableSSO(users, false, "", r => done = r);
            Assert.Equal(ADActionType.DisableSSO, done.Action);
            Assert.False(done.Result);
            view.EnableSSO(users, false, "N3w pass", r => done = r);
            Assert.True(done.Result);
            Assert.False(APIUtil.Instance.GetSubUsersSync().ObjValue.Single(c => c.EmailAddress == "bob@corp.test").IsAuthByAD);
            view.EnableSSO(users, true, "", r => done = r);
            Assert.Equal(ADActionType.EnableSSO, done.Action);
            Assert.True(done.Result);

            // The first delete removes both users; deleting the same users again fails with a
            // description.
            view.DeleteUsers(users, r => done = r);
            Assert.Equal(ADActionType.Delete, done.Action);
            Assert.Equal(2, done.SucceedCount);
            view.DeleteUsers(users, r => done = r);
            Assert.False(done.Result);
            Assert.NotEqual("", done.Description);
        }

        [Fact]
        public void ImportWithoutSsoGivesThePasswordAndTooLargeQuotasFail()
        {
            UserView view = new UserView(Domain());
            List<ADUser> carol = UsersOf(view, null).Where(u => u.Email == "carol@corp.test").ToList();
            ResultInfo done = null;
            // With a 1000 GB space quota the import fails. With 1 GB, a password and single
            // sign-on off, it reports ImportWithNoSSO, and the user can then sign on with that
            // password.
            view.ImportUsers(carol, "", "carol", "T", "0", r => done = r, 1000 * GB, GB, "Pass1");
            Assert.False(done.Result);
            view.ImportUsers(carol, "", "carol", "T", "0", r => done = r, GB, GB, "Pass1");
            Assert.Equal(ADActionType.ImportWithNoSSO, done.Action);
            Assert.True(done.Result);
            Assert.False(APIUtil.Instance.GetSubUsersSync().ObjValue.Single(c => c.EmailAddress == "carol@corp.test").IsAuthByAD);
            // The logon goes through a separate APIUtil, yet it still replaces the shared
            // customer, so the administrator is signed on again below.
            Assert.True(new APIUtil().APILogonSync("carol", "Pass1").Result);
            Assert.Equal("T", WellaNoSystem.Instance.Customer.UserType);
            Assert.True(APIUtil.Instance.APILogonSync(CloudFixture.Admin, CloudFixture.AdminPassword).Result);
            APIUtil.Instance.APIDeleteUserSync("carol@corp.test");
        }

        [Fact]
        public void SettingsAreSavedToTheServerAndToTheKeysTheServiceReads()
        {
            // Stores defaults of 5 GB and 20 GB with both switches on; InitialVMSettings then
            // loads them from the server into the cached view model.
            Assert.True(VMSettings.SaveDataToServer(5 * GB, 20 * GB, true, true).Result);
            StaticView.InitialVMSettings(null);
            VMSettings settings = StaticView.VmDefaultSettings;
            Assert.Equal(5 * GB, settings.DefaultMaxSpace);
            Assert.True(settings.IsAutoCreateSubUser);
            Assert.True(settings.IsCacheCredential);
            Assert.Contains("landing", settings.GetLandingPageUrl());

            // SaveDataSpace writes the local keys that ServiceConfig reads. The assertions show
            // the arguments map to space, download, auto-create, auto-change password and
            // credential caching.
            settings.SaveDataSpace(6 * GB, 24 * GB, false, true, false);
            ServiceConfig config = new ServiceConfig(c => { });
            Assert.Equal(6 * GB, config.MaxSpace);
            Assert.Equal(24 * GB, config.MaxDownloadBytes);
            Assert.False(config.IsAutoCreateSubUser);
            Assert.True(config.IsAutoChangeServicePassword);
            Assert.False(config.CacheCredential);
        }

        [Fact]
        public void BasicInfoAndGroupAccountFillTheMainWindowsHeader()
        {
            StaticView.InitialBasicInfo(null);
            StaticView.InitialGroupAccount(null);
            // Both loads finish asynchronously, so this polls up to 100 times at 100 ms, 10
            // seconds in all, until both report loaded.
            for (int i = 0; i < 100 && !(StaticView.VmBasicInfo.IsLoaded && StaticView.VmGroupAccount.IsLoaded); i++)
            {
                System.Threading.Thread.Sleep(100);
            }
            // These are the balance and licence figures the CloudService program reports for the
            // group.
            Assert.Equal(100 * GB, StaticView.VmBasicInfo.Balance.Maxspace);
            Assert.Equal(CloudFixture.Admin, StaticView.VmGroupAccount.CustomerName);
            Assert.Equal(25, StaticView.VmGroupAccount.GroupAccountInfo.TotalUserLicense);
        }
    }
}
