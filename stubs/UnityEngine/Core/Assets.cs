// Stand-in for Unity's asset types in a plain form: TextAsset, Texture/Texture2D (size read from a
// PNG header), AssetBundle and Resources. A bundle's asset is a TextAsset
// named after the asset holding the bundle file's bytes, unless the host placed an engine object
// under that bundle and name (EngineHost.PlaceInBundle / PlaceResource), as the engine would have
// serialized it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Resources.Load takes what the host placed first, else the first file under
	/// Application.dataPath/Resources named after the path's last part with any extension, as a
	/// TextAsset; Unity loads from the built game's resources instead.
	/// </summary>
	public class TextAsset : Object
	{
		readonly byte[] content;
		public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text)) { }
		public TextAsset(byte[] bytes) { content = bytes; }
		public byte[] bytes { get { return content; } }
		public string text { get { return Encoding.UTF8.GetString(content); } }
	}

	public enum TextureWrapMode { Clamp = 1 }
	public enum FilterMode { Point = 0, Bilinear = 1 }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public TextureWrapMode wrapMode { get; set; }
		public FilterMode filterMode { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>Takes a PNG's size from its header; the pixels are not decoded.</summary>
		public bool LoadImage(byte[] data)
		{
			// Only PNG data gives a size here; Unity's LoadImage also accepts JPG data, which this
			// stub rejects with false.
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			return true;
		}
	}

	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public class AssetBundle : Object
	{
		internal static readonly Dictionary<string, Object> placed = new Dictionary<string, Object>();
		readonly byte[] content;
		readonly List<Object> loadedAssets = new List<Object>();

		internal AssetBundle(string bundleName, byte[] bytes)
		{
			name = bundleName;
			content = bytes;
		}

		public Object LoadAsset(string assetName, Type type)
		{
			Object asset;
			if (!placed.TryGetValue(name + "/" + assetName, out asset)) asset = new TextAsset(content) { name = assetName };
			loadedAssets.Add(asset);
			return type.IsInstanceOfType(asset) ? asset : null;
		}

		public AssetBundleRequest LoadAssetAsync(string assetName, Type type)
		{
			return new AssetBundleRequest { asset = LoadAsset(assetName, type) };
		}

		public AssetBundleRequest LoadAllAssetsAsync()
		{
			foreach (KeyValuePair<string, Object> pair in placed)
				if (pair.Key.StartsWith(name + "/", StringComparison.Ordinal)) return new AssetBundleRequest { asset = pair.Value };
			return new AssetBundleRequest();
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects) foreach (Object o in loadedAssets) if (!(o is GameObject)) DestroyImmediate(o);
			DestroyImmediate(this);
		}
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> placed = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type type)
		{
			Object asset;
			if (!placed.TryGetValue(path, out asset))
			{
				string folder = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path));
				string[] files = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*") : new string[0];
				if (files.Length == 0) return null;
				asset = new TextAsset(File.ReadAllBytes(files[0])) { name = Path.GetFileName(path) };
			}
			return type.IsInstanceOfType(asset) ? asset : null;
		}

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		/// <summary>
		/// This stub frees nothing: UnloadUnusedAssets returns an already finished operation and
		/// UnloadAsset ignores its argument, unlike Unity, which releases the assets.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
		public static void UnloadAsset(Object assetToUnload) { }
	}
}
