/*
 * Sets a group member's storage quota and then their download allowance as two synchronous calls,
 * and reports one combined result. SendRequestToServer runs both requests, and EndRequestToServer
 * records each reply's status in the shared status and fres fields. The callback fires once, from
 * SendRequestToServer, after both steps.
 */
using TALRORO.Common.Util;
using TALRORO.WindowsPhoneDataEntities.MOD;

namespace TALRORO.APILibrary.API
{
    public class APIGroupAllocateStorage : APIBase<bool>
    {
        private long mCustID;
        private long mMaxSpace;
        private long mMaxDownloadBytes;
        /// <summary>
        /// Shared across both requests; after a full run it holds the second reply's outcome, or
        /// the first reply's if that one failed.
        /// </summary>
        private FuncResult<bool> fres = new FuncResult<bool>();

        public APIGroupAllocateStorage(long custID, long maxSpace,long maxDownloadbytes)
        {
            this.mCustID = custID;
            this.mMaxSpace = maxSpace;
            this.mMaxDownloadBytes = maxDownloadbytes;
        }
        string status = "";
        public override void SendRequestToServer()
        {
            string apiUrl = "";
            string paramter = "";
            apiUrl = GetBaseUrlWithSessionID(APIURLsPool.API_Group_AllocateStorage);
            paramter = "custID=" + mCustID.ToString() + "&maxspace=" + mMaxSpace.ToString();
            BeginSendRequestSync(apiUrl, paramter);

            // status is written by EndRequestToServer, so this check relies on the sync call
            // having run that handler before returning, and a nonzero first reply skips the
            // download step. Clearing mapResults stops the first reply's keys from being read as
            // the second's.
            if (status == "0")
            {
                mapResults.Clear();
                apiUrl = GetBaseUrlWithSessionID(APIURLsPool.API_Group_AllocateDownloadbytes);
                paramter = "custID=" + mCustID.ToString() + "&downloadbytes=" + mMaxDownloadBytes.ToString();
                BeginSendRequestSync(apiUrl, paramter);
            }

            if (ActionCallback != null)
            {
                ActionCallback(fres);
            }
        }

        protected override void EndRequestToServer(FuncResult<bool> fRet)
        {
            if (fRet.Result)
            
            {
                if (mapResults.TryGetValue("RETURN_STATUS" , out status))
                {
                    fres.status = int.Parse(status);
                    if (status == "0")
                    {
                        fres.Result=fRet.Result;
                        fres.ObjValue = fres.Result;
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
                string message = "";
                // The server's status text is copied whether or not the step succeeded.
                mapResults.TryGetValue("RETURN_STATUSDESCR", out message);
                fres.Description = message;
            }
            else
            {
                fres.Description = fRet.Description;
                fres.Result = false;
            }
        }
    }
}
