/*
 * Streams a file over HTTP into requestState.savePath chunk by chunk and retries on failure.
 * Download runs inside Loom.RunAsync, opens a ranged request starting at the bytes already
 * counted, and reads the first chunk in an inline callback. Later chunks go through OnRead, which
 * writes each chunk to the file and starts the next read. Byte counts and the finished hand-off go
 * through Loom.QueueOnMainThread, where a finished state moves from RMSWebLoad.downloadList into
 * decompressQueue. Exceptions go to RunErrorFail.
 */
using System;
using System.IO;
using System.Net;

using UnityEngine;

public static class RMSDownlaod
{
  /// <summary>
  /// Ends an asynchronous GetResponse started with this callback, then starts the same read chain
  /// as Download, with OnRead handling each chunk.
  /// </summary>
  private static void OnResponse(IAsyncResult asyncResult)
  {
    string url = string.Empty;
    RMSWebLoad.RequestState requestState = null;
    try
    {
      requestState = (RMSWebLoad.RequestState)asyncResult.AsyncState;
      url = requestState.request.RequestUri.OriginalString;

      requestState.response = requestState.request.EndGetResponse(asyncResult);

      // Initiate a new async operation to read the first chunk of data from the response data stream.
      requestState.responseStream = requestState.response.GetResponseStream();
      requestState.responseStream.BeginRead(requestState.readBuffer, 0, requestState.readBuffer.Length, new AsyncCallback(OnRead), requestState);

    }
    catch (Exception e)
    {
      RunErrorFail(requestState, e);
    }
  }

  /// <summary>
  /// Allows up to 10 retries per request. A failure with error_count 0 to 9 retries and counts up;
  /// the 11th failure stops and stores the message in RMSWebLoad.errorMsg. Before a retry, the
  /// request's bytes are taken out of the global total and its own count drops to 0, so Download
  /// truncates the file and asks again from byte 0.
  /// </summary>
  private static void RunErrorFail(RMSWebLoad.RequestState requestState, Exception e)
  {
    Loom.QueueOnMainThread(() =>
    {
      Debug.LogError("Download " + requestState.savePath + " Fail !! " + e.Message);
      Debug.LogError(e.StackTrace);
      if (requestState != null && requestState.error_count < 10)
      {
        RMSWebLoad.downloadedSize -= requestState.downloadedSize;
        requestState.downloadedSize = 0;
        requestState.error_count += 1;
        if (requestState.response != null)
          requestState.response.Close();
        Debug.LogErrorFormat("Download again !! {0}", requestState.savePath);
        RMSDownlaod.Download(requestState);
      }
      else
      {
        RMSWebLoad.errorMsg = e.Message;
        Debug.LogError("Close Download");
      }
    });
  }

  private static void OnRead(IAsyncResult asyncResult)
  {
    RMSWebLoad.RequestState requestState = null;
    try
    {
      requestState = (RMSWebLoad.RequestState)asyncResult.AsyncState;

      // Read data from the response stream.
      int read = requestState.responseStream.EndRead(asyncResult);
      if (read > 0)
      {
        if (requestState.saveFileStream == null)
          requestState.saveFileStream = new FileStream(requestState.savePath, FileMode.Create);

        Loom.QueueOnMainThread(() =>
        {
          RMSWebLoad.downloadedSize += read;
          requestState.downloadedSize += read;
        });
        requestState.saveFileStream.Write(requestState.readBuffer, 0, read);
        // The next read starts only after this chunk is written, because every read fills the same
        // readBuffer; chunks therefore reach the file in order.
        requestState.responseStream.BeginRead(requestState.readBuffer, 0, requestState.readBuffer.Length, new AsyncCallback(OnRead), requestState);
      }
      else
      {
        Debug.Log("Download Done : " + requestState.bundleInfo.name);
        requestState.Clear();
        // The shared list and queue change only on the main thread, which polls them.
        Loom.QueueOnMainThread(() =>
        {
          RMSWebLoad.totalDecompressCount += 1;
          RMSWebLoad.decompressQueue.Enqueue(requestState);

          RMSWebLoad.downloadList.Remove(requestState);
        });
      }
    }
    catch (Exception e)
    {
      RunErrorFail(requestState, e);
    }
  }

  public static void Download(RMSWebLoad.RequestState requestState)
  {
    if (requestState.saveFileStream == null)
      requestState.saveFileStream = new FileStream(requestState.savePath, FileMode.Create);
    // A retry asks again from downloadedSize, so the file keeps only the bytes before it.
    requestState.saveFileStream.SetLength(requestState.downloadedSize);

    // The body of this loop runs once per call: a failure breaks out, and any retry re-enters
    // Download through RunErrorFail.
    Loom.RunAsync(() =>
    {
      // try to download successfully. infinity.
      while (true)
      {
        try
        {
          requestState.request = WebRequest.Create(new Uri(requestState.loadPath));
          var downloadLength = requestState.downloadedSize;
          ((HttpWebRequest)requestState.request).AddRange(downloadLength);
          requestState.response = requestState.request.GetResponse();

          // Initiate a new async operation to read the first chunk of data from the response data stream.
          requestState.responseStream = requestState.response.GetResponseStream();
        }
        catch (Exception e)
        {
          RunErrorFail(requestState, e);
          break;
        }
        // This inline callback handles only the first chunk, in the same way as OnRead, and passes
        // every later chunk on to OnRead.
        requestState.responseStream.BeginRead(requestState.readBuffer, 0, requestState.readBuffer.Length, ar =>
         {
           try
           {
             var url = requestState.request.RequestUri.OriginalString;

             // Read data from the response stream.
             int read = requestState.responseStream.EndRead(ar);
             if (read > 0)
             {
               if (requestState.saveFileStream == null)
                 requestState.saveFileStream = new FileStream(requestState.savePath, FileMode.Create);

               Loom.QueueOnMainThread(() =>
               {
                 RMSWebLoad.downloadedSize += read;
                 requestState.downloadedSize += read;
               });
               requestState.saveFileStream.Write(requestState.readBuffer, 0, read);
               requestState.responseStream.BeginRead(requestState.readBuffer, 0, requestState.readBuffer.Length, new AsyncCallback(OnRead), requestState);
             }
             else
             {
               Debug.Log("Download Done : " + requestState.bundleInfo.name);
               requestState.Clear();
               Loom.QueueOnMainThread(() =>
               {
                 RMSWebLoad.totalDecompressCount += 1;
                 RMSWebLoad.decompressQueue.Enqueue(requestState);

                 RMSWebLoad.downloadList.Remove(requestState);
               });
             }
           }
           catch (Exception e)
           {
             RunErrorFail(requestState, e);
           }
         }, requestState);
        break;
      }
    });
  }
}
