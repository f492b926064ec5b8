// Stands in for the Unity engine: UI graphics (text and images). Nothing is drawn; they hold their values.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private Material materialValue;

        public Color color { get; set; } = Color.white;

        // The graphic's material; without one set, the default UI material.
        public virtual Material material
        {
            // Each graphic makes and keeps its own default material in this stub, whereas Unity
            // returns one shared default canvas material without storing it.
            get { return materialValue ?? (materialValue = new Material("Default UI Material")); }
            set { materialValue = value; }
        }

        public RectTransform rectTransform
        {
            get { return (RectTransform)transform; }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        private string textValue = "";

        public virtual string text
        {
            get { return textValue; }
            set { textValue = value ?? ""; }
        }

        public Font font { get; set; } = new Font();

        public int fontSize { get; set; } = 14;

        public FontStyle fontStyle { get; set; }
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }

        private float fill = 1f;

        public float fillAmount
        {
            get { return fill; }
            set { fill = Mathf.Clamp01(value); }
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }

        public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
    }
}
