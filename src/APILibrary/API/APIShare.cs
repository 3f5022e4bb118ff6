/*
 * Creates a share for a folder on the server. The constructor stores every option.
 * SendRequestToServer escapes the string options into one query string together with the folder ID
 * and permission value. EndRequestToServer maps RETURN_STATUS from mapResults to a localized
 * message before passing the result to ActionCallback if one is set.
 */
using TALRORO.Common.Util;
using TALRORO.APILibrary;
using TALRORO.WindowsPhoneDataEntities.MOD;

namespace TALRORO.APILibrary.API
{
    public class APIShare :APIBase<bool>
    {
        private long FolderID;
        private string ShareName;
        private string ShareDescription;
        /// <summary>
        /// Sent to the server under the parameter name searchable.
        /// </summary>
        private double PermissionID;
        private string SharePassword;
        private string FolderPath;
        private string SendChgNotification;
        private string Users;
        private string ShareToGroup;
        private string IsShareToAllMembers;

        /// <summary>
        /// All string arguments go through the escaping helper when the request is built; the
        /// numeric ones are formatted directly.
        /// </summary>
        public APIShare(long folderID,string shareName,string shareDescription,double permissionID, string sharePassword,string folderPath,string sendChgNotification,string users, string shareToGroup, string isShareToAllMembers)
        {
            
            this.FolderID = folderID;
            this.ShareName = shareName;
            this.ShareDescription = shareDescription;
            this.PermissionID = permissionID;
            this.SharePassword = sharePassword;
            this.FolderPath = folderPath;
            this.SendChgNotification = sendChgNotification;
            this.Users = users;
            this.ShareToGroup = shareToGroup;
            this.IsShareToAllMembers = isShareToAllMembers;
        }

        public override void SendRequestToServer()
        {
            string strUrl = GetBaseUrlWithSessionID(APIURLsPool.API_Share) + "&";
            // FolderID and PermissionID are written by string.Format without escaping, using the
            // current culture's number format.
            string strUrlPara = string.Format(
                "folderID={0}&shareName={1}&shareDescr={2}&sharepassword={3}&searchable={4}&isShareToAllMembers={5}&users={6}&shareToGroup={7}&SendChgNotification={8}"
                , FolderID, UriUtil.EscapeDataString(ShareName), UriUtil.EscapeDataString(ShareDescription), UriUtil.EscapeDataString(SharePassword), PermissionID
                , UriUtil.EscapeDataString(IsShareToAllMembers), UriUtil.EscapeDataString(Users), UriUtil.EscapeDataString(ShareToGroup), UriUtil.EscapeDataString(SendChgNotification)
                );
            // Every parameter is in the URL; the other arguments to BeginSendRequest are empty or
            // null.
            BeginSendRequest(strUrl + strUrlPara, "", null, null, null);
        }

        protected override void EndRequestToServer(FuncResult<bool> fRet)
        {
            FuncResult<bool> fres = new FuncResult<bool>();

            if (fRet.Result)
            {
                string strStatus = "";
                if (mapResults.TryGetValue("RETURN_STATUS", out strStatus))
                {
                    // The parsed code is stored on both the returned result and the incoming fRet;
                    // a non-numeric status makes int.Parse throw.
                    fres.status = int.Parse(strStatus);
                    fRet.status = int.Parse(strStatus);
                    if (strStatus != "0")
                    {
                        fres.Result = false;
                        if (strStatus == "1")
                        {
                            fres.Description = DictUtil.GetResource("API.NotLogOn");
                        }
                        else if (strStatus == "2")
                        {
                            fres.Description = DictUtil.GetResource("API.Share_NullShareInfo");
                        }
                        else if (strStatus == "3")
                        {
                            fres.Description = DictUtil.GetResource("API.Share_DuplicateName");
                        }
                        else if (strStatus == "4")
                        {
                            fres.Description = DictUtil.GetResource("API.Share_InvalidFolder");
                        }
                        else if (strStatus == "5")
                        {
                            fres.Description = DictUtil.GetResource("API.OperationFailed");
                        }
                        else if (strStatus == "6")
                        {
                            fres.Description = DictUtil.GetResource("API.Share_Invalidrecipient");
                        }
                        else
                        {
                            fres.Description = DictUtil.GetResource("API.Error");
                        }
                    }
                    else
                    {
                        fres.Result = true;
                        fres.Description = DictUtil.GetResource("API.Successful");
                    }
                }
                else
                {
                    // Unlike a failed request, a reply missing RETURN_STATUS gets the generic
                    // error text instead of fRet's description.
                    fres.Result = false;
                    fres.Description = DictUtil.GetResource("API.Error");
                }
            }
            else
            {
                // The request failed before any status was read, so fRet's own description is
                // forwarded.
                fres.Description = fRet.Description;
                fres.Result = false;
            }

            if (ActionCallback != null)
            {
                ActionCallback(fres);
            }
        }
    }
}
