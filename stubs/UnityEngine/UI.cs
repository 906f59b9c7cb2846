// Stand-in for the Unity engine's UI (UnityEngine.UI): the text and image that the scripts colour and fill.
namespace UnityEngine.UI;

public class Text : Component
{
	public string text = "";
	public Color color;
}

public class RawImage : Component { public Color color; }
