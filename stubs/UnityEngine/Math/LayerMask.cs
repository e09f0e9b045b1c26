// Stand-in for Unity's LayerMask: a 32-bit layer mask.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };
	}
}
