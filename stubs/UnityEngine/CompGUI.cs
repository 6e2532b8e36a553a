// Stand-in for the Unity engine: immediate-mode GUI (GUI, GUILayout), written from the game's callers; draws nothing, clicks come from the host.
namespace UnityEngine
{
	public static class GUI
	{
		public static Color color = Color.white;

		// True once when the host has clicked a control with this label.
		internal static bool Clicked(string label)
		{
			if (label == null || Host.PendingClick != label) return false;
			Host.PendingClick = null;
			return true;
		}

		internal static int Pick(int selected, string[] texts)
		{
			for (int i = 0; i < texts.Length; i++) if (Clicked(texts[i])) return i;
			return selected;
		}

		public static bool Button(Rect position, string text) => Clicked(text);
		public static int Toolbar(Rect position, int selected, string[] texts) => Pick(selected, texts);
		public static void DrawTexture(Rect position, Texture image) { }
	}

	public static class GUILayout
	{
		public static bool Button(string text) => GUI.Clicked(text);
		public static int Toolbar(int selected, string[] texts) => GUI.Pick(selected, texts);
	}
}
