/*
 * Exercises the cloud requests that the jobs send through APIUtil against the CloudService program
 * started by CloudFixture. It covers logon and its failure, signing on again after a session
 * expires, a long email, and creating, editing and deleting a sub-user whose fields hold
 * URL-reserved characters. All tests are in the Cloud collection, so they share one fixture
 * process. The constructor signs the group administrator on before each test, because an earlier
 * test may leave another account signed in. SendSync turns the callback-based request classes into
 * a blocking call.
 */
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
        /// <summary>
        /// Kept so a test can read the service's output lines through WaitFor.
        /// </summary>
        private readonly CloudFixture cloud;

        public CloudApiTests(CloudFixture cloud)
        {
            this.cloud = cloud;
            Assert.True(APIUtil.Instance.APILogonSync(CloudFixture.Admin, CloudFixture.AdminPassword).Result);
        }

        [Fact]
        public void LogonSetsTheSessionAndCustomerAndAWrongPasswordFails()
        {
            // These are the type and customer number the service reports for the administrator
            // account.
            Assert.Equal("G", WellaNoSystem.Instance.Customer.UserType);
            Assert.Equal(1000L, WellaNoSystem.Instance.Customer.CustomerID);
            string session = WellaNoSystem.Instance.SessionID;
            // A separate APIUtil instance makes the failed attempt, which returns status 2 and the
            // localized failure text. The unchanged session ID afterwards shows that a failed
            // logon leaves the signed-in session as it was.
            FuncResult<bool> wrong = new APIUtil().APILogonSync(CloudFixture.Admin, "wrong");
            Assert.False(wrong.Result);
            Assert.Equal(2, wrong.status);
            Assert.Equal(DictUtil.GetResource("API.LogonFailed"), wrong.Description);
            Assert.Equal(session, WellaNoSystem.Instance.SessionID);
        }

        [Fact]
        public void AnExpiredSessionSignsOnAgainAndTheRequestIsSentAgain()
        {
            // Forcing an invalid session makes the next request fail on the server. The call still
            // returns the group owner because the client signs on again and resends, which the new
            // session ID shows.
            WellaNoSystem.Instance.SessionID = "expired";
            Assert.Equal(1000L, APIUtil.Instance.APIGetGroupAccountSync().GroupOwnerID);
            Assert.NotEqual("expired", WellaNoSystem.Instance.SessionID);
        }

        [Fact]
        public void ALongEmailArrivesWholeAndOneWithoutRecipientFails()
        {
            // 300 repeats of a 19-character line give a 5,700-character body full of '&' and '='.
            // If the body were cut or split at those characters, the length the service reports
            // would differ.
            string body = string.Concat(Enumerable.Repeat("line & more = text\n", 300));
            Assert.True(SendSync(new APISendEmail("support@group.test", "Event log", body, "ADAgent")).Result);
            Assert.Equal("# email to=support@group.test subject=Event log length=" + body.Length, cloud.WaitFor("# email"));
            // With an empty recipient the request fails instead of being sent.
            Assert.False(SendSync(new APISendEmail("", "Event log", body, "ADAgent")).Result);
        }

        [Fact]
        public void ASubUsersReservedCharactersArriveWholeAndItsEditAllocatesTheQuotas()
        {
            const long GB = 1024L * 1024 * 1024;
            // Username, password and email hold '+', '&' and '=', which form encoding would garble
            // unless escaped; signing on with them shows they arrived whole.
            Customers member = new Customers() { Username = "ann+lee", Password = "p&ss=1+2", EmailAddress = "ann+lee@group.test", UserType = "T", SubGroupID = "0" };
            FuncResult<long> created = SendSync(new APICreateGroupUser(member, GB, GB));
            Assert.True(created.Result);
            Assert.True(APIUtil.Instance.APILogonSync("ann+lee", "p&ss=1+2").Result);
            // Sign the administrator on again, since the sub-user's logon replaced the shared
            // session.
            Assert.True(APIUtil.Instance.APILogonSync(CloudFixture.Admin, CloudFixture.AdminPassword).Result);

            // The edit renames the user to a name with a space and '&' and sets quotas of 2 GB and
            // 3 GB. These come back from the sub-user list as decimal byte strings, 2147483648 and
            // 3221225472.
            ADUser user = new ADUser() { CustomerID = created.ObjValue, UserName = "ann & lee", Email = "ann+lee@group.test", FirstName = "Ann", LastName = "Lee", UserType = "T", SubGroupID = "0" };
            Assert.True(APIUtil.Instance.EditSubUsersSync(user, 2 * GB, 3 * GB).Result);
            Customers edited = APIUtil.Instance.GetSubUsersSync().ObjValue.Single(c => c.EmailAddress == "ann+lee@group.test");
            Assert.Equal("ann & lee", edited.Username);
            Assert.Equal((2 * GB).ToString(), edited.TotalSpace);
            Assert.Equal((3 * GB).ToString(), edited.TotalDownload);
            // Deleting by email removes the sub-user so later tests start without it.
            Assert.True(APIUtil.Instance.APIDeleteUserSync("ann+lee@group.test").Result);
        }

        /// <summary>
        /// Sends one request and blocks until its callback fires, failing the test after 30
        /// seconds. The callback stores the result before it sets the event, so reading the result
        /// after WaitOne sees the value.
        /// </summary>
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
