/*
 * Uploads the first file of the list as a sequence of blocks. A background task reads the file
 * from the resume position into in-memory blocks (32 KB first, then 2 MB, gzip-compressed when the
 * name is compressable and the file exceeds 32 KB) and queues them. startUpload, on a thread-pool
 * thread, dequeues the blocks and sends each through an APIUpload, keeping at most maxThreadCount
 * in flight. The two loops share stopped, finishedReading, uploadThdCount and the block queue, and
 * mCountdEvt records their start and end so Stop can wait for them. uploadedPos keeps the
 * contiguous completed offset, so Start resumes from it and Restart begins at zero.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using TALRORO.Common;
using TALRORO.Common.Util;
using TALRORO.WindowsPhoneDataEntities.MOD;

namespace TALRORO.APILibrary.API
{
    /// <summary>
    /// Upload a part of file data;
    /// <para>1. for big file uploading, we split the file to many blocks(upload them by seq), and upload concurrently. This is for one file.</para>
    /// <para>2. upload data compressed and then upload zipped data. This is beneficial for text type data.</para>
    /// </summary>
    public class APIUploadPartOfFile : APIBase<long>, ITransfer
    {
        // file data
        protected string mParentPath;
        /// <summary>
        /// Receives newProInfo with the whole-file progress; when null, block progress is neither
        /// reported nor checked for cancellation in the progress hook.
        /// </summary>
        protected Action<ProgressInfo> mFuncUpdateProgress;
        protected List<UploadFileInfo> mFiles;
        protected bool overwrite;

        /// <summary>
        /// Set on any error or cancellation by either loop or a block callback; both loops and
        /// UploadBlock's retry path stop when they see it.
        /// </summary>
        bool stopped = false;
        /// <summary>
        /// Set true by the prepare task only when its read position reaches the stream length; the
        /// upload loop exits once it is true and the queue is empty.
        /// </summary>
        bool finishedReading = false;
        /// <summary>
        /// Number of blocks currently being sent, changed with Interlocked: incremented before
        /// UploadBlock and decremented in the block's completion callback.
        /// </summary>
        int uploadThdCount = 0;
        /// <summary>
        /// End offset of the raw data known to be uploaded with no gap before it; prepareUploadData
        /// starts reading here.
        /// </summary>
        long uploadedPos = 0;
        ProgressInfo newProInfo = null;
        /// <summary>
        /// Each item is a one-element list holding one prepared block.
        /// </summary>
        ConcurrentQueue<List<UploadFileInfo>> uploadBlockQueue = new ConcurrentQueue<List<UploadFileInfo>>();
        /// <summary>
        /// Caps both concurrent block uploads and the number of prepared blocks waiting in the
        /// queue.
        /// </summary>
        int maxThreadCount = 4;
        CancellationTokenSource cancellationSource = null;
        bool isUploadThreadActive = false;
        bool isPrepareThreadActive = false;
        /// <summary>
        /// Four signals are expected per run: the activation and the end of the upload loop, and
        /// the activation and the end of the prepare task; Stop supplies missing signals for a loop
        /// that never started.
        /// </summary>
        CountdownEvent mCountdEvt = new CountdownEvent(4);
        /// <summary>
        /// Accumulates messages of non-cancellation exceptions in the prepare task; when non-empty
        /// it replaces the final result description.
        /// </summary>
        string errMsg = string.Empty;

        /// <summary>
        /// Inner use
        /// </summary>
        internal CancellationToken mReqCancellation
        {
            // Comes from a source linked to the caller's token, so it is cancelled by either the
            // caller or Stop; Start replaces the source on each run.
            get { return cancellationSource.Token; }
        }

        /// <summary>
        /// Construct APIUploadPartOfFile instance
        /// </summary>
        /// <param name="parentpath"></param>
        /// <param name="files"></param>
        /// <param name="funcProgress">file upload progress</param>
        /// <param name="isOverwrite">indicates whether overwrite existing file</param>
        /// <param name="reqCancellation"></param>
        public APIUploadPartOfFile(string parentpath, List<UploadFileInfo> files, Action<ProgressInfo> funcProgress, bool isOverwrite, CancellationToken reqCancellation)
        {
            mParentPath = parentpath;
            mFiles = files;
            mFuncUpdateProgress = funcProgress;
            overwrite = isOverwrite;
            ReqCancellation = reqCancellation;
            // The linked source lets Stop cancel this upload without cancelling the caller's
            // token.
            cancellationSource = CancellationTokenSource.CreateLinkedTokenSource(reqCancellation);

            // The list must contain at least one file with an open stream; an empty list makes the
            // indexer throw ArgumentOutOfRangeException.
            UploadFileInfo firstFile = mFiles[0];
            newProInfo = new ProgressInfo(firstFile.FileStreamReader.Length) { CurrObjName = firstFile.FileName };
        }

        /// <summary>
        /// Concurrent upload: UploadThreadCount
        /// <para>1. Split files to blocks (32K for the first block, 2M for the others);</para>
        /// <para>2. Compress these files and add them to upload queue.</para>
        /// <para>3. Do concurrent upload.</para>
        /// </summary>
        public override void SendRequestToServer()
        {
            // The work runs on a thread-pool thread, so this returns at once and the outcome
            // arrives only through ActionCallback.
            ThreadPool.QueueUserWorkItem((obj) =>
            {
                UploadFileInfo uploadFile = mFiles[0];
                // uploaded before, continue uploading it
                if (newProInfo != null && newProInfo.Precent > 0)
                {
                    newProInfo = new ProgressInfo(uploadFile.FileStreamReader.Length) { CurrObjName = uploadFile.FileName };
                    // if current block is added to uploadBlockQueue, remove it, we will re-add it
                    foreach (var item in uploadBlockQueue)
                    {
                        // Each queued block of this file past offset 0 makes one TryDequeue from
                        // the queue head and clears finishedReading, so reading restarts from
                        // uploadedPos.
                        if (item[0].FilePath == uploadFile.FilePath && item[0].Offset > 0)
                        {
                            List<UploadFileInfo> removed;
                            uploadBlockQueue.TryDequeue(out removed);
                            finishedReading = false; // continue reading
                        }
                    }
                }

                // prepareUploadData only starts its task and returns; startUpload then blocks this
                // thread until the file finishes or stops.
                prepareUploadData(uploadFile);
                startUpload(uploadFile);
            });
        }

        #region private methods

        void startUpload(UploadFileInfo uploadFile)
        {
            // calc uploading progress, so we can calc upload percent
            newProInfo.DoneSize = uploadedPos;

            DateTime dtLastProgressRefreshTime = DateTime.MinValue;
            // Progress hook given to every block upload: it adds each report's DoneThisTime to the
            // whole-file total, including the negative amounts sent when a block is retried.
            Action<ProgressInfo> fileUploadProgress = (proInfo) =>
            {
                if (mFuncUpdateProgress != null)
                {
                    // A cancelled token throws here, inside the block upload's progress reporting.
                    mReqCancellation.ThrowIfCancellationRequested();

                    newProInfo.IncreaseDoneSize(proInfo.DoneThisTime);
                    newProInfo.DoneThisTime = proInfo.DoneThisTime;
                    dtLastProgressRefreshTime = DateTime.Now;

                    mFuncUpdateProgress(newProInfo);
                }
            };

            FuncResult<long> fRet = new FuncResult<long>();

            bool firstReq = true;
            // Offsets of blocks in flight, guarded by objListUpdateLocker and used to decide
            // whether a finished block is the lowest outstanding one.
            List<long>      uploadPosQueue = new List<long>();
            Object          objListUpdateLocker = new Object();
            try
            {
                while (!stopped)
                {
                    // The first pass signals mCountdEvt once so Stop can tell the upload loop is
                    // running.
                    if (!isUploadThreadActive)
                    {
                        isUploadThreadActive = true;
                        mCountdEvt.Signal();
                    }
                    mReqCancellation.ThrowIfCancellationRequested();

                    List<UploadFileInfo> blockQueueItem = null;
                    uploadBlockQueue.TryDequeue(out blockQueueItem);
                    // With an empty queue the loop ends if reading is done; otherwise it polls
                    // every 100 ms for the prepare task.
                    if (blockQueueItem == null)
                    {
                        if (finishedReading)
                            break;
                        // wait for thread prepareUploadData hasn't got into the upload queue
                        Thread.Sleep(100);
                        continue;
                    }

                    UploadFileInfo uploadPart = blockQueueItem[0];
                    // The block takes the file's MagicCode at send time rather than keeping the
                    // value copied when the block was prepared.
                    uploadPart.MagicCode = uploadFile.MagicCode;
                    // UploadIntoSingleFile need last start thread finish it's upload
                    if (uploadPart.Offset + uploadPart.UncompressedContentLength == uploadFile.FileStreamReader.Length)
                    {
                        SpinWait.SpinUntil(() => 
                        {
                            return uploadThdCount == 0 || stopped;
                        });
                        
                        if (stopped)
                            break;
                    }

                    // upload
                    Interlocked.Increment(ref uploadThdCount);
                    // The offset is recorded before the send, so a block completing early still
                    // sees every lower block that has been started.
                    lock (objListUpdateLocker)
                    {
                        uploadPosQueue.Add(uploadPart.Offset);
                    }

                    LogUtil.LogInfo(string.Format("\r{0} --- startUpload --- {1} --- uploadPart.Offset {2}, ",
                                                  this.mFiles[0].FileName, DateTime.Now, uploadPart.Offset) +
                                    string.Format("uploadPart.UncompressedContentLength={0} ", uploadPart.UncompressedContentLength) +
                                    string.Format("uploadPart.FileStreamReader.Length={0} ", uploadPart.FileStreamReader.Length) + 
                                    string.Format("--- uploadPosQueue.count={0}\r", uploadPosQueue.Count));
                    // triedTimes 1 and the current time start the five-minute retry window in
                    // UploadBlock.
                    UploadBlock(blockQueueItem, fileUploadProgress, (fRetUpload) =>
                    {
                        bool uploadThdFinished = false;
                        try
                        {
                            if (uploadPart.FileStreamReader == null)
                                return;
                            // The length is read before the stream is released; each block's
                            // memory stream is disposed as soon as its upload completes, whether
                            // it succeeded or not.
                            long blockLen = uploadPart.FileStreamReader.Length;
                            uploadPart.FileStreamReader.Dispose();
                            uploadPart.FileStreamReader = null;

                            bool minBlock = true;
                            if (fRetUpload.Result)
                            {
                                // uploadedPos advances only when no lower offset is still in
                                // flight. Example: blocks at 32768 and 2129920 are in flight; if
                                // 2129920 finishes first it is not minimal, and when 32768
                                // finishes uploadedPos becomes 32768 + 2097152 = 2129920.
                                lock (objListUpdateLocker)
                                {
                                    // Only successful blocks leave uploadPosQueue, so a failed
                                    // block keeps every later block from advancing uploadedPos.
                                    uploadPosQueue.Remove(uploadPart.Offset);
                                    foreach (var pos in uploadPosQueue)
                                    {
                                        if (uploadPart.Offset > pos)
                                        {
                                            minBlock = false;
                                            break;
                                        }
                                    }

                                    if (minBlock)
                                        uploadedPos = uploadPart.Offset + uploadPart.UncompressedContentLength;
                                }
                                LogUtil.LogInfo(string.Format("Upload Block; minBlock={0} --- ", minBlock) + 
                                                string.Format("uploadedPos={0}, ", uploadedPos) +
                                                string.Format("uploadPart.Offset={0} ", uploadPart.Offset) +
                                                string.Format("blockLen={0}", blockLen));
                            }
                            // Decremented for every completed block, then flagged so the catch
                            // below does not decrement twice.
                            Interlocked.Decrement(ref uploadThdCount);
                            uploadThdFinished = true;

                            mReqCancellation.ThrowIfCancellationRequested();
                            // Any status other than Successful or UploadedFileChanged stops the
                            // whole upload; blocks already in flight still complete.
                            if (fRetUpload.status != (int)EnumFMErrorCode.Successful && fRetUpload.status != (int)EnumFMErrorCode.UploadedFileChanged)
                            {
                                stopped = true;
                                LogUtil.LogError("Error when upload file " + uploadPart.FileName + "; status code=" + fRetUpload.status + "; offset=" + uploadPart.Offset + "; error=" + fRetUpload.Description + "; upload will be stopped");
                            }

                            // finished one file?
                            lock (fileUploadProgress)
                            {
                                // UploadedFileChanged stops the upload and pins fRet to that
                                // result, which the condition below then never overwrites.
                                if (fRetUpload.status == (int)EnumFMErrorCode.UploadedFileChanged)
                                {
                                    stopped = true;
                                    fRet = fRetUpload;
                                }

                                // While running, the latest block result becomes fRet; after a
                                // stop, only failed results replace it, so the final callback
                                // reports the failure.
                                if (fRet != null && fRet.status != (int)EnumFMErrorCode.UploadedFileChanged && (!stopped || !fRetUpload.Result))
                                    fRet = fRetUpload;
                            }

                            if (stopped)
                                return;

                            LogUtil.LogInfo("Upload Block; Offset=" + uploadPart.Offset + 
                                    "; block size=" + blockLen + "; total Len=" + uploadPart.Filesize + 
                                    "; uploadThdCount=" + uploadThdCount);
                        }
                        catch (Exception exc)
                        {
                            LogUtil.LogError(exc);

                            // if the thread get exception, will not be finished, must continue to counter the uploadThdCount
                            if (!uploadThdFinished)
                                Interlocked.Decrement(ref uploadThdCount);
                        }

                    }, triedTimes: 1, firstRequest: DateTime.Now);

                    
                    // The first upload, it must be finished before row data is uploaded. 
                    // Because the first upload, if there already exist a file uploaded before, the server will remove the existed one, 
                    // we need to know how many block has actually removed
                    if (firstReq)
                    {
                        SpinWait.SpinUntil(() =>
                        {
                            mReqCancellation.ThrowIfCancellationRequested();
                            return (uploadThdCount == 0 || stopped);
                        });
                        firstReq = false;
                    }
                    else
                    {
                        // After the first block, a new block starts only when fewer than
                        // maxThreadCount are in flight, e.g. with 4 in flight the loop waits for
                        // one to complete.
                        SpinWait.SpinUntil(() =>
                        {
                            mReqCancellation.ThrowIfCancellationRequested();
                            return (uploadThdCount < maxThreadCount || stopped);
                        });
                    }

                    // Checked after the wait so the loop ends as soon as the last prepared block
                    // has been handed out.
                    if (finishedReading && uploadBlockQueue.Count == 0)
                        break;
                }
                
                LogUtil.LogInfo(String.Format("startUpload --- uploadThdCount {0} before SpinWait\r", uploadThdCount));
                // wait here until upload such file finished/stopped, because main thread need start next file upload after current finished
                // stop prepareData and startUpload thread until uploadThd all finished
                SpinWait.SpinUntil(()=>
                {
                    mReqCancellation.ThrowIfCancellationRequested();
                    return (uploadThdCount == 0);
                });

                // release the streams of blocks that were not uploaded
                List<UploadFileInfo> leftItem = null;
                while (uploadBlockQueue.TryDequeue(out leftItem))
                {
                    if (leftItem[0].FileStreamReader != null)
                        leftItem[0].FileStreamReader.Close();
                }
            }
            catch (OperationCanceledException opCanceledExc)
            {
                //can be canceled while caller call Stop().
                stopped = true;
                LogUtil.LogError(uploadFile.FileName + " startUpload  OperationCanceledException ---> cancelled\r" + opCanceledExc.Message + "\r" + opCanceledExc.StackTrace);
            }
            catch (Exception exc)
            {
                // main thread will finish the request, we needn't 'ActionCallback'
                stopped = true;
                LogUtil.LogError(uploadFile.FileName + " startUpload Exception ---> cancelled\r" + exc.Message + "\r" + exc.StackTrace);
            }
            finally
            {
                LogUtil.LogInfo(String.Format("uploadPosQueue.Count --- {0}", uploadPosQueue.Count));
            }

            // The upload loop's end signal, skipped when Stop has already driven the count to
            // zero.
            if (mCountdEvt.CurrentCount > 0)
            {
                mCountdEvt.Signal();
            }

            if (ActionCallback != null)
            {
                try
                {
                    // A cancellation replaces the result with one carrying only the exception
                    // message.
                    mReqCancellation.ThrowIfCancellationRequested();
                }
                catch (OperationCanceledException e)
                {
                    LogUtil.LogInfo(e.Message + " --- " + e.StackTrace);
                    fRet = new FuncResult<long>() { Description = e.Message };
                }
                // A prepare-task error message takes precedence over both the cancellation and the
                // block result.
                if (!string.IsNullOrEmpty(errMsg))
                {
                    fRet = new FuncResult<long>() { Description = errMsg };
                }
                if (fRet == null)
                {
                    fRet = new FuncResult<long>();
                    fRet.Result = true;
                }
                ActionCallback(fRet);
            }
        }

        void prepareUploadData(UploadFileInfo uploadFile)
        {
            // Reading resumes at uploadedPos; after Restart this is zero.
            long pos = this.uploadedPos;
            long uploadBlockSize = 0;
            // Compression applies only to compressable file names larger than 32768 bytes; every
            // block of the file then uses the same setting.
            bool compress = APIFileHelper.IsCompressable(uploadFile.FileName) && uploadFile.Filesize > 32768;

            // prepare upload data in thread, new uploadBlockQueue data while uploadBlockQueue.count < maxThreadCount
            Task.Factory.StartNew(() =>
            {
                try
                {
                    uploadFile.FileStreamReader.Seek(pos, SeekOrigin.Begin);

                    while (!stopped)
                    {
                        if (!isPrepareThreadActive)
                        {
                            isPrepareThreadActive = true;
                            mCountdEvt.Signal();
                        }
                        mReqCancellation.ThrowIfCancellationRequested();

                        // first time, we upload data by 32K block
                        if (pos == 0)
                        {
                            uploadBlockSize = 32768;
                        }
                        else
                        {
                            uploadBlockSize = 2097152;
                        }


                        //1. read one block --> uncompressedMemStream, compose MemStream(one pack) with given uncompressedMemStream block
                        //2. upload MemStream
                        Stream uncompressedMemStream = new MemoryStream();

                        // 以流压缩模式写入（只压缩文件流数据）
                        Stream stream = uncompressedMemStream;
                        if (compress)
                        {
                            stream = new System.IO.Compression.GZipStream(uncompressedMemStream, System.IO.Compression.CompressionMode.Compress, true);
                        }
                        byte[] buf = new byte[128 * 1024];
                        int count = 0;
                        // Reads in chunks of at most 128 KB, or the block size if smaller, until
                        // end of file or until the memory stream reaches the block size. With
                        // compression that stream holds compressed bytes, so one block can consume
                        // more raw data than its size, while count tracks raw bytes.
                        while (!stopped)
                        {
                            int segLen = uploadBlockSize > buf.Length ? buf.Length : (int)uploadBlockSize;

                            int len = uploadFile.FileStreamReader.Read(buf, 0, segLen);
                            // Zero bytes read means end of stream, ending the block with what was
                            // read so far.
                            if (len <= 0)
                                break;
                            count += len;

                            stream.Write(buf, 0, len);
                            stream.Flush();

                            if ((pos + count == uploadFile.FileStreamReader.Length) || uncompressedMemStream.Length >= uploadBlockSize)
                                break;

                            mReqCancellation.ThrowIfCancellationRequested();
                        }

                        // Disposing the GZipStream writes the gzip trailer; it was opened with
                        // leaveOpen true, so the memory stream stays usable.
                        if (stream is System.IO.Compression.GZipStream)
                            stream.Dispose();

                        // Rewound so the upload reads the block from its start.
                        uncompressedMemStream.Position = 0;
                        List<UploadFileInfo> fileList = new List<UploadFileInfo>();
                        UploadFileInfo uploadPart = new UploadFileInfo();
                        // The block inherits the file's fields, and then its own compression flag,
                        // stream, file offset and raw length override them.
                        uploadFile.CopyTo(uploadPart);
                        uploadPart.FileContentCompressed = compress;
                        uploadPart.FileStreamReader = uncompressedMemStream;
                        uploadPart.Offset = pos;
                        uploadPart.UncompressedContentLength = count;
                        fileList.Add(uploadPart);
                        uploadBlockQueue.Enqueue(fileList);

                        pos = pos + count;
                        // there are still contents need to compress
                        // avoid full memory: don't prepare more blocks than can be uploaded at a time
                        SpinWait.SpinUntil(() =>
                        {
                            mReqCancellation.ThrowIfCancellationRequested();
                            return uploadBlockQueue.Count < this.maxThreadCount || stopped;
                        });
                        if (pos == uploadFile.FileStreamReader.Length)
                        {
                            break;
                        }
                    }

                    // Stays false when the loop ended by stopping before the end of the file.
                    finishedReading = (pos == uploadFile.FileStreamReader.Length);
                }
                catch (OperationCanceledException e)
                {
                    stopped = true;
                    LogUtil.LogInfo(e.Message + "---" + e.StackTrace);
                    LogUtil.Trace("Prepare uploading failed, uploading stopped; exception: " + e.Message + " --- " + e.StackTrace);
                }
                catch (Exception exc)
                {
                    // Non-cancellation errors are kept so startUpload's final callback reports
                    // them.
                    errMsg += exc.Message;
                    stopped = true;
                    LogUtil.LogError(exc.Message + "---" + exc.StackTrace);
                    LogUtil.Trace("Prepare uploading failed, uploading stopped; exception: " + exc.Message + " --- " + exc.StackTrace);
                }

                // The prepare task's end signal, skipped when Stop has already driven the count to
                // zero.
                if (mCountdEvt.CurrentCount > 0)
                {
                    mCountdEvt.Signal();
                }
            });
        }

        /// <summary>
        /// Derived class can decide to upload files in zipped/encrypted way
        /// </summary>
        /// <param name="files"></param>
        /// <param name="fileUploadProgress"></param>
        /// <returns></returns>
        protected virtual APIUpload GetUploadAPI(List<UploadFileInfo> files, Action<ProgressInfo> fileUploadProgress)
        {
            // The default sends each block as a plain APIUpload under the parent path with the
            // overwrite flag.
            return new APIUpload(mParentPath, files, fileUploadProgress, this.overwrite);
        }
        #endregion

        protected void UploadBlock(List<UploadFileInfo> files, Action<ProgressInfo> fileUploadProgress, Action<FuncResult<long>> retResult, int triedTimes, DateTime firstRequest)
        {
            // actual upload is implemented by 'APIUpload'
            APIUpload api = GetUploadAPI(files, fileUploadProgress);
            // Sharing the token lets Stop or the caller cancel the inner request too.
            api.ReqCancellation = this.mReqCancellation;
            api.ActionCallback = new Action<FuncResult<long>>((obj) =>
            {
                try
                {
                    // why refact: we need cancel 'retry'
                    if (this.stopped)
                    {
                        retResult(obj);
                        return;
                    }

                    if (!obj.Result)
                    {
                        // Failures with a status above Successful and below Waiting, other than
                        // UploadedFileChanged, and those at or above Waiting are thrown into the
                        // catch blocks. Those blocks log the failure and hand the result to
                        // retResult without retrying; the remaining failures reach the retry path.
                        if (obj.status > (int)EnumFMErrorCode.Successful && obj.status != (int)EnumFMErrorCode.UploadedFileChanged && obj.status < (int)EnumSNRequestError.Waiting)
                        {
                            throw new OperationCanceledException("Caught err when uploading. errorCode=" + obj.status + "; descr=" + obj.Description);
                        }
                        else if (obj.status >= (int)EnumSNRequestError.Waiting) // 1000
                        {
                            throw new Exception(obj.Description);
                        }

                        // The window counts from the first attempt, whose time is carried through
                        // every retry, so retries stop after five minutes.
                        TimeSpan ts = DateTime.Now.Subtract(firstRequest);
                        if (ts.TotalMinutes > 5)
                        {
                            LogUtil.LogError(String.Format("Upload file {0} failed, parent={1}, cost={2}ms, api-status={3}, api-descr={4}", files[0].FilePath, this.mParentPath, ts.TotalMilliseconds, obj.status, obj.Description));
                            retResult(obj);
                            return;
                        }

                        mReqCancellation.ThrowIfCancellationRequested();

                        int sleepTime = 2000;

                        string errMsg = String.Format("Upload file failed, will retry after {0} ms; triedTimes: {1};", sleepTime, triedTimes);
                        LogUtil.LogError(errMsg);
                        LogUtil.Trace(errMsg);

                        // The position may change if upload request has already be sent;
                        // have to adjust the progress
                        UploadFileInfo firstFile = files[0];
                        // Bytes already read from the block stream are subtracted from progress
                        // before the resend, e.g. 1 MB read before a failure lowers the total by 1
                        // MB so it is not counted twice.
                        long progressOffset = firstFile.FileStreamReader.Position;
                        if (fileUploadProgress != null)
                        {
                            fileUploadProgress(new ProgressInfo() { DoneSize = -1 * progressOffset, DoneThisTime = -1 * progressOffset });
                        }

                        // The same block stream is rewound and reused by the next attempt.
                        firstFile.FileStreamReader.Seek(0, SeekOrigin.Begin);

                        // The two-second wait blocks the thread that delivered this callback.
                        Thread.Sleep(sleepTime);
                        // retry it
                        UploadBlock(files, fileUploadProgress, retResult, ++triedTimes, firstRequest);
                    }
                    else
                    {
                        retResult(obj);
                    }
                }
                catch (OperationCanceledException opcancelExc)
                {
                    LogUtil.Trace(files[0].FileName + " --- UploadBlock ---> " + opcancelExc.Message + 
                                  "\r" + opcancelExc.StackTrace);
                    LogUtil.LogError(files[0].FileName + " --- UploadBlock ---> " + opcancelExc.Message + 
                                     "\r" + opcancelExc.StackTrace);
                    retResult(obj);
                }
                catch (Exception exc)
                {
                    LogUtil.Trace(String.Format("{0}\r{1} --- {2} ---> {3} --- {4}", 
                                                files[0].FileName, obj.status, obj.Description, exc.Message, exc.StackTrace));
                    LogUtil.LogError(String.Format("{0}\r{1} --- {2}  ---> {3} --- {4}", 
                                                   files[0].FileName, obj.status, obj.Description, exc.Message, exc.StackTrace));
                    retResult(obj);
                }
            });

            api.SendRequestToServer();
        }

        #region inherited methods
        /// <summary>
        /// Left empty because completion is reported from startUpload through ActionCallback.
        /// </summary>
        protected override void EndRequestToServer(FuncResult<bool> fRet)
        {
        }

        /// <summary>
        /// Stop the uploading
        /// </summary>
        /// <returns></returns>
        public bool Stop()
        {
            // A zero count means both loops have already signalled their end, so there is nothing
            // to stop.
            if (mCountdEvt.CurrentCount == 0)
                return false;

            // cancel only execute callback(check cancellation),
            // but the callback is executed, file is already uploaded;
            cancellationSource.Cancel();

            // A count below four means at least one loop has signalled. When neither has started,
            // Stop only cancels and returns without waiting.
            if (mCountdEvt.CurrentCount < maxThreadCount)
            {
                // Only the prepare task started: two signals stand in for the upload loop, and the
                // wait ends when the prepare task signals its own end.
                if (isPrepareThreadActive && !isUploadThreadActive)
                {
                    if (mCountdEvt.CurrentCount > 0)
                    {
                        mCountdEvt.Signal();    // actual download thd
                    }
                    if (mCountdEvt.CurrentCount > 0)
                    {
                        mCountdEvt.Signal();    // prepare data thd
                    }
                    LogUtil.Trace(String.Format("Download stop {0} --- mCountdEvt.CurrentCount {1}\r",
                                              newProInfo.CurrObjName, mCountdEvt.CurrentCount));
                    SpinWait.SpinUntil((() =>
                    {
                        return mCountdEvt.CurrentCount == 0;
                    }));
                }
                else if (!isPrepareThreadActive && isUploadThreadActive)
                {
                    if (mCountdEvt.CurrentCount > 0)
                    {
                        mCountdEvt.Signal();    // prepare data thd
                    }
                    if (mCountdEvt.CurrentCount > 0)
                    {
                        mCountdEvt.Signal();    // actual download thd
                    }
                    LogUtil.Trace(String.Format("Download stop {0} --- mCountdEvt.CurrentCount {1}\r",
                                              newProInfo.CurrObjName, mCountdEvt.CurrentCount));
                    SpinWait.SpinUntil((() =>
                    {
                        return mCountdEvt.CurrentCount == 0;
                    }));
                }
                else if (isPrepareThreadActive && isUploadThreadActive)
                {
                    LogUtil.Trace(String.Format("Download stop {0} --- mCountdEvt.CurrentCount {1}\r", 
                                              newProInfo.CurrObjName, mCountdEvt.CurrentCount));
                    SpinWait.SpinUntil((() =>
                    {
                        return mCountdEvt.CurrentCount == 0;
                    }));
                }
            }

            return true;
        }
        
        /// <summary>
        /// Start the uploading
        /// </summary>
        public bool Start()
        {
            // Refuses to start while any block is still in flight.
            if (uploadThdCount > 0)
                return false;

            // reset stop flag
            this.errMsg = string.Empty;
            // Restores the count to its initial four so Stop can again track both loops.
            mCountdEvt.Reset();
            this.stopped = false;
            isPrepareThreadActive = false;
            isUploadThreadActive = false;
            this.finishedReading = false;
            // A fresh linked source is needed because Stop may have cancelled the previous one;
            // ReqCancellation is the caller's token set in the constructor.
            this.cancellationSource = CancellationTokenSource.CreateLinkedTokenSource(ReqCancellation);

            this.SendRequestToServer();
            return true;
        }

        /// <summary>
        /// Restart the uploading
        /// </summary>
        public bool Restart()
        {
            // Reading starts again from offset 0, and that first block is 32 KB.
            this.uploadedPos = 0;
            return this.Start();
        }
        #endregion
    }
}
