// Stands in for the Unity engine: art and data assets. Nothing is drawn: art is a blank placeholder that holds
// what is set on it.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; protected set; }

        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        private Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public void SetPixels(Color[] colors)
        {
            pixels = (Color[])colors.Clone();
        }

        /// <summary>
        /// In Unity, Apply uploads the pixels that were set to the graphics card; this stub does
        /// nothing, as nothing is drawn.
        /// </summary>
        public void Apply()
        {
        }
    }

    public sealed class Sprite : Object
    {
        private readonly Texture2D spriteTexture;
        private readonly Bounds spriteBounds;

        // A blank sprite of 100 by 100 pixels at 100 pixels to the unit, as Unity imports one.
        internal Sprite(string name)
        {
            this.name = name;
            spriteTexture = new Texture2D(100, 100) { name = name };
            spriteBounds = new Bounds(Vector3.zero, new Vector3(1f, 1f, 0.2f));
        }

        public Bounds bounds
        {
            get { return spriteBounds; }
        }

        public Texture2D texture
        {
            get { return spriteTexture; }
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material(Material source)
        {
            name = source.name;
            floats = new Dictionary<string, float>(source.floats);
            textures = new Dictionary<string, Texture>(source.textures);
            colors = new Dictionary<string, Color>(source.colors);
        }

        internal Material(string name)
        {
            this.name = name;
        }

        internal override Object CopyAsset()
        {
            return new Material(this) { name = name + "(Clone)" };
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public void SetTexture(string name, Texture value)
        {
            textures[name] = value;
        }

        public void SetColor(string name, Color value)
        {
            colors[name] = value;
        }
    }

    public sealed class Font : Object
    {
        /// <summary>
        /// Unity adds the requested glyphs to the font's texture here; this stub does nothing, so
        /// the font never changes.
        /// </summary>
        public void RequestCharactersInTexture(string characters, int size, FontStyle style)
        {
        }
    }

    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic,
    }

    // The text of a .txt, .bytes or .json file under Resources.
    public class TextAsset : Object
    {
        private readonly byte[] content;

        internal TextAsset(string name, byte[] content)
        {
            this.name = name;
            this.content = content;
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(content); }
        }

        public byte[] bytes
        {
            get { return content; }
        }
    }

    public class ScriptableObject : Object
    {
    }
}
