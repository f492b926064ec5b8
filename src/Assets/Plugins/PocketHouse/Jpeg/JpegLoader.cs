using UnityEngine;
using UnityEngine.UI;

namespace com.torvinex.jpeg
{
    /****************************************************************************************
    This script loads a JPEG image associated with the object with which this script is attached.
    Please use this script instead of the buggy TextureImporter compression setting in Unity's inspector.

    jpegPath: This is a path to an .imgtorvinex file starting from the Resources folder.
        For instance, an image located in Assets/Resources/Images/foo.imgtorvinex would have
        the correct jpegPath == "Images/foo"

     targetImage: This will be the "overridden" image of a sprite renderer attached to this object.
        Leave blank if you'd prefer to attach this script to an object with an image/sprite renderer to have it load automatically.

     targetRawImage: This will be the "overridden image for a RawImage attached to this object. Leave blank if UI image.
    ****************************************************************************************/
    [ExecuteInEditMode]
    public class JpegLoader : MonoBehaviour
    {
        [SerializeField]
        private Image targetImage;
        [SerializeField]
        private RawImage targetRawImage;
        // workaround for renderers and their weird shared material behavior
        [SerializeField]
        private Renderer renderer;
        [SerializeField]
        private string rendererTextureName;

        [JpegPath]
        [SerializeField]
        private string jpegPath;

        /// <summary>
        /// With ExecuteInEditMode this runs in the editor as well as in play mode. Targets are
        /// resolved here so that Start, which runs later, finds them ready.
        /// </summary>
        private void Awake()
        {
            RunWakeup();
        }

        /// <summary>
        /// Only fills targets left empty in the inspector. A reference assigned there takes
        /// precedence over a component on this object.
        /// </summary>
        private void RunWakeup()
        {
            if (!targetImage)
            {
                targetImage = GetComponent<Image>();
            }

            if (!targetRawImage)
            {
                targetRawImage = GetComponent<RawImage>();
            }
        }

        private void Start()
        {
            Load();
        }

        private void Load()
        {
            // An empty path leaves every target untouched, including any sprite or texture already
            // assigned.
            if (string.IsNullOrEmpty(jpegPath)) return;

            if (targetImage != null)
            {
                Sprite sprite = ResourceCache.Load<Sprite>(jpegPath);
                targetImage.sprite = sprite;
            }

            if (targetRawImage != null)
            {
                Texture2D texture = ResourceCache.Load<Texture2D>(jpegPath);
                targetRawImage.texture = texture;
            }

            // The renderer and the property name must both be set. Either one alone does nothing.
            if (renderer && !string.IsNullOrEmpty(rendererTextureName))
            {
                Texture2D texture = ResourceCache.Load<Texture2D>(jpegPath);
                // Renderer.material instantiates a per-renderer copy, which Unity refuses in edit
                // mode. sharedMaterial edits the material asset itself, so every renderer using it
                // shows the change.
                if (Application.isEditor && !Application.isPlaying)
                {
                    renderer.sharedMaterial.SetTexture(rendererTextureName, texture);
                }
                else
                {
                    // In play mode this renderer gets its own material instance, so other
                    // renderers sharing the material keep their texture.
                    renderer.material.SetTexture(rendererTextureName, texture);
                }
            }
        }
    }
}
