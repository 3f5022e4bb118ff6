/*
 * Lists the members of the caller's group account as Customers objects. The request has no
 * parameters. GetValueFromServer walks numbered key sets in the flat response map and builds one
 * Customers for each record it finds.
 */
using TALRORO.Common;
using TALRORO.Common.Util;
using TALRORO.WindowsPhoneDataEntities.MOD;
using System.Collections.Generic;

namespace TALRORO.APILibrary.API
{
    public class APIGetGroupUsers : APIBase<List<Customers>>
    {
        public APIGetGroupUsers()
        {

        }      
        public override void SendRequestToServer()
        {
            string url = GetBaseUrlWithSessionID(APIURLsPool.API_Group_GetUsers);
            string paramter = "";
            BeginSendRequest(url, paramter);
        }

        protected override void EndRequestToServer(FuncResult<bool> fRet)
        {
            endRequestToServer(fRet);
        }
        protected override void GetValueFromServer(FuncResult<List<Customers>> fres)
        {
            base.GetValueFromServer(fres);

            // Without a readable RETURN_CUSTOMERID_NUM the count stays 0, so only the unsuffixed
            // record is read.
            int subcustomerCount = 0;
            string key = "RETURN_CUSTOMERID_NUM";
            if (mapResults.ContainsKey(key))
            {
                subcustomerCount = StringUtil.StrToInt(mapResults[key], 0);
            }

            string suffix = "";
            string prefix = "RETURN_";
            List<Customers> ret = new List<Customers>();
            // Index 0 uses bare keys and later indices add '_i'. With a count of 2, the loop
            // checks RETURN_CUSTOMERID, RETURN_CUSTOMERID_1 and RETURN_CUSTOMERID_2, for up to
            // three members. A negative count still reads index 0.
            for (int i = 0; i <= subcustomerCount; i++)
            {
                if (i == 0)
                {
                    suffix = "";
                }
                else
                {
                    suffix = "_" + i.ToString();
                }

                string value;
                // A record without its CUSTOMERID key is skipped, but once that key is present
                // every other field is read with the indexer and must exist too.
                if (mapResults.TryGetValue(prefix + "CUSTOMERID" + suffix, out value))
                {
                    Customers cust = new Customers();
                    cust.CustomerID = StringUtil.StrToLong(mapResults[prefix + "CUSTOMERID" + suffix], 0);
                    cust.ParentID = StringUtil.StrToLong(mapResults[prefix + "PARENTID" + suffix], 0);
                    cust.Username = mapResults[prefix + "USERNAME" + suffix];
                    cust.FirstName = mapResults[prefix + "FIRSTNAME" + suffix];
                    cust.LastName = mapResults[prefix + "LASTNAME" + suffix];
                    cust.SubGroupID = mapResults[prefix + "SUBGROUPID" + suffix];
                    cust.UserType = mapResults[prefix + "USERTYPE" + suffix];
                    cust.EmailAddress = mapResults[prefix + "EMAIL" + suffix];
                    cust.TotalSpace = mapResults[prefix + "TOTALSPACE" + suffix];
                    cust.TotalDownload = mapResults[prefix + "TOTALDOWNLOAD" + suffix];
                    cust.IsGuestUser = mapResults[prefix + "ISGUESTUSER" + suffix];
                    // IDENTITYPROVIDER is read as a bool, with false as the default.
                    cust.IsAuthByAD = StringUtil.StrToBool(mapResults[prefix + "IDENTITYPROVIDER" + suffix], false);
                    ret.Add(cust);
                }
            }
            // Result is set true even when no records were found, which gives an empty list.
            fres.Result = true;
            fres.ObjValue = ret;
        }
    }
}
