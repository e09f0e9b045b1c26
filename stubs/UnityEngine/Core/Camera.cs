// Stand-in for Unity's Camera (a perspective view: viewport rays and a frustum test; Render draws
// nothing) and CullingGroup (the bounding spheres inside its target camera's view).
using System;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Nothing = 4 }

	public class Camera : Behaviour
	{
		float fixedAspect = -1f;

		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public int cullingMask { get; set; } = -1;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public RenderTexture targetTexture { get; set; }

		public float aspect
		{
			get { return fixedAspect > 0f ? fixedAspect : targetTexture != null ? (float)targetTexture.width / targetTexture.height : (float)Screen.width / Screen.height; }
			set { fixedAspect = value; }
		}

		public void Render() { }

		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;

		/// <summary>A screen point (pixels, z the distance in front of the camera) in world space.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float h = orthographic ? orthographicSize : position.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			Vector3 local = new Vector3((position.x / Screen.width * 2f - 1f) * h * aspect, (position.y / Screen.height * 2f - 1f) * h, position.z);
			return transform.position + transform.rotation * local;
		}

		/// <summary>A ray from the camera through a viewport point ((0, 0) bottom left, (1, 1) top right).</summary>
		public Ray ViewportPointToRay(Vector3 position)
		{
			float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			Vector3 local = new Vector3((position.x * 2f - 1f) * tan * aspect, (position.y * 2f - 1f) * tan, 1f);
			return new Ray(transform.position, transform.rotation * local);
		}

		/// <summary>Whether a sphere lies at least partly inside the view between the clip planes.</summary>
		internal bool SeesSphere(Vector3 center, float radius)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (center - transform.position);
			if (p.z < nearClipPlane - radius || p.z > farClipPlane + radius) return false;
			float tanY = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), tanX = tanY * aspect;
			// Distance from the side planes, whose normals lean by the half angles.
			return (Mathf.Abs(p.x) - p.z * tanX) / Mathf.Sqrt(1f + tanX * tanX) <= radius
				&& (Mathf.Abs(p.y) - p.z * tanY) / Mathf.Sqrt(1f + tanY * tanY) <= radius;
		}
	}

	public class CullingGroup : IDisposable
	{
		BoundingSphere[] spheres;
		int count;

		public Camera targetCamera { get; set; }

		/// <summary>The array is kept by reference, as the engine does.</summary>
		public void SetBoundingSpheres(BoundingSphere[] array) { spheres = array; }
		public void SetBoundingSphereCount(int count) { this.count = count; }

		public int QueryIndices(bool visible, int[] result, int firstIndex)
		{
			int found = 0;
			for (int i = 0; i < count && firstIndex + found < result.Length; i++)
			{
				bool seen = targetCamera != null && targetCamera.SeesSphere(spheres[i].position, spheres[i].radius);
				if (seen == visible) result[firstIndex + found++] = i;
			}
			return found;
		}

		public void Dispose() { spheres = null; count = 0; }
	}
}
