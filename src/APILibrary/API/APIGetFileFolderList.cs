/*
 * Fetches the contents of one folder as a list of ObjItemBase items. SendRequestToServer builds a
 * GET query from the folder path, fetch method, optional recursion settings and an optional
 * modified-since time. GetCustStream hands the response stream to StreamBridge, which detects a
 * gzip body and inflates it. EndRequestToServer maps RETURN_STATUS to a result and, on "0", calls
 * GetValueFromServer, which walks the numbered RETURN_* keys into items before the callback
 * receives them. Requests taking more than 5 seconds, and parsing taking more than 1 second, are
 * written to the performance log.
 */
namespace TALRORO.APILibrary.API
{
    using TALRORO.Common;
    using TALRORO.Common.Util;
    using TALRORO.WindowsPhoneDataEntities.MOD;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;
    public class APIGetFileFolderList : APIBase<List<TALRORO.WindowsPhoneDataEntities.MOD.ObjItemBase>>
    {
        private string mParentpath;
        private int Recursive;
        private bool GetMoreLevel;
        private bool _returnParentFolder = false;
        /// <summary>
        /// fetchMethod and FetchNumber are sent as numbers; Recursive and FetchNumber are only sent
        /// when GetMoreLevel is true.
        /// </summary>
        private int fetchMethod = 2;
        private int FetchNumber = 3000;
        /// <summary>
        /// DateTime.MinValue means no modified-since filter; new DateTime() equals
        /// DateTime.MinValue, so leaving the constructor default also omits the parameter.
        /// </summary>
        private DateTime LastModifyTimeUTC = DateTime.MinValue;
        /// <summary>
        /// Reset just before sending, so the time measured in EndRequestToServer covers the round
        /// trip and not the time since construction.
        /// </summary>
        private DateTime dtReqStart = DateTime.Now;

        public APIGetFileFolderList(string parentpath, int _fetchMethod = 2, bool getMoreLevel = false, int recursive = 0, int fetchNumber = 3000)
        {
            this.mParentpath = parentpath;
            this.fetchMethod = _fetchMethod;
            this.GetMoreLevel = getMoreLevel;
            this.Recursive = recursive;
            this.FetchNumber = fetchNumber;
        }
        /// <summary>
        /// The only constructor that sets _returnParentFolder, which lets the folder's own entry
        /// through the filter in GetValueFromServer.
        /// </summary>
        public APIGetFileFolderList(string parentpath, int _fetchMethod = 2, bool getMoreLevel = false, int recursive = 0, int fetchNumber = 3000,System.DateTime lastModifyTimeInUTC=new DateTime(),bool returnParentFolder=false)
        {
            this.mParentpath = parentpath;
            this.fetchMethod = _fetchMethod;
            this.GetMoreLevel = getMoreLevel;
            this.Recursive = recursive;
            this.FetchNumber = fetchNumber;
            LastModifyTimeUTC = lastModifyTimeInUTC;
            this._returnParentFolder = returnParentFolder;
        }
        /// <summary>
        /// Recursion stays off here, so GetMoreLevel keeps its default of false.
        /// </summary>
        public APIGetFileFolderList(string parentpath, int _fetchMethod = 2, DateTime lastModifyTimeInUTC = new DateTime())
        {
            this.mParentpath = parentpath;
            this.fetchMethod = _fetchMethod;
            LastModifyTimeUTC = lastModifyTimeInUTC;
        }
        public override void SendRequestToServer()
        {
            string urlData = base.GetBaseUrlWithSessionID(APIURLsPool.API_GetFileFolderList, false);
            // Only the path is escaped; fetchMethod is concatenated straight into the format
            // string.
            string strParams = string.Format("parentpath={0}&fetchMethod=" + fetchMethod.ToString(), UriUtil.EscapeDataString(mParentpath));

            // Every parameter goes into the URL query and the body stays empty; the "&" assumes
            // the base URL already carries a query string.
            urlData = urlData + "&" + strParams;
            strParams = "1=1";

            if (GetMoreLevel)
            {
                strParams = string.Format( "&recursive={0}&fetchNumber={1}", Recursive, FetchNumber);
            }
            if(LastModifyTimeUTC != DateTime.MinValue)
            {
                // The time is formatted with the invariant culture as month/day/year and a 24-hour
                // clock, for example "03/07/2024 14:05:09", and then escaped.
                strParams = strParams + "&lastModifyTimeInUTC=" + UriUtil.EscapeDataString(this.LastModifyTimeUTC.ToString("MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
            }
            // These two flags are appended to every request whatever options were chosen.
            strParams = strParams + "&wellanozip=true&Base64Encode=false";
            dtReqStart = DateTime.Now;
            base.BeginSendRequest(urlData + "&" + strParams, "", null, null, null, "");
        }



        /// <summary>
        /// Wraps the raw response so that a gzip body is inflated before the base parser reads it.
        /// </summary>
        protected override System.IO.Stream GetCustStream(System.IO.Stream resStream)
        {
            StreamBridge bg = new StreamBridge(resStream);
            return bg.GetStream();
        }


        /// <summary>
        /// Builds the typed result from the parsed response and always hands it to ActionCallback
        /// when one is set.
        /// </summary>
        protected override void EndRequestToServer(FuncResult<bool> fRet)
        {
            TimeSpan ts= DateTime.Now.Subtract(dtReqStart);
            if (ts.TotalSeconds > 5)
            {
                LogUtil.LogPerf(string.Format("API-GetFileFolderList - path={0}, method={1}, cost={2}ms", mParentpath, this.fetchMethod, ts.TotalMilliseconds));
            }
            FuncResult<List<ObjItemBase>> fres = new FuncResult<List<ObjItemBase>>();
            if (fRet.Result)
            {
                string statusText = "";
                if (this.mapResults.TryGetValue("RETURN_STATUS", out statusText))
                {
                    fres.status = int.Parse(statusText);
                    // The status is copied into fRet as well as fres; int.Parse throws on a
                    // non-numeric value.
                    fRet.status = int.Parse(statusText);
                    if (statusText != "0")
                    {
                        fres.Result = false;
                        if (statusText == "1")
                        {
                            fres.Description = DictUtil.GetResource("API.NotLogOn");
                        }
                        else if (statusText == "3")
                        {
                            fres.Description = DictUtil.GetResource("API.FolderList_NullParent");
                        }
                        else if (statusText =="5")
                        {
                            // Status "5" is the answer when a lastModifyTimeInUTC was sent and
                            // nothing changed since then; other non-zero codes leave Description
                            // unset.
                            fres.Description = "Folder not modified.";
                        }
                    }
                    else
                    {
                        this.GetValueFromServer(fres);
                    }
                }
                else
                {
                    fres.Result = false;
                    fres.Description = DictUtil.GetResource("API.ServerUnknowError");
                }
            }
            else
            {
                fres.Description = DictUtil.GetResource("API.Network.Error");
                fres.Result = false;
            }
            if (base.ActionCallback != null)
            {
                base.ActionCallback(fres);
            }
        }

        /// <summary>
        /// Items arrive as numbered keys: the first uses plain names such as RETURN_OBJPATH, and
        /// later ones add "_1", "_2" and so on. The loop runs from 0 to count inclusive, so a
        /// RETURN_OBJNAME_NUM of 2 reads the suffixes "", "_1" and "_2".
        /// </summary>
        protected override void GetValueFromServer(FuncResult<List<ObjItemBase>> fres)
        {
            var dtstart=System.DateTime.Now;
            base.GetValueFromServer(fres);
            int count = 0;
            string key = "RETURN_OBJNAME_NUM";
            if (this.mapResults.ContainsKey(key))
            {
                // A missing or unparsable count becomes 0, and the loop then still reads the
                // unsuffixed item.
                count = TALRORO.Common.Util.StringUtil.StrToInt(this.mapResults[key], 0);
            }
            string keySuffix = "";
            string prefix = "RETURN_";
            List<ObjItemBase> list = new List<ObjItemBase>();
            for (int i = 0; i <= count; i++)
            {
                if (i == 0)
                {
                    keySuffix = "";
                }
                else
                {
                    keySuffix = "_" + i.ToString();
                }
                string objPath;
                // Unless _returnParentFolder is set, an entry is dropped when its path with spaces
                // removed is empty or equals the requested path with or without a trailing
                // backslash; for parent "\Docs", the entries "\Docs" and "\Docs\" are skipped.
                if (this.mapResults.TryGetValue(prefix + "OBJPATH" + keySuffix, out objPath)
                    && (_returnParentFolder || (objPath.Replace(" ", "") != "" && (objPath.Replace(" ", "").CompareTo( this.mParentpath.Replace(" ", ""))!=0 && objPath.Replace(" ", "").CompareTo(this.mParentpath.Replace(" ", "")+"\\")!=0))))
                {
                    ObjItemBase item = new ObjItemBase();
                    try
                    {
                        item.ObjID = StringUtil.StrToLong(this.mapResults[prefix+"OBJID" + keySuffix], 0L);
                        string objName;
                        if (!this.mapResults.TryGetValue(prefix+"OBJNAME" + keySuffix, out objName))
                        {
                            // The finally block still runs on continue, but an item without
                            // ObjName is not added.
                            continue;
                        }
                        item.ObjName = objName;
                        // A trailing backslash is trimmed, for example "\Docs\A\" becomes
                        // "\Docs\A", except for the root forms "\" and "\\", which are kept as
                        // they are.
                        if ((objPath != @"\") && (objPath != @"\\") && objPath.EndsWith(@"\"))
                        {
                            item.ObjPath = objPath.Remove(objPath.Length - 1);
                        }
                        else
                        {
                            item.ObjPath = objPath;
                        }
                        item.ObjType = StringUtil.StrToInt(this.mapResults[prefix + "OBJTYPE" + keySuffix], 0);
                        item.ObjSize = StringUtil.StrToLong(this.mapResults[prefix+"OBJSIZE" + keySuffix], 0L);
                        item.SubFilesCount = StringUtil.StrToInt(this.mapResults[prefix + "SUBFILESCOUNT" + keySuffix], 0);
                        item.SubFolderCount = StringUtil.StrToInt(this.mapResults[prefix + "SUBFOLDERSCOUNT" + keySuffix], 0);
                        item.ModifyTime = StringUtil.UTCStringFullToDate(this.mapResults[prefix + "MODIFYTIME" + keySuffix]);
                        item.ShareID = StringUtil.StrToLong(this.mapResults[prefix + "SHAREID" + keySuffix], 0L);
                        item.Permission = StringUtil.StrToDouble(this.mapResults[prefix + "PERMISSIONID" + keySuffix], 0.0);
                        item.Md5Code = this.mapResults[prefix + "MD5CODE" + keySuffix] ?? "";
                        item.CreatorID = StringUtil.StrToLong(this.mapResults[prefix + "CREATEID" + keySuffix], 0L);
                        item.CreateTime = StringUtil.UTCStringFullToDate(this.mapResults[prefix + "CREATETIME" + keySuffix]);
                        string parentPath = "";
                        if (!string.IsNullOrEmpty(item.ObjPath))
                        {
                            parentPath = FileSystemUtil.GetParnetFolderPath(item.ObjPath);
                        }
                        // ParentID is the hash of the parent path string, so items in the same
                        // folder share it; an empty path hashes "" instead.
                        item.ParentID = parentPath.GetHashCode();
                        item.RefTime = System.DateTime.Now;
                        // Reads the customer stored globally at logon, as done in APILogon_WebDAV.
                        item.Uid = WellaNoSystem.Instance.Customer.CustomerID;
                        
                    }
                    catch (Exception ex)
                    {
                        // An exception is logged and does not stop the loop.
                        LogUtil.Trace(ex);
                    }
                    finally
                    {
                        // Because this runs after a caught exception too, an item whose ObjName
                        // was set before the failure is added with only the fields filled up to
                        // that point.
                        if (item.ObjName != null)
                            list.Add(item);
                    }
                }
            }
            DateTime dtn = System.DateTime.Now;
           TimeSpan ts= dtn.Subtract(dtstart);
            if (ts.TotalSeconds > 1)
            {
                LogUtil.LogPerf(string.Format("API GetFolderFileList-GetValueFromServer-Records: {0}; cost={1}ms", count, ts.TotalMilliseconds));
            }
            fres.ObjValue = list;
        }

    }
    /// <summary>
    /// Reads up to two bytes ahead to detect gzip, then replays those bytes in front of the rest of
    /// the original stream, so no data is lost by the check. Only reading is supported; every other
    /// Stream member throws NotSupportedException.
    /// </summary>
    class StreamBridge: Stream
    {
        Stream definedStream;
        Stream origiStream;
        byte[] header = new byte[2];
        public StreamBridge(System.IO.Stream _origiStream)
        {
            origiStream = _origiStream;
        }
        public Stream GetStream() {
            // A stream read may return fewer bytes than asked for, so a single byte is followed by
            // one more read to complete the two-byte check.
            int headerLen = origiStream.Read(header, 0, header.Length);
            if (headerLen == 1)
                headerLen += origiStream.Read(header, 1, 1);
            // Trims the buffer to the bytes actually read (0, 1 or 2), so Read replays exactly
            // what was consumed.
            System.Array.Resize(ref header, headerLen);
            if (headerLen == 2)
            { 
                // 0x1f 0x8b are the gzip magic bytes. The GZipStream reads from this bridge, not
                // from the original stream, so the header bytes reach the decompressor, and the
                // true argument leaves the bridge open when the GZipStream is disposed.
                if(header[0] == 0x1f && header[1] == 0x8b)
                { 
                        definedStream = new GZipStream(this, CompressionMode.Decompress,true);
                        return definedStream;
                }
            }
            return this;
        }

        /// <summary>
        /// The first call returns the saved header bytes followed by as much of the original stream
        /// as fits in the remaining count; header is then set to null so later calls read straight
        /// through.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            int startIndex = 0;
            if (header != null)
            {
                System.Array.Copy(header, 0, buffer, offset, header.Length);
                startIndex = header.Length;
                header = null;
            }

           return  origiStream.Read(buffer, offset + startIndex, count - startIndex) + startIndex;
        }

        public override bool CanRead
        {
            get { return true; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return false;  }
        }

        public override long Length
        {
            get { throw new NotSupportedException(); }
        }

        public override long Position
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public override void Flush()
        {
            throw new NotSupportedException();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }
    }
}
