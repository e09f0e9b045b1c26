// Stand-in for the A* Pathfinding Project's RecastGraph: ScanInternal covers the forced bounds'
// floor with tiles of tileSizeX by tileSizeZ cells, each two triangles; the queries (nearest node,
// point on navmesh, linecast, tile coordinates and bounds) work on those triangles in the XZ plane.
// Vertex references pack the tile index above bit 20 and the tile's vertex index below it.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
	public class RecastGraph : NavGraph
	{
		public enum RelevantGraphSurfaceMode { DoNotRequire }

		public class NavmeshTile
		{
			public Int3[] verts;
			public TriangleMeshNode[] nodes;
		}

		public const int VertexIndexMask = 0xFFFFF, TileIndexMask = 0x7FF, TileIndexOffset = 20;

		public bool dynamic = true, nearestSearchOnlyXZ, useTiles = true, scanEmptyGraph;
		public bool rasterizeColliders, rasterizeMeshes = true, rasterizeTerrain = true, rasterizeTrees = true;
		public bool showMeshOutline = true, showNodeConnections;
		public float characterRadius = 0.5f, contourMaxError = 2f, cellSize = 0.5f, cellHeight = 0.4f;
		public float walkableHeight = 2f, walkableClimb = 0.5f, maxSlope = 30f, maxEdgeLength = 20f, minRegionSize = 3f;
		public float colliderRasterizeDetail = 10f;
		public int editorTileSize = 128, tileSizeX = 128, tileSizeZ = 128, terrainSampleSize = 3, tileXCount, tileZCount;
		public RelevantGraphSurfaceMode relevantGraphSurfaceMode;
		public Vector3 forcedBoundsCenter, forcedBoundsSize = new Vector3(100f, 40f, 100f);
		public LayerMask mask = -1;
		public List<string> tagMask = new List<string>();
		NavmeshTile[] tiles = new NavmeshTile[0];

		public Bounds forcedBounds => new Bounds(forcedBoundsCenter, forcedBoundsSize);
		float TileWidth => tileSizeX * cellSize;
		float TileDepth => tileSizeZ * cellSize;

		public void ScanInternal() { ScanInternal(null); }

		/// <summary>
		/// The rasterize flags, mask, tagMask and agent sizes are ignored here; the real graph
		/// voxelizes scene geometry inside the bounds.
		/// </summary>
		public void ScanInternal(OnScanStatus statusCallback)
		{
			tileSizeX = useTiles ? editorTileSize : Mathf.Max(1, Mathf.CeilToInt(forcedBoundsSize.x / cellSize));
			tileSizeZ = useTiles ? editorTileSize : Mathf.Max(1, Mathf.CeilToInt(forcedBoundsSize.z / cellSize));
			tileXCount = Mathf.Max(1, Mathf.CeilToInt(forcedBoundsSize.x / TileWidth));
			tileZCount = Mathf.Max(1, Mathf.CeilToInt(forcedBoundsSize.z / TileDepth));
			tiles = new NavmeshTile[tileXCount * tileZCount];
			for (int i = 0; i < tiles.Length; i++)
			{
				int x = i % tileXCount, z = i / tileXCount;
				Bounds b = GetTileBounds(x, z);
				Vector3 min = b.min, max = Vector3.Min(b.max, forcedBounds.max);
				var verts = new[] { new Int3(min), new Int3(new Vector3(max.x, min.y, min.z)), new Int3(new Vector3(max.x, min.y, max.z)), new Int3(new Vector3(min.x, min.y, max.z)) };
				ReplaceTile(x, z, 1, 1, verts, new[] { 0, 1, 2, 0, 2, 3 }, true);
				statusCallback?.Invoke(new Progress((i + 1f) / tiles.Length));
			}
		}

		public void ReplaceTile(int x, int z, Int3[] verts, int[] tris, bool worldSpace) { ReplaceTile(x, z, 1, 1, verts, tris, worldSpace); }

		// Vertices not in world space are relative to the tile's corner.
		public void ReplaceTile(int x, int z, int w, int d, Int3[] verts, int[] tris, bool worldSpace)
		{
			int index = z * tileXCount + x;
			Vector3 offset = worldSpace ? Vector3.zero : GetTileBounds(x, z).min;
			var tile = new NavmeshTile { verts = verts, nodes = new TriangleMeshNode[tris.Length / 3] };
			for (int i = 0; i < tile.nodes.Length; i++)
			{
				int k = i * 3;
				tile.nodes[i] = new TriangleMeshNode
				{
					a = (Vector3)verts[tris[k]] + offset, b = (Vector3)verts[tris[k + 1]] + offset, c = (Vector3)verts[tris[k + 2]] + offset,
				};
			}
			tiles[index] = tile;
		}

		public NavmeshTile[] GetTiles() { return tiles; }
		public int GetTileIndex(int index) { return (index >> TileIndexOffset) & TileIndexMask; }
		public int GetVertexArrayIndex(int index) { return index & VertexIndexMask; }
		public Int3 GetVertex(int index) { return tiles[GetTileIndex(index)].verts[GetVertexArrayIndex(index)]; }

		public Int2 GetTileCoordinates(Vector3 p)
		{
			p -= forcedBounds.min;
			return new Int2(Mathf.FloorToInt(p.x / TileWidth), Mathf.FloorToInt(p.z / TileDepth));
		}

		public void GetTileCoordinates(int tileIndex, out int x, out int z)
		{
			x = tileIndex % tileXCount;
			z = tileIndex / tileXCount;
		}

		public Bounds GetTileBounds(IntRect rect) { return GetTileBounds(rect.xmin, rect.ymin, rect.Width, rect.Height); }

		public Bounds GetTileBounds(int x, int z, int width = 1, int depth = 1)
		{
			Vector3 min = forcedBounds.min + new Vector3(x * TileWidth, 0f, z * TileDepth);
			var b = new Bounds();
			b.SetMinMax(min, min + new Vector3(width * TileWidth, forcedBoundsSize.y, depth * TileDepth));
			return b;
		}

		public IntRect GetTouchingTiles(Bounds b)
		{
			Vector3 min = b.min - forcedBounds.min, max = b.max - forcedBounds.min;
			return Clamp(new IntRect(Mathf.FloorToInt(min.x / TileWidth), Mathf.FloorToInt(min.z / TileDepth), Mathf.FloorToInt(max.x / TileWidth), Mathf.FloorToInt(max.z / TileDepth)));
		}

		public IntRect GetTouchingTilesRound(Bounds b)
		{
			Vector3 min = b.min - forcedBounds.min, max = b.max - forcedBounds.min;
			return Clamp(new IntRect(Mathf.RoundToInt(min.x / TileWidth), Mathf.RoundToInt(min.z / TileDepth), Mathf.RoundToInt(max.x / TileWidth) - 1, Mathf.RoundToInt(max.z / TileDepth) - 1));
		}

		IntRect Clamp(IntRect r)
		{
			return new IntRect(Mathf.Max(r.xmin, 0), Mathf.Max(r.ymin, 0), Mathf.Min(r.xmax, tileXCount - 1), Mathf.Min(r.ymax, tileZCount - 1));
		}

		// Calls del for each node until it returns false.
		public void GetNodes(GraphNodeDelegateCancelable del)
		{
			foreach (NavmeshTile tile in tiles)
				foreach (TriangleMeshNode node in tile.nodes)
					if (!del(node))
						return;
		}

		static float Side(Vector3 p, Vector3 a, Vector3 b) => (b.x - a.x) * (p.z - a.z) - (b.z - a.z) * (p.x - a.x);

		// Whether p lies over the node in the XZ plane, and the node's height there.
		static bool Over(TriangleMeshNode n, Vector3 p, out float y)
		{
			float area = Side(n.c, n.a, n.b), wa = Side(p, n.b, n.c) / area, wb = Side(p, n.c, n.a) / area, wc = 1f - wa - wb;
			y = wa * n.a.y + wb * n.b.y + wc * n.c.y;
			return wa >= -1e-5f && wb >= -1e-5f && wc >= -1e-5f;
		}

		public bool ContainsPoint(TriangleMeshNode node, Vector3 p) { return Over(node, p, out _); }

		public Vector3 ClosestPointOnNode(TriangleMeshNode node, Vector3 p)
		{
			if (Over(node, p, out float y))
				return new Vector3(p.x, y, p.z);
			Vector3 best = node.a;
			foreach (var (a, b) in new[] { (node.a, node.b), (node.b, node.c), (node.c, node.a) })
			{
				Vector3 ab = new Vector3(b.x - a.x, 0f, b.z - a.z);
				Vector3 q = a + (b - a) * Mathf.Clamp01(Vector3.Dot(new Vector3(p.x - a.x, 0f, p.z - a.z), ab) / ab.sqrMagnitude);
				if (DistanceXZ(q, p) < DistanceXZ(best, p))
					best = q;
			}
			return best;
		}

		static float DistanceXZ(Vector3 a, Vector3 b) => new Vector2(a.x - b.x, a.z - b.z).magnitude;

		public NNInfo GetNearest(Vector3 position) { return GetNearest(position, null, null); }
		public NNInfo GetNearest(Vector3 position, NNConstraint constraint) { return GetNearest(position, constraint, null); }
		public NNInfo GetNearest(Vector3 position, NNConstraint constraint, GraphNode hint) { return GetNearestForce(position, constraint); }

		// The suitable node closest to position (in the XZ plane when nearestSearchOnlyXZ), with
		// the closest point on it.
		public NNInfo GetNearestForce(Vector3 position, NNConstraint constraint)
		{
			NNInfo best = new NNInfo();
			float bestDistance = float.PositiveInfinity;
			foreach (NavmeshTile tile in tiles)
				foreach (TriangleMeshNode node in tile.nodes)
				{
					if (constraint != null && !constraint.Suitable(node))
						continue;
					Vector3 q = ClosestPointOnNode(node, position);
					float distance = nearestSearchOnlyXZ ? DistanceXZ(q, position) : Vector3.Distance(q, position);
					if (distance < bestDistance)
					{
						bestDistance = distance;
						best = new NNInfo { node = node, clampedPosition = q };
					}
				}
			return best;
		}

		public GraphNode PointOnNavmesh(Vector3 position, NNConstraint constraint)
		{
			foreach (NavmeshTile tile in tiles)
				foreach (TriangleMeshNode node in tile.nodes)
					if ((constraint == null || constraint.Suitable(node)) && ContainsPoint(node, position))
						return node;
			return null;
		}

		public bool Linecast(Vector3 origin, Vector3 end) { return Linecast(origin, end, null, out _, null); }
		public bool Linecast(Vector3 origin, Vector3 end, GraphNode hint) { return Linecast(origin, end, hint, out _, null); }
		public bool Linecast(Vector3 origin, Vector3 end, GraphNode hint, out GraphHitInfo hit) { return Linecast(origin, end, hint, out hit, null); }

		// Hits where the line leaves the navmesh (the scanned floor); trace gets the nodes passed,
		// sampled every cellSize.
		public bool Linecast(Vector3 origin, Vector3 end, GraphNode hint, out GraphHitInfo hit, List<GraphNode> trace)
		{
			float t = 1f;
			Vector3 min = forcedBounds.min, max = forcedBounds.max, d = end - origin;
			if (PointOnNavmesh(origin, null) == null)
				t = 0f;
			else
				foreach (var (o, dir, lo, hi) in new[] { (origin.x, d.x, min.x, max.x), (origin.z, d.z, min.z, max.z) })
					if (dir != 0f)
						t = Mathf.Min(t, ((dir > 0f ? hi : lo) - o) / dir);
			hit = new GraphHitInfo { point = origin + d * t };
			for (float s = 0f; trace != null && s <= t * d.magnitude; s += cellSize)
			{
				GraphNode node = PointOnNavmesh(origin + d.normalized * s, null);
				if (node != null && !trace.Contains(node))
					trace.Add(node);
			}
			return t < 1f;
		}

		public void OnDestroy() { tiles = new NavmeshTile[0]; }
		public GraphUpdateThreading CanUpdateAsync(GraphUpdateObject o) { return GraphUpdateThreading.UnityThread; }
		public void UpdateAreaInit(GraphUpdateObject o) { }
		/// <summary>
		/// Graph updates change nothing in this stub, unlike the real graph, which rebuilds the
		/// affected tiles.
		/// </summary>
		public void UpdateArea(GraphUpdateObject o) { }
		/// <summary>
		/// Nodes keep their positions here; the real graph moves them by the change of matrix.
		/// </summary>
		public void RelocateNodes(Matrix4x4 oldMatrix, Matrix4x4 newMatrix) { }
		/// <summary>
		/// Leaves the bounds as set; the real graph fits them to the scene's geometry.
		/// </summary>
		public void SnapForceBoundsToScene() { }
		public void GetRecastMeshObjs(Bounds bounds, List<Voxels.ExtraMesh> buffer) { }
		/// <summary>
		/// No connections are made in this stub, so nodes never have neighbours, unlike the real
		/// graph.
		/// </summary>
		public void ConnectTileWithNeighbours(NavmeshTile tile) { }
		public void RemoveConnectionsFromTile(NavmeshTile tile) { }
		public void RemoveConnectionsFromTo(NavmeshTile a, NavmeshTile b) { }
		public void BuildFunnelCorridor(List<GraphNode> path, int startIndex, int endIndex, List<Vector3> left, List<Vector3> right) { }
		public void AddPortal(GraphNode n1, GraphNode n2, List<Vector3> left, List<Vector3> right) { }
		public void StartBatchTileUpdate() { }
		public void EndBatchTileUpdate() { }
		public void OnDrawGizmos(bool drawNodes) { }
		public void SerializeSettings(Serialization.GraphSerializationContext ctx) { }
		public void DeserializeSettings(Serialization.GraphSerializationContext ctx) { }
		/// <summary>
		/// Nothing is written or read here, unlike the real graph, which saves and loads its tiles.
		/// </summary>
		public void SerializeExtraInfo(Serialization.GraphSerializationContext ctx) { }
		public void DeserializeExtraInfo(Serialization.GraphSerializationContext ctx) { }
	}
}
