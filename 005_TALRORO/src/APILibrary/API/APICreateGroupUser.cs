using TALRORO.APILibrary.MOD;
using TALRORO.Common;
using TALRORO.Common.Util;
using TALRORO.WindowsPhoneDataEntities.MOD;
using System.Text;

namespace TALRORO.APILibrary.API
{
    public class APICreateGroupUser : APIBase<long>
    {
        private ICustomers mGroupMember;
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

            paramssb.Append("custID=" + mGroupMember.CustomerID.ToString());
            paramssb.Append("&username=" + mGroupMember.Username);
            paramssb.Append("&password=" + mGroupMember.Password);
            paramssb.Append("&email=" + mGroupMember.EmailAddress);
            paramssb.Append("&userType=" + mGroupMember.UserType);
            paramssb.Append("&subGroupID=" + mGroupMember.SubGroupID);
            paramssb.Append("&maxspace=" + mMaxspace.ToString());
            paramssb.Append("&maxdownload=" + mMaxdownload.ToString());
            paramssb.Append("&firstname=" + mGroupMember.FirstName);
            paramssb.Append("&lastname=" + mGroupMember.LastName);
            paramssb.Append("&address1=" + mGroupMember.AddressLine1);
            paramssb.Append("&address2=" + mGroupMember.AddressLine2);
            paramssb.Append("&phone=" + mGroupMember.HomePhoneNumber);
            paramssb.Append("&mobile=" + mGroupMember.CellPhoneNumber);
            paramssb.Append("&city=" + mGroupMember.City);
            paramssb.Append("&state=" + mGroupMember.Site);
            paramssb.Append("&country=" + mGroupMember.CountryID);
            paramssb.Append("&zip=" + mGroupMember.Zip);
            paramssb.Append("&source=ADAgent");

            string paramsbuf = paramssb.ToString();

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
            mapResults.TryGetValue("RETURN_NEWCUSTOMERID", out strCustomerID);
            long CustomerID = StringUtil.StrToLong(strCustomerID, 0);
            fres.ObjValue = CustomerID;
        }
    }
}
