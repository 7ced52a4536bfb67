// Stand-in for Unity's UI (UnityEngine.UI): the text and image components that the scripts set; the host prints them.
namespace UnityEngine.UI {

	public class Text : Behaviour {
		public string text = "";
	}

	public class Image : Behaviour {
		public Sprite sprite;
		public Color color = new Color(1, 1, 1, 1);
	}
}
