// Stands in for the Unity engine: cameras (real projection maths), renderers, materials, textures, particles and
// the immediate GUI. Nothing is drawn: these hold the state the scripts set and read.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public bool orthographic;
        public float orthographicSize = 5f;

        // Screen pixels and a distance along the view axis to world space, through the perspective frustum (or the orthographic box).
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float tan = (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float nx = position.x / Screen.width * 2f - 1f, ny = position.y / Screen.height * 2f - 1f;
            float half = orthographic ? orthographicSize : tan * position.z;
            var view = new Vector3(nx * half * Screen.width / Screen.height, ny * half, position.z);
            return transform.position + transform.rotation * view;
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(near, near - transform.position);
        }
    }

    public enum FogMode { Linear = 1, ExponentialSquared = 3 }

    public static class RenderSettings
    {
        public static bool fog;
        public static FogMode fogMode = FogMode.ExponentialSquared;
        public static float fogDensity = 0.01f;
        public static Color fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        private Material[] _materials = { new Material() };

        public Material material { get { return _materials.Length > 0 ? _materials[0] : null; } set { _materials = new[] { value }; } }
        public Material sharedMaterial { get { return material; } set { material = value; } }
        public Material[] materials { get { return _materials; } set { _materials = value; } }

        // The mesh is art that isn't here: a unit box at the object, scaled with it.
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { public float time = 5f; }

    public class Mesh : Object { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Material : Object
    {
        readonly Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();

        public Color color = Color.white;
        public int renderQueue = 2000;

        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            renderQueue = source.renderQueue;
            _offsets = new Dictionary<string, Vector2>(source._offsets);
        }

        public void SetTexture(string propertyName, Texture texture) { }
        public Vector2 GetTextureOffset(string propertyName) { Vector2 v; return _offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero; }
        public void SetTextureOffset(string propertyName, Vector2 offset) { _offsets[propertyName] = offset; }
    }

    public enum FilterMode { Bilinear = 1 }
    public enum TextureFormat { ARGB32 = 5 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        Color32[] _pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color32[width * height];
        }
        internal Texture2D() : this(1, 1) { }

        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) _pixels[y * width + x] = color; }
        public void SetPixels32(Color32[] colors) { _pixels = (Color32[])colors.Clone(); }
        public void Apply() { }

        // The image file isn't decoded: the texture keeps its bytes and hands them back when encoded.
        internal byte[] _image = new byte[0];
        public byte[] EncodeToPNG() { return _image; }
    }

    public class RenderTexture : Texture
    {
        public void DiscardContents() { }
    }

    public class ParticleSystem : Component
    {
        private bool? _playing;
        public bool playOnAwake = true;
        public bool enableEmission = true;
        public float time;

        public bool isPlaying { get { return (_playing ?? playOnAwake) && gameObject.activeInHierarchy; } }

        public void Play(bool withChildren = true) { foreach (ParticleSystem p in Family(withChildren)) p._playing = true; }
        public void Stop(bool withChildren = true) { foreach (ParticleSystem p in Family(withChildren)) p._playing = false; }
        public void Clear(bool withChildren = true) { foreach (ParticleSystem p in Family(withChildren)) p.time = 0f; }
        public void Simulate(float t, bool withChildren = true, bool restart = true)
        {
            foreach (ParticleSystem p in Family(withChildren)) { p.time = restart ? t : p.time + t; p._playing = false; }
        }

        ParticleSystem[] Family(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }; }
    }

    public class GUIStyleState
    {
        public Texture2D background;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
    }

    // The immediate-mode GUI draws nothing here.
    public static class GUI
    {
        public static int depth;
        public static void Label(Rect position, Texture image, GUIStyle style) { }
    }

    public static class Gizmos
    {
        public static Color color = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }
}
