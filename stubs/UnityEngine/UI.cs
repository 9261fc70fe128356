// Stand-in for the engine's UI components (UnityEngine.UI): they keep what they show.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    /// <summary>The host taps a button only while it is enabled.</summary>
    public class Button : MonoBehaviour { }
}
