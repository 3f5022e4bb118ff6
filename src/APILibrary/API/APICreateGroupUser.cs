/*
 * Creates a new user inside a group on the server and returns the new user's customer ID.
 * SendRequestToServer turns the member record in mGroupMember, plus the space and download limits,
 * into an ampersand-joined key=value string. It sends that string to the group create-user URL,
 * which carries the session ID. EndRequestToServer hands the outcome to the base class's
 * endRequestToServer. GetValueFromServer runs the base version first and then reads the new ID out
 * of mapResults into the result.
 */
using TALRORO.APILibrary.MOD;
using TALRORO.Common;
using TALRORO.Common.Util;
using TALRORO.WindowsPhoneDataEntities.MOD;
using System.Text;

namespace TALRORO.APILibrary.API
{
    public class APICreateGroupUser : APIBase<long>
    {
        /// <summary>
        /// Member record that supplies every request parameter except the two limits and the fixed
        /// source tag.
        /// </summary>
        private ICustomers mGroupMember;
        /// <summary>
        /// The space and download limits are written with ToString, so a negative value goes out
        /// with its minus sign.
        /// </summary>
        private long mMaxspace;
        private long mMaxdownload;

        public APICreateGroupUser(ICustomers groupMember, long maxspace, long maxdownload)
            : base()
        {
            mGroupMember = groupMember;
            mMaxspace = maxspace;
            mMaxdownload = maxdownload;
        }

        public override void SendRequestToServer()
        {
            //给服务器发送请求
            string serverUrl = GetBaseUrlWithSessionID(APIURLsPool.API_Group_CreateUser, true);

            StringBuilder paramssb = new StringBuilder();

            // custID and the two limits are numbers, so they are appended without escaping.
            paramssb.Append("custID=" + mGroupMember.CustomerID.ToString());
            paramssb.Append("&username=" + UriUtil.EscapeDataString(mGroupMember.Username));
            paramssb.Append("&password=" + UriUtil.EscapeDataString(mGroupMember.Password));
            paramssb.Append("&email=" + UriUtil.EscapeDataString(mGroupMember.EmailAddress));
            paramssb.Append("&userType=" + UriUtil.EscapeDataString(mGroupMember.UserType));
            paramssb.Append("&subGroupID=" + UriUtil.EscapeDataString(mGroupMember.SubGroupID));
            paramssb.Append("&maxspace=" + mMaxspace.ToString());
            paramssb.Append("&maxdownload=" + mMaxdownload.ToString());
            paramssb.Append("&firstname=" + UriUtil.EscapeDataString(mGroupMember.FirstName));
            paramssb.Append("&lastname=" + UriUtil.EscapeDataString(mGroupMember.LastName));
            paramssb.Append("&address1=" + UriUtil.EscapeDataString(mGroupMember.AddressLine1));
            paramssb.Append("&address2=" + UriUtil.EscapeDataString(mGroupMember.AddressLine2));
            paramssb.Append("&phone=" + UriUtil.EscapeDataString(mGroupMember.HomePhoneNumber));
            paramssb.Append("&mobile=" + UriUtil.EscapeDataString(mGroupMember.CellPhoneNumber));
            paramssb.Append("&city=" + UriUtil.EscapeDataString(mGroupMember.City));
            paramssb.Append("&state=" + mGroupMember.Site);
            paramssb.Append("&country=" + UriUtil.EscapeDataString(mGroupMember.CountryID));
            paramssb.Append("&zip=" + UriUtil.EscapeDataString(mGroupMember.Zip));
            // source is a fixed value and is not taken from the member record.
            paramssb.Append("&source=ADAgent");

            string paramsbuf = paramssb.ToString();

            // The parameters go in their own argument rather than on the URL, unlike the other
            // requests here, which append query text to the URL.
            BeginSendRequest(serverUrl, paramsbuf, null, null, null);
        }

        protected override void EndRequestToServer(FuncResult<bool> fRet)
        {
            endRequestToServer(fRet);
        }

        protected override void GetValueFromServer(FuncResult<long> fres)
        {
            base.GetValueFromServer(fres);
            string strCustomerID = "";
            // If RETURN_NEWCUSTOMERID is missing, the string handed to StrToLong holds no number,
            // and the 0 fallback passed to it becomes the ID.
            mapResults.TryGetValue("RETURN_NEWCUSTOMERID", out strCustomerID);
            long CustomerID = StringUtil.StrToLong(strCustomerID, 0);
            fres.ObjValue = CustomerID;
        }
    }
}
