// Stand-in for Unity's Mesh, BoneWeight and SkeletonBone: mesh data held on the CPU. As in Unity,
// each array property hands out and takes a copy, an unset channel reads as an empty array, a
// channel whose length is not the vertex count, triangles past the vertex count and vertices fewer
// than the triangles reference are refused with an error (Clear empties the mesh first); assigning
// triangles recalculates the bounds from the vertices.
using System;

namespace UnityEngine
{
	public struct BoneWeight
	{
		public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
		public float weight0, weight1, weight2, weight3;
	}

	public struct SkeletonBone
	{
		public string name;
		public Vector3 position;
		public Quaternion rotation;
		public Vector3 scale;
		public int transformModified;
	}

	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
		Vector4[] m_Tangents = new Vector4[0];
		Vector2[] m_UV = new Vector2[0], m_UV2 = new Vector2[0], m_UV3 = new Vector2[0];
		Color[] m_Colors = new Color[0];
		BoneWeight[] m_BoneWeights = new BoneWeight[0];
		Matrix4x4[] m_Bindposes = new Matrix4x4[0];
		int[] m_Triangles = new int[0];

		public Bounds bounds { get; set; }
		public int subMeshCount { get; set; } = 1;
		public int vertexCount { get { return m_Vertices.Length; } }

		public Vector3[] vertices
		{
			get { return Copy(m_Vertices); }
			set
			{
				if (Array.Exists(m_Triangles, i => i >= (value == null ? 0 : value.Length)))
					Debug.LogError("Mesh.vertices is too small. The supplied vertex array has less vertices than are referenced by the triangles array.");
				else
					m_Vertices = Copy(value);
			}
		}
		public Vector3[] normals { get { return Copy(m_Normals); } set { Channel(ref m_Normals, value, "normals"); } }
		public Vector4[] tangents { get { return Copy(m_Tangents); } set { Channel(ref m_Tangents, value, "tangents"); } }
		public Vector2[] uv { get { return Copy(m_UV); } set { Channel(ref m_UV, value, "uv"); } }
		public Vector2[] uv2 { get { return Copy(m_UV2); } set { Channel(ref m_UV2, value, "uv2"); } }
		public Vector2[] uv3 { get { return Copy(m_UV3); } set { Channel(ref m_UV3, value, "uv3"); } }
		public Color[] colors { get { return Copy(m_Colors); } set { Channel(ref m_Colors, value, "colors"); } }
		public BoneWeight[] boneWeights { get { return Copy(m_BoneWeights); } set { Channel(ref m_BoneWeights, value, "boneWeights"); } }
		public Matrix4x4[] bindposes { get { return Copy(m_Bindposes); } set { m_Bindposes = Copy(value); } }

		public int[] triangles
		{
			get { return Copy(m_Triangles); }
			set
			{
				if (value != null && Array.Exists(value, i => i < 0 || i >= vertexCount))
					Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
				else
				{
					m_Triangles = Copy(value);
					Bounds b = new Bounds(vertexCount > 0 ? m_Vertices[0] : Vector3.zero, Vector3.zero);
					foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
					bounds = b;
				}
			}
		}

		public void Clear()
		{
			m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_Tangents = new Vector4[0]; m_UV = new Vector2[0]; m_UV2 = new Vector2[0]; m_UV3 = new Vector2[0];
			m_Colors = new Color[0]; m_BoneWeights = new BoneWeight[0]; m_Triangles = new int[0];
			bounds = new Bounds();
		}

		static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

		void Channel<T>(ref T[] field, T[] value, string channel)
		{
			if (value != null && value.Length != 0 && value.Length != vertexCount)
				Debug.LogError("Mesh." + channel + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
			else
				field = Copy(value);
		}
	}
}
