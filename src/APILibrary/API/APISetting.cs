/*
 * Requests software settings from the server and reports whether third-party single sign-on is
 * enabled. Here EndRequestToServer builds the result itself. On success it fills a Settings object
 * from mapResults, and on failure it sets a network-error description. In both cases it passes the
 * result to ActionCallback if one is set.
 */
using TALRORO.Common.Util;
using TALRORO.WindowsPhoneDataEntities.MOD;

namespace TALRORO.APILibrary.API
{
    /// <summary>
    /// 获取软件的设置信息
    /// </summary>
    public class APISetting : APIBase<Settings>
    {
        public APISetting()
            : base()
        {
        }

        public override void SendRequestToServer()
        {
            //给服务器发送请求
            string serverUrl = GetBaseUrl(APIURLsPool.API_UpdateSoftWare, true);

            BeginSendRequest(serverUrl);
        }

        protected override void EndRequestToServer(FuncResult<bool> fRet)
        {
            FuncResult<Settings> fResult = new FuncResult<Settings>();

            if (fRet.Result)
            {
                fResult.Result = true;

                Settings st = new Settings();

                // A missing RETURN_ENABLETHIRDSSO key leaves ENABLETHIRDSSO unassigned instead of
                // failing the call.
                if (mapResults.ContainsKey("RETURN_ENABLETHIRDSSO"))
                {
                    string strEnable3rdSSO = mapResults["RETURN_ENABLETHIRDSSO"];
                    st.ENABLETHIRDSSO = StringUtil.StrToBool(strEnable3rdSSO, false);
                }

                fResult.ObjValue = st;
            }
            else
            {
                fResult.Description = DictUtil.GetResource("API.Network.Error");
            }

            if (ActionCallback != null)
            {
                ActionCallback(fResult);
            }
        }
    }
}
