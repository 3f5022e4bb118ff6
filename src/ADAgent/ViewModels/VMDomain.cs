/*
 * Builds a tree of DomainItem nodes for choosing a scope in the directory: a root node named for
 * the domain server, organizational units nested beneath it, and groups as leaves. Loading walks
 * the child entries of the API's root entry recursively. Each unit node records an OU path that
 * user lookups use later. TypeId marks the level: 0 for the root, 1 and 2 for units, 3 for groups.
 */
using DataEntitiesForWPF.MOD;
using TALRORO.Common.ActiveDirectory;
using TALRORO.Common.Util;
using TALRORO.WindowsPhoneDataEntities.MOD;
using System;
using System.Collections.ObjectModel;
using System.DirectoryServices;
using System.Linq;

namespace TALRORO.ADAgent.ViewModels
{
    public class VMDomain : TALRORO.WindowsPhoneDataEntities.MOD.VMBase
    {
        private const string OU = "organizationalUnit";
        private const string GROUP = "group";
        private const string CONTROLLERS = "Domain Controllers";

        private ActiveDirectoryAPI adApi;
        private ObservableCollection<DomainItem> domainTree = new ObservableCollection<DomainItem>();
        public System.Windows.Threading.Dispatcher dispatcher;

        public VMDomain(ActiveDirectoryAPI api)
        {
            this.adApi = api;
        }

        public ObservableCollection<DomainItem> DomainTree
        {
            get { return this.domainTree; }
        }
        protected override void DoLoadData()
        {
            SyncAll(adApi.ObjADAM);
        }


        public void SyncAll(DirectoryEntry entry)
        {
            DirectorySearcher search = new DirectorySearcher(entry, "(objectclass=organizationalUnit)");
            DirectoryEntry rootEntry = search.SearchRoot;
            SyncRootOU(rootEntry);
        }

        /// <summary>
        /// Adds the root only when the entry has a distinguishedName property; otherwise DomainTree
        /// stays empty.
        /// </summary>
        private void SyncRootOU(DirectoryEntry entry)
        {
            if (entry.Properties.Contains("distinguishedName"))
            {
                DomainItem item = new DomainItem() { Name = this.adApi.DomainServer, TypeId = 0 };
                domainTree.Add(item);
                SyncSubOU(entry, item);
            }
        }

        /// <summary>
        /// Escapes characters special in LDAP filter syntax as a backslash plus two hex digits. The
        /// backslash is replaced first so that the backslashes added by later steps are not escaped
        /// again; for example, "A (B)" becomes "A \28B\29".
        /// </summary>
        private string escapeLdapChars(string oldstr)
        {
            oldstr = oldstr.Replace("\\", "\\5c");
            oldstr = oldstr.Replace("*", "\\2a");
            oldstr = oldstr.Replace("(", "\\28");
            oldstr = oldstr.Replace(")", "\\29");
            oldstr = oldstr.Replace("/", "\\2f");
            return oldstr;
        }

        private void SyncSubOU(DirectoryEntry entry, DomainItem parentitem)
        {
            foreach (DirectoryEntry subentry in entry.Children)
            {
                string schemaClassName = subentry.SchemaClassName;
                if (schemaClassName != OU && schemaClassName != GROUP)
                {
                    continue;
                }
                // Entry names have the form "OU=Sales" or "CN=Admins"; index 1 is the text after
                // the '=', here "Sales".
                string[] nameParts = subentry.Name.Split('=');
                string name = nameParts[1];
                string escapedName = escapeLdapChars(nameParts[1]);
                if (schemaClassName == OU)
                {
                    // The Domain Controllers unit and everything beneath it are left out of the
                    // tree.
                    if (name != CONTROLLERS)
                    {
                        // Depth is capped at 2: a child of the root gets 1, and its children and
                        // all deeper units get 2. The path puts the escaped name in front of the
                        // parent's path, so "Sales" under parent path P gives "OU=Sales," followed
                        // by P.
                        int typeId = Math.Min(parentitem.TypeId + 1, 2);
                        DomainItem di = new DomainItem() { Name = name, TypeId = typeId, Parent = parentitem, OuPath = "OU=" + escapedName + "," + parentitem.OuPath };
                        parentitem.SubItems.Add(di);
                        SyncSubOU(subentry, di);
                    }
                }
                else if (schemaClassName == GROUP)
                {
                    // Groups get TypeId 3, no OuPath and no recursion; user lookups for a group
                    // take the path from Parent instead.
                    DomainItem di = new DomainItem() { Name = name, TypeId = 3, Parent = parentitem };
                    parentitem.SubItems.Add(di);
                }
            }
        }
    }
}
