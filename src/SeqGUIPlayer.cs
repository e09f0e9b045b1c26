/*
 * Draws a debug number field and Play button that pass the typed number to Lua's SquencerMgr.Play.
 */
using UnityEngine;

public class SeqGUIPlayer : MonoBehaviour
{
	public bool showGUI = false;

	string no = string.Empty;

	void OnGUI()
	{
		if (!showGUI)
			return;
		
		// The returned text is stored back, because the field keeps user edits only through
		// reassignment each frame.
		no = GUI.TextField(new Rect(150, 30, 120, 120), no);
		if (GUI.Button(new Rect(160, 160, 50, 50), "Play"))
			Lua.DoFunction("SquencerMgr", "Play", CommonUtils.ToInt(no));
	}

}
