// Stand-in for the Unity player's sequencer test scene: the objects the engine would load from it.
using UnityEngine;
using WellFired;

public static class SeqTestScene
{
	/// <summary>Builds Lua, IOC, a model with its temporary body, the sequencer with one SkeletonEvent
	/// (script SeqSkeleton: an int, a float, a string, a bool and a Vector3), the GUI player and
	/// SeqTestSceneMain with its three cameras.</summary>
	public static SeqTestSceneMain Build()
	{
		new GameObject("Lua").AddComponent<Lua>();
		new GameObject("IOC").AddComponent<IOC>();

		SeqModelSetter model = new GameObject("Model").AddComponent<SeqModelSetter>();
		model.npcId = 1001;
		model.tempBody = new GameObject("tempBody");
		model.tempBody.transform.SetParent(model.transform, false);

		USSequencer seq = new GameObject("Sequence").AddComponent<USSequencer>();
		seq.Duration = 1f;
		SkeletonEvent e = new GameObject("SkeletonEvent").AddComponent<SkeletonEvent>();
		e.transform.SetParent(seq.transform, false);
		e.scriptName = "SeqSkeleton";
		e.FireTime = 0.2f;
		e.Duration = 0.5f;
		e.IntList[0] = 7;
		e.FloatList[0] = 1.5f;
		e.StringList[0] = "walk";
		e.BoolList[0] = true;
		e.Vec3List[0] = new Vector3(1, 2, 3);
		e.SetParamaters(0, SkeletonEvent.ParamaterType.eInt, 0);
		e.SetParamaters(1, SkeletonEvent.ParamaterType.eFloat, 0);
		e.SetParamaters(2, SkeletonEvent.ParamaterType.eString, 0);
		e.SetParamaters(3, SkeletonEvent.ParamaterType.eBool, 0);
		e.SetParamaters(4, SkeletonEvent.ParamaterType.eVec3, 0);

		new GameObject("SeqGUIPlayer").AddComponent<SeqGUIPlayer>().showGUI = true;

		SeqTestSceneMain main = new GameObject("SeqTestSceneMain").AddComponent<SeqTestSceneMain>();
		main.seq = seq;
		main.Main = new GameObject("Main").AddComponent<Camera>();
		main.Sub1 = new GameObject("Sub1").AddComponent<Camera>();
		main.Sub2 = new GameObject("Sub2").AddComponent<Camera>();
		return main;
	}
}
