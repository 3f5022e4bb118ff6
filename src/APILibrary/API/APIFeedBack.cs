/*
 * Submits a feedback message made of a subject, a body and a recipient list, and reports a bool
 * outcome with a localized description to the callback. SendRequestToServer escapes the three
 * fields and appends them to the session URL. EndRequestToServer maps the reply's RETURN_STATUS
 * code to success or to one of several localized error texts.
 */
namespace TALRORO.APILibrary.API
{
    using TALRORO.Common;
    using TALRORO.Common.Util;
    using TALRORO.WindowsPhoneDataEntities.MOD;
    using System;

    public class APIFeedBack : APIBase<bool>
    {
        private string Subjecttxt;

        private string Msgbodytxt;

        private string Recipients;

        /// <summary>
        /// When the caller omits recipients, the request goes to the default recipient string.
        /// </summary>
        public APIFeedBack(string subjecttext, string msgbodytxt, string recipients = "support@feedback.example")
        {
            this.Subjecttxt = subjecttext;
            this.Msgbodytxt = msgbodytxt;
            this.Recipients = recipients;
        }

        public override void SendRequestToServer()
        {
            string url = base.GetBaseUrlWithSessionID(APIURLsPool.API_FeedBack, false, "");
            // Each field is escaped with Uri.EscapeDataString, so a null subject, body or
            // recipients throws before anything is sent.
            string query = string.Format("Subject={0}&Recipients={1}&Msgbody={2}", Uri.EscapeDataString(this.Subjecttxt), Uri.EscapeDataString(this.Recipients), Uri.EscapeDataString(this.Msgbodytxt));
            // The whole request travels in the URL: the query is joined with "&" and the separate
            // query argument is left empty.
            base.BeginSendRequest(url + "&" + query, "", null, null, null, "");
        }

        protected override void EndRequestToServer(TALRORO.WindowsPhoneDataEntities.MOD.FuncResult<bool> fRet)
        {
            FuncResult<bool> result = new FuncResult<bool>();
            if (fRet.Result)
            {
                string statusText = "";
                if (this.mapResults.TryGetValue("RETURN_STATUS", out statusText))
                {
                    // int.Parse throws if the status text is not numeric.
                    result.status = int.Parse(statusText);
                    fRet.status = int.Parse(statusText);
                    if (statusText != "0")
                    {
                        result.Result = false;
                        // Code 1 means not logged on, 60 is an unknown error and 61 means the
                        // operation failed. Any other non-zero code gets the generic error text.
                        if (statusText == "1")
                        {
                            result.Description = DictUtil.GetResource("API.NotLogOn");
                        }
                        else if (statusText == "60")
                        {
                            result.Description = DictUtil.GetResource("API.UnknowError");
                        }
                        else if (statusText == "61")
                        {
                            result.Description = DictUtil.GetResource("API.OperationFailed");
                        }
                        else
                        {
                            result.Description = DictUtil.GetResource("API.Error");
                        }
                    }
                    else
                    {
                        // Status "0" is the only success case and carries a localized success
                        // message.
                        result.Result = true;
                        result.Description = DictUtil.GetResource("API.Successful");
                    }
                }
                else
                {
                    result.Result = false;
                    result.Description = DictUtil.GetResource("API.Error");
                }
            }
            else
            {
                result.Description = fRet.Description;
                result.Result = false;
            }
            // The delegate is copied into a local before the null check, so the same reference is
            // both tested and invoked.
            Action<FuncResult<bool>> actionCallback = this.ActionCallback;
            if (actionCallback != null)
            {
                actionCallback(result);
            }
        }
    }
}
