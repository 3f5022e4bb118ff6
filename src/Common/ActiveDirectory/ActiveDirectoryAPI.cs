/*
 * Binds to an Active Directory domain with the given credentials and reads its users: the whole
 * domain, an organizational unit, the members of a group, or one user by account or principal name.
 * The constructor throws when the server refuses the credentials, which callers take as "not
 * authenticated".
 */
using System;
using System.DirectoryServices;
using System.Net.NetworkInformation;
using TALRORO.Common.Enums;

namespace TALRORO.Common.ActiveDirectory
{
    public class ActiveDirectoryAPI
    {
        private const string UserFilter = "(&(objectCategory=person)(objectClass=user))";
        /// <summary>
        /// Listings are paged: unpaged, Active Directory answers with at most 1000 entries.
        /// </summary>
        private const int ListPageSize = 1000;

        private readonly string domainServer;
        private readonly string username;
        private readonly string password;
        private readonly string baseDN;
        private readonly DirectoryEntry objADAM;

        public ActiveDirectoryAPI(string server, string user, string password, bool isAdmin)
        {
            this.domainServer = server;
            this.username = user;
            this.password = password;
            // Without a DN, ADSI binds to the domain's root object and plain LDAP to the root DSE:
            // the domain's DN is read from whichever it is.
            using (DirectoryEntry serverEntry = NewEntry(""))
            {
                baseDN = (serverEntry.Properties["distinguishedName"].Value ?? serverEntry.Properties["defaultNamingContext"].Value).ToString();
            }
            objADAM = NewEntry(baseDN);
        }

        /// <summary>
        /// The domain's root entry.
        /// </summary>
        public DirectoryEntry ObjADAM
        {
            get { return objADAM; }
        }

        public string DomainServer
        {
            get { return domainServer; }
        }

        /// <summary>
        /// The DNS domain this computer belongs to, or "" when it belongs to none.
        /// </summary>
        public static string TryGetCurrentDomainServer()
        {
            try
            {
                return IPGlobalProperties.GetIPGlobalProperties().DomainName ?? "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        public SearchResultCollection ListAllADDomainUsersResultCollection()
        {
            return new DirectorySearcher(objADAM, UserFilter) { PageSize = ListPageSize }.FindAll();
        }

        /// <summary>
        /// The users in an OU and below it; ouPath is the part of its distinguished name before the
        /// domain's, as "OU=a,OU=b,".
        /// </summary>
        public SearchResultCollection ListAllUsersResultCollectionByOUPath(string ouPath)
        {
            return new DirectorySearcher(NewEntry(ouPath + baseDN), UserFilter) { PageSize = ListPageSize }.FindAll();
        }

        /// <summary>
        /// The users that are members of the group groupName in the OU at parentOuPath.
        /// </summary>
        public SearchResultCollection ListAllUsersResultCollectionByGroupname(string parentOuPath, string groupName)
        {
            string groupDN = "CN=" + groupName + "," + parentOuPath + baseDN;
            return new DirectorySearcher(objADAM, "(&" + UserFilter + "(memberOf=" + groupDN + "))") { PageSize = ListPageSize }.FindAll();
        }

        /// <summary>
        /// The user whose account name or user principal name is the given name, or null.
        /// </summary>
        public SearchResult SearchUserByUsername(string name, EnumUserType userType, bool isSubtree)
        {
            DirectorySearcher searcher = new DirectorySearcher(objADAM, "(&" + UserFilter + "(|(sAMAccountName=" + name + ")(userPrincipalName=" + name + ")))");
            searcher.SearchScope = isSubtree ? SearchScope.Subtree : SearchScope.OneLevel;
            return searcher.FindOne();
        }

        /// <summary>
        /// Sets the user's password, as the bound administrator.
        /// </summary>
        public string ChangePassword(string name, string newPassword, EnumUserType userType)
        {
            SearchResult result = SearchUserByUsername(name, userType, true);
            if (result == null)
            {
                throw new ArgumentException("Can't find this user.");
            }
            using (DirectoryEntry user = result.GetDirectoryEntry())
            {
                user.Invoke("SetPassword", newPassword);
                user.CommitChanges();
                return user.Path;
            }
        }

        public void Close()
        {
            objADAM.Close();
        }

        private DirectoryEntry NewEntry(string dn)
        {
            return new DirectoryEntry("LDAP://" + domainServer + (dn == "" ? "" : "/" + dn), username, password);
        }
    }
}
