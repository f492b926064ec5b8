// Stands in for the Unity engine: the immediate-mode GUI. Nothing is drawn.
namespace UnityEngine
{
    public static class GUI
    {
        public static GUISkin skin { get; } = new GUISkin();

        public static void Box(Rect position, string text, GUIStyle style)
        {
        }

        public static void Label(Rect position, string text)
        {
        }
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect, GUIContent content, GUIStyle style)
        {
        }

        public static void EndArea()
        {
        }

        public static void Label(string text, params GUILayoutOption[] options)
        {
        }
    }

    public sealed class GUILayoutOption
    {
    }

    public sealed class GUISkin
    {
        public GUIStyle box { get; } = new GUIStyle();
    }

    public class GUIStyle
    {
        public GUIStyle()
        {
        }

        /// <summary>
        /// Unity copies the whole style; this copies only the normal state's background.
        /// </summary>
        public GUIStyle(GUIStyle other)
        {
            normal.background = other.normal.background;
        }

        public GUIStyleState normal { get; } = new GUIStyleState();

        /// <summary>
        /// Unity looks the name up in the current skin; this ignores the name and gives a blank
        /// style.
        /// </summary>
        public static implicit operator GUIStyle(string name)
        {
            return new GUIStyle();
        }
    }

    public class GUIStyleState
    {
        public Texture2D background { get; set; }
    }

    public class GUIContent
    {
        public static GUIContent none { get; } = new GUIContent();
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }
}
