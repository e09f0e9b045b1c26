// Stand-in for the A* Pathfinding Project's small types (Int3, Int2, IntRect, GraphNode,
// TriangleMeshNode, NNConstraint, NNInfo, GraphHitInfo, Path, the delegates) and its Seeker, which
// answers a path request with the straight line from start to end at its next Update.
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

public delegate void OnScanStatus(Progress progress);
public delegate void OnPathDelegate(Path p);
public enum GraphUpdateThreading { UnityThread }

public class Seeker : MonoBehaviour
{
	readonly List<(Path, OnPathDelegate)> pending = new List<(Path, OnPathDelegate)>();

	public void StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
	{
		pending.Add((new Path { vectorPath = new List<Vector3> { start, end } }, callback));
	}

	void Update()
	{
		var done = pending.ToArray();
		pending.Clear();
		foreach (var (p, callback) in done)
			callback?.Invoke(p);
	}
}

namespace Pathfinding
{
	public delegate bool GraphNodeDelegateCancelable(GraphNode node);

	public struct Progress
	{
		public readonly float progress;

		public Progress(float progress)
		{
			this.progress = progress;
		}
	}

	// A position in millimetres, as the navmesh stores its vertices.
	public struct Int3
	{
		public int x, y, z;

		public Int3(Vector3 v)
		{
			x = Mathf.RoundToInt(v.x * 1000f);
			y = Mathf.RoundToInt(v.y * 1000f);
			z = Mathf.RoundToInt(v.z * 1000f);
		}

		public static explicit operator Vector3(Int3 i) => new Vector3(i.x * 0.001f, i.y * 0.001f, i.z * 0.001f);
	}

	public struct Int2
	{
		public int x, y;

		public Int2(int x, int y)
		{
			this.x = x;
			this.y = y;
		}
	}

	// Inclusive on both ends: (0, 0, 1, 1) covers two by two tiles.
	public struct IntRect
	{
		public int xmin, ymin, xmax, ymax;

		public IntRect(int xmin, int ymin, int xmax, int ymax)
		{
			this.xmin = xmin;
			this.ymin = ymin;
			this.xmax = xmax;
			this.ymax = ymax;
		}

		public int Width => xmax - xmin + 1;
		public int Height => ymax - ymin + 1;
	}

	public class GraphNode
	{
		public bool Walkable = true;
	}

	// A triangle of the navmesh, with its corners in world space.
	public class TriangleMeshNode : GraphNode
	{
		internal Vector3 a, b, c;
	}

	public class NNConstraint
	{
		public bool walkable = true;

		public bool Suitable(GraphNode node) => node.Walkable == walkable;
	}

	public struct NNInfo
	{
		public GraphNode node;
		public Vector3 clampedPosition;
	}

	public struct GraphHitInfo
	{
		public Vector3 point;
	}

	public class Path
	{
		public List<Vector3> vectorPath;
	}

	public class GraphUpdateObject
	{
	}

	public abstract class NavGraph
	{
	}
}

namespace Pathfinding.Voxels
{
	public class ExtraMesh
	{
	}
}

namespace Pathfinding.Serialization
{
	public class GraphSerializationContext
	{
	}
}
