/*
 * Sends an email through the server. The subject, recipients, optional client and footer flag go
 * in the URL, while the escaped message body is passed separately as the msgBody parameter. Reply
 * handling is delegated to the base class, and ObjValue is forced to true afterwards.
 */
using System.Linq;
using System.Text;
using System.Windows;
using TALRORO.APILibrary;
using TALRORO.WindowsPhoneDataEntities.MOD;
using System.Windows.Resources;
using TALRORO.Common.Util;
using TALRORO.APILibrary.API;

namespace TALRORO.APILibrary.API
{
    public class APISendEmail : APIBase<bool>
    {
        private string mailTo;
        private string strsubject;
        private string strbody;
        private string clientType;
        private string removefooter;
        public APISendEmail(string mailto, string subject, string body, string client = "", string _removefooter="true")
        {
            this.mailTo = mailto;
            this.strsubject = subject;
            this.strbody = body;
            this.clientType = client;
            this.removefooter = _removefooter;
        }

        public override void SendRequestToServer()
        {
            string strUrl = GetBaseUrlWithSessionID("/api/msg/sendemail.aspx");

            StringBuilder sbBodyParts = new StringBuilder();
            // The body is escaped in slices of 2000 characters and the slices are joined. For 4500
            // characters, i is 2: slices 0–1999 and 2000–3999 are full, and the last one runs from
            // 4000 to the end. For exactly 4000 characters the last slice is empty.
            int bodyLen = 2000;
            if (strbody.Length > bodyLen)
            {

                int i = strbody.Length / bodyLen;

                for (int iPos = 0; iPos <= i; ++iPos)
                {
                    if (iPos < i)
                    {
                        sbBodyParts.Append(UriUtil.EscapeDataString(strbody.Substring(bodyLen * iPos, bodyLen)));
                    }
                    else
                    {
                        sbBodyParts.Append(UriUtil.EscapeDataString(strbody.Substring(bodyLen * iPos)));
                    }
                }
            }
            else
            {
                sbBodyParts.Append(UriUtil.EscapeDataString(strbody));
            }

            string bodyParameter = string.Format("msgBody={0}", sbBodyParts);


            if (!string.IsNullOrEmpty(clientType))
            {
                // Rewrites the field itself into a ready-made "&client=..." fragment; an empty
                // value leaves the field empty, so nothing is added to the URL.
                clientType = "&client=" + UriUtil.EscapeDataString(clientType);
            }

            // removefooter is inserted as given, without escaping.
            BeginSendRequest(strUrl + string.Format(
                   "&subject={0}&recipients={1}{2}&removefooter={3}"
                   , UriUtil.EscapeDataString(strsubject)
                   , UriUtil.EscapeDataString(mailTo)
                   , clientType
                   , removefooter
                   
                   ), bodyParameter, null, null, null);
        }
        protected override void EndRequestToServer(FuncResult<bool> fRet)
        {
            endRequestToServer(fRet, null);
        }

        protected override void GetValueFromServer(FuncResult<bool> fres)
        {
            base.GetValueFromServer(fres);
            // Runs after the base class fills fres, so ObjValue is true whatever the base set.
            fres.ObjValue = true;
        }

    }
}
