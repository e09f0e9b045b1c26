// Stand-in for Unity's Animator (holds its bool parameters; states do not play),
// StateMachineBehaviour and AnimatorStateInfo. State changes are the engine's part: the host calls
// a behaviour's OnStateExit.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo { }

	public class RuntimeAnimatorController : Object { }

	public class Animator : Behaviour
	{
		readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		/// <summary>A stable hash of a parameter or state name (FNV-1a).</summary>
		public static int StringToHash(string name)
		{
			uint h = 2166136261;
			foreach (char c in name) h = (h ^ c) * 16777619;
			return (int)h;
		}

		public void SetBool(int id, bool value) { bools[id] = value; }
		public bool GetBool(int id) { bool v; return bools.TryGetValue(id, out v) && v; }
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}
}
