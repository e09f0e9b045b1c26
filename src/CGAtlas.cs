/*
 * Requests the "Atlas" asset with "UI" through CGResource.Load and indexes its paired atlasNames
 * and sprites lists into a static two-level table, keyed by atlas name and then by sprite name.
 * Initialize starts the load, the callback rebuilds the table, and Get reads it, returning null
 * for unknown atlas or sprite names.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CGAtlas : ScriptableObject
{
	/// <summary>
	/// Parallel to sprites: entry i names the atlas that sprites[i] belongs to, and Add appends to
	/// both lists so their indices stay aligned.
	/// </summary>
	public List<string> atlasNames = new List<string>();
	public List<Sprite> sprites = new List<Sprite>();

	private static CGAtlas instance = null;
	/// <summary>
	/// Set true once the load callback runs, even when the asset arrives null, so it marks that the
	/// load finished rather than that it succeeded.
	/// </summary>
	public static bool initialized = false;
	private static Dictionary<string, Dictionary<string, Sprite>> spriteTable = new Dictionary<string, Dictionary<string, Sprite>>();

	public Sprite this[string spriteName]
	{
		get
		{
			return null;
		}
	}

	public void Add(string atlasName, Sprite sprite)
	{
		atlasNames.Add(atlasName);
		sprites.Add(sprite);
	}

	public static void Initialize()
	{
		CGAtlas.initialized = false;

		CGResource.Load("Atlas", "UI", CGAtlas.LoadAtlasCallback);
	}

	private static void LoadAtlasCallback(string assetName, object asset, params object[] parameters)
	{
		CGAtlas.initialized = true;

		CGAtlas.instance = null;
		// Cleared before the null check, so a load that returns nothing leaves an empty table
		// instead of sprites from an earlier load.
		CGAtlas.spriteTable.Clear();

		if (asset == null) return;

		CGAtlas.instance = asset as CGAtlas;

		int atlasCount = instance.atlasNames.Count;
		int spriteCount = instance.sprites.Count;
		// Walks to the longer list; e.g. 3 names and 2 sprites runs i = 0..2, registering the
		// third atlas with no sprites. A repeated sprite name within one atlas keeps the first
		// sprite.
		for (int i = 0; i < Mathf.Max(atlasCount, spriteCount); i++)
		{
			if (i < atlasCount && instance.atlasNames[i] != null && !CGAtlas.spriteTable.ContainsKey(instance.atlasNames[i]))
				CGAtlas.spriteTable.Add(instance.atlasNames[i], new Dictionary<string, Sprite>());
			if (i < spriteCount && instance.sprites[i] != null && !CGAtlas.spriteTable[instance.atlasNames[i]].ContainsKey(instance.sprites[i].name))
				CGAtlas.spriteTable[instance.atlasNames[i]].Add(instance.sprites[i].name, instance.sprites[i]);
		}
	}

	public static Sprite Get(string atlasName, string spriteName)
	{
		if (!CGAtlas.spriteTable.ContainsKey(atlasName)) return null;
		if (!CGAtlas.spriteTable[atlasName].ContainsKey(spriteName)) return null;
		return CGAtlas.spriteTable[atlasName][spriteName];
	}
}
