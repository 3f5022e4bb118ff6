using System;
using System.Linq;
using System.Threading;
using TALRORO.ADAgentLibrary;
using TALRORO.APILibrary.API;
using TALRORO.Common;
using TALRORO.Common.Util;
using TALRORO.WindowsPhoneDataEntities.MOD;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The cloud requests that the jobs send, through APIUtil, against the stand-in.
    /// </summary>
    [Collection("Cloud")]
    public class CloudApiTests
    {
        const long GB = 1024L * 1024 * 1024;

        private readonly CloudFixture cloud;

        public CloudApiTests(CloudFixture cloud)
        {
            this.cloud = cloud;
            Assert.True(APIUtil.Instance.APILogonSync(CloudFixture.Admin, CloudFixture.AdminPassword).Result);
        }

        static ADUser NewUser(string name)
        {
            return new ADUser() { UserName = name, Email = name + "@corp.test", FirstName = "First", LastName = "Last" };
        }

        [Fact]
        public void LogonSetsTheSessionAndCustomerAndAWrongPasswordFails()
        {
            Assert.Equal("G", WellaNoSystem.Instance.Customer.UserType);
            Assert.Equal(1000L, WellaNoSystem.Instance.Customer.CustomerID);
            string session = WellaNoSystem.Instance.SessionID;
            FuncResult<bool> wrong = new APIUtil().APILogonSync(CloudFixture.Admin, "wrong");
            Assert.False(wrong.Result);
            Assert.Equal(2, wrong.status);
            Assert.Equal(DictUtil.GetResource("API.LogonFailed"), wrong.Description);
            Assert.Equal(session, WellaNoSystem.Instance.SessionID);
        }

        [Fact]
        public void AnExpiredSessionSignsOnAgainAndTheRequestIsSentAgain()
        {
            WellaNoSystem.Instance.SessionID = "expired";
            Assert.Equal(1000L, APIUtil.Instance.APIGetGroupAccountSync().GroupOwnerID);
            Assert.NotEqual("expired", WellaNoSystem.Instance.SessionID);
        }

        [Fact]
        public void CustomerInfoBalanceGroupAccountAndLandingPageDescribeTheGroup()
        {
            Assert.True(APIUtil.Instance.APIGetCustomerInfoSync().Result);
            Assert.Equal(CloudFixture.Admin, WellaNoSystem.Instance.Customer.EmailAddress);
            Assert.Equal(DateTime.Now.Year, WellaNoSystem.Instance.Customer.CreatedTime.Year);
            AccountBalance balance = APIUtil.Instance.APIGetAccountBalanceSync(true);
            Assert.Equal(100 * GB, balance.Maxspace);
            var group = APIUtil.Instance.APIGetGroupAccountSync();
            Assert.Equal(25, group.TotalUserLicense);
            Assert.Equal(group.UsedSpace, balance.FileSpaceUsed);
            Assert.Equal(group.UserCount, APIUtil.Instance.GetSubUsersSync().ObjValue.Count);
            Assert.Contains("landing", APIUtil.Instance.APIGetGroupLandingPageSync().ObjValue);
        }

        [Fact]
        public void SubUsersAreCreatedListedEditedAndDeleted()
        {
            ADUser user = NewUser("erin");
            FuncResult<long> created = APIUtil.Instance.CreateSubUsersSync(user, "T", "0", 2 * GB, 3 * GB);
            Assert.True(created.Result);
            Assert.False(APIUtil.Instance.APIDeleteUserSync("x" + user.Email).Result);
            FuncResult<long> again = APIUtil.Instance.CreateSubUsersSync(user, "T", "0", 2 * GB, 3 * GB);
            Assert.False(again.Result);
            Assert.Contains("already", again.Description);
            Assert.True(APIUtil.Instance.CreateSubUsersSync("frank@corp.test", "frank", GB, GB).Result);

            var members = APIUtil.Instance.GetSubUsersSync().ObjValue;
            Customers erin = members.Single(c => c.EmailAddress == "erin@corp.test");
            Customers frank = members.Single(c => c.EmailAddress == "frank@corp.test");
            Assert.Equal(created.ObjValue, erin.CustomerID);
            Assert.Equal("erin", erin.Username);
            Assert.Equal((2 * GB).ToString(), erin.TotalSpace);
            Assert.True(erin.IsAuthByAD);
            Assert.Equal("frank", frank.Username);
            Assert.Equal("T", frank.UserType);

            user.CustomerID = created.ObjValue;
            user.FirstName = "Erin";
            user.UserType = "J";
            FuncResult<long> edited = APIUtil.Instance.EditSubUsersSync(user, GB, GB);
            Assert.True(edited.Result);
            Assert.True(APIUtil.Instance.APIAllocateStorageSync(user.CustomerID, 4 * GB, 5 * GB).Result);
            FuncResult<bool> tooMuch = APIUtil.Instance.APIAllocateStorageSync(user.CustomerID, 1000 * GB, GB);
            Assert.False(tooMuch.Result);
            Assert.Contains("not enough", tooMuch.Description);
            erin = APIUtil.Instance.GetSubUsersSync().ObjValue.Single(c => c.EmailAddress == "erin@corp.test");
            Assert.Equal("Erin", erin.FirstName);
            Assert.Equal("J", erin.UserType);
            Assert.Equal((4 * GB).ToString(), erin.TotalSpace);
            Assert.Equal((5 * GB).ToString(), erin.TotalDownload);

            ADUser unknown = NewUser("nobody");
            unknown.CustomerID = 99999;
            Assert.False(APIUtil.Instance.EditSubUsersSync(unknown, GB, GB).Result);
            Assert.True(APIUtil.Instance.APIDeleteUserSync("erin@corp.test").Result);
            Assert.True(APIUtil.Instance.APIDeleteUserSync("frank@corp.test").Result);
            Assert.False(APIUtil.Instance.APIDeleteUserSync("erin@corp.test").Result);
            Assert.DoesNotContain(APIUtil.Instance.GetSubUsersSync().ObjValue, c => c.EmailAddress.EndsWith("@corp.test") && (c.Username == "erin" || c.Username == "frank"));
        }

        [Fact]
        public void CreatingMoreThanTheSpaceLeftFails()
        {
            FuncResult<long> created = APIUtil.Instance.CreateSubUsersSync(NewUser("greedy"), "T", "0", 101 * GB, GB);
            Assert.False(created.Result);
            Assert.Equal(4, created.status);
        }

        [Fact]
        public void SingleSignOnIsDisabledWithAPasswordAndEnabledAgain()
        {
            long id = APIUtil.Instance.CreateSubUsersSync(NewUser("gina"), "T", "0", GB, GB).ObjValue;
            Assert.False(APIUtil.Instance.APIGroupEnableSSOSync(false, id, "").Result);
            Assert.True(APIUtil.Instance.APIGroupEnableSSOSync(false, id, "Pass word&1").Result);
            Assert.False(APIUtil.Instance.GetSubUsersSync().ObjValue.Single(c => c.CustomerID == id).IsAuthByAD);
            Assert.True(new APIUtil().APILogonSync("gina", "Pass word&1").Result);
            Assert.Equal("T", WellaNoSystem.Instance.Customer.UserType);
            Assert.True(APIUtil.Instance.APILogonSync(CloudFixture.Admin, CloudFixture.AdminPassword).Result);
            Assert.True(APIUtil.Instance.APIGroupEnableSSOSync(true, id, "").Result);
            Assert.True(APIUtil.Instance.GetSubUsersSync().ObjValue.Single(c => c.CustomerID == id).IsAuthByAD);
            Assert.False(APIUtil.Instance.APIGroupEnableSSOSync(true, 99999, "").Result);
            APIUtil.Instance.APIDeleteUserSync("gina@corp.test");
        }

        [Fact]
        public void AuthenticationSettingsAreUpdatedAndReadBack()
        {
            FuncResult<bool> updated = SendSync(new APIGroupUpdateAuthenticationSettings((3 * GB).ToString(), (6 * GB).ToString(), "True", "False"));
            Assert.True(updated.Result);
            AuthenticationSetting setting = SendSync(new APIGroupAuthenticationSettings()).ObjValue;
            Assert.Equal(3 * GB, setting.DefaultMaxSpace);
            Assert.Equal(6 * GB, setting.DefaultMaxDownloadBytes);
            Assert.True(setting.CacheCredential);
            Assert.False(setting.AutoCreateUser);
            Assert.False(SendSync(new APIGroupUpdateAuthenticationSettings("x", "1", "True", "True")).Result);
        }

        [Fact]
        public void ALongEmailArrivesWholeAndOneWithoutRecipientFails()
        {
            string body = string.Concat(Enumerable.Repeat("line & more = text\n", 300));
            Assert.True(SendSync(new APISendEmail("support@group.test", "Event log", body, "ADAgent")).Result);
            Assert.Equal("# email to=support@group.test subject=Event log length=" + body.Length, cloud.WaitFor("# email"));
            Assert.False(SendSync(new APISendEmail("", "Event log", body, "ADAgent")).Result);
        }

        static FuncResult<T> SendSync<T>(APIBase<T> api)
        {
            FuncResult<T> result = null;
            ManualResetEvent done = new ManualResetEvent(false);
            api.ActionCallback = r => { result = r; done.Set(); };
            api.SendRequestToServer();
            Assert.True(done.WaitOne(30000));
            return result;
        }
    }
}
