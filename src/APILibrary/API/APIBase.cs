/*
 * Sends HTTP requests to the app's server and parses its replies for typed API calls, which get
 * their result through a callback. BeginSendRequestSync builds the request, uploads form data or
 * multipart files with WriteRequestStream, and reads the reply with ReadResponseStream. The reply
 * is either parsed from <P>key=value</P> blocks into mapResults or streamed into an output file.
 * EndRequest then logs in again and repeats the call when the server returns status "1", or passes
 * control to the subclass's EndRequestToServer. Each instance keeps one request's state in fields,
 * so these methods share it and must run in that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Util = TALRORO.Common.Util;

using System.Text;
using System.IO;
using System.Net;
using System.Threading;
using System.Security.Cryptography;
using System.Linq;

using TALRORO.Common.Util;
using TALRORO.Common;
using DG = TALRORO.WindowsPhoneDataEntities.MOD;
using TALRORO.WindowsPhoneDataEntities.MOD;

namespace TALRORO.APILibrary.API
{
    using MOD = TALRORO.WindowsPhoneDataEntities.MOD;

    /// <summary>
    /// Base for one API call whose typed result T reaches callers through ActionCallback.
    /// Subclasses build the URL in SendRequestToServer, call BeginSendRequest or
    /// BeginSendRequestSync, and read mapResults in their overrides.
    /// </summary>
    public abstract class APIBase<T>
    {
        /// <summary>
        /// Says whether the current downloaded chunk goes to the output file or was taken as a
        /// parameter reply.
        /// </summary>
        private enum ServersResponseType
        {
            ServersResponseNotDownload = 0,
            ServersResponseDownload = 1,
        }

        /// <summary>
        /// Bytes the reply parser matches: '&lt;', '&gt;', '/', '=' and both cases of 'p'. The
        /// parser looks for &lt;P&gt;key=value&lt;/P&gt;.
        /// </summary>
        private static byte tag_s = Convert.ToByte('<');
        private static byte tag_e = Convert.ToByte('>');
        private static byte tag_e2 = Convert.ToByte('/');
        private static byte tag_m = Convert.ToByte('=');
        private static byte tag_p = Convert.ToByte('p');
        private static byte tag_P = Convert.ToByte('P');

        /// <summary>
        /// States of the byte parser in ReadResponseStream: looking for an opening tag, collecting
        /// a key up to '=', or collecting a value up to the closing tag.
        /// </summary>
        private enum ReadState
        {
            ReadingStart = 0,
            ReadingKey = 1,
            ReadingValue = 2,
        }

        /// <summary>
        /// Parsed reply parameters. putKeyValue stores a repeated key under numbered names, so this
        /// map can hold more entries than distinct keys.
        /// </summary>
        protected IDictionary<string, string> mapResults = new Dictionary<string, string>();

        /// <summary>
        /// Files to upload, the stream that receives a download, and the progress callback.
        /// BeginSendRequestSync sets all three for each request.
        /// </summary>
        private List<MOD.UploadFileInfo> files;
        private Stream outputFileStream;
        private Action<MOD.ProgressInfo> funcProgress;

        /// <summary>
        /// Form body for a plain POST. When it is non-empty, WriteRequestStream sends it instead of
        /// the multipart upload.
        /// </summary>
        String postData = "";

        /// <summary>
        /// Multipart boundary. It goes into the Content-Type header, and every part header and the
        /// closing tail are built from it.
        /// </summary>
        String tag = "gL6Ij5KM7gL6gL6ae0Ef1cH2Ij5KM7";

        /// <summary>
        /// Multipart line pieces: the "--" placed before the boundary and the CRLF line break.
        /// </summary>
        String twoHyphens = "--";
        String lineEnd = "\r\n";

        /// <summary>
        /// Shared I/O buffer and the byte count of the last read. The upload loop and the response
        /// reader both reuse them.
        /// </summary>
        byte[] data;
        int len;

        /// <summary>
        /// Progress counters reported through funcProgress. The upload sets totalSize to the sum of
        /// file sizes, and ReadResponseStream sets doneSize back to zero.
        /// </summary>
        long totalSize;
        long doneSize;

        /// <summary>
        /// Session id used in URLs. It comes from the call's own user when that user has a
        /// non-empty id, and from the global session otherwise.
        /// </summary>
        protected String SesID
        {
            get
            {
                if (currentUser != null && !string.IsNullOrEmpty(currentUser.SesID))
                {
                    return currentUser.SesID;
                }
                return WellaNoSystem.Instance.SessionID;
            }

            set
            {
                // The setter writes to the same owner the getter prefers. When currentUser is set,
                // the global session is left unchanged.
                if (currentUser != null)
                {
                    currentUser.SesID = value;
                }
                else
                {
                    WellaNoSystem.Instance.SessionID = value;
                }
            }
        }

        /// <summary>
        /// 上下文当前用户
        /// </summary>
        public TALRORO.WindowsPhoneDataEntities.MOD.Customers CurrentUser { get { return currentUser; } set { currentUser = value; } }

        /// <summary>
        /// Backing field for CurrentUser. EndRequest also uses it to find the credentials for an
        /// automatic re-logon.
        /// </summary>
        public MOD.Customers currentUser;
        /// <summary>
        /// Receives the final typed result. endRequestToServer calls it once per finished request,
        /// if it is set.
        /// </summary>
        public System.Action<FuncResult<T>> ActionCallback { get; set; }

        /// <summary>
        /// Checked after each non-empty read of the reply. A cancelled token makes
        /// ReadResponseStream throw OperationCanceledException.
        /// </summary>
        public CancellationToken ReqCancellation;

        public APIBase()
        {
        }

        /// <summary>
        /// Subclasses build and start their request here. EndRequest calls it again after a
        /// successful re-logon, so it must be safe to call a second time.
        /// </summary>
        public abstract void SendRequestToServer();
        /// <summary>
        /// Subclasses turn the transport result into their typed result here, usually through
        /// endRequestToServer.
        /// </summary>
        protected abstract void EndRequestToServer(FuncResult<bool> fRet);

        /// <summary>
        /// Stores a parsed pair and keeps repeated keys. For example, the first "ID" goes under
        /// "ID", the second under "ID_1" with "ID_NUM"="1", and the third under "ID_2" with
        /// "ID_NUM"="2".
        /// </summary>
        private void putKeyValue(string key, string value)
        {
            if (mapResults.ContainsKey(key))
            {
                string numKey = key + "_NUM";
                int index = 1;
                if (mapResults.ContainsKey(numKey))
                {
                    // An unreadable count falls back to 0, so the next copy gets suffix 1.
                    index = TALRORO.Common.Util.StringUtil.StrToInt(mapResults[numKey], 0) + 1;
                }

                string keyNew = key + "_" + index.ToString();
                mapResults[keyNew] = value;
                mapResults[numKey] = index.ToString();
            }
            else
            {
                mapResults[key] = value;
            }
        }

        /// <summary>
        /// Builds a full API URL without the session id.
        /// </summary>
        public string GetBaseUrl(string appURL, bool isSecurity)
        {
            return GetAPIURL(appURL, isSecurity, false);
        }

        /// <summary>
        /// Joins UrlBase, appURL and a separator, then adds sesID (if asked), srcID, referalID and
        /// a local time stamp in yyyyMMddHHmmss form. isSecurity does not change the result.
        /// </summary>
        private string GetAPIURL(string appURL, bool isSecurity, bool withSessID)
        {
            char ch = '?';
            // The separator is '&' only when a '?' appears after the first character. Thus
            // "list.aspx?a=1" gets "&", while "list.aspx" and an appURL that starts with '?' get
            // "?".
            if (appURL.IndexOf("?") > 0)
            {
                ch = '&';
            }

            string url = string.Concat(WellaNoSystem.Instance.UrlBase, appURL, ch);
            if (withSessID)
            {
                url += "sesID=" + SesID + "&";
            }

            // The time stamp is escaped and comes last, so the URL never ends with '&'.
            url += "srcID=" + WellaNoSystem.Instance.SrcID +
                "&referalID=" + WellaNoSystem.Instance.RefID +
                "&time=" + Util.UriUtil.EscapeDataString(DateTime.Now.ToString("yyyyMMddHHmmss"));

            return url;
        }

        /// <summary>
        /// Same URL with sesID added. appendix is joined directly after the time value, so it must
        /// bring its own leading '&amp;'.
        /// </summary>
        public string GetBaseUrlWithSessionID(string appURL, bool isSecurity = false, string appendix = "")
        {
            return GetAPIURL(appURL, isSecurity, true) + appendix;
        }

        /// <summary>
        /// URL of the request in progress. EndRequest reads it to avoid re-logon loops on the logon
        /// call, and the download log prints it.
        /// </summary>
        String requestUrl = string.Empty;

        /// <summary>
        /// Shorter URL form: base, appURL, separator and at most sesID, with no srcID, referalID or
        /// time. Without the session id, the URL ends in '?' or '&amp;'.
        /// </summary>
        private string GetPubAPIURL(string appURL, bool isSecurity, bool withSessID)
        {
            char ch = '?';
            if (appURL.IndexOf("?") > 0)
            {
                ch = '&';
            }

            string url = string.Concat(WellaNoSystem.Instance.UrlBase, appURL, ch);
            if (withSessID)
            {
                url += "sesID=" + SesID;
            }

            return url;
        }

        /// <summary>
        /// appendix follows the session value with no separator, so it needs its own leading
        /// '&amp;'.
        /// </summary>
        public string GetUrlWithSessionID(string appURL, bool isSecurity, string appendix = "")
        {
            return GetPubAPIURL(appURL, isSecurity, true) + appendix;
        }

        /// <summary>
        /// Runs after each request. A RETURN_STATUS of "1" on any URL other than the logon API
        /// starts a silent logon with the stored credentials. If that logon succeeds, the original
        /// call is repeated, and its callback gets the result of the second attempt.
        /// </summary>
        private void EndRequest(FuncResult<bool> fRet)
        {
            bool fAnoLog = false;
            // The logon URL is excluded, because a logon that answers "1" would otherwise start
            // another logon.
            if (mapResults.ContainsKey("RETURN_STATUS") && ((mapResults["RETURN_STATUS"]) == "1")
                && !requestUrl.Contains(APIURLsPool.API_Logon))
            {
                string username = null;
                string pwd = null;

                // The call's own user comes first and the global customer is the fallback. With no
                // user name or password, the failed result goes straight on.
                if (this.currentUser != null)
                {
                    username = currentUser.Username;
                    pwd = currentUser.Password;
                }
                else if (WellaNoSystem.Instance.Customer != null)
                {
                    username = WellaNoSystem.Instance.Customer.Username;
                    pwd = WellaNoSystem.Instance.Customer.Password;
                }

                if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(pwd))
                {
                    this.EndRequestToServer(fRet);
                    return;
                }

                // The logon shares the call's user object, so a new session id stored through
                // SesID reaches the retried request.
                APILogon api = new APILogon(username, pwd, fAnoLog, true);
                api.CurrentUser = currentUser;


                api.ActionCallback = (fRes) =>
                {
                    if (fRes.Result)
                    {
                        // Old reply values are cleared first, because putKeyValue would otherwise
                        // number the new values as duplicates, for example RETURN_STATUS_1.
                        this.mapResults.Clear();
                        this.SendRequestToServer();
                    }
                    else
                    {
                        this.EndRequestToServer(fRet);
                    }
                };

                // EndRequest returns without calling EndRequestToServer here. The logon callback
                // later calls either SendRequestToServer or EndRequestToServer.
                api.SendRequestToServer();

                return;
            }

            this.EndRequestToServer(fRet);
        }

        /// <summary>
        /// WriteRequest 写请求流
        /// 并且补充相关的请求头默认参数
        /// </summary>
        /// <param name="httpRequest"></param>
        private void WriteRequestStream(HttpWebRequest httpRequest)
        {
            // Writes the request body: UTF-8 postData when present, otherwise a multipart upload
            // of every file in files. The request stream is always closed in the finally block,
            // even when writing throws.
            Stream requestStream = null;
            try
            {
                //post文本
                if (!String.IsNullOrEmpty(postData))
                {

                    // ContentLength is not set here, so the request handles the length of the form
                    // body itself.
                    requestStream = httpRequest.GetRequestStream();
                    data = System.Text.Encoding.UTF8.GetBytes(postData);
                    requestStream.Write(data, 0, data.Length);
                    requestStream.Flush();
                }
                //上传文件
                else
                {
                    #region 组装表头

                    // The multipart body is built in three parts: text fields describing each
                    // file, a header per file with its raw bytes, and a closing tail. Their byte
                    // lengths are added up before sending, because ContentLength must be set
                    // before the request stream is opened.
                    StringBuilder sbParams = new StringBuilder();

                    // Adds one text form field: boundary line, Content-Disposition with the name,
                    // a blank line, the value and CRLF.
                    Action<string, string> putParam = (key, value) =>
                    {
                        sbParams.Append(twoHyphens + tag + lineEnd);
                        sbParams.Append("Content-Disposition: form-data; name=\"" + key + "\"" + lineEnd + lineEnd);
                        sbParams.Append(value);
                        sbParams.Append(lineEnd);
                    };

                    // Field names carry the file's position. Two files give fileName0, fileName1,
                    // magicCode0, magicCode1 and so on, plus numFiles=2.
                    putParam("numFiles", files.Count.ToString());

                    int idx = 0;
                    totalSize = 0;
                    foreach (MOD.UploadFileInfo fInfo in files)
                    {
                        putParam("fileName" + idx, fInfo.FileName ?? "");
                        putParam("magicCode" + idx, fInfo.MagicCode ?? "");
                        putParam("fileDescr" + idx, fInfo.FileDescription);
                        putParam("fileCaption" + idx, fInfo.FileCaption);
                        putParam("createTime" + idx, fInfo.CreateTime.DateToUTCStringFull());
                        putParam("modifyTime" + idx, fInfo.ModifyTime.DateToUTCStringFull());
                        // A size of zero or less is replaced by the stream length and written back
                        // to the file info. The upload then reports a size and counts it in
                        // totalSize.
                        if (fInfo.Filesize <= 0)
                        {
                            fInfo.Filesize = fInfo.FileStreamReader.Length;
                        }
                        putParam("fileSize" + idx, fInfo.Filesize.ToString() ?? "");

                        // previousModifyTime is sent only when it was set, that is, when it
                        // differs from DateTime.MinValue.
                        if (fInfo.PreviousModifyTime != DateTime.MinValue)
                        {
                            putParam("previousModifyTime" + idx, fInfo.PreviousModifyTime.DateToUTCStringFull());
                        }
                        idx++;

                        totalSize += fInfo.Filesize;
                    }

                    byte[] paraBytes = System.Text.Encoding.UTF8.GetBytes(sbParams.ToString());

                    // Closing delimiter "--boundary--". Its leading CRLF ends the last file's
                    // bytes.
                    String tail = "\r\n" + twoHyphens + tag + twoHyphens + "\r\n";
                    byte[] tailBytes = System.Text.Encoding.UTF8.GetBytes(tail);

                    // The builder is emptied and reused. Here it only measures the per-file
                    // headers, and the same text is rebuilt for each file while sending.
                    sbParams.Remove(0, sbParams.Length);

                    long totalFileSize = 0;

                    // This loop and the sending loop below must produce identical header text, or
                    // the declared length will not match the bytes written.
                    foreach (MOD.UploadFileInfo fInfo in files)
                    {
                        String fileName = fInfo.FileName;
                        sbParams.Append(twoHyphens + tag + lineEnd);
                        sbParams.Append("Content-Disposition: form-data; name=\"Filedata\"; filename=\"" + fileName + "\"" + lineEnd);
                        sbParams.Append("Content-Type: application/octet-stream" + lineEnd + lineEnd);
                        totalFileSize += fInfo.FileStreamReader.Length;
                    }

                    byte[] fileHeader = System.Text.Encoding.UTF8.GetBytes(sbParams.ToString());

                    // Declared length = field bytes + all file headers + tail + sum of stream
                    // lengths. For example, 300 + 2×150 + 40 + 1,000,000 gives 1,000,640 bytes.
                    long contentLength = paraBytes.Length + fileHeader.Length + tailBytes.Length + totalFileSize;
                    httpRequest.ContentLength = contentLength;

                    #endregion

                    // Write order: fields, then for each file its header and content, then the
                    // tail.
                    requestStream = httpRequest.GetRequestStream();

                    requestStream.Write(paraBytes, 0, paraBytes.Length);
                    requestStream.Flush();

                    foreach (MOD.UploadFileInfo fInfo in files)
                    {
                        try
                        {
                            String fileName = fInfo.FileName;

                            sbParams.Remove(0, sbParams.Length);
                            sbParams.Append(twoHyphens + tag + lineEnd);
                            sbParams.Append("Content-Disposition: form-data; name=\"Filedata\"; filename=\"" + fileName + "\"" + lineEnd);
                            sbParams.Append("Content-Type: application/octet-stream" + lineEnd + lineEnd);

                            data = System.Text.Encoding.UTF8.GetBytes(sbParams.ToString());
                            requestStream.Write(data, 0, data.Length);
                            requestStream.Flush();

                            // 这里要注意，不能把全部文件读到内存里面来，否则传大文件时，手机会挂的
                            data = new byte[128 * 1024];

                            // Files are copied in 128 KB chunks, and the global IsStopUpload flag
                            // can end a copy early.
                            while ((len = fInfo.FileStreamReader.Read(data, 0, data.Length)) > 0 && (!Common.WellaNoSystem.Instance.IsStopUpload))
                            {
                                requestStream.Write(data, 0, len);
                                requestStream.Flush();
                                // doneSize grows by each chunk and is reported with totalSize, so
                                // the progress shown covers all files together.
                                this.doneSize += len;
                                if (funcProgress != null)
                                {
                                    MOD.ProgressInfo pInfo = new MOD.ProgressInfo()
                                    {
                                        TotalSize = totalSize,
                                        DoneSize = doneSize,
                                        CurrObjName = fInfo.FileName,
                                        DoneThisTime = len,
                                    };
                                    funcProgress(pInfo);
                                }
                            }
                        }
                        catch (Exception exp)
                        {
                            // The error is logged and rethrown, so BeginSendRequestSync turns it
                            // into a failed result.
                            LogUtil.LogError(exp);
                            throw;
                        }
                    }

                    requestStream.Write(tailBytes, 0, tailBytes.Length);
                    requestStream.Flush();
                }
            }
            finally
            {
                // The stream is closed here even after an error, so the request can be completed
                // or aborted.
                if (requestStream != null)
                {
                    requestStream.Close();
                    requestStream.Dispose();
                    requestStream = null;
                }
            }
        }

        /// <summary>
        /// Reads the reply to its end, or until shutdown or a stop-download flag. Parser state
        /// lives outside the read loop, so a tag or value split across two reads is still put
        /// together correctly.
        /// </summary>
        protected void ReadResponseStream(Stream resStream, long totalSize)
        {
            // Start size of the read buffer. While downloading, newBufLen is chosen from the
            // measured speed.
            int bufLen = 128 * 1024;
            int newBufLen = bufLen;

            data = new byte[bufLen]; //128K
            this.doneSize = 0;
            long expectedProcessCount = 0;

            string tmpKey = "";
            string tmpVal = "";

            ReadState readState = ReadState.ReadingStart;
            // currTag holds the next byte the parser expects. Any other byte sets it back to '<',
            // so a partial match is dropped.
            byte currTag = APIBase<T>.tag_s;

            // Collects the bytes of the key or value being read. Its position marks the end of the
            // text, so its length is not used.
            MemoryStream tmpMS = new MemoryStream();
            byte[] tmpData = null;

            // Only the first chunk of a download is checked for a parameter reply. Once a chunk is
            // found to be file data, the check stops.
            bool canCheckReturnStatus = true;

            // Measures download speed against the reported content length, for the buffer sizing
            // below.
            MOD.SpeedCalculator speedChk = new MOD.SpeedCalculator(totalSize);

            while (!Common.WellaNoSystem.Instance.IsShuttingDown && !Common.WellaNoSystem.Instance.IsStopDownload)
            {
                // The buffer is reallocated whenever the chosen size differs from the start size
                // held in bufLen.
                if (bufLen != newBufLen)
                {
                    data = new byte[newBufLen];
                }

                len = resStream.Read(data, 0, data.Length);
                if (len <= 0)
                {
                    break;
                }

                // Cancellation is checked after a successful read, so data already read in this
                // pass is dropped.
                this.ReqCancellation.ThrowIfCancellationRequested();

                // Download mode: bytes go to outputFileStream, unless the first chunk shows that
                // the server answered with parameters instead.
                if (outputFileStream != null)
                {
                    APIBase<T>.ServersResponseType msgState = APIBase<T>.ServersResponseType.ServersResponseDownload;

                    if (canCheckReturnStatus)
                    {
                        // The first 10240 bytes of the buffer are decoded. A match for
                        // RETURN_STATUS after position 0 means the reply is a parameter block, so
                        // that chunk is parsed instead of saved.
                        string tmpStr = Encoding.UTF8.GetString(data, 0, 10240);
                        if (tmpStr.IndexOf("RETURN_STATUS") > 0)
                        {
                            expectedProcessCount += len;

                            for (int i = 0; i < len; i++)
                            {
                                //start reading keys
                                if (readState == ReadState.ReadingStart)
                                {
                                    // Opening tag: '<', then 'p' or 'P', then '>' right after.
                                    // When "<P>" is complete, key reading begins at the start of
                                    // tmpMS.
                                    if (currTag == APIBase<T>.tag_s && data[i] == APIBase<T>.tag_s) //<
                                    {
                                        currTag = APIBase<T>.tag_p;
                                    }
                                    else if (currTag == APIBase<T>.tag_p && (data[i] == APIBase<T>.tag_p || data[i] == APIBase<T>.tag_P)) //<P or <p
                                    {
                                        currTag = APIBase<T>.tag_e;
                                    }
                                    else if (currTag == APIBase<T>.tag_e && data[i] == APIBase<T>.tag_e) //<PARAM #
                                    {
                                        tmpMS.Seek(0, SeekOrigin.Begin);
                                        readState = ReadState.ReadingKey;
                                        currTag = APIBase<T>.tag_m;
                                    }
                                    else
                                    {
                                        currTag = APIBase<T>.tag_s;
                                    }
                                }
                                else if (readState == ReadState.ReadingKey) //读取 key
                                {
                                    // Every byte up to the first '=' belongs to the key. A key
                                    // therefore cannot contain '=', but a value can.
                                    if (currTag == APIBase<T>.tag_m && data[i] == APIBase<T>.tag_m) //XXX=
                                    {
                                        tmpData = new byte[tmpMS.Position];
                                        tmpMS.Seek(0, SeekOrigin.Begin);
                                        tmpMS.Read(tmpData, 0, tmpData.Length);
                                        tmpMS.Seek(0, SeekOrigin.Begin);

                                        tmpKey = System.Text.Encoding.UTF8.GetString(tmpData, 0, tmpData.Length);

                                        readState = ReadState.ReadingValue;
                                        currTag = APIBase<T>.tag_s;
                                    }
                                    else
                                    {
                                        tmpMS.WriteByte(data[i]);
                                    }
                                }
                                else if (readState == ReadState.ReadingValue) //读取 value
                                {
                                    // Closing tag: '<', '/', 'p' or 'P', then '>'. These bytes are
                                    // also written into tmpMS, so each value ends with "</P" or
                                    // "</p" when the tag closes.
                                    if (currTag == APIBase<T>.tag_s && data[i] == APIBase<T>.tag_s) // =<
                                    {
                                        currTag = APIBase<T>.tag_e2;
                                    }
                                    else if (currTag == APIBase<T>.tag_e2 && data[i] == APIBase<T>.tag_e2) //</
                                    {
                                        currTag = APIBase<T>.tag_p;
                                    }
                                    else if (currTag == APIBase<T>.tag_p && (data[i] == APIBase<T>.tag_p || data[i] == APIBase<T>.tag_P)) //</P or </p
                                    {
                                        currTag = APIBase<T>.tag_e;
                                    }
                                    else if (currTag == APIBase<T>.tag_e && data[i] == APIBase<T>.tag_e) //</PARAM>
                                    {
                                        // tmpMS holds the value plus the three closing-tag bytes,
                                        // which are cut off. For example, "OK</P" becomes "OK".
                                        // The key is trimmed, but the value keeps its spaces.
                                        tmpData = new byte[tmpMS.Position];
                                        tmpMS.Seek(0, SeekOrigin.Begin);
                                        tmpMS.Read(tmpData, 0, tmpData.Length);
                                        tmpMS.Seek(0, SeekOrigin.Begin);

                                        tmpVal = System.Text.Encoding.UTF8.GetString(tmpData, 0, tmpData.Length);
                                        if (tmpVal.Length >= 3)
                                        {
                                            tmpVal = tmpVal.Substring(0, tmpVal.Length - 3);
                                        }

                                        readState = ReadState.ReadingStart;
                                        currTag = APIBase<T>.tag_s;

                                        putKeyValue(tmpKey.Trim(), tmpVal);
                                    }
                                    else
                                    {
                                        currTag = APIBase<T>.tag_s;
                                    }

                                    // Every value byte is stored, including the tag bytes. After a
                                    // value ends, the final '>' lands at position 0 and is
                                    // overwritten when the next key begins.
                                    tmpMS.WriteByte(data[i]);
                                }
                            }

                            // Once the parameters are parsed, the output stream is disposed and
                            // this chunk is not written. The caller sees the server's status in
                            // mapResults instead of a file.
                            outputFileStream.Dispose();
                            msgState = APIBase<T>.ServersResponseType.ServersResponseNotDownload;
                        }
                        else
                        {
                            // The first chunk is file data, so later chunks are written without
                            // this check.
                            canCheckReturnStatus = false;
                        }
                    }

                    if (msgState == APIBase<T>.ServersResponseType.ServersResponseDownload)
                    {
                        outputFileStream.Write(data, 0, len);
                        outputFileStream.Flush();
                        this.doneSize += len;

                        if (funcProgress != null)
                        {
                            MOD.ProgressInfo pInfo = new MOD.ProgressInfo()
                            {
                                TotalSize = totalSize,
                                DoneSize = doneSize,
                                CurrObjName = "",
                                DoneThisTime = len,
                            };
                            funcProgress(pInfo);
                        }

                        // The chunk is counted, and the next buffer size is picked from the
                        // current speed.
                        speedChk.Increase(len);

                        newBufLen = 0;
                        double spd = speedChk.GetSpeedInDouble();
                        int spdInt = StringUtil.StrToInt(StringUtil.StrToLong(spd, 0), 0);

                        // The buffer size is one step above the first size that is larger than the
                        // speed. For example, a speed of 20000 is below 32768 at index 2, so 64 KB
                        // is used. A speed at or above 256 KB, including any value past the table,
                        // gets the largest size of 512 KB.
                        int[] bufLens = new int[] { 8 * 1024, 16 * 1024, 32 * 1024, 64 * 1024, 128 * 1024, 256 * 1024, 512 * 1024 };
                        for(int idx=0; idx<bufLens.Length; idx++)
                        {
                            if(spdInt < bufLens[idx])
                            {
                                int nextIdx = idx < (bufLens.Length - 1) ? (idx + 1) : (bufLens.Length - 1);
                                newBufLen = bufLens[nextIdx];
                                break;
                            }
                        }

                        if(newBufLen == 0)
                        {
                            newBufLen = bufLens[bufLens.Length - 1];
                        }

                        // The log line shows the new size when it differs from the start size in
                        // bufLen.
                        if (newBufLen != bufLen)
                        {
                            Util.LogUtil.LogInfo(string.Format("download file, newBufLen={0}, bufLen={1}, speed={2}, file={3}", newBufLen, bufLen, spd, requestUrl));
                        }
                    }
                }
                else
                {
                    // Normal API reply: every byte goes through the same <P>key=value</P> parser
                    // into mapResults.
                    expectedProcessCount += len;

                    for (int i = 0; i < len; i++)
                    {
                        //start reading keys
                        if (readState == ReadState.ReadingStart)
                        {
                            if (currTag == APIBase<T>.tag_s && data[i] == APIBase<T>.tag_s) //<
                            {
                                currTag = APIBase<T>.tag_p;
                            }
                            else if (currTag == APIBase<T>.tag_p && (data[i] == APIBase<T>.tag_p || data[i] == APIBase<T>.tag_P)) //<P or <p
                            {
                                currTag = APIBase<T>.tag_e;
                            }
                            else if (currTag == APIBase<T>.tag_e && data[i] == APIBase<T>.tag_e) //<PARAM #
                            {
                                tmpMS.Seek(0, SeekOrigin.Begin);
                                readState = ReadState.ReadingKey;
                                currTag = APIBase<T>.tag_m;
                            }
                            else
                            {
                                currTag = APIBase<T>.tag_s;
                            }
                        }
                        else if (readState == ReadState.ReadingKey) //读取 key
                        {
                            if (currTag == APIBase<T>.tag_m && data[i] == APIBase<T>.tag_m) //XXX=
                            {
                                tmpData = new byte[tmpMS.Position];
                                tmpMS.Seek(0, SeekOrigin.Begin);
                                tmpMS.Read(tmpData, 0, tmpData.Length);
                                tmpMS.Seek(0, SeekOrigin.Begin);

                                tmpKey = System.Text.Encoding.UTF8.GetString(tmpData, 0, tmpData.Length);

                                readState = ReadState.ReadingValue;
                                currTag = APIBase<T>.tag_s;
                            }
                            else
                            {
                                tmpMS.WriteByte(data[i]);
                            }
                        }
                        else if (readState == ReadState.ReadingValue) //读取 value
                        {
                            if (currTag == APIBase<T>.tag_s && data[i] == APIBase<T>.tag_s) // =<
                            {
                                currTag = APIBase<T>.tag_e2;
                            }
                            else if (currTag == APIBase<T>.tag_e2 && data[i] == APIBase<T>.tag_e2) //</
                            {
                                currTag = APIBase<T>.tag_p;
                            }
                            else if (currTag == APIBase<T>.tag_p && (data[i] == APIBase<T>.tag_p || data[i] == APIBase<T>.tag_P)) //</P or </p
                            {
                                currTag = APIBase<T>.tag_e;
                            }
                            else if (currTag == APIBase<T>.tag_e && data[i] == APIBase<T>.tag_e) //</PARAM>
                            {
                                tmpData = new byte[tmpMS.Position];
                                tmpMS.Seek(0, SeekOrigin.Begin);
                                tmpMS.Read(tmpData, 0, tmpData.Length);
                                tmpMS.Seek(0, SeekOrigin.Begin);

                                tmpVal = System.Text.Encoding.UTF8.GetString(tmpData, 0, tmpData.Length);
                                if (tmpVal.Length >= 3)
                                {
                                    tmpVal = tmpVal.Substring(0, tmpVal.Length - 3);
                                }

                                readState = ReadState.ReadingStart;
                                currTag = APIBase<T>.tag_s;

                                putKeyValue(tmpKey.Trim(), tmpVal);
                            }
                            else
                            {
                                currTag = APIBase<T>.tag_s;
                            }

                            // As in download mode, the value bytes keep the closing-tag bytes
                            // until the tag is complete.
                            tmpMS.WriteByte(data[i]);
                        }
                    }
                }
            }

            //clear stop command
            Common.WellaNoSystem.Instance.IsStopDownload = false;

            // The output stream is rewound so the caller can read the downloaded file from its
            // start. A stream disposed above reports CanSeek as false and is skipped.
            if (outputFileStream != null && outputFileStream.CanSeek)
            {
                outputFileStream.Seek(0, SeekOrigin.Begin);
            }

            if (tmpMS != null)
            {
                tmpMS.Dispose();
            }
        }

        /// <summary>
        /// Saves the HTTP Date header under RETURN_DATE with the other reply values.
        /// </summary>
        protected void GetResponseDate(string date)
        {
            putKeyValue("RETURN_DATE", date);
        }

        /// <summary>
        /// Default mapping for EndRequestToServer. A transport failure gives Result false with its
        /// description, or a localized network error text. On success, RETURN_STATUS "0" lets
        /// GetValueFromServer fill the result, and any other status, or none, gives Result false. A
        /// passed-in fres is replaced by a new object.
        /// </summary>
        protected void endRequestToServer(MOD.FuncResult<bool> fRet, MOD.FuncResult<T> fres = null)
        {
            fres = new MOD.FuncResult<T>();

            if (fRet.Result)
            {
                string status = "";
                if (mapResults.TryGetValue("RETURN_STATUS", out status))
                {
                    // int.Parse throws on a status that is not a number, so a reply such as
                    // RETURN_STATUS=abc ends here with an exception.
                    fres.status = int.Parse(status);

                    if (status == "0")
                    {
                        GetValueFromServer(fres);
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

                // When the subclass set no description, RETURN_STATUSDESCR is used, and
                // RETURN_DESCR when that key is missing.
                if (string.IsNullOrEmpty(fres.Description))
                {
                    string descr = "";
                    if(!mapResults.TryGetValue("RETURN_STATUSDESCR", out descr))
                    {
                        mapResults.TryGetValue("RETURN_DESCR", out descr);
                    }
                    fres.Description = descr;
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(fRet.Description))
                {
                    fres.Description = fRet.Description;
                }
                else
                {
                    fres.Description = DictUtil.GetResource("API.Network.Error");
                }

                fres.Result = false;
            }

            // The callback gets the result of every path, success or failure, if one is set.
            if (ActionCallback != null)
            {
                ActionCallback(fres);
            }
        }

        /// <summary>
        /// Subclasses read mapResults here to fill the typed result. The base version only marks
        /// success.
        /// </summary>
        protected virtual void GetValueFromServer(MOD.FuncResult<T> fres)
        {
            fres.Result = true;
        }

        /// <summary>
        /// Default for image results, which also only marks success.
        /// </summary>
        protected virtual void GetImageValueFromServer(MOD.FuncResult<T> fres)
        {
            fres.Result = true;
        }

        /// <summary>
        /// Runs BeginSendRequestSync on a thread-pool thread and returns null at once. The outcome
        /// arrives only through EndRequest and then ActionCallback.
        /// </summary>
        protected MOD.FuncResult<bool> BeginSendRequest(String url, String _postData = "", List<MOD.UploadFileInfo> _files = null, Stream _outputFileStream = null, Action<MOD.ProgressInfo> _funcProgress = null, String userAgent = "")
        {
            System.Threading.ThreadPool.QueueUserWorkItem((obj) => { BeginSendRequestSync(url, _postData, _files, _outputFileStream, _funcProgress, userAgent); });
            return null;
        }

        /// <summary>
        /// Runs one whole request on the calling thread. It sets up and sends the request, parses
        /// the reply, maps failures to status codes, logs them with any password hidden, and
        /// finally calls EndRequest, which may start a re-logon and a retry.
        /// </summary>
        protected MOD.FuncResult<bool> BeginSendRequestSync(String url, String _postData = "", List<MOD.UploadFileInfo> _files = null, Stream _outputFileStream = null, Action<MOD.ProgressInfo> _funcProgress = null, String userAgent = "")
        {
            // These fields are read later by WriteRequestStream, ReadResponseStream and
            // EndRequest, so one instance can run only one request at a time.
            this.files = _files;
            this.outputFileStream = _outputFileStream;
            this.funcProgress = _funcProgress;

            this.requestUrl = url;
            this.postData = _postData;

            MOD.FuncResult<bool> result = new MOD.FuncResult<bool>();


            // A failed connectivity check only sets a description and logs it. The request is
            // still tried, and a success later sets Result true.
            if (!Util.InternetUtil.IsWanAlive())
            {
                result.Description = DictUtil.GetResource("API.Network.Error");

                if (string.IsNullOrEmpty(result.Description) || result.Description == "(null)" || result.Description == "null")
                {
                    result.Description = "Local network is broken.";
                }

                LogUtil.LogError("InternetUtil.IsWanAlive() return false, but this maybe is not true.");
            }

            HttpWebRequest httpRequest = null;
            WebResponse webResponse = null;
            Stream resStream = null;

            try
            {
                int readTimeOut = 30 * 1000;
                // Reads and writes may each take 30 seconds. Uploads and downloads get an overall
                // timeout of one hour instead of 30 seconds.
                int timeOut = readTimeOut;

                if (files != null || outputFileStream != null)
                {
                    timeOut = 3600 * 1000;
                }

                // Builds a Uri from the URL, so a malformed URL throws here and becomes a status
                // -3 result.
                Uri u = new Uri(url);

                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
                try
                {
                    // A custom user agent is percent-escaped. If setting it throws, the error is
                    // logged and the request goes on.
                    if (string.IsNullOrEmpty(userAgent))
                    {
                        webRequest.UserAgent = APIConfig.UserAgent;
                    }
                    else
                    {
                        webRequest.UserAgent = EncodeHeaderValue(userAgent);
                    }
                }
                catch (Exception)
                {
                    LogUtil.LogError("webRequest.UserAgent=" + webRequest.UserAgent + ", encoded=" + EncodeHeaderValue(userAgent));
                }
                webRequest.ReadWriteTimeout = readTimeOut;
                webRequest.Timeout = timeOut;
                // Redirects are not followed, so a redirect reply is read as it is.
                webRequest.AllowAutoRedirect = false;
                httpRequest = webRequest;

                String osName = APIConfig.XOS;
                if (string.IsNullOrEmpty(osName))
                    osName = "Windows Mobile";

                // The OS and .NET version headers fall back to fixed text when the config value is
                // empty.
                AddHeader(httpRequest, "x-os", osName);

                String dotNetVer = APIConfig.XDotNetVersion;

                if (string.IsNullOrEmpty(APIConfig.XDotNetVersion))
                    dotNetVer = "Windows";
                AddHeader(httpRequest, "x-dotnetversion", dotNetVer);

                // Requests with form data or files use POST. Files decide the content type,
                // multipart with the boundary in tag, and everything else uses GET with no body.
                bool IsNeedToWrite = false;
                if (!String.IsNullOrEmpty(postData) || files != null)
                {
                    httpRequest.Method = "POST";

                    if (files != null)
                    {
                        httpRequest.ContentType = "multipart/form-data; boundary=" + tag;
                    }
                    else
                    {
                        httpRequest.ContentType = "application/x-www-form-urlencoded";
                    }

                    postData = this.postData;

                    IsNeedToWrite = true;
                }
                else
                {
                    httpRequest.Method = "GET";
                }

                if (IsNeedToWrite)
                    WriteRequestStream(httpRequest);

                // The response is read with the request's overall timeout. The time spent parsing
                // is measured, and anything over one second is logged with the query string
                // removed.
                webResponse = httpRequest.GetResponseWithTimeout(httpRequest.Timeout);
                resStream = webResponse.GetResponseStream();

                DateTime dtStart = DateTime.Now;
                ReadResponseStream(GetCustStream(resStream), webResponse.ContentLength);

                TimeSpan spanPerf = DateTime.Now.Subtract(dtStart);
                if (spanPerf.TotalSeconds > 1)
                {
                    LogUtil.LogPerf(string.Format("API ReadResponseStream; URL={0}; cost={1}ms", url.Split('?')[0], spanPerf.TotalMilliseconds));
                }

                try
                {
                    // A missing or unreadable Date header is ignored.
                    string dateStr = webResponse.Headers["Date"];
                    if (!string.IsNullOrEmpty(dateStr))
                    {
                        GetResponseDate(dateStr);
                    }
                }
                catch
                {

                }

                // Result becomes true only after the whole reply was read. Status is set only in
                // the catch blocks below.
                result.Result = true;
            }
            catch (IOException ioe)
            {
                // Failure codes: -1 for I/O errors, -2 for timeouts, and -3 for web and all other
                // errors. Web and other errors also add the stack trace to the description.
                result.status = -1;
                result.Result = false;
                result.Description = ioe.Message;
            }
            catch (TimeoutException timeOutEx)
            {
                result.status = -2;
                result.Result = false;
                result.Description = timeOutEx.Message;
            }
            catch (WebException webEx)
            {
                int idx = url.IndexOf("df.aspx", StringComparison.OrdinalIgnoreCase);

                result.status = -3;
                result.Result = false;
                result.Description = webEx.Message + " " + webEx.StackTrace;
            }
            catch (Exception exp)
            {
                result.status = -3;
                result.Result = false;
                result.Description = exp.Message + " " + exp.StackTrace;
            }
            finally
            {
                // Cleanup runs on every path. Abort, Close and Dispose errors are ignored so that
                // each resource gets its turn.
                if (httpRequest != null)
                {
                    try
                    {
                        httpRequest.Abort();
                    }
                    catch
                    {
                    }
                    httpRequest = null;
                }

                if (webResponse != null)
                {
                    try
                    {
                        webResponse.Close();
                    }
                    catch
                    {
                    }
                }

                if (resStream != null)
                {
                    try
                    {
                        resStream.Close();
                        resStream.Dispose();
                    }
                    catch
                    {
                    }
                }
            }


            // Failures are logged with the full URL, but the text after "password=" is hidden
            // first.
            if (result.status != 0)
            {
                String pwdKeyword = "password=";
                if (url.Contains(pwdKeyword))
                {
                    try
                    {
                        // With a following '&', only the value is replaced. For example,
                        // "a?user=x&password=abc&k=1" becomes "a?user=x&password=***&k=1". Without
                        // a following '&', everything after "password=" is cut off.
                        int idxPwd = url.IndexOf(pwdKeyword, StringComparison.OrdinalIgnoreCase);
                        if (idxPwd > 0)
                        {
                            int idxPwdEnd = url.IndexOf("&", idxPwd + pwdKeyword.Length);
                            if (idxPwdEnd <= 0)
                            {
                                url = url.Substring(0, idxPwd + pwdKeyword.Length);
                            }
                            else
                            {
                                url = url.Substring(0, idxPwd + pwdKeyword.Length) + "***" + url.Substring(idxPwdEnd);
                            }
                        }
                    }
                    catch
                    {
                    }
                }


                LogUtil.LogError(string.Format("API={0}; API-status:{1}; api-descr:{2} ", url, result.status, result.Description));
            }

            // EndRequest runs after cleanup on both success and failure, and the same result is
            // also returned to a synchronous caller.
            EndRequest(result);

            return result;
        }

        /// <summary>
        /// Percent-escapes a header value through the project's URI helper.
        /// </summary>
        private String EncodeHeaderValue(String value)
        {
            return Util.UriUtil.EscapeDataString(value);
        }

        /// <summary>
        /// Sets a header as given. If the value is rejected, it is set again in escaped form, and
        /// if that fails too, the header is left out.
        /// </summary>
        private void AddHeader(WebRequest httpRequest, String key, String value)
        {
            try
            {
                httpRequest.Headers[key] = value;
            }
            catch
            {
                try
                {
                    httpRequest.Headers[key] = EncodeHeaderValue(value);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Lets a subclass wrap the response stream before parsing. The default returns it
        /// unchanged.
        /// </summary>
        protected virtual Stream GetCustStream(Stream resStream)
        {
            return resStream;
        }

    }
}
