#if !UNITY_NEW_UI
using SystemInfo = UnityEngine.SystemInfoEx;
#endif

using UnityEngine;

public class SquencerMgrObject : MonoBehaviour
{
	void OnApplicationFocus(bool focusStatus)
	{
		if(focusStatus) {
            Debug.Log("Focus");
		}
	}
}
