/*
 * STAND-IN (see Program.cs): the cloud's HTTP API as the agent's request classes speak it, over one
 * group account kept in memory. Replies are <p>KEY=VALUE</p> records with RETURN_STATUS "0" on
 * success; "1" means the session is unknown, so the client signs in again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Owin;

namespace CloudService
{
    public class Member
    {
        public long Id;
        public string Username, Password, Email, FirstName = "", LastName = "", UserType, SubGroupID = "0";
        public long MaxSpace, MaxDownload;
        public bool IsAuthByAD, IsGuest;
        public DateTime Created = DateTime.UtcNow;
    }

    public class GroupAccountApi
    {
        const long GB = 1024L * 1024 * 1024;
        const long TotalSpace = 100 * GB, TotalDownload = 400 * GB;
        const int TotalLicenses = 25;

        readonly Member admin;
        readonly List<Member> subUsers = new List<Member>();
        readonly Dictionary<string, Member> sessions = new Dictionary<string, Member>();
        long nextId = 1001;
        long defaultMaxSpace = 2 * GB, defaultMaxDownload = 8 * GB;
        bool autoCreateUser, cacheCredential;

        public GroupAccountApi(string adminName, string adminPassword)
        {
            admin = new Member { Id = 1000, Username = adminName, Password = adminPassword, Email = adminName, UserType = "G", MaxSpace = TotalSpace, MaxDownload = TotalDownload };
        }

        public bool IsSession(string sessionId)
        {
            lock (this)
            {
                return sessionId != null && sessions.ContainsKey(sessionId);
            }
        }

        public async Task Handle(IOwinContext context)
        {
            var p = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var pair in context.Request.Query)
            {
                p[pair.Key] = pair.Value.FirstOrDefault() ?? "";
            }
            if (context.Request.Method == "POST")
            {
                foreach (var pair in await context.Request.ReadFormAsync())
                {
                    p[pair.Key] = pair.Value.FirstOrDefault() ?? "";
                }
            }
            var reply = new List<KeyValuePair<string, string>>();
            string path = context.Request.Path.Value.ToLowerInvariant();
            lock (this)
            {
                Answer(path, p, (k, v) => reply.Add(new KeyValuePair<string, string>(k, Convert.ToString(v, CultureInfo.InvariantCulture))));
            }
            context.Response.ContentType = "text/html; charset=utf-8";
            await context.Response.WriteAsync(string.Concat(reply.Select(r => "<p>RETURN_" + r.Key + "=" + r.Value + "</p>\n")));
        }

        void Answer(string path, Dictionary<string, string> p, Action<string, object> put)
        {
            Action<int, string> fail = (status, descr) => { put("STATUS", status); put("STATUSDESCR", descr); };
            if (path == "/api/secure/apilogon.aspx")
            {
                Member m = new[] { admin }.Concat(subUsers).FirstOrDefault(u => u.Username == Get(p, "username") && u.Password == Get(p, "password"));
                if (m == null)
                {
                    fail(2, "The user name or password is incorrect.");
                    return;
                }
                string sessionId = Guid.NewGuid().ToString("N");
                sessions[sessionId] = m;
                put("STATUS", 0); put("SESSIONID", sessionId); put("PARENTID", m == admin ? 0 : admin.Id); put("CUSTOMERID", m.Id); put("USERTYPE", m.UserType);
                return;
            }
            Member me;
            if (!sessions.TryGetValue(Get(p, "sesID"), out me))
            {
                fail(1, "Not logged on.");
                return;
            }
            if (path.StartsWith("/api/group/") && me != admin)
            {
                fail(7, "Only the group administrator may do this.");
                return;
            }
            Member target = subUsers.FirstOrDefault(u => u.Id.ToString() == Get(p, "custID"));
            long usedSpace = subUsers.Sum(u => u.MaxSpace), usedDownload = subUsers.Sum(u => u.MaxDownload);
            switch (path)
            {
                case "/api/secure/customerinfo.aspx":
                    put("STATUS", 0); put("CUSTOMERID", me.Id); put("USERNAME", me.Username); put("PASSWORD", me.Password); put("EMAIL", me.Email);
                    put("FIRSTNAME", me.FirstName); put("LASTNAME", me.LastName);
                    foreach (string key in new[] { "ADDRESSLINE1", "ADDRESSLINE2", "CITY", "STATEID", "ZIP", "COUNTRYID", "HOMEPHONENUMBER", "CELLPHONENUMBER", "REFERALID" })
                    {
                        put(key, "");
                    }
                    put("USERTYPE", me.UserType); put("PARENTID", me == admin ? 0 : admin.Id); put("CREATEDTIME", me.Created.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'"));
                    return;
                case "/api/secure/accountbalance.aspx":
                    bool isAdmin = me == admin;
                    put("STATUS", 0); put("MAXSPACE", me.MaxSpace); put("FILESPACEUSED", isAdmin ? usedSpace : 0); put("CASHBALANCE", 0);
                    put("MAXDOWNLOADBYTES", me.MaxDownload); put("USEDDOWNLOADBYTES", isAdmin ? usedDownload : 0);
                    return;
                case "/api/group/groupaccount.aspx":
                    put("STATUS", 0); put("GROUPCREATOR", admin.Id); put("TOTALDOWNLOAD", TotalDownload); put("USEDDOWNLOAD", usedDownload); put("USERCOUNT", subUsers.Count);
                    put("TOTALSPACE", TotalSpace); put("USEDSPACE", usedSpace); put("FILESPACE", 0); put("MSGSPACE", 0); put("TOTALUSERLICENSES", TotalLicenses);
                    return;
                case "/api/group/getlandingpage.aspx":
                    put("STATUS", 0); put("LANDINGPAGE", "/group/landing.aspx?group=" + admin.Id);
                    return;
                case "/api/group/groupmemberlist.aspx":
                    put("STATUS", 0);
                    foreach (Member u in subUsers)
                    {
                        put("CUSTOMERID", u.Id); put("PARENTID", admin.Id); put("USERNAME", u.Username); put("FIRSTNAME", u.FirstName); put("LASTNAME", u.LastName);
                        put("SUBGROUPID", u.SubGroupID); put("USERTYPE", u.UserType); put("EMAIL", u.Email); put("TOTALSPACE", u.MaxSpace); put("TOTALDOWNLOAD", u.MaxDownload);
                        put("ISGUESTUSER", u.IsGuest); put("IDENTITYPROVIDER", u.IsAuthByAD);
                    }
                    return;
                case "/api/group/createsubuser.aspx":
                    long space = Long(p, "maxspace"), download = Long(p, "maxdownload");
                    if (Get(p, "email") == "" || space < 0 || download < 0)
                        fail(8, "An e-mail address and quotas are needed.");
                    else if (IsEmailTaken(Get(p, "email"), null))
                        fail(3, "This e-mail address is already in the group.");
                    else if (subUsers.Count >= TotalLicenses)
                        fail(6, "The group has no user licence left.");
                    else if (space > TotalSpace - usedSpace || download > TotalDownload - usedDownload)
                        fail(4, "There is not enough space left in the group.");
                    else
                    {
                        Member m = new Member { Id = nextId++, MaxSpace = space, MaxDownload = download, IsAuthByAD = true };
                        Update(m, p);
                        subUsers.Add(m);
                        put("STATUS", 0); put("NEWCUSTOMERID", m.Id);
                    }
                    return;
            }
            if (path == "/api/group/deletefromgroup.aspx")
            {
                target = subUsers.FirstOrDefault(u => string.Equals(u.Email, Get(p, "email"), StringComparison.OrdinalIgnoreCase));
            }
            if (target == null && path.StartsWith("/api/group/") && path != "/api/group/authenticationsettings.aspx" && path != "/api/group/updateauthenticationsettings.aspx")
            {
                fail(5, "There is no such user in the group.");
                return;
            }
            switch (path)
            {
                case "/api/group/editsubuser.aspx":
                    if (IsEmailTaken(Get(p, "email"), target))
                    {
                        fail(3, "This e-mail address is already in the group.");
                        return;
                    }
                    Update(target, p);
                    break;
                case "/api/group/allocatespace.aspx":
                    if (Long(p, "maxspace") < 0 || Long(p, "maxspace") > TotalSpace - (usedSpace - target.MaxSpace))
                    {
                        fail(4, "There is not enough space left in the group.");
                        return;
                    }
                    target.MaxSpace = Long(p, "maxspace");
                    break;
                case "/api/group/assigndownload.aspx":
                    if (Long(p, "downloadbytes") < 0 || Long(p, "downloadbytes") > TotalDownload - (usedDownload - target.MaxDownload))
                    {
                        fail(4, "There is not enough download allowance left in the group.");
                        return;
                    }
                    target.MaxDownload = Long(p, "downloadbytes");
                    break;
                case "/api/group/enablesso.aspx":
                    if (Get(p, "action") == "disable")
                    {
                        if (Get(p, "password") == "")
                        {
                            fail(8, "A password is needed to sign in without Active Directory.");
                            return;
                        }
                        target.Password = Get(p, "password");
                    }
                    target.IsAuthByAD = Get(p, "action") == "enable";
                    break;
                case "/api/group/deletefromgroup.aspx":
                    subUsers.Remove(target);
                    break;
                case "/api/group/authenticationsettings.aspx":
                    put("STATUS", 0); put("DEFAULTMAXSPACE", defaultMaxSpace); put("DEFAULTMAXDOWNLOADBYTES", defaultMaxDownload);
                    put("AUTOCREATEUSER", autoCreateUser ? 1 : 0); put("CACHECREDENTIAL", cacheCredential ? 1 : 0); put("FILTERTYPE", 0); put("FILTER", "");
                    return;
                case "/api/group/updateauthenticationsettings.aspx":
                    bool auto, cache;
                    if (Long(p, "MaxSpace") < 0 || Long(p, "MaxDownloadbytes") < 0 || !bool.TryParse(Get(p, "autoCreateUser"), out auto) || !bool.TryParse(Get(p, "CacheCredential"), out cache))
                    {
                        fail(8, "The settings are not valid.");
                        return;
                    }
                    defaultMaxSpace = Long(p, "MaxSpace"); defaultMaxDownload = Long(p, "MaxDownloadbytes"); autoCreateUser = auto; cacheCredential = cache;
                    break;
                case "/api/msg/sendemail.aspx":
                    if (Get(p, "recipients") == "")
                    {
                        fail(8, "There is no recipient.");
                        return;
                    }
                    Program.Note("email to=" + Get(p, "recipients") + " subject=" + Get(p, "subject") + " length=" + Get(p, "msgBody").Length);
                    break;
                default:
                    fail(404, "Unknown request " + path);
                    return;
            }
            put("STATUS", 0);
        }

        bool IsEmailTaken(string email, Member except)
        {
            return new[] { admin }.Concat(subUsers).Any(u => u != except && string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));
        }

        static void Update(Member m, Dictionary<string, string> p)
        {
            m.Username = Get(p, "username");
            m.Email = Get(p, "email");
            m.FirstName = Get(p, "firstname");
            m.LastName = Get(p, "lastname");
            m.UserType = Get(p, "userType");
            m.SubGroupID = Get(p, "subGroupID");
            if (Get(p, "password") != "")
            {
                m.Password = Get(p, "password");
            }
        }

        static string Get(Dictionary<string, string> p, string key)
        {
            string value;
            return p.TryGetValue(key, out value) ? value : "";
        }

        static long Long(Dictionary<string, string> p, string key)
        {
            long value;
            return long.TryParse(Get(p, key), out value) ? value : -1;
        }
    }
}
