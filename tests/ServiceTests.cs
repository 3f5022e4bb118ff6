/*
 * Runs the agent service as a child process under Mono, or under mono-service, with settings
 * written as the desktop app writes them. Requests typed on the CloudService program's input go to
 * the connected agent, and the agent's answers appear in that program's output. Each test starts
 * its own service and waits for it to connect. It then sends AUTH, AUTHWITHSIGNUP, CHANGEPWD,
 * GETUSERINFO or LOOP messages and checks the status and fields that come back. Changing a setting
 * while the service runs makes it reconnect, and the tests wait for that before asking again.
 * Dispose kills the service and restores the default settings.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using TALRORO.ADAgent.Resource;
using TALRORO.ADAgentLibrary;
using TALRORO.Common.Util;
using Xunit;

namespace Tests
{
    /// <summary>
    /// ADAgentService as its users start it (mono ADAgentService.exe -t, or under mono-service), with the
    /// settings the desktop app writes, answering requests typed into the cloud stand-in.
    /// </summary>
    [Collection("Cloud")]
    public class ServiceTests : IDisposable
    {
        private readonly CloudFixture cloud;
        /// <summary>
        /// Set by StartService; it stays null in the test that starts the service through
        /// mono-service.
        /// </summary>
        private Process service;

        public ServiceTests(CloudFixture cloud)
        {
            this.cloud = cloud;
            // Every test starts from status Start with auto-create and password change on; the
            // settings are written before the administrator signs on.
            WriteSettings(AppRes.Start, true, true);
            Assert.True(APIUtil.Instance.APILogonSync(CloudFixture.Admin, CloudFixture.AdminPassword).Result);
        }

        /// <summary>
        /// Switches are stored as their ToString text, True or False, and the default quotas as
        /// byte strings: 1 GB space and 2 GB download.
        /// </summary>
        internal static void WriteSettings(string status, bool autoCreate, bool autoChangePassword)
        {
            ConfigHelper config = ConfigHelper.Instance;
            config.SetValue("ConfigHelper_TALROROGroupUserName", CloudFixture.Admin);
            config.SetValue("ConfigHelper_TALROROUserPassword", CloudFixture.AdminPassword);
            config.SetValue("ConfigHelper_Status", status);
            config.SetValue("ConfigHelper_DomainServer", ActiveDirectoryTests.Server);
            config.SetValue("ConfigHelper_DomainAdmin", ActiveDirectoryTests.Admin);
            config.SetValue("ConfigHelper_DomainAdminPassword", ActiveDirectoryTests.AdminPassword);
            config.SetValue("ConfigHelper_DefaultMaxSpace", "1073741824");
            config.SetValue("ConfigHelper_DefaultMaxDownloadBytes", "2147483648");
            config.SetValue("ConfigHelper_AutoCreateSubUser", autoCreate.ToString());
            config.SetValue("ConfigHelper_AutoChangeServicePassword", autoChangePassword.ToString());
            config.SetValue("CacheCredentail", "True");
        }

        private void StartService()
        {
            // The service's own output is collected but not read; the test waits for the
            // CloudService program to report the agent's connection instead.
            service = CloudFixture.StartProgram(Path.Combine("src", "ADAgentService"), "ADAgentService.exe", "-t", new BlockingCollection<string>());
            cloud.WaitFor("# connected");
        }

        /// <summary>
        /// Types the request into the stand-in and reads the agent's answer to it.
        /// </summary>
        private ADAuthMessage Ask(string command, string resultCommand, params string[] pairs)
        {
            ADAuthMessage request = new ADAuthMessage(command);
            // Each request carries a new connectionId so its answer can be told apart from answers
            // to other requests, including earlier ones with the same command.
            string id = Guid.NewGuid().ToString("N");
            request.PutMsgValue("connectionId", id);
            // pairs alternates key and value, so an odd count throws when it reads past the end.
            for (int i = 0; i < pairs.Length; i += 2)
            {
                request.PutMsgValue(pairs[i], pairs[i + 1]);
            }
            cloud.Send(request.GetMessage());
            string line;
            // Result lines addressed to other connections are skipped until one carries destConnID
            // equal to this request's ID; each WaitFor call has its own 60-second limit.
            do
            {
                line = cloud.WaitFor(resultCommand);
            }
            while (!line.Contains("destConnID=" + id));
            ADAuthMessage answer = new ADAuthMessage();
            Assert.True(answer.Parse(line));
            return answer;
        }

        public void Dispose()
        {
            if (service != null && !service.HasExited)
            {
                service.Kill();
            }
            // Restores the defaults even when the test changed a switch or the status.
            WriteSettings(AppRes.Start, true, true);
        }

        [Fact]
        public void AuthAnswersWhatTheDomainSaysOfThePassword()
        {
            StartService();
            // Status 0 means success; the answer repeats the username and the credential-cache
            // setting, which was written as True.
            ADAuthMessage ok = Ask("AUTH", "AUTH_RESULT", "username", "alice@corp.test", "password", ActiveDirectoryTests.UserPassword);
            Assert.Equal("0", ok.GetValue("status"));
            Assert.Equal("alice@corp.test", ok.GetValue("username"));
            Assert.Equal("True", ok.GetValue("CacheCredential"));
            ADAuthMessage wrong = Ask("AUTH", "AUTH_RESULT", "username", "alice@corp.test", "password", "wrong");
            // A wrong password gives status 2 with a description.
            Assert.Equal("2", wrong.GetValue("status"));
            Assert.NotEqual("", wrong.GetValue("descr"));
        }

        [Fact]
        public void AuthWithSignUpCreatesTheSubUserOnlyWhileAutoCreateIsOn()
        {
            StartService();
            // With auto-create on, signing up creates the sub-user, named after the account and
            // given the 1 GB default space from the settings.
            ADAuthMessage created = Ask("AUTHWITHSIGNUP", "AUTH_RESULT", "username", "dave@corp.test", "password", ActiveDirectoryTests.UserPassword);
            Assert.Equal("0", created.GetValue("status"));
            var dave = APIUtil.Instance.GetSubUsersSync().ObjValue.Single(c => c.EmailAddress == "dave@corp.test");
            Assert.Equal("dave", dave.Username);
            Assert.Equal("1073741824", dave.TotalSpace);
            APIUtil.Instance.APIDeleteUserSync("dave@corp.test");

            // Turning auto-create off makes the service reconnect. After that, the same sign-up
            // gets status 3 with a policy message, and no sub-user is created.
            ConfigHelper.Instance.SetValue("ConfigHelper_AutoCreateSubUser", "False");
            cloud.WaitFor("# connected");
            ADAuthMessage refused = Ask("AUTHWITHSIGNUP", "AUTH_RESULT", "username", "dave@corp.test", "password", ActiveDirectoryTests.UserPassword);
            Assert.Equal("3", refused.GetValue("status"));
            Assert.Contains("Active Directory policy", refused.GetValue("descr"));
            Assert.DoesNotContain(APIUtil.Instance.GetSubUsersSync().ObjValue, c => c.EmailAddress == "dave@corp.test");
        }

        [Fact]
        public void ChangePasswordChecksTheOldPasswordAndTheSwitch()
        {
            StartService();
            // A wrong old password is refused with status 2. With password change turned off, even
            // the right old password gives status 3 and a fixed message.
            ADAuthMessage wrongOld = Ask("CHANGEPWD", "CHANGEPWD_RESULT", "username", "carol@corp.test", "oldPassword", "wrong", "newPassword", "N3wPass!word");
            Assert.Equal("2", wrongOld.GetValue("status"));
            ConfigHelper.Instance.SetValue("ConfigHelper_AutoChangeServicePassword", "False");
            cloud.WaitFor("# connected");
            ADAuthMessage off = Ask("CHANGEPWD", "CHANGEPWD_RESULT", "username", "carol@corp.test", "oldPassword", ActiveDirectoryTests.UserPassword, "newPassword", "N3wPass!word");
            Assert.Equal("3", off.GetValue("status"));
            Assert.Equal("Disable change password.", off.GetValue("descr"));
        }

        [Fact]
        public void GetUserInfoSendsTheFieldsOfAKnownUserAndNotFoundOtherwise()
        {
            StartService();
            // A user found by account name returns status 0 and its directory fields, with the
            // flags as True or False text. A second test account reports an expired password, and
            // an unknown name gives status 1 with empty fields.
            ADAuthMessage bob = Ask("GETUSERINFO", "GETUSERINFO_RESULT", "username", "bob");
            Assert.Equal("0", bob.GetValue("status"));
            Assert.Equal("bob", bob.GetValue("sAMAccountName"));
            Assert.Equal("bob@corp.test", bob.GetValue("Email"));
            Assert.Equal("Jones", bob.GetValue("LastName"));
            Assert.Equal("False", bob.GetValue("AccountDisabled"));
            Assert.Equal("False", bob.GetValue("PasswordExpired"));
            Assert.Equal("True", Ask("GETUSERINFO", "GETUSERINFO_RESULT", "username", "erin").GetValue("PasswordExpired"));
            ADAuthMessage nobody = Ask("GETUSERINFO", "GETUSERINFO_RESULT", "username", "nobody");
            Assert.Equal("1", nobody.GetValue("status"));
            Assert.Equal("Can't find this user.", nobody.GetValue("descr"));
            Assert.Equal("", nobody.GetValue("Email"));
        }

        [Fact]
        public void LoopIsAnsweredAndLoggedAndAStoppedStatusEndsTheConnection()
        {
            StartService();
            // A LOOP_RESULT arrives after connecting without the test sending anything; parsing it
            // checks its form.
            Assert.True(new ADAuthMessage().Parse(cloud.WaitFor("LOOP_RESULT")));
            // A LOOP typed afterwards is written to info.log, which is polled for up to 10 seconds
            // (100 × 100 ms).
            cloud.Send("LOOP");
            string log = Path.Combine(LogUtil.GetLogRoot(), "info.log");
            for (int i = 0; i < 100 && !File.ReadAllText(log).Contains("Server send LOOP command"); i++)
            {
                Thread.Sleep(100);
            }
            Assert.Contains("Server send LOOP command", File.ReadAllText(log));
            // Setting the status to Stopped disconnects the service, and no reconnection follows
            // within 15 seconds.
            ConfigHelper.Instance.SetValue("ConfigHelper_Status", AppRes.Stopped);
            cloud.WaitFor("# disconnected");
            Assert.Throws<TimeoutException>(() => cloud.WaitFor("# connected", 15));
        }

        [Fact]
        public void MonoServiceStartsTheServiceAndOnStopEndsIt()
        {
            string exe = Path.Combine(CloudFixture.RepositoryRoot, "src", "ADAgentService", "bin",
                CloudFixture.TestsDirectory.Contains("Release") ? "Release" : "Debug", "net48", "ADAgentService.exe");
            // mono-service writes the service's process ID into the lock file; a unique name keeps
            // runs from colliding.
            string lockFile = Path.Combine(Path.GetTempPath(), "adagent-" + Guid.NewGuid() + ".lock");
            // mono-service returns once the service is started, so WaitForExit waits only for the
            // launcher.
            Process.Start("mono-service", "-l:" + lockFile + " \"" + Path.GetFullPath(exe) + "\"").WaitForExit();
            cloud.WaitFor("# connected");
            string pid = File.ReadAllText(lockFile).Trim();
            // SIGTERM makes mono-service stop the service. The loop waits up to 30 seconds (300 ×
            // 100 ms) for its /proc entry to vanish, and the last service line in the log must
            // report the stop.
            Process.Start("kill", "-TERM " + pid).WaitForExit();
            for (int i = 0; i < 300 && Directory.Exists("/proc/" + pid); i++)
            {
                Thread.Sleep(100);
            }
            Assert.False(Directory.Exists("/proc/" + pid));
            Assert.EndsWith("The service stopped.", File.ReadAllLines(Path.Combine(LogUtil.GetLogRoot(), "info.log")).Last(l => l.Contains("The service")));
        }
    }
}
