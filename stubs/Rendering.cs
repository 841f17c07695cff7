// Stand-in for the Unity engine's rendering and animation types: nothing is drawn; renderers are
// blank boxes, cameras map screen pixels to the world, animators remember what they were told.
// Not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
        }
    }

    public class Sprite : Object
    {
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            mainTexture = source.mainTexture;
        }
    }

    /// <summary>
    /// Its mesh is a blank box, meshCenter and meshSize in local space.
    /// </summary>
    public class Renderer : Component
    {
        Material shared = new Material();
        Renderer owner;
        public Vector3 meshCenter;
        public Vector3 meshSize = Vector3.one;

        /// <summary>
        /// As Unity, the first read gives this renderer a copy of its own.
        /// </summary>
        public Material material
        {
            get
            {
                if (owner != this)
                {
                    shared = new Material(shared);
                    owner = this;
                }
                return shared;
            }
            set
            {
                shared = value;
                owner = this;
            }
        }

        public Bounds bounds => Collider.WorldBox(transform, meshCenter, meshSize);
    }

    public class MeshRenderer : Renderer
    {
    }

    public static class Screen
    {
        public static int width = 1600;
        public static int height = 900;
    }

    /// <summary>
    /// Orthographic only: a screen pixel maps through the size and aspect onto the camera's plane.
    /// </summary>
    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public RenderTexture targetTexture;

        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>
        /// The active camera tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (Camera camera in Engine.LiveComponents<Camera>())
                {
                    if (camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float half = Screen.height / 2f;
            Quaternion r = transform.rotation;
            return transform.position
                + r * new Vector3(1, 0, 0) * ((position.x - Screen.width / 2f) / half * orthographicSize)
                + r * new Vector3(0, 1, 0) * ((position.y - half) / half * orthographicSize)
                + r * new Vector3(0, 0, 1) * position.z;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float half = Screen.height / 2f;
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(local.x / orthographicSize * half + Screen.width / 2f, local.y / orthographicSize * half + half, local.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0)), transform.forward);
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        /// <summary>
        /// The state last played, for the host to show.
        /// </summary>
        public string playingState { get; private set; }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            playingState = stateName;
        }

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        public bool GetBool(string name)
        {
            return bools.TryGetValue(name, out bool value) && value;
        }
    }
}
