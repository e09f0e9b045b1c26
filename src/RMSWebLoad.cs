/*
 * Tracks bundle downloads and their decompression as one batch held in static state. Download
 * registers a RequestState in downloadList and adds its size to the running total. The transfer
 * fills the save file, and the finished entry then moves into decompressQueue on the main thread.
 * The done property must be polled: each poll starts the next decompression coroutine when none is
 * running. It returns true, after resetting all state, once everything is drained or errorMsg has
 * been set. Only one decompression runs at a time, tracked by decompressCoroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using UnityEngine;

public static class RMSWebLoad
{
    /// <summary>
    /// Size in bytes of each RequestState's readBuffer and of every BeginRead request: 10240.
    /// </summary>
    public const int BUFFER_SIZE = 1024 * 10;

    #region Private Property

    /// <summary>
    /// Any non-empty value ends the batch on the next poll of done; network callbacks and
    /// decompression failures both set it.
    /// </summary>
    public static string errorMsg = string.Empty;
    /// <summary>
    /// Non-null while a decompression coroutine is running; done starts a new one only when this is
    /// null.
    /// </summary>
    private static Coroutines.CoroutineInfo decompressCoroutine = null;

    #endregion

    #region Public Property

    public static List<RequestState> downloadList = new List<RequestState>();
    public static Queue<RequestState> decompressQueue = new Queue<RequestState>();
    static Queue<string> decompressQueue_StreammingBundle = new Queue<string>();


    /// <summary>
    /// Increased with Interlocked.Add from read callbacks, which may run off the main thread.
    /// </summary>
    public static long downloadedSize = 0;
    static long totalDownloadSize = 0;

    static float decompressedCount = 0;
    public static float totalDecompressCount = 0;

    /// <summary>
    /// 下载进度
    /// </summary>
    public static float downloadProgress
    {
        get
        {
            if(totalDownloadSize == 0)
            {
                return 0;
            }

            // Example: 5242880 of 20971520 bytes gives 0.25; when nothing is registered, the total
            // is 0 and the progress is reported as 0 instead of dividing.
            return (float)downloadedSize / totalDownloadSize;
        }
    }

    /// <summary>
    /// 解压进度
    /// </summary>
    public static float decompressProgress
    {
        get
        {
            if (totalDecompressCount == 0)
            {
                return 0;
            }

            // Example: 3 finished of 4 counted gives 0.75.
            return decompressedCount / totalDecompressCount;
        }
    }

    public static bool downloadDone
    {
        get
        {
            return downloadList.Count == 0;
        }
    }

    public static bool done
    {
        get
        {
            // Success requires every stage to be empty and no coroutine to be running; Reset then
            // zeroes the counters, so both progress values drop back to 0 once done reports true.
            if (downloadList.Count == 0 && decompressQueue.Count == 0 && decompressQueue_StreammingBundle.Count == 0 && decompressCoroutine == null)
            {
                Reset();
                return true;
            }

            // An error takes priority over pending work: the global resource state becomes
            // LoadDataError and all downloads and queues are dropped.
            if (!string.IsNullOrEmpty(errorMsg))
            {
                CGResource.state = CGResource.EState.LoadDataError;
                Reset();
                return true;
            }

            string tempDecompressName = string.Empty;

            try
            {
                // Downloaded bundles are taken before streaming bundles, and at most one coroutine
                // is started per poll.
                if (decompressCoroutine == null)
                {
                    if (decompressQueue.Count > 0)
                    {
                        RequestState tempState = decompressQueue.Dequeue();
                        tempDecompressName = tempState.bundleInfo.name;
                        decompressCoroutine = Coroutines.Start(Decompress(tempState));

                    }
                    else if (decompressQueue_StreammingBundle.Count > 0)
                    {
                        string assetName = decompressQueue_StreammingBundle.Dequeue();
                        tempDecompressName = assetName;
                        decompressCoroutine = Coroutines.Start(Decompress(assetName));
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception while starting a coroutine becomes errorMsg, so the next poll ends
                // the batch.
                errorMsg = ex.Message;
                Debug.LogErrorFormat("Decompress fail {0}", tempDecompressName);
            }

            return false;
        }
    }
    #endregion

    #region Public Method

    /// <summary>
    /// 重设
    /// </summary>
    public static void Reset()
    {
        // Removes the first entry max times and clears each entry's request and streams before
        // dropping it; max is read once because the list shrinks during the loop.
        for (int i = 0, max = downloadList.Count; i < max; i++)
        {
            downloadList[0].Clear();
            downloadList.RemoveAt(0);
        }

        totalDownloadSize = 0;
        downloadedSize = 0;

        decompressQueue.Clear();
        decompressQueue_StreammingBundle.Clear();


        if (decompressCoroutine != null)
        {
            // Stopping the running coroutine means its counter update and callback never happen.
            decompressCoroutine.Stop();
            decompressCoroutine = null;
        }

        totalDecompressCount = 0;
        decompressedCount = 0;
    }

    #region Resource Bundle

    /// <summary>
    /// 下载资源包
    /// </summary>
    /// <param name="bundleInfo">所使用的BundleInfo</param>
    /// <param name="loadPath">下载地址</param>
    /// <param name="savePath">保存路径</param>
    public static void Download(BundleInfo bundleInfo, string loadPath, string savePath, bool isPackage, Action<BundleInfo> callback)
    {
        // 初始下载队列大小
        totalDownloadSize += bundleInfo.size;

        Debug.Log("Download Start : " + bundleInfo.name);

        // This RequestState is shared by the download code, the main-thread handoff and
        // Decompress; downloadList holds it until its final read.
        RequestState requestState = new RequestState(bundleInfo, savePath, isPackage, callback);
        requestState.loadPath = loadPath;
        downloadList.Add(requestState);
        // The transfer itself is handed to RMSDownlaod; this method only registers the request and
        // counts its size.
        RMSDownlaod.Download(requestState);
    }

    public static void Download_old(BundleInfo bundleInfo, string loadPath, string savePath, bool isPackage, Action<BundleInfo> callback)
    {
        // 初始下载队列大小
        totalDownloadSize += bundleInfo.size;

        Debug.Log("Download Start : " + bundleInfo.name);

        RequestState requestState = new RequestState(bundleInfo, savePath, isPackage, callback);
        downloadList.Add(requestState);
        // The response and reads are handled asynchronously, first by OnResponse and then by
        // OnRead, which hands the finished entry back through Loom.
        Loom.Initialize();
        requestState.request = WebRequest.Create(loadPath);
        requestState.request.BeginGetResponse(OnResponse, requestState);
    }

    /// <summary>
    /// 解压资源的StreammingBundle
    /// </summary>
    /// <param name="streammingBundlePath"></param>
    public static void DecompressStreammingBundle(string streammingBundlePath)
    {
        // Counted right away so decompressProgress includes it before it starts; downloaded
        // bundles are counted only when their download finishes.
        totalDecompressCount++;
        decompressQueue_StreammingBundle.Enqueue(streammingBundlePath);
    }

    #endregion

    #endregion

    #region Private Method

    /// <summary>
    /// 请求回调
    /// </summary>
    /// <param name="asyncResult"></param>
    static void OnResponse(IAsyncResult asyncResult)
    {
        string tempDownloadName = string.Empty;

        try
        {
            RequestState requestState = (RequestState)asyncResult.AsyncState;
            // The URL is captured first so the error log can name it even if EndGetResponse
            // throws.
            tempDownloadName = requestState.request.RequestUri.OriginalString;
            requestState.response = requestState.request.EndGetResponse(asyncResult);
            requestState.responseStream = requestState.response.GetResponseStream();
            // Starts the read chain: each OnRead issues the next BeginRead into the same buffer
            // until a read returns 0.
            requestState.responseStream.BeginRead(requestState.readBuffer, 0, BUFFER_SIZE, OnRead, requestState);
        }
        catch (Exception ex)
        {
            errorMsg = ex.Message;
            Debug.LogError("Download " + tempDownloadName+" Fail !! "+errorMsg);
        }
    }

    /// <summary>
    /// 读取回调
    /// </summary>
    /// <param name="asyncResult"></param>
    static void OnRead(IAsyncResult asyncResult)
    {
        try
        {
            RequestState requestState = (RequestState)asyncResult.AsyncState;
            int read = requestState.responseStream.EndRead(asyncResult);

            if (read > 0)
            {
                if (requestState.saveFileStream == null)
                {
                    // The save file is created on the first non-empty chunk; FileMode.Create
                    // truncates any file already at savePath.
                    requestState.saveFileStream = new FileStream(requestState.savePath, FileMode.Create);
                }

                Interlocked.Add(ref downloadedSize, read);
                requestState.saveFileStream.Write(requestState.readBuffer, 0, read);

                requestState.responseStream.BeginRead(requestState.readBuffer, 0, BUFFER_SIZE, OnRead, requestState);
            }
            else
            {
                Debug.Log("Download Done : " + requestState.bundleInfo.name);
                // Clear flushes and closes the save file before the entry is queued, so Decompress
                // can open savePath afterwards.
                requestState.Clear();
                // The shared list and queue change only on the main thread, which polls them.
                Loom.QueueOnMainThread(() =>
                {
                    downloadList.Remove(requestState);

                    // Counting here keeps totalDecompressCount in step with the entries actually
                    // enqueued.
                    totalDecompressCount++;
                    decompressQueue.Enqueue(requestState);
                });
            }
        }
        catch (Exception ex)
        {
            errorMsg = ex.Message;
            Debug.LogError(errorMsg);
        }
    }

    /// <summary>
    /// 解压缩资源包
    /// </summary>
    /// <param name="requestState">"所使用的RequestState"</param>
    static IEnumerator Decompress(RequestState requestState)
    {
        // A failure here ends the run through errorMsg; otherwise done would wait for this
        // coroutine forever.
        bool decompressed = false;
        try
        {
            using (FileStream fileStream = new FileStream(requestState.savePath, FileMode.Open))
            {
                using (BinaryReader binaryReader = new BinaryReader(fileStream))
                {
                    if (requestState.isPackage)
                    {
                        // Packages pass the whole file's bytes to DataReadAndDecompress. Other
                        // bundles go to CompressManager.Decompress, with the bundle name plus
                        // ".unity3d" under the local resource path as the target.
                        yield return Coroutines.Start(CompressManager.DataReadAndDecompress(binaryReader.ReadBytes((int)fileStream.Length))).coroutine;
                    }
                    else
                    {
                        yield return Coroutines.Start(CompressManager.Decompress(binaryReader.ReadBytes((int)fileStream.Length), CGResource.GetResourceLocalPath(requestState.bundleInfo.name + RMSGlobal.RESOURCES_EXTENSION))).coroutine;
                    }
                }
            }
            decompressed = true;
        }
        finally
        {
            if (!decompressed)
            {
                // If an exception escapes, the lines after this block do not run and
                // decompressCoroutine stays set; the error branch of done then calls Reset, which
                // stops and clears it.
                errorMsg = "Decompress fail " + requestState.bundleInfo.name;
            }
        }

        Debug.Log("Decompress Done : " + requestState.bundleInfo.name);

        // The downloaded file is deleted only after the decompression step has returned.
        File.Delete(requestState.savePath);
        // Clearing this lets the next poll of done start the next queued item.
        decompressCoroutine = null;

        decompressedCount++;

        if (requestState.callback != null)
        {
            // The callback runs after the counter update, with the same BundleInfo that was passed
            // to Download.
            requestState.callback.Invoke(requestState.bundleInfo);
        }
    }

    /// <summary>
    /// 解压StreammingBundle
    /// </summary>
    /// <param name="assetName"></param>
    /// <returns></returns>
    private static IEnumerator Decompress(string assetName)
    {
        WWW www = new WWW(assetName.Contains("://") ? assetName : "file://" + assetName);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            byte[] compressAsset = www.bytes;
            Debug.LogWarningFormat("DataReadAndDecompress {0}", assetName);
            yield return CompressManager.DataReadAndDecompress(compressAsset);
        }
        else
        {
            // A load error ends the run through errorMsg, like a download error.
            Debug.LogErrorFormat("DecompressStreammingBundle Error : {0}", www.error);
            errorMsg = www.error;
        }
        // These lines run on both branches, so the item is counted as handled even after a load
        // error; errorMsg then decides the outcome on the next poll.
        www.Dispose(); www = null;

        Debug.Log("DataReadAndDecompress Done : " + assetName);
        decompressCoroutine = null;
        decompressedCount++;
    }

    #endregion

    #region Request State

    /// <summary>
    /// Per-download state passed through the async callbacks. It holds the network objects and the
    /// open save file, plus the bundle, destination and callback that Decompress needs later.
    /// </summary>
    public class RequestState
    {
        public byte[] readBuffer;
        public WebRequest request;
        public WebResponse response;
        public Stream responseStream;
        public FileStream saveFileStream;

        public BundleInfo bundleInfo;
        public string savePath;
        public bool isPackage;

        public Action<BundleInfo> callback;

        public string loadPath;
        public long downloadedSize;
        public long error_count;
        public RequestState(BundleInfo bundleInfo, string savePath, bool isPackage, Action<BundleInfo> callback)
        {
            this.bundleInfo = bundleInfo;
            this.savePath = savePath;
            this.isPackage = isPackage;
            this.callback = callback;

            // Each request gets its own buffer because reads for different downloads may be in
            // flight at the same time.
            readBuffer = new byte[BUFFER_SIZE];
            request = null;
            response = null;
            responseStream = null;
            saveFileStream = null;
        }

        /// <summary>
        /// Releases the request, response and streams and nulls each field, so a second call finds
        /// nothing to close; the save file is flushed before closing so buffered bytes reach the
        /// disk.
        /// </summary>
        public void Clear()
        {
            readBuffer = null;

            if (request != null)
            {
                request.Abort();
            }

            request = null;

            if (response != null)
            {
                response.Close();
            }

            response = null;

            if (responseStream != null)
            {
                responseStream.Close();
            }

            responseStream = null;

            if (saveFileStream != null)
            {
                saveFileStream.Flush();
                saveFileStream.Close();
            }

            saveFileStream = null;
        }
    }

    #endregion
}
