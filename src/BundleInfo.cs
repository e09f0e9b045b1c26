/*
 * Holds per-bundle records and moves them to and from JSON text with Newtonsoft.Json.
 * BundleContainer maps a key to a BundleInfo. Save writes the version and that map as indented
 * JSON, and Load parses such text back into a new container. LoadingInfo keeps one WWW with a name
 * and reports its progress, and RMSData offers a path-splitting helper.
 */
using System;
using System.IO;
using System.Collections.Generic;

using UnityEngine;

using Newtonsoft.Json;


public class RMSUnityObject
{
  public UnityEngine.Object data { get; set; }
}

public class RMSSystemObject
{
  public System.Object data { get; set; }
}

public class RMSBytes
{
  public byte[] data { get; set; }
}

[Serializable]
public class BundleInfo
{
  public string name = string.Empty;
  public string path = string.Empty;
  public List<string> assets = new List<string>();
  public List<string> dependencies = new List<string>();
  public long crc = 0;
  public long size = 0;
  public bool late = false;

  public BundleInfo() { }

  /// <summary>
  /// The lists are copied, so later changes to the caller's lists do not reach this record. With
  /// assets null the bundle lists only itself: name "ui" gives assets ["ui"]. With dependencies
  /// null the list stays empty.
  /// </summary>
  public BundleInfo(string name, string path, long crc, long size, bool late, List<string> assets, List<string> dependencies)
  {
    this.name = name;
    this.path = path;
    this.crc = crc;
    this.size = size;
    this.late = late;
    if (assets != null)
      this.assets.AddRange(assets);
    else
      this.assets.Add(name);
    if (dependencies != null)
      this.dependencies.AddRange(dependencies);
  }
}

[Serializable]
public class BundleContainer
{
  public string version = string.Empty;
  public Dictionary<string, BundleInfo> bundles = new Dictionary<string, BundleInfo>();
  public BundleContainer() { }
  /// <summary>
  /// The first entry for a key wins, and a repeat is logged and dropped. Exceptions from the map,
  /// such as one for a null key, are caught and logged instead of thrown.
  /// </summary>
  public void AddAssetsInfo(string key, BundleInfo data)
  {
    try
    {
      if (!bundles.ContainsKey(key))
      {
        bundles.Add(key, data);
      }
      else
      {
        Debug.LogError("Repeat to add : " + data.path + " : " + key);
      }
    }
    catch
    {
      Debug.LogError("Add Data Error : " + key);
    }
  }

  public void Clear()
  {
    version = string.Empty;
    bundles.Clear();
  }

  public static BundleContainer Load(string filePath)
  {
    using (StreamReader reader = new StreamReader(filePath))
    {
      return JsonConvert.DeserializeObject<BundleContainer>(reader.ReadToEnd());
    }
  }

  /// <summary>
  /// Writes to directoryPath/fileName.txt and replaces any file already there: ("Out", "list")
  /// gives "Out/list.txt".
  /// </summary>
  public void Save(string directoryPath, string fileName, bool isCrypt = false)
  {
    if (!Directory.Exists(directoryPath))
      Directory.CreateDirectory(directoryPath);

    string file_path = string.Format("{0}/{1}.txt", directoryPath, fileName);
    using (StreamWriter writer = new StreamWriter(file_path))
    {
      string output = JsonConvert.SerializeObject(this, Formatting.Indented);
      writer.Write(output);
    }
  }
}

[Serializable]
public class GetData
{
  #region === VARIABLES & PROPERTIES ===
  //============================================================
  // GET & SET(READ EXCLUSIVE) : PUBLIC
  //============================================================
  public int UseCount { get; set; }
  public string AssetName { get; set; }
  #endregion // === VARIABLES & PROPERTIES ===
  #region === CONSTRUCTORS / INIT / DESTROY... ===
  //============================================================
  // CONSTRUCTORS/INIT/DESTROY...
  //============================================================
  public GetData(int num, string name)
  {
    UseCount = num;
    AssetName = name;
  }
  #endregion // === CONSTRUCTORS / INIT / DESTROY... ===
}

public class LoadingInfo
{
  private WWW mWWW = null;
  private string mName = string.Empty;

  public string Name
  {
    get { return mName; }
  }
  /// <summary>
  /// Reads as 0 when no WWW is set, when the WWW reports an error, or when reading it throws, so
  /// callers always get a number.
  /// </summary>
  public float Progress
  {
    get
    {
      try
      {
        if (mWWW != null && string.IsNullOrEmpty(mWWW.error))
        {
          return mWWW.progress;
        }
      }
      catch
      {
        return 0.0f;
      }
      return 0.0f;
    }
  }

  public void Clear()
  {
    mName = string.Empty;
    if (mWWW != null)
      mWWW.Dispose();
    mWWW = null;
  }

  /// <summary>
  /// LoadingInfo owns the WWW it holds: the previous one is disposed here when replaced, and also
  /// on Clear.
  /// </summary>
  public void SetInfo(string name, WWW www)
  {
    mName = name;
    if (mWWW != null)
      mWWW.Dispose();
    mWWW = www;
  }
}

[Serializable]
public class RMSData
{
  /// <summary>
  /// Splits at the last chkstr. A negative kind keeps the part before it; otherwise kind is the
  /// offset past it. For "a/b/c.png" and "/", kind -1 gives "a/b" and kind 1 gives "c.png". When
  /// chkstr is missing or sits at index 0, a negative kind gives an empty string and any other kind
  /// gives the whole path.
  /// </summary>
  public static string GetSubString(string path, string chkstr, int kind)
  {
    int idx = path.LastIndexOf(chkstr);
    if (kind < 0)
    {
      if (idx <= 0)
        return string.Empty;
      else
        return path.Substring(0, idx);
    }
    else
    {
      if (idx <= 0)
        return path;
      else
        return path.Substring(idx + kind);
    }
  }
}
