// Stand-in for Unity's Physics.Raycast, against the active SphereColliders of the scene, and
// SphereCollider. As in the engine, a ray that starts inside a sphere does not hit it.
namespace UnityEngine
{
	public class SphereCollider : Collider
	{
		public float radius { get; set; } = 0.5f;
	}

	public static class Physics
	{
		/// <summary>The nearest sphere the ray enters within maxDistance, on a layer of layerMask.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (SphereCollider sphere in Object.FindObjectsOfType<SphereCollider>())
			{
				if ((layerMask & (1 << sphere.gameObject.layer)) == 0) continue;
				Vector3 scale = sphere.transform.lossyScale;
				float r = sphere.radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
				Vector3 fromCenter = ray.origin - sphere.transform.position;
				float b = Vector3.Dot(fromCenter, ray.direction), c = fromCenter.sqrMagnitude - r * r;
				if (c <= 0f || b > 0f || b * b < c) continue;
				float distance = -b - Mathf.Sqrt(b * b - c);
				if (distance > maxDistance || (found && distance >= hitInfo.distance)) continue;
				found = true;
				hitInfo = new RaycastHit { point = ray.GetPoint(distance), distance = distance, collider = sphere, transform = sphere.transform };
			}
			return found;
		}
	}
}
