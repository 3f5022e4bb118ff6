/*
 * Uploads one or more files into a server folder and reports the new file ID. The first call to
 * SendRequestToServer builds the upload URL from the parent path, the overwrite flag, the first
 * file's offset and the compress and append options. It caches that URL and passes it, the whole
 * file list and the progress callback to BeginSendRequest. EndRequestToServer turns RETURN_STATUS
 * into a FuncResult<long> whose ObjValue is RETURN_FILEID on success and which carries a localized
 * message otherwise, and hands it to ActionCallback if one is set.
 */
using TALRORO.WindowsPhoneDataEntities.MOD;
using System;
using System.Collections.Generic;
using TALRORO.Common.Util;
namespace TALRORO.APILibrary.API
{
    /// <summary>
    /// API: upload file
    /// </summary>
    public class APIUpload : APIBase<long>
    {
        /// <summary>
        /// Upload the file to which folder
        /// </summary>
        protected string mParentPath;

        /// <summary>
        /// Update progress  method 
        /// </summary>
        protected Action<ProgressInfo> mFuncUpdateProgress;

        /// <summary>
        /// The list of file info
        /// </summary>
        protected List<UploadFileInfo> mFiles;

        /// <summary>
        /// Whether is over write file or not
        /// </summary>
        protected bool overwrite;

        /// <summary>
        /// Generate Upload API
        /// </summary>
        /// <param name="parentpath">父文件的路径</param>
        /// <param name="files">需要上传的文件</param>
        /// <param name="funcProgress">更新进度方法</param>
        public APIUpload(string parentpath, List<UploadFileInfo> files, Action<ProgressInfo> funcProgress, bool isOverwrite)
        {
            // Stores a reference to the list, so changes a caller makes to it before sending are
            // seen by the request.
            mParentPath = parentpath;
            mFiles = files;
            mFuncUpdateProgress = funcProgress;
            overwrite = isOverwrite;
        }

        /// <summary>
        /// Read only while building the URL, so it must be set before the first
        /// SendRequestToServer; once the URL is cached, a later change has no effect.
        /// </summary>
        public bool append = false;

        /// <summary>
        /// Null until the first send or a call to SetUploadAPIURL. Once set, it is used as the
        /// complete URL, and the path, offset and flag parameters are not rebuilt.
        /// </summary>
        private string _apiURL = null;
        public void SetUploadAPIURL(string url)
        {
            // Passing null or an empty string makes the next send build the URL again.
            _apiURL = url;
        }

        public override void SendRequestToServer()
        {
            // Only the first file's offset and compression flag shape the URL; an empty list makes
            // this index throw ArgumentOutOfRangeException.
            UploadFileInfo firstFile = mFiles[0];

            if (string.IsNullOrEmpty(_apiURL))
            {

                // overwrite.ToString().ToLower() yields "true" or "false", and the offset is
                // written as its plain number.
                var url = APIURLsPool.API_Upload + "?folderpath=" + System.Uri.EscapeDataString(mParentPath) + "&overwrite=" 
                    + overwrite.ToString().ToLower() + "&offset=" + firstFile.Offset + "&AutoCreateParentFolder=true";
                if (firstFile.FileContentCompressed)
                {
                    url += "&compress=true";
                }

                if (append)
                {
                    url += "&append=true";
                }

                // Cached here, so a repeated send reuses this exact URL.
                string strUrl = GetBaseUrlWithSessionID(url) + "";

                _apiURL = strUrl;
            }

            BeginSendRequest(_apiURL, "", mFiles, null, mFuncUpdateProgress);
        }

        protected override void EndRequestToServer(FuncResult<bool> fRet)
        {
            FuncResult<long> fres = new FuncResult<long>();
            if (fRet.Result)
            {
                string strStatus = "";
                if (mapResults.TryGetValue("RETURN_STATUS", out strStatus))
                {
                    fres.status = Int32.Parse(strStatus);
                    fRet.status = Int32.Parse(strStatus);
                    // Status 24 is handled the same as 0, including reading RETURN_FILEID.
                    if (strStatus == "0" || strStatus == "24")
                    {
                        //Success
                        fres.ObjValue = StringUtil.StrToLong(mapResults["RETURN_FILEID"], 0);
                        fres.Description = DictUtil.GetResource("API.Successful");
                        fres.Result = true;
                    }
                    else
                    {
                        fres.Result = false;
                        if (strStatus == "1")
                        {
                            fres.Description = DictUtil.GetResource("API.NotLogOn");
                        }
                        else if (strStatus == "2")
                        {
                            fres.Description = DictUtil.GetResource("API.Upload_InputError");
                        }
                        else if (strStatus == "4")
                        {
                            fres.Description = DictUtil.GetResource("API.Upload_FileIssue");
                        }
                        else if (strStatus == "5")
                        {
                            fres.Description = DictUtil.GetResource("API.Upload_ImgTooBig");
                        }
                        else if (strStatus == "7")
                        {
                            //Upload file out of share space
                            if (mParentPath.StartsWith("\\\\"))
                            {
                                fres.Description = DictUtil.GetResource("API.ShareNoSpace");
                            }
                            else
                            {
                                fres.Description = DictUtil.GetResource("API.NoSpace");
                            }
                        }
                        else if (strStatus == "8")
                        {
                            fres.Description = DictUtil.GetResource("API.EditFile_Duplicate");
                        }
                        else if (strStatus == "9")
                        {
                            fres.Description = DictUtil.GetResource("API.Upload_FileModify");
                        }
                        else if (strStatus == "10")
                        {
                            fres.Description = DictUtil.GetResource("API.Permission");
                        }
                        else if (strStatus == "13")
                        {
                            fres.Description = DictUtil.GetResource("API.Upload_NoPath");
                        }
                        else if (strStatus == "21")
                        {
                            // Unlike the other codes, this message is a literal English string,
                            // not a resource lookup.
                            fres.Description = "The .part file has been deleted";
                        }
                        else
                        {
                            fres.Description = DictUtil.GetResource("API.Error");
                        }
                    }
                }
                else if (mapResults.TryGetValue("RETURN_STATUSDESCR", out strStatus))
                {
                    fres.Result = false;
                    fres.Description = DictUtil.GetResource("API.ServerUnknowError");
                }
            }
            else
            {
                fres.Result = false;
                // Keeps fRet's status and description, falling back to a network-error message
                // when the description is null or empty.
                fres.status = fRet.status;
                fres.Description = fRet.Description;
                if (string.IsNullOrEmpty(fres.Description))
                {
                    fres.Description = DictUtil.GetResource("API.Network.Error");
                }
            }


            if (ActionCallback != null)
            {
                ActionCallback(fres);
            }
        }
    }
}
