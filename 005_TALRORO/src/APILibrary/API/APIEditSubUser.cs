namespace TALRORO.APILibrary.API
{
    using TALRORO.Common;
    using TALRORO.Common.Util;
    using TALRORO.WindowsPhoneDataEntities.MOD;
    using System.Text;

    public class APIEditSubUser : APIBase<long>
    {
        private ICustomers mGroupMember;
        private long mMaxspace;
        private long mMaxdownload;
        private FuncResult<long> fres = new FuncResult<long>();
        private string status = "";

        public APIEditSubUser(ICustomers groupMember, long maxspace, long maxdownload)
        {
            this.mGroupMember = groupMember;
            this.mMaxspace = maxspace;
            this.mMaxdownload = maxdownload;
        }
        public override void SendRequestToServer()
        {
            string urlData = base.GetBaseUrlWithSessionID(APIURLsPool.API_EditSubUser,false);
            StringBuilder builder = new StringBuilder();
            builder.Append("custID=" + this.mGroupMember.CustomerID.ToString());
            builder.Append("&username=" + this.mGroupMember.Username);
            builder.Append("&password=" + UriUtil.EscapeDataString(this.mGroupMember.Password));
            builder.Append("&email=" + this.mGroupMember.EmailAddress);
            builder.Append("&userType=" + this.mGroupMember.UserType);
            builder.Append("&subGroupID=" + this.mGroupMember.SubGroupID);
            builder.Append("&maxspace=" + this.mMaxspace.ToString());
            builder.Append("&maxdownload=" + this.mMaxdownload.ToString());
            builder.Append("&firstname=" + this.mGroupMember.FirstName);
            builder.Append("&lastname=" + this.mGroupMember.LastName);
            builder.Append("&address1=" + this.mGroupMember.AddressLine1);
            builder.Append("&address2=" + this.mGroupMember.AddressLine2);
            builder.Append("&phone=" + this.mGroupMember.HomePhoneNumber);
            builder.Append("&mobile=" + this.mGroupMember.CellPhoneNumber);
            builder.Append("&city=" + this.mGroupMember.City);
            builder.Append("&state=" + this.mGroupMember.Site.ToString());
            builder.Append("&country=" + this.mGroupMember.CountryID);
            builder.Append("&zip=" + this.mGroupMember.Zip);
            builder.Append("&source=ADAgent");
            string strParams = builder.ToString();
            base.BeginSendRequest(urlData + "&" + strParams, null, null, null, null, "");
            if (this.status == "0")
            {
                this.mapResults.Clear();
                urlData = base.GetBaseUrlWithSessionID(APIURLsPool.API_Group_AllocateStorage,true);
                strParams = "custID=" + this.mGroupMember.CustomerID.ToString() + "&maxspace=" + this.mMaxspace.ToString();
                base.BeginSendRequest(urlData, strParams, null, null, null, "");
            }
            if (this.status == "0")
            {
                this.mapResults.Clear();
                urlData = base.GetBaseUrlWithSessionID(APIURLsPool.API_Group_AllocateDownloadbytes,true);
                strParams = "custID=" + this.mGroupMember.CustomerID.ToString() + "&downloadbytes=" + this.mMaxdownload.ToString();
                base.BeginSendRequest(urlData, strParams, null, null, null, "");
            }
        }

        protected override void EndRequestToServer(FuncResult<bool> fRet)
        {
            if (fRet.Result)
            {
                if (this.mapResults.TryGetValue("RETURN_STATUS", out status))
                {
                    fres.status = int.Parse(status);
                    if (status == "0")
                    {
                        fres.Result = fRet.Result;
                    }
                    else
                    {
                        fres.Result = false;
                    }
                }
                else
                {
                    fres.Result = false;
                }
                string aaa="";
                this.mapResults.TryGetValue("RETURN_STATUSDESCR", out aaa);
                fres.Description = aaa;
            }
            else
            {
                fres.Description = fRet.Description;
                fres.Result = false;
            }
            base.endRequestToServer(fRet, null);
        }
    }
}
