using TALRORO.Common.ActiveDirectory;
using TALRORO.Common.Enums;
using TALRORO.WindowsPhoneDataEntities.MOD;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Against the domain of stubs/samba-ad.sh.
    /// </summary>
    public class ActiveDirectoryTests
    {
        /// <summary>
        /// This is a loopback address, so the directory has to run on the same host as the tests.
        /// </summary>
        public const string Server = "127.0.0.1";
        public const string Admin = "Administrator@corp.test";
        public const string AdminPassword = "Adm1nPass!word";
        public const string UserPassword = "Us3rPass!word";

        [Fact]
        public void FindsAUserByPrincipalName()
        {
            ActiveDirectoryAPI api = new ActiveDirectoryAPI(Server, Admin, AdminPassword, true);
            Assert.Equal("alice", ADUser.GetADUserByRecord(api.SearchUserByUsername("alice@corp.test", EnumUserType.AnyUser, true).GetDirectoryEntry()).UserName);
        }
    }
}
