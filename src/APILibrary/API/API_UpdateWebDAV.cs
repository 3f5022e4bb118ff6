/*
 * Asks the server for the newest DMT_WIN32 build and its download address. The version given to
 * the constructor is added to the update URL as a query parameter. When the reply arrives,
 * EndRequestToServer reads the version under DMT_WIN32 and the address under a key made from
 * DMT_WIN32 plus that version. It then hands either a WebDAVUpdateModel or an error description to
 * ActionCallback, if one is set.
 */
using TALRORO.APILibrary.MOD;
using TALRORO.Common.Util;
using TALRORO.WindowsPhoneDataEntities.MOD;
using System;

namespace TALRORO.APILibrary.API
{
    /// <summary>
    /// 获取软件的更新版本信息
    /// </summary>
    public class API_UpdateWebDAV : APIBase<WebDAVUpdateModel>
    {
        private string _version;
        public API_UpdateWebDAV(string version)
            : base()
        {
            _version = version;
        }

        public override void SendRequestToServer()
        {
            //给服务器发送请求
            string serverUrl = GetBaseUrl(APIURLsPool.API_UpdateSoftWare, true) + "&version=" + _version;

            BeginSendRequest(serverUrl);
        }

        protected override void EndRequestToServer(FuncResult<bool> fRet)
        {
            FuncResult<WebDAVUpdateModel> fResult = new FuncResult<WebDAVUpdateModel>();

            if (fRet.Result)
            {
                string strVersion = "";

                // There are three outcomes. A present, non-empty version gives a model; a present
                // but empty one gives a network-error description; an absent key gives a
                // server-unknown-error description.
                if (mapResults.TryGetValue("DMT_WIN32", out strVersion))
                {
                    if (String.IsNullOrEmpty(strVersion))
                    {
                        fResult.Result = false;
                        fResult.Description = DictUtil.GetResource("API.Network.Error");
                    }
                    else
                    {
                        fResult.Result = true;
                        //在结果中获取版本号及下载地址

                        string url = mapResults["DMT_WIN32" + strVersion];

                        WebDAVUpdateModel versionMod = new WebDAVUpdateModel()
                        {
                            Version = strVersion,
                            DownloadUrl = url,
                        };
                        fResult.ObjValue = versionMod;
                    }
                }
                else
                {
                    fRet.Result = false;
                    fResult.Description = DictUtil.GetResource("API.ServerUnknowError");
                }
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
