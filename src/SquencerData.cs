#if !UNITY_NEW_UI
using SystemInfo = UnityEngine.SystemInfoEx;
#endif

using UnityEngine;

public enum SquencerDataType
{
	eCharacter,
	eEnvironment,
	eCamera,
}

[System.Serializable]
public class SquencerData : MonoBehaviour
{
	[SerializeField]
	public SquenceDataUnit[] datas;

	[HideInInspector]
	public bool isInit = false;

	[SerializeField]
	public bool autoCamera = true;
}

[System.Serializable]
public class SquenceDataUnit
{
	public Vector3 startPos;

	public Vector3 startScale;

	public Quaternion startRotation;

	public string name;

	public SquencerDataType dataType;

	public int id;
}
