// Stand-in for Unity's UnityEngine.Collider: the base of the colliders that rays hit.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool isTrigger { get; set; }
	}
}
