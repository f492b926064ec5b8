// Stands in for the Unity engine: renderers, cameras and effects. Nothing is drawn; they hold what is set on them.
using StandIn;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material shared = new Material("Default");
        private Material instance;

        public Material sharedMaterial
        {
            get { return shared; }
            set
            {
                shared = value;
                instance = null;
            }
        }

        // The renderer's own copy of its material, made on first use.
        public Material material
        {
            get
            {
                if (instance == null && shared != null) instance = new Material(shared);
                return instance;
            }
            set
            {
                shared = value;
                instance = value;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;

        public bool flipX { get; set; }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        // The camera looks straight down its z axis as an orthographic one: half the screen's height is
        // orthographicSize world units either side of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 offset = position - transform.position;
            float halfHeight = orthographicSize;
            float halfWidth = halfHeight * Screen.width / Screen.height;
            return new Vector3((offset.x / halfWidth + 1f) * 0.5f * Screen.width, (offset.y / halfHeight + 1f) * 0.5f * Screen.height, offset.z);
        }

        // The enabled camera tagged MainCamera; the scene's main camera is made when first asked for.
        public static Camera main
        {
            get
            {
                foreach (Object found in Scene.FindAll(typeof(Camera)))
                {
                    var camera = (Camera)found;
                    if (camera.enabled && camera.gameObject.tag == "MainCamera") return camera;
                }
                var go = new GameObject("Main Camera") { tag = "MainCamera" };
                return go.AddComponent<Camera>();
            }
        }
    }

    // Emits nothing: no particle is ever alive.
    public class ParticleSystem : Component
    {
        public void Play()
        {
        }

        public void Stop()
        {
        }

        public bool IsAlive()
        {
            return false;
        }

        public bool IsAlive(bool withChildren)
        {
            return false;
        }
    }
}
