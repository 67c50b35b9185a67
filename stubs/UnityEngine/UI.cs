// Stand-in for the Unity engine: the UI components that the game's scripts use. Nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
        public Color color = Color.white;
    }

    public class Image : Component
    {
        public Color color = Color.white;
    }
}
