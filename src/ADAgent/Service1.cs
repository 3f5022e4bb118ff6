/*
 * Runs as a Windows service that reads LDAP and tenant settings from a key=value file into
 * environment variables, then syncs a directory to a web API on a cron schedule. Each pass of the
 * loop in OnStart picks a plain or SSL LDAP connection by whether LDAP_SSL_PORT is 0. It searches
 * organizational units, groups and users under a two-part base DN, and posts each OU and group,
 * then all mail-enabled users in one batch, as JSON. The UserSync reply can name users to add;
 * each gets a generated password, set in the domain, and is posted to AddUser. A policy call then
 * decides whether every synced user found in the domain gets a new password, which is set and
 * posted with the email to RotateCredentials. Errors end the current pass, and the loop waits for
 * the next cron time.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices.Protocols;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.ServiceProcess;
using System.Threading.Tasks;
using NCrontab;
using Newtonsoft.Json;

namespace ADagent
{
    /// <summary>
    /// The constructor and OnStop are empty, so all working state lives in locals of OnStart for as
    /// long as its loop runs.
    /// </summary>
    public class Service1 : ServiceBase
    {
        public Service1()
        {
        }

        /// <summary>
        /// Because this is async void, the service controller gets control back at the first await
        /// that does not finish at once, which is the first HTTP post. From there the loop keeps
        /// running until its break, or until an exception is thrown outside its try. No
        /// cancellation is checked anywhere in the loop, and nothing in OnStop signals it.
        /// </summary>
        protected override async void OnStart(string[] args)
        {
            // --------------------------- ENVIRONMENT VARIABLE INITIALIZATION ------------------
            string homeDirectory = @"C:\quametra-ad-agent\";
            // Every file path is fixed under this folder. ReadAllLines throws if agent.conf is
            // missing, and that happens before the loop and outside its try, so OnStart ends
            // there.
            string configFilePath = Path.Combine(homeDirectory, "agent.conf");

            //---------------------------------------Set Environment Variables 1stTime--
            string[] envVariables = System.IO.File.ReadAllLines(configFilePath);
            foreach (var envVariable in envVariables)
            {
                // Each line is split on every '=' and is kept only if that gives exactly two
                // parts. LDAP_PORT=389 is set. A line whose value itself contains '=' gives three
                // or more parts and is skipped, and so is a line with no '=' at all.
                var keyValue = envVariable.Split('=');
                if (keyValue.Length == 2)
                {
                    // Values land in this process's environment, and the rest of OnStart reads
                    // them back from there by name. The keys in agent.conf must therefore match
                    // the names read below.
                    System.Environment.SetEnvironmentVariable(keyValue[0], keyValue[1]);
                }
            }
            //----------------------------------------Print environment variables--
            foreach (var envVariable in envVariables)
            {
                // Lines starting with LDAP_PASSWORD are left out of the console echo so that the
                // password is not printed. Every other line is echoed as written, including lines
                // the loop above skipped.
                if (envVariable.StartsWith("LDAP_PASSWORD"))
                {
                    continue;
                }
                Console.WriteLine(envVariable);
            }
            //--------------------------------------parse Env Variables--
            string ldapServer = Environment.GetEnvironmentVariable("LDAP_SERVER");
            // Int32.Parse throws on a null or non-numeric value. LDAP_PORT, LDAP_SSL_PORT,
            // TenantId, OrgId and DomainId must all be present and numeric. This runs before the
            // try, so such a failure ends OnStart instead of one pass.
            Int32 ldapPort = Int32.Parse(Environment.GetEnvironmentVariable("LDAP_PORT"));
            Int32 ldapSslPort = Int32.Parse(Environment.GetEnvironmentVariable("LDAP_SSL_PORT"));
            string ldapUsername = Environment.GetEnvironmentVariable("LDAP_USERNAME");
            string ldapPassword = Environment.GetEnvironmentVariable("LDAP_PASSWORD");
            string dn1 = Environment.GetEnvironmentVariable("BASE_DN1");
            string dn2 = Environment.GetEnvironmentVariable("BASE_DN2");
            string machineName = Environment.GetEnvironmentVariable("MachineName");
            string cronSchedule = Environment.GetEnvironmentVariable("CRON_SCHEDULE");
            // Each payload below parses TenantId, OrgId and DomainId from the environment again
            // instead of using these locals. The same numeric rule therefore holds at every use.
            Int32 TenantId = Int32.Parse(Environment.GetEnvironmentVariable("TenantId"));
            Int32 OrgId = Int32.Parse(Environment.GetEnvironmentVariable("OrgId"));
            Int32 DomainId = Int32.Parse(Environment.GetEnvironmentVariable("DomainId"));
            string BaseUrl = Environment.GetEnvironmentVariable("BaseURL");
            //--------------------------------------log file--
            using StreamWriter logfile = new StreamWriter(@"C:\quametra-ad-agent\log.txt", true);
            //set baseDn
            string baseDn = "dc=" + dn1 + ",dc=" + dn2;

            //--------------------------------------Start--
            Console.WriteLine("Starting ADagent...");
            logfile.WriteLine("Starting ADagent...");
            logfile.Flush();
            //--------------------------------------CRON JOB--
            var schedule = CrontabSchedule.Parse(cronSchedule);
            // Each iteration is one sync pass followed by a wait until the next cron time. The
            // first pass starts as soon as the service starts, not at the first scheduled time.
            while (true){
                Console.WriteLine("Starting CRON...");
                logfile.WriteLine("Starting CRON...");
                // Times are local, in 24-hour HH:mm:ss, with no date. The log alone does not show
                // which day a pass ran.
                Console.WriteLine("Time: " + DateTime.Now.ToString("HH:mm:ss"));
                logfile.WriteLine("Time: " + DateTime.Now.ToString("HH:mm:ss"));
                Console.WriteLine("Running ADagent...");
                logfile.WriteLine("Running ADagent...");
                logfile.Flush();
                
                // Collects this pass's users as anonymous objects typed as object. It starts empty
                // each pass, and later feeds both the UserSync payload and the password-reset
                // step, which is why that step reads fields by reflection.
                List<object> users = new List<object>();
                //--------------------------------------LDAP--
                try
                {
                    // ldapPort comes from Int32.Parse, so a null port has already thrown above and
                    // only 0 is caught here. baseDn cannot be null, so that test never fires. On
                    // any hit, break leaves the while loop for good, and no further pass runs
                    // until the service is started again.
                    if (ldapServer == null || ldapPort == 0 || ldapUsername == null || ldapPassword == null || baseDn == null)
                    {
                        Console.WriteLine("Please set the required environment variables.");
                        logfile.WriteLine("Please set the required environment variables.");
                        logfile.Flush();
                        break;
                    }
                    // The two branches exclude each other through LDAP_SSL_PORT. A value of 0
                    // selects this one, which connects on LDAP_PORT; any other value selects the
                    // block further down, which connects on LDAP_SSL_PORT. Only this branch posts
                    // the Registered domain status first.
                    if(ldapSslPort == 0){
                        // A new HttpClient is created and disposed for each request throughout.
                        // Relative paths such as ad/UpdateDomainStatus resolve against BaseUrl by
                        // standard URI rules. BaseURL therefore needs a trailing slash to keep its
                        // last path segment; without one, that segment is replaced by the relative
                        // path.
                        using (var client = new HttpClient())
                        {
                            client.BaseAddress = new Uri(BaseUrl);
                            // Status is the fixed text Registered.
                            var domainDataObject = new { TenantId = int.Parse(Environment.GetEnvironmentVariable("TenantId")), OrgId = int.Parse(Environment.GetEnvironmentVariable("OrgId")), DomainId = int.Parse(Environment.GetEnvironmentVariable("DomainId")), Status = "Registered" };
                            // With no {0} in the text, Console.WriteLine and
                            // StreamWriter.WriteLine take the object as an unused format argument.
                            // Only the literal text is written, here and at every call in this
                            // file that passes an object this way.
                            Console.WriteLine("Updating domain status...", domainDataObject);
                            logfile.WriteLine("Updating domain status...", domainDataObject);
                            logfile.Flush();
                            // Newtonsoft serialises the anonymous type's property names as
                            // written, for example
                            // {"TenantId":1,"OrgId":2,"DomainId":3,"Status":"Registered"}.
                            // Renaming a property changes the JSON the server receives.
                            var content = new StringContent(JsonConvert.SerializeObject(domainDataObject), System.Text.Encoding.UTF8, "application/json");
                            // A failed status code is only logged, and the pass goes on to the
                            // LDAP work. An exception from the call, such as an unreachable host,
                            // jumps to the generic catch and skips the rest of the pass.
                            var response = await client.PostAsync("ad/UpdateDomainStatus", content);
                            if(response.IsSuccessStatusCode){
                                Console.WriteLine("Domain status updated successfully.");
                                logfile.WriteLine("Domain status updated successfully.");
                                logfile.Flush();
                            }else{
                                Console.WriteLine("Failed to update domain status.");
                                logfile.WriteLine("Failed to update domain status.");
                                logfile.Flush();
                            }
                        }

                        // Each pass opens and binds a fresh connection, which the using disposes
                        // at the end of the block. Nothing from the directory is kept between
                        // passes.
                        using (LdapConnection ldapConnection = new LdapConnection(new LdapDirectoryIdentifier(ldapServer, ldapPort)))
                        {
                            // Set the authentication type and bind
                            ldapConnection.AuthType = AuthType.Negotiate;
                            // The protocol version is set before Bind. SecureSocketLayer is left
                            // off on this path.
                            ldapConnection.SessionOptions.ProtocolVersion = 3;
                            // Each request may take up to ten minutes. One that runs longer
                            // throws, and the catch then ends the pass.
                            ldapConnection.Timeout = new TimeSpan(0, 10, 0);
                            ldapConnection.Credential = new NetworkCredential(ldapUsername, ldapPassword);
                            ldapConnection.Bind();
                            Console.WriteLine("Connected to the LDAP server successfully.");
                            logfile.WriteLine("Connected to the LDAP server successfully.");
                            logfile.Flush();

                            // SEARCHING FOR OUs********************************
                            SearchRequest oussearchRequest = new SearchRequest(
                                baseDn,
                                "(&(objectClass=organizationalUnit)(objectCategory=organizationalUnit))",
                                System.DirectoryServices.Protocols.SearchScope.Subtree,
                                null
                            );
                            Console.WriteLine("Searching for ous...");
                            logfile.WriteLine("Searching for ous...");
                            logfile.Flush();
                            // The search covers the whole subtree under baseDn, and the null
                            // attribute list asks for all attributes of each entry.
                            SearchResponse ousResponse = (SearchResponse)ldapConnection.SendRequest(oussearchRequest);
                            Console.WriteLine($"Found {ousResponse.Entries.Count} ou(s).");
                            logfile.WriteLine($"Found {ousResponse.Entries.Count} ou(s).");
                            logfile.Flush();
                            // Every OU is posted on its own with its full distinguished name, for
                            // example OU=Sales,DC=example,DC=com. Nothing here tracks what was
                            // sent before, so each pass posts all of them again.
                            foreach (SearchResultEntry ouEntry in ousResponse.Entries){
                                Console.WriteLine("Found ou: " + ouEntry.DistinguishedName);
                                logfile.WriteLine("Found ou: " + ouEntry.DistinguishedName);
                                logfile.Flush();
                                var ouDataObject = new { TenantId = int.Parse(Environment.GetEnvironmentVariable("TenantId")), OrgId = int.Parse(Environment.GetEnvironmentVariable("OrgId")), DomainId = int.Parse(Environment.GetEnvironmentVariable("DomainId")), OU = ouEntry.DistinguishedName };
                                Console.WriteLine("OU: ", ouDataObject);
                                logfile.WriteLine("OU: ", ouDataObject);
                                logfile.Flush();
                                using (var client = new HttpClient())
                                {
                                    client.BaseAddress = new Uri(BaseUrl);
                                    Console.WriteLine("Adding ou...", ouDataObject);
                                    logfile.WriteLine("Adding ou...", ouDataObject);
                                    logfile.Flush();
                                    var content = new StringContent(JsonConvert.SerializeObject(ouDataObject), System.Text.Encoding.UTF8, "application/json");
                                    // A failed post for one OU is logged and the loop moves on to
                                    // the next. The OU, group and user posts never read each
                                    // other's results.
                                    var response = await client.PostAsync("ad/AddOUs", content);
                                    if(response.IsSuccessStatusCode){
                                        Console.WriteLine("OU added successfully.");
                                        logfile.WriteLine("OU added successfully.");
                                        logfile.Flush();
                                    }else{
                                        Console.WriteLine("Failed to add ou.");
                                        logfile.WriteLine("Failed to add ou.");
                                        logfile.Flush();
                                    }
                                }
                            }

                            // SEARCHING FOR GROUPS********************************
                            SearchRequest groupssearchRequest = new SearchRequest(
                                baseDn,
                                "(&(objectClass=group)(objectCategory=group))",
                                System.DirectoryServices.Protocols.SearchScope.Subtree,
                                null
                            );
                            Console.WriteLine("Searching for groups...");
                            logfile.WriteLine("Searching for groups...");
                            logfile.Flush();
                            SearchResponse groupsResponse = (SearchResponse)ldapConnection.SendRequest(groupssearchRequest);
                            Console.WriteLine($"Found {groupsResponse.Entries.Count} group(s).");
                            logfile.WriteLine($"Found {groupsResponse.Entries.Count} group(s).");
                            logfile.Flush();
                            // Groups follow the same pattern as OUs: each one is posted to
                            // ad/AddGroup with its distinguished name as GroupName.
                            foreach (SearchResultEntry groupEntry in groupsResponse.Entries)
                            {
                                Console.WriteLine("Found group: " + groupEntry.DistinguishedName);
                                logfile.WriteLine("Found group: " + groupEntry.DistinguishedName);
                                logfile.Flush();
                                // A null DistinguishedName becomes an empty GroupName, and that is
                                // still posted.
                                string groupName = "";
                                if(groupEntry.DistinguishedName != null){
                                    groupName = groupEntry.DistinguishedName;
                                }else{
                                    groupName = "";
                                }
                                var groupDataObject = new { TenantId = int.Parse(Environment.GetEnvironmentVariable("TenantId")), OrgId = int.Parse(Environment.GetEnvironmentVariable("OrgId")), DomainId = int.Parse(Environment.GetEnvironmentVariable("DomainId")), GroupName = groupName };
                                Console.WriteLine("Group: ", groupDataObject);
                                logfile.WriteLine("Group: ", groupDataObject);
                                logfile.Flush();
                                using (var client = new HttpClient())
                                {
                                    client.BaseAddress = new Uri(BaseUrl);
                                    Console.WriteLine("Adding group...", groupDataObject);
                                    logfile.WriteLine("Adding group...", groupDataObject);
                                    logfile.Flush();
                                    var content = new StringContent(JsonConvert.SerializeObject(groupDataObject), System.Text.Encoding.UTF8, "application/json");
                                    var response = await client.PostAsync("ad/AddGroup", content);
                                    if(response.IsSuccessStatusCode){
                                        Console.WriteLine("Group added successfully.");
                                        logfile.WriteLine("Group added successfully.");
                                        logfile.Flush();
                                    }else{
                                        Console.WriteLine("Failed to add group.");
                                        logfile.WriteLine("Failed to add group.");
                                        logfile.Flush();
                                    }
                                }
                            }

                            // SEARCHING FOR USERS*****************************************
                            SearchRequest searchRequest = new SearchRequest(
                                baseDn,
                                "(&(objectClass=user)(objectCategory=person))",
                                System.DirectoryServices.Protocols.SearchScope.Subtree,
                                null
                            );
                            Console.WriteLine("Searching for users...");
                            logfile.WriteLine("Searching for users...");
                            logfile.Flush();
                            // Requiring objectCategory=person leaves out computer accounts, which
                            // in Active Directory also have objectClass=user.
                            SearchResponse usersResponse = (SearchResponse)ldapConnection.SendRequest(searchRequest);
                            Console.WriteLine($"Found {usersResponse.Entries.Count} user(s).");
                            logfile.WriteLine($"Found {usersResponse.Entries.Count} user(s).");
                            logfile.Flush();
                            foreach (SearchResultEntry entry in usersResponse.Entries)
                            {
                                Console.WriteLine("Found user: " + entry.DistinguishedName);
                                logfile.WriteLine("Found user: " + entry.DistinguishedName);
                                logfile.Flush();
                                // Indexing cn, and sAMAccountName below, with [0] needs both
                                // attributes to be present. For an entry without one, the
                                // collection returns null and the index throws. The generic catch
                                // then ends the whole pass, including the UserSync post.
                                Console.WriteLine($"User's name: {entry.Attributes["cn"][0]}");
                                logfile.WriteLine($"User's name: {entry.Attributes["cn"][0]}");
                                logfile.Flush();

                                // This mail check only chooses the log line. The same check
                                // further down decides whether the user is synced.
                                if (entry.Attributes["mail"] != null)
                                {
                                    Console.WriteLine($"User's email: {entry.Attributes["mail"][0]}");
                                    logfile.WriteLine($"User's email: {entry.Attributes["mail"][0]}");
                                    logfile.Flush();
                                }
                                else
                                {
                                    Console.WriteLine("User's email: Not Found");
                                    logfile.WriteLine("User's email: Not Found");
                                    logfile.Flush();
                                }

                                Console.WriteLine($"User's logon name: {entry.Attributes["sAMAccountName"][0]}");
                                logfile.WriteLine($"User's logon name: {entry.Attributes["sAMAccountName"][0]}");
                                logfile.Flush();

                                // A base-scope search on the user's own DN with (objectClass=*)
                                // reads that one entry again to get memberOf, costing one extra
                                // round trip per user. Entries[0] needs the entry to still exist
                                // when this runs.
                                SearchRequest memberOfSearchRequest = new SearchRequest(
                                    entry.DistinguishedName,
                                    "(objectClass=*)",
                                    System.DirectoryServices.Protocols.SearchScope.Base,
                                    null
                                );
                                List<string> directoryGroupsList = new List<string>();
                                SearchResponse memberOfSearchResponse = (SearchResponse)ldapConnection.SendRequest(memberOfSearchRequest);
                                // Contains covers users who have no memberOf value; they get an
                                // empty Groups list rather than null. In Active Directory,
                                // memberOf does not list a user's primary group.
                                if (memberOfSearchResponse.Entries[0].Attributes.Contains("memberOf"))
                                {
                                    DirectoryAttribute memberOfAttribute = memberOfSearchResponse.Entries[0].Attributes["memberOf"];
                                    Console.WriteLine("User's groups: " + string.Join(", ", memberOfAttribute.GetValues(typeof(string))));
                                    logfile.WriteLine("User's groups: " + string.Join(", ", memberOfAttribute.GetValues(typeof(string))));
                                    logfile.Flush();
                                    foreach (var group in memberOfAttribute.GetValues(typeof(string)))
                                    {
                                        // Each value is a full group DN, the same form posted as
                                        // GroupName above, so the server can match the two by
                                        // text.
                                        directoryGroupsList.Add((string)group);
                                    }
                                }
                                else
                                {
                                    Console.WriteLine("User is not a member of any groups.");
                                    logfile.WriteLine("User is not a member of any groups.");
                                    logfile.Flush();
                                }
                                var userDN = entry.DistinguishedName;


                                // Only users with a mail attribute are added to users. The others
                                // are logged above but neither synced nor reset, since the reset
                                // step walks this same list.
                                if (entry.Attributes["mail"] != null)
                                {
                                    string userOU = "";
                                    if (entry.Attributes["distinguishedName"] != null)
                                    {
                                        string cn = entry.Attributes["cn"][0].ToString();
                                        Console.WriteLine("CN: ", entry.Attributes["cn"][0].ToString());
                                        logfile.WriteLine("CN: ", entry.Attributes["cn"][0].ToString());
                                        logfile.Flush();
                                        // The pattern removes the leading RDN up to the first
                                        // unescaped comma and steps over escaped characters.
                                        // CN=Smith\, Ann,OU=Sales,DC=example,DC=com becomes
                                        // OU=Sales,DC=example,DC=com. It matches CN= only in
                                        // uppercase; a DN without that prefix is left whole.
                                        string OU = System.Text.RegularExpressions.Regex.Replace(entry.Attributes["distinguishedName"][0].ToString(), @"^CN=(\\.|[^,\\])*,", "");
                                        userOU = OU;
                                        Console.WriteLine("OU: ", OU);
                                        logfile.WriteLine("OU: ", OU);
                                        logfile.Flush();
                                    }else{
                                        userOU = "";
                                    }
                                                                        
                                    string firstName = "";
                                    if (entry.Attributes["givenName"] != null)
                                    {
                                        // Attribute values are joined with ", ", so a single value
                                        // passes through unchanged. A missing attribute gives an
                                        // empty string instead of null, so each JSON field is
                                        // always a string.
                                        firstName = String.Join(", ", entry.Attributes["givenName"].GetValues(typeof(string)));
                                    }else{
                                        firstName = "";
                                    }
                                    string lastName = "";
                                    if (entry.Attributes["sn"] != null)
                                    {
                                        lastName = String.Join(", ", entry.Attributes["sn"].GetValues(typeof(string)));
                                    }else{
                                        lastName = "";
                                    }
                                    string phone = "";
                                    if (entry.Attributes["telephoneNumber"] != null)
                                    {
                                        phone = String.Join(", ", entry.Attributes["telephoneNumber"].GetValues(typeof(string)));
                                    }else{
                                        phone = "";
                                    }
                                    string dn = "";
                                    if (entry.Attributes["distinguishedName"] != null)
                                    {
                                        dn = String.Join(", ", entry.Attributes["distinguishedName"].GetValues(typeof(string)));
                                    }else{
                                        dn = "";
                                    }
                                    string emailId = "";
                                    if (entry.Attributes["mail"] != null)
                                    {
                                        // emailId holds every mail value joined with ", ", and the
                                        // reset step later sends this joined text as the user's
                                        // email.
                                        emailId = String.Join(", ", entry.Attributes["mail"].GetValues(typeof(string)));
                                    }else{
                                        emailId = "";
                                    }
                                    string username = "";
                                    if (entry.Attributes["sAMAccountName"] != null)
                                    {
                                        username = String.Join(", ", entry.Attributes["sAMAccountName"].GetValues(typeof(string)));
                                    }else{
                                        username = "";
                                    }

                                    // CN, UserName and LogonName all carry sAMAccountName, not the
                                    // cn read above. The reset step depends on this, because it
                                    // looks accounts up by SamAccountName using CN. Status is
                                    // always Active.
                                    var userDataObject = new {
                                        FirstName = firstName,
                                        LastName = lastName,
                                        Phone = phone,
                                        DN = dn,
                                        EmailId = emailId,
                                        Status = "Active",
                                        DomainId = Int32.Parse(Environment.GetEnvironmentVariable("DomainId")),
                                        TenantId = Int32.Parse(Environment.GetEnvironmentVariable("TenantId")),
                                        CN = username,
                                        OU = userOU,
                                        UserName = username,
                                        LogonName = username,
                                        Groups = directoryGroupsList,
                                        OrgId = Int32.Parse(Environment.GetEnvironmentVariable("OrgId"))
                                    };
                                    // users is only filled here. If a pass throws before the
                                    // UserSync post, the list is dropped.
                                    users.Add(userDataObject);
                                }
                            }
                            // All collected users go in one UserSync post together with DomainId,
                            // so the server sees the whole current set each pass. With no
                            // mail-enabled users, the list is empty but is still posted.
                            using (var client = new HttpClient())
                            {
                                client.BaseAddress = new Uri(BaseUrl);
                                var userSyncDataObject = new { Users = users, DomainId = Int32.Parse(Environment.GetEnvironmentVariable("DomainId")) };
                                Console.WriteLine("Adding user...", userSyncDataObject);
                                logfile.WriteLine("Adding user...", userSyncDataObject);
                                logfile.Flush();
                                var content = new StringContent(JsonConvert.SerializeObject(userSyncDataObject), System.Text.Encoding.UTF8, "application/json");
                                var response = await client.PostAsync("ad/UserSync", content);
                                // The reply body is read only on success. It is parsed as dynamic
                                // JSON, so a missing usersToBeAdded reads as null, while a body
                                // that is not JSON throws into the generic catch.
                                if(response.IsSuccessStatusCode){
                                    Console.WriteLine("User added successfully.");
                                    logfile.WriteLine("User added successfully.");
                                    logfile.Flush();
                                    var responseContent = await response.Content.ReadAsStringAsync();
                                    dynamic res = JsonConvert.DeserializeObject(responseContent);
                                    Console.WriteLine("User synced successfully.");
                                    logfile.WriteLine("User synced successfully.");
                                    logfile.Flush();
                                    Console.WriteLine("Users to be added: ");
                                    logfile.Flush();
                                    if(res.usersToBeAdded != null)
                                    {
                                        // Each item is read through dynamic member names as the
                                        // server sends them: cn, firstName, lastName, phone, dn,
                                        // emailId, ou, username, logoname and groups. An absent
                                        // name gives null in the payload, except cn, whose
                                        // ToString call throws on null.
                                        foreach (var user in res.usersToBeAdded)
                                        {
                                            Console.WriteLine("User: ", user);
                                            logfile.WriteLine("User: ", user);
                                            logfile.Flush();
                                            // Builds an eight-character password in fixed order:
                                            // two capital letters, two small letters, then four
                                            // digits, for example QFmb4071. Each digit is appended
                                            // as the text of an int.
                                            string password = "";
                                            for (int i = 0; i < 2; i++)
                                            {
                                                password += ((char)RandomNumberGenerator.GetInt32(65, 90));
                                            }
                                            
                                            for (int i = 0; i < 2; i++)
                                            {
                                                password += ((char)RandomNumberGenerator.GetInt32(97, 122));
                                            }
                                            
                                            for (int i = 0; i < 4; i++)
                                            {
                                                password += RandomNumberGenerator.GetInt32(0, 9);
                                            }
                                            // set the domain to baseDn and replace dc with "" and , with .
                                            string domain = baseDn.Replace("dc=", "").Replace(",", ".");
                                            // No credentials are passed, so the lookup and
                                            // SetPassword run as the account the service runs
                                            // under, not as LDAP_USERNAME. That account needs the
                                            // right to reset passwords in the domain.
                                            using (PrincipalContext pc = new PrincipalContext(ContextType.Domain, domain))
                                            {
                                                // The lookup is by sAMAccountName using the reply's
                                                // cn, which matches how CN was filled from
                                                // sAMAccountName in the UserSync payload.
                                                UserPrincipal user2 = UserPrincipal.FindByIdentity(pc, IdentityType.SamAccountName, user.cn.ToString());
                                                if (user2 != null)
                                                {
                                                    // SetPassword throws if the domain rejects the
                                                    // password, for example under a length or complexity
                                                    // policy. That exception ends the pass through the
                                                    // generic catch, so later users in the reply are not
                                                    // handled this pass.
                                                    user2.SetPassword(password);
                                                    user2.Save();
                                                    Console.WriteLine("Password reset successfully!");
                                                    logfile.WriteLine("Password reset successfully!");
                                                    logfile.Flush();
                                                }
                                                else
                                                {
                                                    Console.WriteLine("User not found!");
                                                    logfile.WriteLine("User not found!");
                                                    logfile.Flush();
                                                }
                                            }
                                            // Each added user gets its own post to ad/AddUser,
                                            // carrying the generated password and the fields
                                            // copied from the reply item.
                                            using (var client1 = new HttpClient())
                                            {
                                                client1.BaseAddress = new Uri(BaseUrl);
                                                // Status is fixed and the three ids come from the
                                                // environment. Every other field is copied from the
                                                // reply item, so the shape of that item decides this
                                                // payload.
                                                var user3 = new{
                                                    firstName = user.firstName,
                                                    lastName = user.lastName,
                                                    phone = user.phone,
                                                    DN = user.dn,
                                                    password = password,
                                                    emailId = user.emailId,
                                                    status = "Active",
                                                    DomainId = Int32.Parse(Environment.GetEnvironmentVariable("DomainId")),
                                                    TenantId = Int32.Parse(Environment.GetEnvironmentVariable("TenantId")),
                                                    CN = user.cn,
                                                    OU = user.ou,
                                                    userName = user.username,
                                                    logonName = user.logoname,
                                                    groups = user.groups,
                                                    OrgId = Int32.Parse(Environment.GetEnvironmentVariable("OrgId"))
                                                };
                                                Console.WriteLine("Adding user...", user3);
                                                logfile.WriteLine("Adding user...", user3);
                                                logfile.Flush();
                                                var content1 = new StringContent(JsonConvert.SerializeObject(user3), System.Text.Encoding.UTF8, "application/json");
                                                var response1 = await client1.PostAsync("ad/AddUser", content1);
                                                if(response1.IsSuccessStatusCode){
                                                    Console.WriteLine("User added successfully.");
                                                    logfile.WriteLine("User added successfully.");
                                                    logfile.Flush();
                                                }else{
                                                    Console.WriteLine("Failed to add user.");
                                                    logfile.WriteLine("Failed to add user.");
                                                    logfile.Flush();
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        Console.WriteLine("No users to be added.");
                                        logfile.WriteLine("No users to be added.");
                                        logfile.Flush();
                                    }
                                }else{
                                    Console.WriteLine("Failed to add user.");
                                    logfile.WriteLine("Failed to add user.");
                                    logfile.Flush();
                                }

                            }    
                        }

                        // The policy check runs after the LDAP connection has been disposed. It
                        // works from this pass's users list and a domain context, not from LDAP.
                        using (var client = new HttpClient())
                        {
                            client.BaseAddress = new Uri(BaseUrl);
                            var domainDataObject = new {
                                DomainId = Int32.Parse(Environment.GetEnvironmentVariable("DomainId")),
                                TenantId = Int32.Parse(Environment.GetEnvironmentVariable("TenantId")),
                                OrgId = Int32.Parse(Environment.GetEnvironmentVariable("OrgId"))
                            };
                            Console.WriteLine("Checking password reset policy...", domainDataObject);
                            logfile.WriteLine("Checking password reset policy...", domainDataObject);
                            logfile.Flush();
                            var content = new StringContent(JsonConvert.SerializeObject(domainDataObject), System.Text.Encoding.UTF8, "application/json");
                            var response = await client.PostAsync("ad/CheckPasswordResetPolicy", content);
                            if(response.IsSuccessStatusCode){
                                var responseContent = await response.Content.ReadAsStringAsync();
                                dynamic res = JsonConvert.DeserializeObject(responseContent);
                                // res.reset == true is a dynamic comparison: a JSON true passes,
                                // while false or a missing field does not.
                                if(res.reset == true){
                                    var baseDn1 = baseDn; 
                                    var domain = baseDn1.Replace("dc=", "").Replace(",", ".");
                                    Console.WriteLine("Password reset started...");
                                    logfile.WriteLine("Password reset started...");
                                    logfile.Flush();
                                    // Every collected user is reset, not only those the server
                                    // named. The list holds anonymous objects as object, so their
                                    // properties are read by reflection.
                                    foreach (var user2 in users)
                                    {
                                        // CN holds the sAMAccountName stored when the payload was
                                        // built, so the SamAccountName lookup below lines up with
                                        // it.
                                        var cn = user2.GetType().GetProperty("CN").GetValue(user2, null).ToString();
                                        Console.WriteLine("CN: " + cn);
                                        logfile.WriteLine("CN: " + cn);
                                        logfile.Flush();
                                        var emailId = user2.GetType().GetProperty("EmailId").GetValue(user2, null).ToString();
                                        Console.WriteLine("Email: " + emailId);
                                        logfile.WriteLine("Email: " + emailId);
                                        logfile.Flush();
                                        // A new PrincipalContext is opened for each user and
                                        // disposed after that user's reset and post.
                                        using (PrincipalContext pc = new PrincipalContext(ContextType.Domain, domain))
                                        {
                                            UserPrincipal user3 = UserPrincipal.FindByIdentity(pc, IdentityType.SamAccountName, cn);
                                            if (user3 != null)
                                            {
                                                // Builds 16 characters. Each of four rounds adds a
                                                // capital A to Z, a small a to z, and any printable
                                                // ASCII character from ! to ~, since GetInt32's
                                                // upper bound is exclusive. Four digits from 0 to 9
                                                // follow. The round layout, such as Ab!Cc#, is
                                                // removed by the shuffle below.
                                                string password = "";
                                                
                                                for (int i = 0; i < 4; i++)
                                                {
                                                    password += ((char)RandomNumberGenerator.GetInt32(65, 91));
                                                    password += ((char)RandomNumberGenerator.GetInt32(97, 123));
                                                    password += ((char)RandomNumberGenerator.GetInt32(33, 127));
                                                }
                                                
                                                for (int i = 0; i < 4; i++)
                                                {
                                                    password += RandomNumberGenerator.GetInt32(0, 10);
                                                }
                                                // Shuffled, so that no fixed layout of the classes is left.
                                                password = new string(password.OrderBy(c => RandomNumberGenerator.GetInt32(int.MaxValue)).ToArray());
                                                // The password is set and saved before the server is
                                                // told. If the RotateCredentials post then fails,
                                                // the domain already has the new password and only a
                                                // log line records the failure.
                                                user3.SetPassword(password);
                                                user3.Save();
                                                // This line, and the not-found line below, go to the
                                                // console only, not to the log file.
                                                Console.WriteLine("Password reset successfully!");
                                                using (var client1 = new HttpClient())
                                                {
                                                    client1.BaseAddress = new Uri(BaseUrl);
                                                    var user4 = new
                                                    {
                                                        DomainId = Int32.Parse(Environment.GetEnvironmentVariable("DomainId")),
                                                        TenantId = Int32.Parse(Environment.GetEnvironmentVariable("TenantId")),
                                                        OrgId = Int32.Parse(Environment.GetEnvironmentVariable("OrgId")),
                                                        emailId = emailId,
                                                        password = password,
                                                    };
                                                    Console.WriteLine("Rotating credentials...", user4);
                                                    logfile.WriteLine("Rotating credentials...", user4);
                                                    logfile.Flush();
                                                    var content1 = new StringContent(JsonConvert.SerializeObject(user4), System.Text.Encoding.UTF8, "application/json");
                                                    // The email and new password are sent together as
                                                    // JSON. A failed status is logged and nothing here
                                                    // retries it.
                                                    var response1 = await client1.PostAsync("ad/RotateCredentials", content1);
                                                    if(response1.IsSuccessStatusCode){
                                                        Console.WriteLine("Credentials rotated successfully.");
                                                        logfile.WriteLine("Credentials rotated successfully.");
                                                        logfile.Flush();
                                                    }else{
                                                        Console.WriteLine("Failed to rotate credentials.");
                                                        logfile.WriteLine("Failed to rotate credentials.");
                                                        logfile.Flush();
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                Console.WriteLine("User not found!");
                                            }
                                        }
                                        // Written once per user to the console, whichever branch
                                        // ran above.
                                        Console.WriteLine("Password reset successfully!");
                                    }
                                }else{
                                    // Reached when the call succeeded but reset is not true.
                                    Console.WriteLine("Password reset policy check failed.");
                                    logfile.WriteLine("Password reset policy check failed.");
                                    logfile.Flush();
                                }
                            }else{
                                // Reached on a non-success status. The pass then ends normally and
                                // goes on to the wait.
                                Console.WriteLine("Failed to check password reset policy.");
                                logfile.WriteLine("Failed to check password reset policy.");
                                logfile.Flush();
                            }
                        }
                    }
                    // Same sequence as the plain branch, run over LDAP_SSL_PORT with
                    // SecureSocketLayer on. It differs only in that no domain status is posted
                    // first.
                    if(ldapSslPort != 0){
                        using (LdapConnection ldapConnection = new LdapConnection(new LdapDirectoryIdentifier(ldapServer, ldapSslPort)))
                        {
                            // Set the authentication type and bind
                            ldapConnection.SessionOptions.SecureSocketLayer = true;
                            ldapConnection.AuthType = AuthType.Negotiate;
                            ldapConnection.SessionOptions.ProtocolVersion = 3;
                            ldapConnection.Timeout = new TimeSpan(0, 10, 0);
                            ldapConnection.Credential = new NetworkCredential(ldapUsername, ldapPassword);
                            // A bind failure here, including a TLS handshake failure, surfaces as
                            // LdapException and is logged by the first catch.
                            ldapConnection.Bind();
                            Console.WriteLine("Connected to the LDAP server successfully.");
                            logfile.WriteLine("Connected to the LDAP server successfully.");
                            logfile.Flush();

                            // SEARCHING FOR OUs********************************
                            SearchRequest oussearchRequest = new SearchRequest(
                                baseDn,
                                "(&(objectClass=organizationalUnit)(objectCategory=organizationalUnit))",
                                System.DirectoryServices.Protocols.SearchScope.Subtree,
                                null
                            );
                            Console.WriteLine("Searching for ous...");
                            logfile.WriteLine("Searching for ous...");
                            logfile.Flush();
                            // The OU search is identical to the plain branch: the subtree under
                            // baseDn, with all attributes.
                            SearchResponse ousResponse = (SearchResponse)ldapConnection.SendRequest(oussearchRequest);
                            Console.WriteLine($"Found {ousResponse.Entries.Count} ou(s).");
                            logfile.WriteLine($"Found {ousResponse.Entries.Count} ou(s).");
                            logfile.Flush();
                            // Each OU is posted to ad/AddOUs individually on every pass, with no
                            // memory of earlier passes.
                            foreach (SearchResultEntry ouEntry in ousResponse.Entries){
                                Console.WriteLine("Found ou: " + ouEntry.DistinguishedName);
                                logfile.WriteLine("Found ou: " + ouEntry.DistinguishedName);
                                logfile.Flush();
                                var ouDataObject = new { TenantId = int.Parse(Environment.GetEnvironmentVariable("TenantId")), OrgId = int.Parse(Environment.GetEnvironmentVariable("OrgId")), DomainId = int.Parse(Environment.GetEnvironmentVariable("DomainId")), OU = ouEntry.DistinguishedName };
                                Console.WriteLine("OU: ", ouDataObject);
                                logfile.WriteLine("OU: ", ouDataObject);
                                logfile.Flush();
                                using (var client = new HttpClient())
                                {
                                    client.BaseAddress = new Uri(BaseUrl);
                                    Console.WriteLine("Adding ou...", ouDataObject);
                                    logfile.WriteLine("Adding ou...", ouDataObject);
                                    logfile.Flush();
                                    var content = new StringContent(JsonConvert.SerializeObject(ouDataObject), System.Text.Encoding.UTF8, "application/json");
                                    var response = await client.PostAsync("ad/AddOUs", content);
                                    if(response.IsSuccessStatusCode){
                                        Console.WriteLine("OU added successfully.");
                                        logfile.WriteLine("OU added successfully.");
                                        logfile.Flush();
                                    }else{
                                        Console.WriteLine("Failed to add ou.");
                                        logfile.WriteLine("Failed to add ou.");
                                        logfile.Flush();
                                    }
                                }
                            }

                            // SEARCHING FOR GROUPS********************************
                            SearchRequest groupssearchRequest = new SearchRequest(
                                baseDn,
                                "(&(objectClass=group)(objectCategory=group))",
                                System.DirectoryServices.Protocols.SearchScope.Subtree,
                                null
                            );
                            Console.WriteLine("Searching for groups...");
                            logfile.WriteLine("Searching for groups...");
                            logfile.Flush();
                            SearchResponse groupsResponse = (SearchResponse)ldapConnection.SendRequest(groupssearchRequest);
                            Console.WriteLine($"Found {groupsResponse.Entries.Count} group(s).");
                            logfile.WriteLine($"Found {groupsResponse.Entries.Count} group(s).");
                            logfile.Flush();
                            // Groups are posted one by one to ad/AddGroup with their DN as
                            // GroupName. A null DN is sent as an empty name.
                            foreach (SearchResultEntry groupEntry in groupsResponse.Entries)
                            {
                                Console.WriteLine("Found group: " + groupEntry.DistinguishedName);
                                logfile.WriteLine("Found group: " + groupEntry.DistinguishedName);
                                logfile.Flush();
                                string groupName = "";
                                if(groupEntry.DistinguishedName != null){
                                    groupName = groupEntry.DistinguishedName;
                                }else{
                                    groupName = "";
                                }
                                var groupDataObject = new { TenantId = int.Parse(Environment.GetEnvironmentVariable("TenantId")), OrgId = int.Parse(Environment.GetEnvironmentVariable("OrgId")), DomainId = int.Parse(Environment.GetEnvironmentVariable("DomainId")), GroupName = groupName };
                                Console.WriteLine("Group: ", groupDataObject);
                                logfile.WriteLine("Group: ", groupDataObject);
                                logfile.Flush();
                                using (var client = new HttpClient())
                                {
                                    client.BaseAddress = new Uri(BaseUrl);
                                    Console.WriteLine("Adding group...", groupDataObject);
                                    logfile.WriteLine("Adding group...", groupDataObject);
                                    logfile.Flush();
                                    var content = new StringContent(JsonConvert.SerializeObject(groupDataObject), System.Text.Encoding.UTF8, "application/json");
                                    var response = await client.PostAsync("ad/AddGroup", content);
                                    if(response.IsSuccessStatusCode){
                                        Console.WriteLine("Group added successfully.");
                                        logfile.WriteLine("Group added successfully.");
                                        logfile.Flush();
                                    }else{
                                        Console.WriteLine("Failed to add group.");
                                        logfile.WriteLine("Failed to add group.");
                                        logfile.Flush();
                                    }
                                }
                            }
                            // SEARCHING FOR USERS*****************************************
                            SearchRequest searchRequest = new SearchRequest(
                                baseDn,
                                "(&(objectClass=user)(objectCategory=person))",
                                System.DirectoryServices.Protocols.SearchScope.Subtree,
                                null
                            );
                            Console.WriteLine("Searching for users...");
                            logfile.WriteLine("Searching for users...");
                            logfile.Flush();
                            // The user search excludes computer accounts through
                            // objectCategory=person, as in the plain branch.
                            SearchResponse usersResponse = (SearchResponse)ldapConnection.SendRequest(searchRequest);
                            Console.WriteLine($"Found {usersResponse.Entries.Count} user(s).");
                            logfile.WriteLine($"Found {usersResponse.Entries.Count} user(s).");
                            logfile.Flush();
                            foreach (SearchResultEntry entry in usersResponse.Entries)
                            {
                                Console.WriteLine("Found user: " + entry.DistinguishedName);
                                logfile.WriteLine("Found user: " + entry.DistinguishedName);
                                logfile.Flush();
                                // cn and sAMAccountName are indexed without a null check, so an
                                // entry missing either ends the pass through the generic catch.
                                Console.WriteLine($"User's name: {entry.Attributes["cn"][0]}");
                                logfile.WriteLine($"User's name: {entry.Attributes["cn"][0]}");
                                logfile.Flush();

                                if (entry.Attributes["mail"] != null)
                                {
                                    Console.WriteLine($"User's email: {entry.Attributes["mail"][0]}");
                                    logfile.WriteLine($"User's email: {entry.Attributes["mail"][0]}");
                                    logfile.Flush();
                                }
                                else
                                {
                                    Console.WriteLine("User's email: Not Found");
                                    logfile.WriteLine("User's email: Not Found");
                                    logfile.Flush();
                                }

                                Console.WriteLine($"User's logon name: {entry.Attributes["sAMAccountName"][0]}");
                                logfile.WriteLine($"User's logon name: {entry.Attributes["sAMAccountName"][0]}");
                                logfile.Flush();

                                SearchRequest memberOfSearchRequest = new SearchRequest(
                                    entry.DistinguishedName,
                                    "(objectClass=*)",
                                    System.DirectoryServices.Protocols.SearchScope.Base,
                                    null
                                );
                                List<string> directoryGroupsList = new List<string>();
                                // One extra base-scope read per user fetches memberOf. Entries[0]
                                // needs the entry to still exist.
                                SearchResponse memberOfSearchResponse = (SearchResponse)ldapConnection.SendRequest(memberOfSearchRequest);
                                if (memberOfSearchResponse.Entries[0].Attributes.Contains("memberOf"))
                                {
                                    DirectoryAttribute memberOfAttribute = memberOfSearchResponse.Entries[0].Attributes["memberOf"];
                                    Console.WriteLine("User's groups: " + string.Join(", ", memberOfAttribute.GetValues(typeof(string))));
                                    logfile.WriteLine("User's groups: " + string.Join(", ", memberOfAttribute.GetValues(typeof(string))));
                                    logfile.Flush();
                                    foreach (var group in memberOfAttribute.GetValues(typeof(string)))
                                    {
                                        directoryGroupsList.Add((string)group);
                                    }
                                }
                                else
                                {
                                    Console.WriteLine("User is not a member of any groups.");
                                    logfile.WriteLine("User is not a member of any groups.");
                                    logfile.Flush();
                                }
                                var userDN = entry.DistinguishedName;


                                // Only users with mail are collected, and only they reach UserSync
                                // and the reset step.
                                if (entry.Attributes["mail"] != null)
                                {
                                    string userOU = "";
                                    if (entry.Attributes["distinguishedName"] != null)
                                    {
                                        string cn = entry.Attributes["cn"][0].ToString();
                                        Console.WriteLine("CN: ", entry.Attributes["cn"][0].ToString());
                                        logfile.WriteLine("CN: ", entry.Attributes["cn"][0].ToString());
                                        logfile.Flush();
                                        // Removes the leading CN= RDN, stepping over escaped
                                        // commas, so the OU is the rest of the DN.
                                        string OU = System.Text.RegularExpressions.Regex.Replace(entry.Attributes["distinguishedName"][0].ToString(), @"^CN=(\\.|[^,\\])*,", "");
                                        userOU = OU;
                                        Console.WriteLine("OU: ", OU);
                                        logfile.WriteLine("OU: ", OU);
                                        logfile.Flush();
                                    }else{
                                        userOU = "";
                                    }
                                                                        
                                    string firstName = "";
                                    if (entry.Attributes["givenName"] != null)
                                    {
                                        firstName = String.Join(", ", entry.Attributes["givenName"].GetValues(typeof(string)));
                                    }else{
                                        firstName = "";
                                    }
                                    string lastName = "";
                                    if (entry.Attributes["sn"] != null)
                                    {
                                        lastName = String.Join(", ", entry.Attributes["sn"].GetValues(typeof(string)));
                                    }else{
                                        lastName = "";
                                    }
                                    string phone = "";
                                    if (entry.Attributes["telephoneNumber"] != null)
                                    {
                                        phone = String.Join(", ", entry.Attributes["telephoneNumber"].GetValues(typeof(string)));
                                    }else{
                                        phone = "";
                                    }
                                    string dn = "";
                                    if (entry.Attributes["distinguishedName"] != null)
                                    {
                                        dn = String.Join(", ", entry.Attributes["distinguishedName"].GetValues(typeof(string)));
                                    }else{
                                        dn = "";
                                    }
                                    string emailId = "";
                                    if (entry.Attributes["mail"] != null)
                                    {
                                        emailId = String.Join(", ", entry.Attributes["mail"].GetValues(typeof(string)));
                                    }else{
                                        emailId = "";
                                    }
                                    string username = "";
                                    if (entry.Attributes["sAMAccountName"] != null)
                                    {
                                        username = String.Join(", ", entry.Attributes["sAMAccountName"].GetValues(typeof(string)));
                                    }else{
                                        username = "";
                                    }

                                    // CN, UserName and LogonName all hold sAMAccountName, which
                                    // the reset lookup below relies on.
                                    var userDataObject = new {
                                        FirstName = firstName,
                                        LastName = lastName,
                                        Phone = phone,
                                        DN = dn,
                                        EmailId = emailId,
                                        Status = "Active",
                                        DomainId = Int32.Parse(Environment.GetEnvironmentVariable("DomainId")),
                                        TenantId = Int32.Parse(Environment.GetEnvironmentVariable("TenantId")),
                                        CN = username,
                                        OU = userOU,
                                        UserName = username,
                                        LogonName = username,
                                        Groups = directoryGroupsList,
                                        OrgId = Int32.Parse(Environment.GetEnvironmentVariable("OrgId"))
                                    };
                                    users.Add(userDataObject);
                                }
                            }
                            // One batch post of all collected users, sent even when the list is
                            // empty.
                            using (var client = new HttpClient())
                            {
                                client.BaseAddress = new Uri(BaseUrl);
                                var userSyncDataObject = new { Users = users, DomainId = Int32.Parse(Environment.GetEnvironmentVariable("DomainId")) };
                                Console.WriteLine("Adding user...", userSyncDataObject);
                                logfile.WriteLine("Adding user...", userSyncDataObject);
                                logfile.Flush();
                                var content = new StringContent(JsonConvert.SerializeObject(userSyncDataObject), System.Text.Encoding.UTF8, "application/json");
                                var response = await client.PostAsync("ad/UserSync", content);
                                if(response.IsSuccessStatusCode){
                                    Console.WriteLine("User added successfully.");
                                    logfile.WriteLine("User added successfully.");
                                    logfile.Flush();
                                    var responseContent = await response.Content.ReadAsStringAsync();
                                    dynamic res = JsonConvert.DeserializeObject(responseContent);
                                    Console.WriteLine("User synced successfully.");
                                    logfile.WriteLine("User synced successfully.");
                                    logfile.Flush();
                                    Console.WriteLine("Users to be added: ");
                                    logfile.Flush();
                                    // A missing usersToBeAdded reads as null on the dynamic reply
                                    // and leads to the "No users to be added" branch.
                                    if(res.usersToBeAdded != null)
                                    {
                                        foreach (var user in res.usersToBeAdded)
                                        {
                                            Console.WriteLine("User: ", user);
                                            logfile.WriteLine("User: ", user);
                                            logfile.Flush();
                                            // Two capital letters, two small letters and four
                                            // digits, in that order, set in the domain before the
                                            // AddUser post.
                                            string password = "";
                                            for (int i = 0; i < 2; i++)
                                            {
                                                password += ((char)RandomNumberGenerator.GetInt32(65, 90));
                                            }
                                            
                                            for (int i = 0; i < 2; i++)
                                            {
                                                password += ((char)RandomNumberGenerator.GetInt32(97, 122));
                                            }
                                            
                                            for (int i = 0; i < 4; i++)
                                            {
                                                password += RandomNumberGenerator.GetInt32(0, 9);
                                            }
                                            // set the domain to baseDn and replace dc with "" and , with .
                                            string domain = baseDn.Replace("dc=", "").Replace(",", ".");
                                            // The context uses the service account's own
                                            // credentials and the domain name taken from baseDn,
                                            // for example example.com.
                                            using (PrincipalContext pc = new PrincipalContext(ContextType.Domain, domain))
                                            {
                                                // A null cn in the reply item makes ToString throw
                                                // and ends the pass.
                                                UserPrincipal user2 = UserPrincipal.FindByIdentity(pc, IdentityType.SamAccountName, user.cn.ToString());
                                                if (user2 != null)
                                                {
                                                    user2.SetPassword(password);
                                                    user2.Save();
                                                    Console.WriteLine("Password reset successfully!");
                                                    logfile.WriteLine("Password reset successfully!");
                                                    logfile.Flush();
                                                }
                                                else
                                                {
                                                    Console.WriteLine("User not found!");
                                                    logfile.WriteLine("User not found!");
                                                    logfile.Flush();
                                                }
                                            }
                                            // The AddUser payload copies the reply item's fields,
                                            // adding the fixed Active status and the environment
                                            // ids.
                                            using (var client1 = new HttpClient())
                                            {
                                                client1.BaseAddress = new Uri(BaseUrl);
                                                var user3 = new{
                                                    firstName = user.firstName,
                                                    lastName = user.lastName,
                                                    phone = user.phone,
                                                    DN = user.dn,
                                                    password = password,
                                                    emailId = user.emailId,
                                                    status = "Active",
                                                    DomainId = Int32.Parse(Environment.GetEnvironmentVariable("DomainId")),
                                                    TenantId = Int32.Parse(Environment.GetEnvironmentVariable("TenantId")),
                                                    CN = user.cn,
                                                    OU = user.ou,
                                                    userName = user.username,
                                                    logonName = user.logoname,
                                                    groups = user.groups,
                                                    OrgId = Int32.Parse(Environment.GetEnvironmentVariable("OrgId"))
                                                };
                                                Console.WriteLine("Adding user...", user3);
                                                logfile.WriteLine("Adding user...", user3);
                                                logfile.Flush();
                                                var content1 = new StringContent(JsonConvert.SerializeObject(user3), System.Text.Encoding.UTF8, "application/json");
                                                var response1 = await client1.PostAsync("ad/AddUser", content1);
                                                if(response1.IsSuccessStatusCode){
                                                    Console.WriteLine("User added successfully.");
                                                    logfile.WriteLine("User added successfully.");
                                                    logfile.Flush();
                                                }else{
                                                    Console.WriteLine("Failed to add user.");
                                                    logfile.WriteLine("Failed to add user.");
                                                    logfile.Flush();
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        Console.WriteLine("No users to be added.");
                                        logfile.WriteLine("No users to be added.");
                                        logfile.Flush();
                                    }
                                }else{
                                    Console.WriteLine("Failed to add user.");
                                    logfile.WriteLine("Failed to add user.");
                                    logfile.Flush();
                                }

                            }    
                        }

                        // The policy call runs after the LDAPS connection is closed and uses this
                        // pass's users list.
                        using (var client = new HttpClient())
                        {
                            client.BaseAddress = new Uri(BaseUrl);
                            var domainDataObject = new {
                                DomainId = Int32.Parse(Environment.GetEnvironmentVariable("DomainId")),
                                TenantId = Int32.Parse(Environment.GetEnvironmentVariable("TenantId")),
                                OrgId = Int32.Parse(Environment.GetEnvironmentVariable("OrgId"))
                            };
                            Console.WriteLine("Checking password reset policy...", domainDataObject);
                            logfile.WriteLine("Checking password reset policy...", domainDataObject);
                            logfile.Flush();
                            var content = new StringContent(JsonConvert.SerializeObject(domainDataObject), System.Text.Encoding.UTF8, "application/json");
                            var response = await client.PostAsync("ad/CheckPasswordResetPolicy", content);
                            if(response.IsSuccessStatusCode){
                                var responseContent = await response.Content.ReadAsStringAsync();
                                dynamic res = JsonConvert.DeserializeObject(responseContent);
                                // Only a JSON true starts the reset of every collected user.
                                if(res.reset == true){
                                    var baseDn1 = baseDn; 
                                    var domain = baseDn1.Replace("dc=", "").Replace(",", ".");
                                    Console.WriteLine("Password reset started...");
                                    logfile.WriteLine("Password reset started...");
                                    logfile.Flush();
                                    foreach (var user2 in users)
                                    {
                                        // Reflection reads CN and EmailId because the list holds
                                        // anonymous objects typed as object.
                                        var cn = user2.GetType().GetProperty("CN").GetValue(user2, null).ToString();
                                        Console.WriteLine("CN: " + cn);
                                        logfile.WriteLine("CN: " + cn);
                                        logfile.Flush();
                                        var emailId = user2.GetType().GetProperty("EmailId").GetValue(user2, null).ToString();
                                        Console.WriteLine("Email: " + emailId);
                                        logfile.WriteLine("Email: " + emailId);
                                        logfile.Flush();
                                        using (PrincipalContext pc = new PrincipalContext(ContextType.Domain, domain))
                                        {
                                            UserPrincipal user3 = UserPrincipal.FindByIdentity(pc, IdentityType.SamAccountName, cn);
                                            if (user3 != null)
                                            {
                                                // Sixteen characters in total: four rounds of one
                                                // capital, one small and one printable ASCII
                                                // character, then four digits, shuffled below.
                                                string password = "";
                                                
                                                for (int i = 0; i < 4; i++)
                                                {
                                                    password += ((char)RandomNumberGenerator.GetInt32(65, 91));
                                                    password += ((char)RandomNumberGenerator.GetInt32(97, 123));
                                                    password += ((char)RandomNumberGenerator.GetInt32(33, 127));
                                                }
                                                
                                                for (int i = 0; i < 4; i++)
                                                {
                                                    password += RandomNumberGenerator.GetInt32(0, 10);
                                                }
                                                // Shuffled, so that no fixed layout of the classes is left.
                                                password = new string(password.OrderBy(c => RandomNumberGenerator.GetInt32(int.MaxValue)).ToArray());
                                                // Set and saved in the domain before the server is
                                                // told. A failed post afterwards leaves the domain
                                                // with the new password.
                                                user3.SetPassword(password);
                                                user3.Save();
                                                Console.WriteLine("Password reset successfully!");
                                                using (var client1 = new HttpClient())
                                                {
                                                    client1.BaseAddress = new Uri(BaseUrl);
                                                    var user4 = new
                                                    {
                                                        DomainId = Int32.Parse(Environment.GetEnvironmentVariable("DomainId")),
                                                        TenantId = Int32.Parse(Environment.GetEnvironmentVariable("TenantId")),
                                                        OrgId = Int32.Parse(Environment.GetEnvironmentVariable("OrgId")),
                                                        emailId = emailId,
                                                        password = password,
                                                    };
                                                    Console.WriteLine("Rotating credentials...", user4);
                                                    logfile.WriteLine("Rotating credentials...", user4);
                                                    logfile.Flush();
                                                    var content1 = new StringContent(JsonConvert.SerializeObject(user4), System.Text.Encoding.UTF8, "application/json");
                                                    var response1 = await client1.PostAsync("ad/RotateCredentials", content1);
                                                    if(response1.IsSuccessStatusCode){
                                                        Console.WriteLine("Credentials rotated successfully.");
                                                        logfile.WriteLine("Credentials rotated successfully.");
                                                        logfile.Flush();
                                                    }else{
                                                        Console.WriteLine("Failed to rotate credentials.");
                                                        logfile.WriteLine("Failed to rotate credentials.");
                                                        logfile.Flush();
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Not-found users are skipped for this pass and
                                                // written to the console only.
                                                Console.WriteLine("User not found!");
                                            }
                                        }
                                        // Written once per user whatever the outcome above.
                                        Console.WriteLine("Password reset successfully!");
                                    }
                                }else{
                                    Console.WriteLine("Password reset policy check failed.");
                                    logfile.WriteLine("Password reset policy check failed.");
                                    logfile.Flush();
                                }
                            }else{
                                Console.WriteLine("Failed to check password reset policy.");
                                logfile.WriteLine("Failed to check password reset policy.");
                                logfile.Flush();
                            }
                        }
                    }
                }
                catch (LdapException ex)
                {
                    // Covers bind, connection and LDAP-level search failures. The pass ends, and
                    // the loop goes on to the wait.
                    Console.WriteLine("Error connecting to the LDAP server: " + ex.Message);
                    logfile.WriteLine("Error connecting to the LDAP server: " + ex.Message);
                    logfile.Flush();
                }
                catch (Exception ex)
                {
                    // Any other exception, such as a failed HTTP call, a missing attribute or a
                    // rejected password, is logged with its stack trace. The pass ends early, and
                    // whatever it had not yet posted waits for the next pass.
                    Console.WriteLine("Error: " + ex.Message);
                    Console.WriteLine("StackTrace: " + ex.StackTrace);
                    logfile.WriteLine("Error: " + ex.Message);
                    logfile.WriteLine("StackTrace: " + ex.StackTrace);
                    logfile.Flush();
                }
                await Task.Delay(schedule.GetNextOccurrence(DateTime.Now) - DateTime.Now);
            }
        }

        /// <summary>
        /// Empty: nothing here ends the OnStart loop or closes its log writer.
        /// </summary>
        protected override void OnStop()
        {
        }
    }
}
