// Stand-in for Unity's immediate-mode GUI (called from OnGUI, which the engine sends each frame):
// renders nothing; a text field shows what the host typed, a button reports the host's click once.
namespace UnityEngine
{
	public static class GUI
	{
		/// <summary>Host side: the text typed into the text fields.</summary>
		public static string typedText;
		/// <summary>Host side: the text of the button clicked; the next OnGUI sees the click.</summary>
		public static string clickedButton;

		public static string TextField(Rect position, string text) { return typedText ?? text; }

		public static bool Button(Rect position, string text)
		{
			if (clickedButton != text) return false;
			clickedButton = null;
			return true;
		}
	}
}
