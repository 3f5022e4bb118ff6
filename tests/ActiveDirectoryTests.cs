using System;
using System.DirectoryServices;
using System.Linq;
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
        public const string Server = "127.0.0.1";
        public const string Admin = "Administrator@corp.test";
        public const string AdminPassword = "Adm1nPass!word";
        public const string UserPassword = "Us3rPass!word";

        public static string[] Emails(SearchResultCollection results)
        {
            return results.Cast<SearchResult>().Select(r => ADUser.GetADUserByRecord(r.GetDirectoryEntry()).Email).OrderBy(e => e).ToArray();
        }

        [Fact]
        public void BindSucceedsWithGoodCredentialsAndThrowsWithWrongOnes()
        {
            ActiveDirectoryAPI api = new ActiveDirectoryAPI(Server, "CORP\\alice", UserPassword, false);
            Assert.Equal(Server, api.DomainServer);
            Assert.Equal("DC=corp,DC=test", api.ObjADAM.Properties["distinguishedName"].Value.ToString());
            api.Close();
            Assert.ThrowsAny<Exception>(() => new ActiveDirectoryAPI(Server, "alice@corp.test", "wrong", false));
            Assert.ThrowsAny<Exception>(() => new ActiveDirectoryAPI(Server, "nobody@corp.test", UserPassword, false));
        }

        [Fact]
        public void ListsTheUsersOfTheDomainAnOUAndAGroup()
        {
            ActiveDirectoryAPI api = new ActiveDirectoryAPI(Server, Admin, AdminPassword, true);
            Assert.Subset(Emails(api.ListAllADDomainUsersResultCollection()).ToHashSet(), new[] { "alice@corp.test", "bob@corp.test", "carol@corp.test", "dave@corp.test" }.ToHashSet());
            Assert.Equal(new[] { "alice@corp.test", "bob@corp.test" }, Emails(api.ListAllUsersResultCollectionByOUPath("OU=Sales,")));
            Assert.Equal(new[] { "bob@corp.test" }, Emails(api.ListAllUsersResultCollectionByOUPath("OU=East,OU=Sales,")));
            Assert.Equal(new[] { "alice@corp.test", "bob@corp.test" }, Emails(api.ListAllUsersResultCollectionByGroupname("OU=Sales,", "Sales Team")));
            Assert.Equal(new[] { "dave@corp.test" }, Emails(api.ListAllUsersResultCollectionByGroupname("OU=Engineering,", "Developers")));
        }

        [Fact]
        public void FindsAUserByAccountOrPrincipalNameAndNotAnUnknownOne()
        {
            ActiveDirectoryAPI api = new ActiveDirectoryAPI(Server, Admin, AdminPassword, true);
            ADUser byAccount = ADUser.GetADUserByRecord(api.SearchUserByUsername("bob", EnumUserType.AnyUser, true).GetDirectoryEntry());
            Assert.Equal("bob", byAccount.UserName);
            Assert.Equal("Bob", byAccount.FirstName);
            Assert.Equal("Jones", byAccount.LastName);
            Assert.Equal("bob@corp.test", byAccount.Email);
            Assert.Equal(DateTime.UtcNow.Year, byAccount.Created.Year);
            Assert.False(byAccount.AccountDisabled);
            Assert.Equal("alice", ADUser.GetADUserByRecord(api.SearchUserByUsername("alice@corp.test", EnumUserType.AnyUser, true).GetDirectoryEntry()).UserName);
            Assert.Null(api.SearchUserByUsername("nobody", EnumUserType.AnyUser, true));
        }
    }
}
