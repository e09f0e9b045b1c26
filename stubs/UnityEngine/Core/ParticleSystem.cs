// Stand-in for Unity's ParticleSystem: its timing values held as set; nothing is emitted.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public float duration { get; set; } = 5f;
		public float startDelay { get; set; }
	}
}
