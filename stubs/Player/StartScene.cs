// Stand-in for the Unity player's start scene: the objects the engine would load from it.
using UnityEngine;
using UnityEngine.UI;

public static class StartScene
{
	/// <summary>Builds CGResource with its dialog, UIWait with its slider and text, and the Artifact start object.</summary>
	public static void Build()
	{
		CGResource resource = new GameObject("CGResource").AddComponent<CGResource>();
		GameObject dialog = new GameObject("uiCGResource");
		dialog.SetActive(false);
		resource.uiCGResource = dialog;
		resource.text_Title = AddChild<Text>(dialog, "text_Title");
		resource.text_Content = AddChild<Text>(dialog, "text_Content");
		resource.text_Button = AddChild<Text>(dialog, "text_Button");
		resource.event_Check = resource.text_Button.gameObject.AddComponent<UIEvent>();

		UIWait wait = new GameObject("UIWait").AddComponent<UIWait>();
		wait.slider_Progress = AddChild<Slider>(wait.gameObject, "slider_Progress");
		wait.text_Progress = AddChild<Text>(wait.gameObject, "text_Progress");

		new GameObject("Artifact").AddComponent<Artifact>();
	}

	static T AddChild<T>(GameObject parent, string name) where T : Component
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		return child.AddComponent<T>();
	}
}
