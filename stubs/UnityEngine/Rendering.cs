// Stand-in for the Unity engine (not Unity itself): nothing is drawn. Cameras project with
// Unity's conventions (look along +z, screen origin bottom left); renderers, materials, meshes,
// textures, legacy GUI elements, immediate GUI, gizmos and legacy particles keep their values.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public Rect rect = new Rect(0, 0, 1, 1);
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                return Engine.objects.Where(g => g.activeInHierarchy && g.CompareTag("MainCamera"))
                                     .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
            }
        }

        /// <summary>
        /// Returned as float here; Unity's pixelWidth and pixelHeight are ints.
        /// </summary>
        public float pixelWidth { get { return rect.width * Screen.width; } }
        public float pixelHeight { get { return rect.height * Screen.height; } }
        public float aspect { get { return pixelHeight > 0 ? pixelWidth / pixelHeight : 1f; } }

        private float HalfHeightAt(float depth)
        {
            return orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfH = HalfHeightAt(local.z);
            if (Math.Abs(halfH) < 1e-9f) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(0.5f + local.x / (halfH * aspect) * 0.5f, 0.5f + local.y / halfH * 0.5f, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3((rect.x + v.x * rect.width) * Screen.width, (rect.y + v.y * rect.height) * Screen.height, v.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3((position.x / Screen.width - rect.x) / rect.width, (position.y / Screen.height - rect.y) / rect.height, position.z);
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            float ox = (position.x - 0.5f) * 2f, oy = (position.y - 0.5f) * 2f;
            if (orthographic)
            {
                Vector3 origin = transform.position + transform.right * (ox * orthographicSize * aspect) + transform.up * (oy * orthographicSize);
                return new Ray(origin, transform.forward);
            }
            float tan = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Ray(transform.position, transform.rotation * new Vector3(ox * tan * aspect, oy * tan, 1f));
        }

        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
    }

    public class GUILayer : Behaviour
    {
        /// <summary>The top enabled GUI element whose screen rect holds the point.</summary>
        public GUIElement HitTest(Vector3 screenPosition)
        {
            return Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<GUIElement>())
                                 .Where(e => e.enabled && e.HitTest(screenPosition))
                                 .OrderByDescending(e => e.transform.position.z).FirstOrDefault();
        }
    }

    public class GUIElement : Behaviour
    {
        /// <summary>Placed at the transform's viewport position, sized by its scale plus the pixel inset.</summary>
        public virtual Rect GetScreenRect()
        {
            Vector3 p = transform.position, s = transform.localScale;
            float w = s.x * Screen.width, h = s.y * Screen.height;
            return new Rect(p.x * Screen.width - w * 0.5f, p.y * Screen.height - h * 0.5f, w, h);
        }

        public bool HitTest(Vector3 screenPosition) { return GetScreenRect().Contains(screenPosition); }
    }

    public class GUITexture : GUIElement
    {
        public Texture texture;
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Rect pixelInset;

        public override Rect GetScreenRect()
        {
            Rect r = base.GetScreenRect();
            return new Rect(r.x + pixelInset.x, r.y + pixelInset.y, r.width + pixelInset.width, r.height + pixelInset.height);
        }
    }

    public class GUIText : GUIElement
    {
        public string text = string.Empty;
        public Color color = Color.white;
    }

    public class Shader : Object
    {
        /// <summary>
        /// Always returns a new shader with the given name, whereas Unity's Shader.Find returns
        /// null when no shader of that name exists.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;

        public Material(Shader shader) { name = shader != null ? shader.name : string.Empty; }

        public Material(Material source)
        {
            color = source.color;
            mainTexture = source.mainTexture;
            name = source.name;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        private Material[] _materials = new Material[0];
        private bool _instanced;

        public Material sharedMaterial
        {
            get { return _materials.Length > 0 ? _materials[0] : null; }
            set { _materials = new[] { value }; _instanced = false; }
        }

        public Material[] sharedMaterials { get { return (Material[])_materials.Clone(); } set { _materials = (Material[])value.Clone(); _instanced = false; } }

        /// <summary>The first access gives this renderer its own copies of its materials.</summary>
        public Material[] materials
        {
            get
            {
                if (!_instanced)
                {
                    _materials = _materials.Select(m => m == null ? null : new Material(m)).ToArray();
                    _instanced = true;
                }
                return (Material[])_materials.Clone();
            }
            set { _materials = (Material[])value.Clone(); _instanced = true; }
        }

        public Material material
        {
            get
            {
                if (_materials.Length == 0) materials = new[] { new Material(Shader.Find("Diffuse")) };
                return materials[0];
            }
            set { materials = new[] { value }; }
        }

        internal override void CopySettingsFrom(Component source)
        {
            var src = (Renderer)source;
            enabled = src.enabled;
            _materials = (Material[])src._materials.Clone();
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];

        public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; }
        /// <summary>
        /// Both are empty, as this mesh keeps no bounds or normals; Unity recomputes them from the
        /// vertices and triangles.
        /// </summary>
        public void RecalculateBounds() { }
        public void RecalculateNormals() { }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        private bool _instanced;

        /// <summary>The first access gives this filter its own copy of the mesh.</summary>
        public Mesh mesh
        {
            get
            {
                if (!_instanced)
                {
                    var copy = new Mesh();
                    // The copy takes the same array references, so editing elements of its
                    // vertices also changes the old shared mesh; Unity's instance gets its own
                    // copies of the data.
                    if (sharedMesh != null) { copy.vertices = sharedMesh.vertices; copy.uv = sharedMesh.uv; copy.triangles = sharedMesh.triangles; }
                    sharedMesh = copy;
                    _instanced = true;
                }
                return sharedMesh;
            }
            set { sharedMesh = value; _instanced = true; }
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture2D : Texture
    {
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// The mipmap argument is ignored; in Unity it decides whether the texture gets mip levels.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            this.format = format;
        }
    }

    public static class GUI
    {
        public static Matrix4x4 matrix { get; set; }
        public static void DrawTexture(Rect position, Texture image) { }
        /// <summary>
        /// Returns the scroll position unchanged, while Unity returns it as scrolled by the user.
        /// </summary>
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
        public static void EndScrollView() { }
        /// <summary>
        /// Returns the text unchanged, while Unity returns it as edited by the user.
        /// </summary>
        public static string TextArea(Rect position, string text) { return text; }
    }

    public static class GUILayout
    {
        /// <summary>The text of the button the host pressed, for the next OnGUI pass.</summary>
        internal static string pressed;

        public static void Label(string text) { }
        /// <summary>True once, in the OnGUI pass after the host pressed the button with this text.</summary>
        public static bool Button(string text)
        {
            if (text != pressed) return false;
            pressed = null;
            return true;
        }
        public static void BeginHorizontal() { }
        public static void EndHorizontal() { }
    }

    public static class GUIUtility
    {
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawIcon(Vector3 center, string name) { }
    }

    /// <summary>Legacy particles: a burst lives for maxEnergy seconds; with emit on, a one-shot
    /// emitter bursts once when it starts and any other emits continuously.</summary>
    public class ParticleEmitter : Component, IEngineUpdated
    {
        public bool emit = true;
        public bool oneShot;
        public float minEmission = 10f, maxEmission = 10f;
        public float minEnergy = 1f, maxEnergy = 1f;
        private readonly List<float> _deaths = new List<float>();
        private bool _burstDone;
        private float _carry;
        internal bool hadParticles;

        public int particleCount { get { return _deaths.Count; } }

        public void Emit() { Emit(Mathf.RoundToInt(Random.Range(minEmission, maxEmission))); }

        public void Emit(int count)
        {
            for (int i = 0; i < count; i++) _deaths.Add(Time.time + Random.Range(minEnergy, maxEnergy));
            hadParticles |= count > 0;
        }

        void IEngineUpdated.EngineUpdate()
        {
            _deaths.RemoveAll(d => d <= Time.time);
            if (!emit) return;
            if (oneShot)
            {
                if (!_burstDone) { _burstDone = true; Emit(); }
                return;
            }
            _carry += Random.Range(minEmission, maxEmission) * Time.deltaTime;
            int n = (int)_carry;
            _carry -= n;
            Emit(n);
        }

        internal override void CopySettingsFrom(Component source)
        {
            var src = (ParticleEmitter)source;
            emit = src.emit; oneShot = src.oneShot;
            minEmission = src.minEmission; maxEmission = src.maxEmission; minEnergy = src.minEnergy; maxEnergy = src.maxEnergy;
        }
    }

    public class ParticleAnimator : Component, IEngineUpdated
    {
        /// <summary>Destroys the object once its emitter's particles have all gone.</summary>
        public bool autodestruct;

        void IEngineUpdated.EngineUpdate()
        {
            ParticleEmitter emitter = GetComponent<ParticleEmitter>();
            if (autodestruct && emitter != null && emitter.hadParticles && emitter.particleCount == 0) Destroy(gameObject);
        }
    }
}
