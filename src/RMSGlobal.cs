/*
 * Keeps build and download settings for the resource pipeline as constants for an Android build.
 * It also provides helpers for file MD5 and CRC, zero padding, extension renaming and zlib
 * compression of whole files. Some paths are built from other constants at compile time. The
 * base-package folder names are properties rebuilt from the static RESOURCES_VERSION on every
 * read, so they follow whatever version was last assigned. CompressFile and DecompressFile both
 * pump data through CopyStream and differ only in how the zlib output stream is constructed.
 */
using System;
using System.IO;
using ComponentAce.Compression.Libs.zlib;
using UnityEngine;
using System.Security.Cryptography;

/// <summary>
/// 
/// RMSGlobal用于全局配置
/// 
/// RESOURCES_PATH_FOLDERNAME 根目录文件夹使用资源的新名称
/// 
/// 其他名称都由这个名称派生
/// 
/// </summary>
public class RMSGlobal
{
    // 项目名称
    public const string PROJECT_NAME = "ArtifactTW";

    // 游戏主场景名称
    public const string PROJECT_MAIN_SCENE = ("Assets/01.Scenes/Main.unity");

    // 空场景名称(切换场景过程中使用)
    public const string PROJECT_EMPTY_SCENE = ("Assets/01.Scenes/Empty.unity");

    public const string HTTP_PATH = "http://downloads.example/ArtifactTW/";

    #region 平台

    /// <summary>
    /// Platform folder name used by BASEPACKAGE_FTP_RES_LOCATION; the file names below carry the
    /// same platform as a suffix.
    /// </summary>
    public const string PLATFORM_TEXT = "Android";

    #endregion

    #region 常量字符串

    // 资源文件在外服服务器与版本文件的存放路径(文件名会被FTP上传工具改成该平台需要的资源名)
    public const string RESOURCES_PATH_FILENAME = "ResourcePath_ANDROID.txt";

    public const string DATA_COMPARE_FILENAME = ("DataCompare_ANDROID.txt");

    // 资源绑定数据的名称
    public const string BUNDLE_NAME = "AssetsBundles_ANDROID";

    // 实际下载路径数据
    public const string DOWNLOADURL_FILENAME = ("DownloadUrl_ANDROID.txt");

	// 资源文件在外服服务器与版本文件的存放路径(文件名会被FTP上传工具改成该平台需要的资源名)
    public const string RESOURCES_SUB_PATH_FILENAME = ("ResourcePath_Sub_ANDROID.txt");

    // Data数据在ftp服务器的递归存放路径
    public const string FTP_DATA_DIR = "Data//";

    // 在本地硬盘下载资源列表的名称
    public const string RESOURCES_LIST_FILENAME = "ResourceList";

    // 资源文件扩展名
    public const string RESOURCES_EXTENSION = ".unity3d";

    // 外部资源导出目录
    public const string RESOURCES_BUILD_PATH = ("ResourcesDownload/");

    public const string RESOURCES_LATE_PATH = ("ResourcesLate");

    public const string ASSETBUNDLE_TEMP_PATH = ("Resources_temp/");

    // Resources路径包含文件夹的名称
    public const string RESOURCES_PATH_FOLDERNAME = ("Resources");

    // 资源打包目录
    public const string RESOURCES_PATH_TEMP = ("Resources_temp/");

    // AssetBundle保存路径（不能添加到版本控制，因为打包的资源文件大于100MB）
    public const string SAVE_BUNBLE_PATH = ("Z_AssetsBundleData/");

    public const string SAVE_BUNBLE_PATH_DATA = ("Z_AssetsBundleData/Bundle/");

    /// <summary>
    /// Refers to ASSETS_PATH, which is declared further down; C# constants may reference later
    /// constants, and the result is "Assets/Z_AssetsBundleData".
    /// </summary>
    public const string RMSDATA_SAVE = ASSETS_PATH + ("Z_AssetsBundleData");

    public const string ASSETS_PATH = ("Assets/");
    /// <summary>
    /// Evaluates to "AssetsBundles_ANDROID/".
    /// </summary>
    public const string BUNDLE_PATH = (BUNDLE_NAME + "/");
    public const string RESOURCES_DIR = ("Resources");		// Resources目录名
    public const string RESOURCES_PATH = (RESOURCES_DIR + "/");		// Resources路径名

    // 判断1MB有多少字节的标准
    public const int ONE_MEGABYTES_TO_BYTES = 1048576;

    // 当资源超过需要的MB数打成一个AssetBundle包
    public const int MEGABYTES = 10;

    // 当资源分组大于限制值或大于限制的MB数
    public const int SWITCH_DOWNLOAD_NEWEST_BASEPACKAGE_COUNT_LIMIT = 99999;
    /// <summary>
    /// 70 x 1048576 = 73400320 bytes, computed in int and widened to long; the product stays well
    /// below int.MaxValue.
    /// </summary>
    public const long SWITCH_DOWNLOAD_NEWEST_BASEPACKAGE_SIZE_LIMIT = (ONE_MEGABYTES_TO_BYTES * 70);

    public const string BYTES_FORMAT = ".bytes";
    /// <summary>
    /// Gives "*.bytes", which can serve as a Directory.GetFiles search pattern, such as the
    /// rawExtension argument of FileExtensionReName.
    /// </summary>
    public const string ALL_BYTES_FORMAT = "*" + BYTES_FORMAT;

    public const string TXT_FORMAT = ".txt";
    public const string ALL_TXT_FORMAT = "*" + TXT_FORMAT;

    public const string ALL_UNITY3D_FORMAT = "*" + RESOURCES_EXTENSION;

	// 补丁使用的压缩后的文件(强制使用zlib压缩)
    public const string ZFP_FORMAT = (".zfp");
    public const string ALL_ZFP_FORMA = ("*" + ZFP_FORMAT);

    // 补丁备份(这个目录需要在增量包制作之前手动完成备份)
    public const string PATCHDATA_BACKUP = "Patchdata_Backup";
    // 补丁数据目录
    public const string PATCHDATA_FOLDERNAME = "PatchData";
    public const string PATCHDATA_PATH = PATCHDATA_FOLDERNAME + "/";

    // 补丁数据列表文件名
    public const string PATCHDATA_LIST_FILENAME = "PatchDataList";
    public const string PATCHDATA_LIST_PATH = PATCHDATA_LIST_FILENAME + "/";

    // 基础包目录
    public const string BASEPACKAGE_FOLDERNAME = "BasePackage";
    public const string BASEPACKAGE_PATH = BASEPACKAGE_FOLDERNAME + "/";
    /// <summary>
    /// Rebuilt from RESOURCES_VERSION on every read; a version of "12" gives "Product_12".
    /// </summary>
    public static string BASEPACKAGE_PRODUCT_FOLDERNAME
    {
        get
        {
            return string.Format("Product_{0}", RESOURCES_VERSION);
        }
    }
    public static string BASEPACKAGE_FTP_RES_LOCATION
    {
        get
        {
            // With version "12" this gives "Product_12/Android/Resources//", because
            // RESOURCES_PATH already ends with a slash before another one is appended.
            return (BASEPACKAGE_PRODUCT_FOLDERNAME + "/" + PLATFORM_TEXT + "/" + RESOURCES_PATH + "/");
        }
    }
    /// <summary>
    /// These are writable statics, unlike the constants around them, so the derived folder names
    /// change as soon as RESOURCES_VERSION is assigned.
    /// </summary>
    public static string RESOURCES_VERSION_PATH = string.Empty;
    public static string RESOURCES_VERSION = string.Empty;

    // 分组文件名称
    public const string BASEPACKAGE_LIST_FILENAME = ("BasePackageList");

    // AssetBundle保存路径（不能添加到版本控制，因为打包的资源文件大于100MB）
    public const string SAVE_BASEPACKAGE_BUNBLE_PATH = ("Z_BasePackageData/");

    public const string SAVE_BASEPACKAGE_BUNBLE_PATH_DATA = ("Z_BasePackageData/Bundle/");
    public const string SAVE_BASEPACKAGE_BUNBLE_PATH_INFO = ("Z_BasePackageData/Txt/");
    public const string SAVE_BASEPACKAGE_BUNBLE_PATH_DETAIL_LOG = ("Z_BasePackageData/DetailLog/");

    public const string BASEPACKAGE_RMSDATA_SAVE = ASSETS_PATH + ("Z_BasePackageData");

    public const string DATA_COMPARE_PATH = "DataCompare";
    public const string DIFFERENCE_ALL_INFO = "Difference_All_Info";
    public const string DIFFERENCE_FILES = "Difference_Files";
    public const string DIFFERENCE_SIZE = "Difference_Size";
    public const string DIFFERENCE_CRC = "Difference_CRC";

    public const string DIFFERENCE_BASEPACKAGE_LOG_FOLDERNAME = "DifferenceBasePackage";
    public const string DIFFERENCE_RESOURES_LOG_FOLDERNAME = "DifferenceResoures";

    // 输出相关信息目录
    public const string LOG_PRODUCE_DIR = "LogProduce";

    #endregion

    // 自定义变量

    #region 自定义变量

    public const string SLASH_MARK = "\\";

    /// <summary>
    /// Byte-backed enum: All is 0, ResourcesBuild is 1 and RecourcesLate is 2.
    /// </summary>
    public enum PackageKind : byte
    {
        All = 0,

        ResourcesBuild,

        RecourcesLate,
    }

    #endregion

    /// <summary>
    /// 获取ＭＤ５
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns></returns>
    public static string GetFileMD5(string filePath)
    {
        // FileMode.Open throws if the file is missing; the whole stream is hashed in one
        // ComputeHash call.
        FileStream file = new FileStream(filePath, FileMode.Open);
        MD5 md5 = new MD5CryptoServiceProvider();
        byte[] retVal = md5.ComputeHash(file);
        file.Close();
        md5.Dispose();

        string md5Ret = string.Empty;
        for (int i = 0; i < retVal.Length; i++)
        {
            // Each byte is formatted as uppercase hex without padding: 0xAB gives "AB" but 0x0A
            // gives "A", so the result can be shorter than 32 characters.
            md5Ret += retVal[i].ToString("X");
        }
        return md5Ret;
    }

    /// <summary>
    /// 获取CRC
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns></returns>
    public static long GetFileCRC(string filePath)
    {
        FileStream file = new FileStream(filePath, FileMode.Open);
        CRC crc = new CRC();
        long value = 0;
        // The entire file is buffered in memory and passed to CRC in one Update call, and the
        // digest is returned as a long.
        byte[] data = new byte[file.Length];
        file.Read(data, 0, data.Length);
        file.Seek(0, SeekOrigin.Begin);
        crc.Update(data, 0, (uint)file.Length);
        value = crc.GetDigest();
        file.Close(); file = null;
        crc = null;
        return value;
    }

    /// <summary>
    /// 数字前补零
    /// </summary>
    /// <param name="num">数字</param>
    /// <param name="totalwidth">字符出现的总数量</param>
    /// <returns></returns>
    public static string PadLeftZero(int num, byte totalwidth)
    {
        // Pads but never truncates: (7, 3) gives "007", while (1234, 3) stays "1234".
        return num.ToString().PadLeft(totalwidth, '0');
    }

    public static void FileExtensionReName(string rawPath, string rawExtension, string renameExtension)
    {
        // rawExtension is a search pattern such as ALL_TXT_FORMAT, not a bare extension; when
        // nothing matches, the method returns without changes.
        string[] files = Directory.GetFiles(rawPath, rawExtension);
        if (files.Length == 0) return;
        string filePath = string.Empty;
        for (int i = 0; i < files.Length; i++)
        {
            filePath = files[i];
            // Backslashes from Directory.GetFiles become forward slashes before the move; for
            // example, "Data\a.txt" renamed to ".bytes" becomes "Data/a.bytes". File.Move throws
            // if that target already exists.
            filePath = filePath.Replace(RMSGlobal.SLASH_MARK, "/");
            File.Move(filePath, Path.ChangeExtension(filePath, renameExtension));
        }
    }

	/// <summary>
	/// 流复制
	/// </summary>
	/// <param name="input"></param>
	/// <param name="output"></param>
	static void CopyStream(Stream input, Stream output)
	{
        // Copies in 2048-byte chunks until Read returns 0, then flushes the output; neither stream
        // is closed here, which is left to the callers.
        byte[] buffer = new byte[2048];
		int len;
        while ((len = input.Read(buffer, 0, 2048)) > 0)
		{
            output.Write(buffer, 0, len);
		}
		output.Flush();
	}
	
	/// <summary>
	/// 压缩文件
	/// </summary>
	/// <param name="inFile"></param>
	/// <param name="outFile"></param>
	public static void CompressFile(string inFile, string outFile)
	{
        // FileMode.Create creates or truncates outFile before inFile is opened.
        FileStream fs = new FileStream(outFile, FileMode.Create);
        // Passing a level makes this stream deflate everything written to it at zlib's highest
        // level.
        ZOutputStream outZStream = new ZOutputStream(fs, zlibConst.Z_BEST_COMPRESSION);
        FileStream inFs = null;

        try
        {
            inFs = new FileStream(inFile, FileMode.Open);
            // Copy errors are logged and rethrown; outFile then keeps whatever was written.
            CopyStream(inFs, outZStream);
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
            throw;
        }
        finally
        {
            // The zlib stream is closed before the file stream so that its final compressed bytes
            // reach the file first.
            outZStream.Close();
            fs.Close();
            if (inFs != null) inFs.Close();
        }
	}
	
	/// <summary>
	/// 解压文件
	/// </summary>
	/// <param name="inFile"></param>
	/// <param name="outFile"></param>
	public static void DecompressFile(string inFile, string outFile)
	{
        FileStream fs = new FileStream(outFile, FileMode.Create);
        // Without a level argument, this zlib port's ZOutputStream inflates what is written to it,
        // so the compressed bytes of inFile come out decompressed in outFile.
        ZOutputStream outZStream = new ZOutputStream(fs);
        FileStream inFs = null;

        try
        {
            inFs = new FileStream(inFile, FileMode.Open);
            CopyStream(inFs, outZStream);
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
            throw;
        }
        finally
        {
            outZStream.Close();
            fs.Close();
            if (inFs != null) inFs.Close();
        }
	}
}
