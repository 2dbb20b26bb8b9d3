// Stand-in for the Unity engine (UnityEngine): renderers, meshes, materials, shaders, projector (plain objects keeping their values).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Unity returns null for a shader name it does not know, but this stub always returns a
        /// new Shader with that name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_props = new Dictionary<string, object>();
        Shader m_shader;
        int m_renderQueue = -1;

        public Material(Shader shader) { m_shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            m_shader = source.m_shader; name = source.name; m_renderQueue = source.m_renderQueue;
            foreach (var kv in source.m_props) m_props[kv.Key] = kv.Value;
        }
        internal Material() { }

        public Shader shader { get => m_shader; set => m_shader = value; }
        // -1 means "from the shader": geometry queue.
        public int renderQueue { get => m_renderQueue < 0 ? 2000 : m_renderQueue; set => m_renderQueue = value; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        object Get(string n, object def) => m_props.TryGetValue(n, out var v) ? v : def;
        public bool HasProperty(string n) => m_props.ContainsKey(n);
        public void SetColor(string n, Color c) => m_props[n] = c;
        public Color GetColor(string n) => (Color)Get(n, Color.white);
        public void SetFloat(string n, float f) => m_props[n] = f;
        public float GetFloat(string n) => (float)Get(n, 0f);
        public void SetTexture(string n, Texture t) => m_props[n] = t;
        public Texture GetTexture(string n) => Get(n, null) as Texture;
    }

    public class Renderer : Component
    {
        Material[] m_shared = new Material[0];
        bool m_instanced;
        public bool enabled = true;
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public int sortingOrder, sortingLayerID, lightmapIndex = -1;
        public string sortingLayerName = "Default";
        public bool receiveShadows = true, castShadows = true;
        public Vector4 lightmapScaleOffset = new Vector4(1f, 1f, 0f, 0f);

        internal override void ResetForCopy(GameObject owner) { base.ResetForCopy(owner); m_shared = (Material[])m_shared.Clone(); m_instanced = false; }

        public Material sharedMaterial { get => m_shared.Length > 0 ? m_shared[0] : null; set { if (m_shared.Length == 0) m_shared = new Material[1]; m_shared[0] = value; m_instanced = false; } }
        public Material[] sharedMaterials { get => (Material[])m_shared.Clone(); set { m_shared = value != null ? (Material[])value.Clone() : new Material[0]; m_instanced = false; } }
        // The first access to material(s) gives this renderer its own copies, as Unity does.
        public Material[] materials
        {
            get
            {
                if (!m_instanced)
                {
                    for (int i = 0; i < m_shared.Length; i++)
                        if (m_shared[i] != null) m_shared[i] = new Material(m_shared[i]) { name = m_shared[i].name.EndsWith(" (Instance)") ? m_shared[i].name : m_shared[i].name + " (Instance)" };
                    m_instanced = true;
                }
                return (Material[])m_shared.Clone();
            }
            set { m_shared = value != null ? (Material[])value.Clone() : new Material[0]; m_instanced = true; }
        }
        public Material material
        {
            get { if (m_shared.Length == 0) { m_shared = new[] { new Material(Shader.Find("Standard")) { name = "Default-Material (Instance)" } }; m_instanced = true; } return materials[0]; }
            set { if (m_shared.Length == 0) m_shared = new Material[1]; m_shared[0] = value; m_instanced = true; }
        }

        /// <summary>
        /// Unity gives the world-space box around the rotated mesh bounds. This stub only scales
        /// the size by lossyScale and ignores rotation.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                var mf = GetComponent<MeshFilter>();
                Vector3 size = Vector3.Scale(mf != null && mf.sharedMesh != null ? mf.sharedMesh.bounds.size : Vector3.zero, transform.lossyScale);
                Vector3 c = mf != null && mf.sharedMesh != null ? transform.TransformPoint(mf.sharedMesh.bounds.center) : transform.position;
                return new Bounds(c, new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z)));
            }
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        public Transform rootBone;
        public Transform[] bones = new Transform[0];
        public bool updateWhenOffscreen;
    }
    public class TrailRenderer : Renderer
    {
        public float time = 5f, startWidth = 1f, endWidth = 1f, minVertexDistance = 0.1f;
        public bool autodestruct;
        /// <summary>
        /// Unity removes the trail's points here, but this body does nothing.
        /// </summary>
        public void Clear() { }
    }

    public class Mesh : Object
    {
        Vector3[] m_vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        // Setting the vertices recalculates the bounds, as in Unity.
        public Vector3[] vertices { get => m_vertices; set { m_vertices = value ?? new Vector3[0]; RecalculateBounds(); } }
        public Vector2[] uv = new Vector2[0];
        public Color[] colors = new Color[0];
        public int[] triangles = new int[0];
        public Bounds bounds;
        public int vertexCount => vertices.Length;
        public void Clear() { m_vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; triangles = new int[0]; bounds = default(Bounds); }
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = default(Bounds); return; }
            Vector3 mn = vertices[0], mx = vertices[0];
            foreach (var v in vertices) { mn = Vector3.Min(mn, v); mx = Vector3.Max(mx, v); }
            bounds = new Bounds((mn + mx) * 0.5f, mx - mn);
        }
        public void RecalculateNormals()
        {
            var n = new Vector3[vertices.Length];
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                Vector3 f = Vector3.Cross(vertices[triangles[i + 1]] - vertices[triangles[i]], vertices[triangles[i + 2]] - vertices[triangles[i]]);
                n[triangles[i]] += f; n[triangles[i + 1]] += f; n[triangles[i + 2]] += f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normals = n;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh { get => sharedMesh ?? (sharedMesh = new Mesh()); set => sharedMesh = value; }
    }

    public class Projector : Behaviour
    {
        public float nearClipPlane = 0.1f, farClipPlane = 100f, fieldOfView = 60f, aspectRatio = 1f, orthographicSize = 10f;
        public bool orthographic;
        public int ignoreLayers;
        public Material material;
    }
}
