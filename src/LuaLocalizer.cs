using UnityEngine;
using LuaInterface;
using System;
using System.Collections;
using System.IO;

public class LuaLocalizer : MonoBehaviour
{
    private const string LuaSAFolderName = "Lua";    //StreamingAssets 下的Lua Folder  
    private const string PathListFileName = "LuaScriptPathList.txt";

    static string LuaFileListPath;    //Lua FilePath List  
    static string LuaPersistentDataPath;
    
    static string[] LuaFilePathList;	//Lua FilePath List = LuaFilePathList TXT	  

    /// <summary>
    /// 將Lua Scroipts 從 StreamingAssets Folder TO PersittentDataPath 
    /// </summary>
    public static void CopyLuaFilesToPersistent( Action iCallback )
    {
        //Initial Loader Path
        LuaFileListPath = Path.Combine(Application.streamingAssetsPath, PathListFileName);
        LuaPersistentDataPath = Path.Combine(Application.persistentDataPath, LuaSAFolderName);

        // The old folder is deleted first so that scripts removed from the list do not stay behind
        // from an earlier copy.
        if (Directory.Exists(LuaPersistentDataPath))
        {
            Debug.LogWarning("※ PersistentDataPath 已存在 Lua Script，清除中...");
            Directory.Delete(LuaPersistentDataPath, true);
        }

        // The method returns before the copy finishes, so callers must wait for iCallback to know
        // the files are in place.
        Coroutines.Start(CopyProcess(iCallback));

        Debug.LogWarning("※ Copy .lua Files Over.");
    }

    private static IEnumerator CopyProcess( Action iCallback )
    {
        // The list must finish loading first, because the loop below reads LuaFilePathList, which
        // is set there.
        yield return GetFileListTXT(LuaFileListPath);  //Get Lua Loader List

		int _Counter = 0;
        foreach (var _FilePath in LuaFilePathList)
        {
            // A trailing newline in the list produces an empty last entry, which is skipped here.
            // The counter is not advanced for skipped entries, so the logged index counts only
            // non-empty paths.
            if (_FilePath == string.Empty)
            {
                Debug.LogWarning(string.Format("※ FilePath[{0}] is Empty.", _Counter));
                continue;
            }

            Debug.LogWarning(string.Format("※ _FilePath[{0}] - {1}", _Counter, _FilePath));

            string _FileSAPath = Path.Combine(Application.streamingAssetsPath, _FilePath);

            // Files are copied one at a time. A file that fails to load is logged and skipped
            // inside CopyLuaFile, and the loop carries on with the next one.
            yield return Coroutines.Start(CopyLuaFile(_FileSAPath)).coroutine;

            _Counter++;
        }

        Debug.LogWarning("※ Copy .lua Files Over.");

        iCallback.Invoke();
    }


    private static IEnumerator GetFileListTXT(string iPath)
    {
        Debug.LogWarning("※ ListPath : " + iPath);

        WWW www = new WWW(iPath.Contains("://") ? iPath : "file://" + iPath);

        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError("※ 取 LuaScriptPathList.txt 錯誤, www.Error : " + www.error);
            // When the list cannot be read, nothing is copied and CopyProcess still calls back.
            LuaFilePathList = new string[0];
            yield break;
        }

        string _wwwText = www.text;
        // Carriage returns are removed so that a list saved with CRLF line endings splits into
        // clean paths.
        if (_wwwText.Contains("\r"))
        {
            _wwwText = _wwwText.Replace("\r", string.Empty);
        }

        LuaFilePathList = _wwwText.Split('\n');

        Debug.LogWarning("※ LuaFileCount : " + LuaFilePathList.Length);
    }


    private static IEnumerator CopyLuaFile(string iSAPath)
    {
        // Backslashes become forward slashes so that the path works as a URL. The length is
        // unchanged, which keeps the Remove call below aligned.
        iSAPath = iSAPath.Replace("\\", "/");
        Debug.LogWarning("※ LuaFilePath : " + iSAPath);

        WWW www = new WWW(iSAPath.Contains("://") ? iSAPath : "file://" + iSAPath);

        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError("※ 取 LuaFile 錯誤, www.Error : " + www.error);
            yield break;
        }

        byte[] _LuaCode = www.bytes;

        // The StreamingAssets prefix and one separator are stripped to get the relative path. For
        // example, "<sa>/Lua/main.lua" becomes "Lua/main.lua" and is written to
        // "<persistent>/Lua/main.lua". This relies on iSAPath starting with streamingAssetsPath.
        string _WritePath = Path.Combine(Application.persistentDataPath, iSAPath.Remove(0, Application.streamingAssetsPath.Length + 1));
        string _WriteFolder = Path.GetDirectoryName(_WritePath);

        Debug.LogWarning("※ _WritePath : " + _WritePath);

        if (!Directory.Exists(_WriteFolder))
        {
            // CreateDirectory also creates any missing parent folders, so deeply nested script
            // paths work.
            Directory.CreateDirectory(_WriteFolder);
        }

        // WriteAllBytes overwrites any file that already exists at that path.
        File.WriteAllBytes(_WritePath, _LuaCode );
        
        Debug.LogWarning("※ Write File at Path : " + _WritePath);
    }
}
