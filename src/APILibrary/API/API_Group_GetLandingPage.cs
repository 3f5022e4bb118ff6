/*
 * Asks the server where a group user should land after logging on and returns that address as a
 * string. A reply without RETURN_LANDINGPAGE is not treated as an error here.
 */
using TALRORO.Common.Util;
using TALRORO.WindowsPhoneDataEntities.MOD;

namespace TALRORO.APILibrary.API
{
    public class API_Group_GetLandingPage : APIBase<string>
    {

        public override void SendRequestToServer()
        {
            string url = GetBaseUrlWithSessionID(APIURLsPool.API_GetLandingPageUrl);
            BeginSendRequest(url);
        }

        protected override void EndRequestToServer(FuncResult<bool> fRet)
        {
            endRequestToServer(fRet);
        }

        protected override void GetValueFromServer(FuncResult<string> fres)
        {
            base.GetValueFromServer(fres);
            string landingPage = "";
            mapResults.TryGetValue("RETURN_LANDINGPAGE", out landingPage);
            fres.ObjValue = landingPage;
        }
    }
}
