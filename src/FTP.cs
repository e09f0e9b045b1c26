/*
 * Performs blocking FTP operations against one fixed server folder through FtpWebRequest with a
 * fixed login. Every method appends its path arguments straight onto FTP_PATH and logs the full
 * URL. Each catches only WebException, logs it, and then returns false, an empty or partial list,
 * or default(T). MakeDirectory calls DirectoryExist first, and both existence checks read a
 * detailed listing and compare the last space-separated word of each line with the name sought.
 * Files go up from an in-memory byte array, optionally encrypted, and come down either to a local
 * file or parsed as JSON.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using UnityEngine;

public class FTP
{
    #region Setting
    public const string FTP_USERNAME = "FTP_USERNAME_PLACEHOLDER";
    public const string FTP_PASSWORD = "FTP_PASSWORD_PLACEHOLDER";
    #endregion

    #region readonly
    /// <summary>
    /// Base URL for every request, ending in the name of EArea.TW and a doubled slash; caller paths
    /// are concatenated after it with no separator added.
    /// </summary>
    public static readonly string FTP_PATH = "ftp://ftp.gameserver.example//" + EArea.TW.ToString() + "//";
    #endregion

    #region Upload/Rename
    /// <summary>
    /// localDirectoryPath and fileName are joined with no separator, so the directory must end in
    /// one; the same fileName names the remote file.
    /// </summary>
    public static void Upload(string localDirectoryPath, string fileName, string ftpDirectoryPath, bool encrypt = false)
    {
        Debug.Log("FTP UploadFile " + FTP_PATH + ftpDirectoryPath + fileName);

        try
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(FTP_PATH + ftpDirectoryPath + fileName);
            request.Method = WebRequestMethods.Ftp.UploadFile;
            request.Credentials = new NetworkCredential(FTP_USERNAME, FTP_PASSWORD);

            // The whole file is read into memory; a missing local file throws an I/O exception,
            // which the WebException handler does not catch.
            byte[] buffer = File.ReadAllBytes(localDirectoryPath + fileName);
            if (encrypt)
            {
                // When encrypt is true, the bytes become CryptUtils output under the project key
                // and IV, and ContentLength below then gives the encrypted size.
                buffer = CryptUtils.EnCrypt(buffer, ProjectSetting.Project_EnCrypt_Key,
                                                 ProjectSetting.Project_EnCrypt_IV);
            }

            request.ContentLength = buffer.Length;
            // Closing the stream ends the upload data; GetResponse then waits for the server's
            // reply.
            Stream stream = request.GetRequestStream();
            stream.Write(buffer, 0, buffer.Length);
            stream.Close();

            FtpWebResponse response = (FtpWebResponse)request.GetResponse();
            response.Close();
        }
        catch (WebException ex)
        {
            Debug.LogException(ex);
        }
    }

    /// <summary>
    /// renameToPath goes into RenameTo unchanged while originPath is appended to FTP_PATH; the
    /// request waits up to 60 seconds.
    /// </summary>
    public static void Rename(string originPath, string renameToPath)
    {
        Debug.Log("FTP Rename " + FTP_PATH + originPath);

        try
        {
            FtpWebRequest ftpRequest = (FtpWebRequest)WebRequest.Create(FTP_PATH + originPath);
            ftpRequest.Credentials = new NetworkCredential(FTP_USERNAME, FTP_PASSWORD);
            ftpRequest.Method = WebRequestMethods.Ftp.Rename;
            ftpRequest.Timeout = 60000;
            ftpRequest.RenameTo = renameToPath;
            FtpWebResponse ftpResponse = (FtpWebResponse)ftpRequest.GetResponse();
            ftpResponse.Close();
        }
        catch (WebException ex)
        {
            Debug.LogException(ex);
        }
    }
    #endregion

    #region create/exist
    /// <summary>
    /// Returns without a request when DirectoryExist finds the name; a failed check, including one
    /// that hit an error, leads to a create attempt.
    /// </summary>
    public static void MakeDirectory(string directoryPath)
    {
        if (DirectoryExist(directoryPath)) return;

        Debug.Log("FTP MakeDirectory " + FTP_PATH + directoryPath);

        try
        {
            FtpWebRequest ftpRequest = (FtpWebRequest)WebRequest.Create(FTP_PATH + directoryPath);
            ftpRequest.Credentials = new NetworkCredential(FTP_USERNAME, FTP_PASSWORD);
            ftpRequest.Method = WebRequestMethods.Ftp.MakeDirectory;
            ftpRequest.Timeout = 60000;

            FtpWebResponse ftpResponse = (FtpWebResponse)ftpRequest.GetResponse();
            ftpResponse.Close();
        }
        catch (WebException ex)
        {
            Debug.LogException(ex);
        }
    }

    /// <summary>
    /// Lists directoryPath in detailed form and returns true at the first line whose last
    /// space-separated word equals fileName exactly, case included.
    /// </summary>
    public static bool FileExist(string directoryPath, string fileName)
    {
        Debug.Log("FTP FileExist " + FTP_PATH + directoryPath);

        try
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(FTP_PATH + directoryPath);
            request.Method = WebRequestMethods.Ftp.ListDirectoryDetails;
            request.Credentials = new NetworkCredential(FTP_USERNAME, FTP_PASSWORD);

            FtpWebResponse response = (FtpWebResponse)request.GetResponse();
            Stream listStream = response.GetResponseStream();
            StreamReader myStreamReader = new StreamReader(listStream);
            string fileDirectory = string.Empty;
            while (fileDirectory != null)
            {
                fileDirectory = myStreamReader.ReadLine();
                // A null ReadLine marks the end of the listing; continue returns to the loop test,
                // which then stops.
                if (fileDirectory == null) continue;

                // Example: a line ending in " 42 a.txt" yields "a.txt"; a name containing spaces
                // yields only its last word and so never matches.
                fileDirectory = fileDirectory.Substring(fileDirectory.LastIndexOf(" ") + 1);
                if (fileDirectory.Equals(fileName))
                {
                    myStreamReader.Close();
                    response.Close();
                    return true;
                }
            }
            myStreamReader.Close();
            response.Close();

            return false;
        }
        catch (WebException ex)
        {
            Debug.LogException(ex);
            return false;
        }
    }

    /// <summary>
    /// Splits directoryPath at its last '/', lists the part up to and including that slash, and
    /// looks there for the remaining segment.
    /// </summary>
    public static bool DirectoryExist(string directoryPath)
    {
        Debug.Log("FTP DirectoryExist " + FTP_PATH + directoryPath);

        try
        {
            // Example: "patch/android" gives lastIndex 5, lists FTP_PATH + "patch/" and seeks
            // "android"; with no '/' lastIndex is -1, so the base folder is listed and the whole
            // path is sought.
            int lastIndex = directoryPath.LastIndexOf("/");
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(FTP_PATH + directoryPath.Substring(0,lastIndex+1));
            request.Method = WebRequestMethods.Ftp.ListDirectoryDetails;
            request.Credentials = new NetworkCredential(FTP_USERNAME, FTP_PASSWORD);

            FtpWebResponse response = (FtpWebResponse)request.GetResponse();
            Stream listStream = response.GetResponseStream();
            StreamReader myStreamReader = new StreamReader(listStream);
            string fileDirectory = string.Empty;
            while (fileDirectory != null)
            {
                fileDirectory = myStreamReader.ReadLine();
                if (fileDirectory == null) continue;

                fileDirectory = fileDirectory.Substring(fileDirectory.LastIndexOf(" ") + 1);
                if (fileDirectory.Equals(directoryPath.Substring(lastIndex + 1, directoryPath.Length - (lastIndex + 1))))
                {
                    myStreamReader.Close();
                    response.Close();
                    return true;
                }
            }
            myStreamReader.Close();
            response.Close();

            return false;
        }
        catch (WebException ex)
        {
            Debug.LogException(ex);
            return false;
        }
    }
    #endregion

    #region list
    /// <summary>
    /// Returns the names from a plain name listing, one per line; after a WebException it holds
    /// whatever was read before it, possibly nothing, and is never null.
    /// </summary>
    public static List<string> ListDirectory(string directoryPath)
    {
        Debug.Log("FTP ListDirectory " + FTP_PATH + directoryPath + "//");

        List<string> files = new List<string>();

        try
        {
            // Appends "//" after directoryPath, the same ending FTP_PATH itself has.
            FtpWebRequest ftpRequest = (FtpWebRequest)WebRequest.Create(FTP_PATH + directoryPath + "//");
            ftpRequest.Credentials = new NetworkCredential(FTP_USERNAME, FTP_PASSWORD);
            ftpRequest.Method = WebRequestMethods.Ftp.ListDirectory;
            ftpRequest.Timeout = 60000;

            FtpWebResponse response = (FtpWebResponse)ftpRequest.GetResponse();
            using (Stream responseStream = response.GetResponseStream())
            {
                using (StreamReader reader = new StreamReader(responseStream))
                {
                    while (!reader.EndOfStream)
                    {
                        files.Add(reader.ReadLine());
                    }
                }
            }

            response.Close();
        }
        catch (WebException ex)
        {
            Debug.LogException(ex);
        }

        return files;
    }
    #endregion

    #region DownloadFile
    /// <summary>
    /// Saves the remote file as localDirectoryPath + "/" + fileName, replacing any local file of
    /// that name.
    /// </summary>
    public static void DownloadFile(string ftpDirectoryPath, string fileName, string localDirectoryPath)
    {
        Debug.Log("FTP DownloadFile " + FTP_PATH + ftpDirectoryPath + "//" + fileName);

        try
        {
            FtpWebRequest ftpRequest = (FtpWebRequest)WebRequest.Create(FTP_PATH + ftpDirectoryPath + "//" + fileName);
            ftpRequest.Method = WebRequestMethods.Ftp.DownloadFile;
            ftpRequest.Credentials = new NetworkCredential(FTP_USERNAME, FTP_PASSWORD);
            ftpRequest.UsePassive = true;
            // UseBinary false asks for an ASCII-mode transfer, so the server may convert line
            // endings; KeepAlive false closes the control connection after this request.
            ftpRequest.UseBinary = false;
            ftpRequest.KeepAlive = false;

            FtpWebResponse ftpResponse = ftpRequest.GetResponse() as FtpWebResponse;
            Stream ftpStream = ftpResponse.GetResponseStream();
            byte[] buffer = new byte[1024];
            using (ftpResponse)
            using (Stream file = File.Create(localDirectoryPath + "/" + fileName))
            {
                // Copies in 1024-byte chunks until Read returns 0, which marks the end of the
                // download.
                while (true)
                {
                    int readCount = ftpStream.Read(buffer, 0, buffer.Length);

                    if (readCount == 0)
                    {
                        break;
                    }

                    file.Write(buffer, 0, readCount);
                }
            }
        }
        catch (WebException ex)
        {
            Debug.LogException(ex);
        }
    }

    /// <summary>
    /// Reads the whole remote file as text and deserializes it as JSON into T. A WebException
    /// yields default(T), which is null for reference types. JSON parsing errors are not
    /// WebExceptions, so they reach the caller.
    /// </summary>
    public static T DownloadFile<T>(string filePath, bool deCode = false)
    {
        T result = default(T);
    
        try
        {
            Debug.Log("FTP DownloadFile " + FTP_PATH + filePath);
    
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(FTP_PATH + filePath);
            request.Method = WebRequestMethods.Ftp.DownloadFile;
            request.Credentials = new NetworkCredential(FTP_USERNAME, FTP_PASSWORD);
            request.UsePassive = true;
            request.UseBinary = false;
            request.KeepAlive = false;
    
            FtpWebResponse response = request.GetResponse() as FtpWebResponse;
            Stream stream = response.GetResponseStream();
            using (StreamReader reader = new StreamReader(stream))
            {
                result = JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
            }
            response.Close();
            return result;
        }
        catch (WebException ex)
        {
            Debug.LogException(ex);
        }
        return result;
    }
    #endregion
}
