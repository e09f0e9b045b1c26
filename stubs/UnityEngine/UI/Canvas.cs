// Stand-in for Unity's Canvas, UIVertex and UnityEngine.UI's CanvasUpdateRegistry and VertexHelper:
// graphics marked dirty are rebuilt once before the canvases render (after LateUpdate), each by
// filling a VertexHelper through its OnPopulateMesh. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine
{
	public struct UIVertex
	{
		public Vector3 position;
		public Color32 color;
	}

	public sealed class Canvas : Behaviour
	{
		public delegate void WillRenderCanvases();
		public static event WillRenderCanvases willRenderCanvases;

		/// <summary>Called by the frame loop where the engine renders the canvases.</summary>
		internal static void SendWillRenderCanvases()
		{
			if (willRenderCanvases != null) willRenderCanvases();
		}
	}
}

namespace UnityEngine.UI
{
	public class CanvasUpdateRegistry
	{
		static readonly List<Graphic> graphicRebuildQueue = new List<Graphic>();

		static CanvasUpdateRegistry() { Canvas.willRenderCanvases += PerformUpdate; }

		public static void RegisterCanvasElementForGraphicRebuild(Graphic element)
		{
			if (!graphicRebuildQueue.Contains(element)) graphicRebuildQueue.Add(element);
		}

		static void PerformUpdate()
		{
			Graphic[] queue = graphicRebuildQueue.ToArray();
			graphicRebuildQueue.Clear();
			foreach (Graphic g in queue)
				if (g && g.IsActive()) g.Rebuild();
		}
	}

	public class VertexHelper
	{
		readonly List<UIVertex> vertices = new List<UIVertex>();
		readonly List<int> indices = new List<int>();

		public int currentIndexCount { get { return indices.Count; } }
		public int currentVertCount { get { return vertices.Count; } }

		public void Clear()
		{
			vertices.Clear();
			indices.Clear();
		}

		public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = vertices[i]; }
		public void SetUIVertex(UIVertex vertex, int i) { vertices[i] = vertex; }

		public void AddUIVertexQuad(UIVertex[] verts)
		{
			int start = vertices.Count;
			vertices.AddRange(verts);
			indices.AddRange(new[] { start, start + 1, start + 2, start + 2, start + 3, start });
		}
	}
}
