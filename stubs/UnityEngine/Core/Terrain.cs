// Stand-in for Unity's Terrain, TerrainData, TreeInstance and the splat, detail and tree
// prototypes: the terrain's settings and its data held on the CPU (heights [y, x], alphamaps
// [y, x, layer] with one layer a splat prototype, detail layers [y, x] one per detail prototype,
// trees); nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// All three prototype classes are empty, while Unity's carry fields such as a texture or a
	/// prefab.
	/// </summary>
	public class SplatPrototype { }
	public class DetailPrototype { }
	public class TreePrototype { }

	public struct TreeInstance
	{
		public Vector3 position;
		public float widthScale, heightScale, rotation;
		public Color32 color, lightmapColor;
		public int prototypeIndex;
	}

	public sealed class TerrainData : Object
	{
		float[,] heights = new float[0, 0];
		float[,,] alphamaps = new float[0, 0, 0];
		int[][,] details = new int[0][,];
		int heightRes, alphaRes;
		internal readonly List<TreeInstance> trees = new List<TreeInstance>();

		public Vector3 size { get; set; }
		public SplatPrototype[] splatPrototypes { get; set; } = new SplatPrototype[0];
		public DetailPrototype[] detailPrototypes { get; set; } = new DetailPrototype[0];
		public TreePrototype[] treePrototypes { get; set; } = new TreePrototype[0];
		public int alphamapLayers { get { return splatPrototypes.Length; } }
		public TreeInstance[] treeInstances { get { return trees.ToArray(); } }

		public int heightmapResolution
		{
			get { return heightRes; }
			// Any value is stored as given and the heights are reset to zero, while Unity rounds
			// the resolution to a power of two plus one.
			set { heightRes = value; heights = new float[value, value]; }
		}

		public int alphamapResolution
		{
			get { return alphaRes; }
			set { alphaRes = value; alphamaps = new float[value, value, alphamapLayers]; }
		}

		/// <summary>
		/// Blit quietly clips any region that falls outside the map, while Unity's GetHeights and
		/// SetHeights throw on out-of-bounds regions.
		/// </summary>
		public void SetHeights(int xBase, int yBase, float[,] values) { Blit(values, heights, xBase, yBase); }
		public float[,] GetHeights(int xBase, int yBase, int width, int height) { return Blit(heights, new float[height, width], -xBase, -yBase); }

		public void SetAlphamaps(int x, int y, float[,,] map)
		{
			if (map.GetLength(2) != alphamapLayers) throw new ArgumentException("Y is not equal to alphamapLayers");
			for (int i = 0; i < map.GetLength(0); i++)
				for (int j = 0; j < map.GetLength(1); j++)
					for (int k = 0; k < alphamapLayers; k++)
						alphamaps[y + i, x + j, k] = map[i, j, k];
		}

		public float[,,] GetAlphamaps(int x, int y, int width, int height)
		{
			float[,,] map = new float[height, width, alphamapLayers];
			for (int i = 0; i < height; i++)
				for (int j = 0; j < width; j++)
					for (int k = 0; k < alphamapLayers; k++)
						map[i, j, k] = alphamaps[y + i, x + j, k];
			return map;
		}

		/// <summary>
		/// resolutionPerPatch is ignored, and every detail layer is recreated at zero.
		/// </summary>
		public void SetDetailResolution(int detailResolution, int resolutionPerPatch)
		{
			details = new int[detailPrototypes.Length][,];
			for (int i = 0; i < details.Length; i++) details[i] = new int[detailResolution, detailResolution];
		}

		public void SetDetailLayer(int xBase, int yBase, int layer, int[,] values) { Blit(values, details[layer], xBase, yBase); }
		public int[,] GetDetailLayer(int xBase, int yBase, int width, int height, int layer) { return Blit(details[layer], new int[height, width], -xBase, -yBase); }

		/// <summary>Copies the part of from that lands in to, from's [0, 0] going to to's [y, x].</summary>
		static T[,] Blit<T>(T[,] from, T[,] to, int x, int y)
		{
			for (int i = Math.Max(0, -y); i < from.GetLength(0) && i + y < to.GetLength(0); i++)
				for (int j = Math.Max(0, -x); j < from.GetLength(1) && j + x < to.GetLength(1); j++)
					to[i + y, j + x] = from[i, j];
			return to;
		}
	}

	public sealed class Terrain : Behaviour
	{
		public TerrainData terrainData { get; set; }
		public float basemapDistance { get; set; }
		public bool castShadows { get; set; }
		public float detailObjectDensity { get; set; }
		public float detailObjectDistance { get; set; }
		public int heightmapMaximumLOD { get; set; }
		public float heightmapPixelError { get; set; }
		public float treeBillboardDistance { get; set; }
		public float treeCrossFadeLength { get; set; }
		public float treeDistance { get; set; }
		public int treeMaximumFullLODCount { get; set; }
		public int lightmapIndex { get; set; } = -1;
		public Vector4 lightmapScaleOffset { get; set; } = new Vector4(1f, 1f, 0f, 0f);

		public void AddTreeInstance(TreeInstance instance) { terrainData.trees.Add(instance); }
	}
}
