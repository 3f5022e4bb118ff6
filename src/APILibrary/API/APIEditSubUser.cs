/*
 * Updates a sub-user's profile on the server, then sets that user's storage and download quotas,
 * as up to three requests sent one after another. Each request is sent with BeginSendRequestSync,
 * and every reply passes through EndRequestToServer, which copies RETURN_STATUS into the shared
 * status field. SendRequestToServer reads that field after each call, so the second and third
 * requests are only sent while the previous reply reported "0". The fres field collects the status
 * and description of the most recent reply.
 */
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
        /// <summary>
        /// Reused for every reply, so after all calls it holds the status and description of the
        /// last request that was answered.
        /// </summary>
        private FuncResult<long> fres = new FuncResult<long>();
        /// <summary>
        /// Written by EndRequestToServer through TryGetValue and read by SendRequestToServer to
        /// decide whether to continue, so both methods depend on this field.
        /// </summary>
        private string status = "";

        /// <summary>
        /// The quota values are kept apart from the member so that the same numbers go both into
        /// the edit request and into the two allocation requests.
        /// </summary>
        public APIEditSubUser(ICustomers groupMember, long maxspace, long maxdownload)
        {
            this.mGroupMember = groupMember;
            this.mMaxspace = maxspace;
            this.mMaxdownload = maxdownload;
        }
        public override void SendRequestToServer()
        {
            // The false flag and the true flag passed for the two later URLs are forwarded
            // unchanged to GetBaseUrlWithSessionID.
            string urlData = base.GetBaseUrlWithSessionID(APIURLsPool.API_EditSubUser,false);
            StringBuilder builder = new StringBuilder();
            // Text fields are escaped with UriUtil.EscapeDataString, while the numeric fields
            // (custID, maxspace, maxdownload) and the state value taken from Site are appended as
            // plain ToString text.
            builder.Append("custID=" + this.mGroupMember.CustomerID.ToString());
            builder.Append("&username=" + UriUtil.EscapeDataString(this.mGroupMember.Username));
            builder.Append("&password=" + UriUtil.EscapeDataString(this.mGroupMember.Password));
            builder.Append("&email=" + UriUtil.EscapeDataString(this.mGroupMember.EmailAddress));
            builder.Append("&userType=" + UriUtil.EscapeDataString(this.mGroupMember.UserType));
            builder.Append("&subGroupID=" + UriUtil.EscapeDataString(this.mGroupMember.SubGroupID));
            builder.Append("&maxspace=" + this.mMaxspace.ToString());
            builder.Append("&maxdownload=" + this.mMaxdownload.ToString());
            builder.Append("&firstname=" + UriUtil.EscapeDataString(this.mGroupMember.FirstName));
            builder.Append("&lastname=" + UriUtil.EscapeDataString(this.mGroupMember.LastName));
            builder.Append("&address1=" + UriUtil.EscapeDataString(this.mGroupMember.AddressLine1));
            builder.Append("&address2=" + UriUtil.EscapeDataString(this.mGroupMember.AddressLine2));
            builder.Append("&phone=" + UriUtil.EscapeDataString(this.mGroupMember.HomePhoneNumber));
            builder.Append("&mobile=" + UriUtil.EscapeDataString(this.mGroupMember.CellPhoneNumber));
            builder.Append("&city=" + UriUtil.EscapeDataString(this.mGroupMember.City));
            builder.Append("&state=" + this.mGroupMember.Site.ToString());
            builder.Append("&country=" + UriUtil.EscapeDataString(this.mGroupMember.CountryID));
            builder.Append("&zip=" + UriUtil.EscapeDataString(this.mGroupMember.Zip));
            builder.Append("&source=ADAgent");
            string strParams = builder.ToString();
            // The status check below depends on EndRequestToServer having stored this reply's
            // RETURN_STATUS before the call returns.
            base.BeginSendRequestSync(urlData, strParams, null, null, null, "");
            if (this.status == "0")
            {
                // Clearing the parsed results first means a RETURN_STATUS left over from the
                // previous reply cannot be read as this reply's status.
                this.mapResults.Clear();
                urlData = base.GetBaseUrlWithSessionID(APIURLsPool.API_Group_AllocateStorage,true);
                // Storage allocation sends only the customer ID and maxspace, for example
                // "custID=42&maxspace=1048576".
                strParams = "custID=" + this.mGroupMember.CustomerID.ToString() + "&maxspace=" + this.mMaxspace.ToString();
                base.BeginSendRequestSync(urlData, strParams, null, null, null, "");
            }
            // Reached only when both the edit and the storage allocation returned "0"; any
            // non-zero status skips the download allocation.
            if (this.status == "0")
            {
                this.mapResults.Clear();
                urlData = base.GetBaseUrlWithSessionID(APIURLsPool.API_Group_AllocateDownloadbytes,true);
                strParams = "custID=" + this.mGroupMember.CustomerID.ToString() + "&downloadbytes=" + this.mMaxdownload.ToString();
                base.BeginSendRequestSync(urlData, strParams, null, null, null, "");
            }
        }

        /// <summary>
        /// Turns one reply into fres and into the status field that SendRequestToServer checks
        /// between calls.
        /// </summary>
        protected override void EndRequestToServer(FuncResult<bool> fRet)
        {
            if (fRet.Result)
            {
                if (this.mapResults.TryGetValue("RETURN_STATUS", out status))
                {
                    // int.Parse throws if RETURN_STATUS is not an integer.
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
                // The description is copied whether or not the status was "0", so a successful
                // reply may also carry text here.
                string aaa="";
                this.mapResults.TryGetValue("RETURN_STATUSDESCR", out aaa);
                fres.Description = aaa;
            }
            else
            {
                fres.Description = fRet.Description;
                fres.Result = false;
            }
            // The raw fRet is forwarded, not fres, with null as the second argument.
            base.endRequestToServer(fRet, null);
        }
    }
}
