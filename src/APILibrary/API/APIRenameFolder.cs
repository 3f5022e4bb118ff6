/*
 * Renames a folder by reusing the parent's reply handling with its own query, which always sends
 * the item's path with the constructor's name as newFolderName and never the create-subfolder
 * form.
 */
using TALRORO.Common.Util;
using TALRORO.WindowsPhoneDataEntities.MOD;

namespace TALRORO.APILibrary.API
{
    public class APIRenameFolder:APINewEditFolder
    {
        private ObjItemBase editObj;
        private string NewName;

        /// <summary>
        /// The name is also passed to the base constructor, but only this class's own copies of the
        /// object and name are read by the override below.
        /// </summary>
        public APIRenameFolder(ObjItemBase obj, string subFolderName) : base(obj, subFolderName)
        {
            editObj = obj;
            NewName = subFolderName;
        }

        public override void SendRequestToServer()
        {
            string strUrl = GetBaseUrlWithSessionID(APIURLsPool.API_NewEditFolder) + "&";
            string strUrlPara = string.Format(
                   "folderPath={0}&newFolderName={1}"
                   , UriUtil.EscapeDataString(editObj.ObjPath)
                   , UriUtil.EscapeDataString(NewName)
                );

            if (editObj.ObjDescr != null)
            {
                strUrlPara += "&folderDescr=" + UriUtil.EscapeDataString(editObj.ObjDescr);
            }
            if (editObj.ObjCaption != null)
            {
                strUrlPara += "&folderCaption=" + UriUtil.EscapeDataString(editObj.ObjCaption);
            }
            BeginSendRequest(strUrl + strUrlPara, "", null, null, null);
        }
    }
}
