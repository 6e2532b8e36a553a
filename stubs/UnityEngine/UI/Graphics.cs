// Stand-in for the Unity engine: UnityEngine.UI graphics and fields (Graphic, Image, Text, InputField), written from the game's callers; no renderer.
namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : Behaviour
	{
		public Color color { get; set; } = Color.white;
		public Material material;
		public RectTransform rectTransform => transform as RectTransform;
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		public Sprite sprite;
		float fill = 1;
		public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
	}

	public class Text : MaskableGraphic
	{
		public string text { get; set; } = "";
	}

	public class InputField : Behaviour
	{
		public string text { get; set; } = "";
	}
}
