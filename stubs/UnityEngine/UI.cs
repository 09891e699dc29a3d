// Stand-in for the Unity engine's UI (not Unity itself): the text and image that LaserChess fills.
namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }

    public class Image : Component
    {
        public Sprite sprite;
    }
}
