// Stand-in for UnityEngine's renderers, materials, meshes, Projector and RenderSettings (the engine is not available here): they keep their state and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new Shader here, unlike Unity, which returns null when no shader of
        /// that name is found.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader s = new Shader();
            s.name = name;
            return s;
        }
    }

    public class Material : Object
    {
        public Shader shader;
        internal Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        internal Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();
        Dictionary<string, Vector2> _scales = new Dictionary<string, Vector2>();

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            _colors = new Dictionary<string, Color>(source._colors);
            _offsets = new Dictionary<string, Vector2>(source._offsets);
            _scales = new Dictionary<string, Vector2>(source._scales);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public void SetColor(string propertyName, Color color) { _colors[propertyName] = color; }
        public Color GetColor(string propertyName)
        {
            Color c;
            return _colors.TryGetValue(propertyName, out c) ? c : Color.white;
        }

        public void SetTextureOffset(string propertyName, Vector2 offset) { _offsets[propertyName] = offset; }
        public Vector2 GetTextureOffset(string propertyName)
        {
            Vector2 v;
            return _offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero;
        }

        public void SetTextureScale(string propertyName, Vector2 scale) { _scales[propertyName] = scale; }
    }

    public class Renderer : Component
    {
        Material _material;
        bool _ownMaterial;

        public Material sharedMaterial { get { return _material; } set { _material = value; _ownMaterial = false; } }

        // The first read gives this renderer its own copy, which is then also its sharedMaterial.
        public Material material
        {
            get
            {
                if (!_ownMaterial && _material != null)
                {
                    _material = new Material(_material);
                    _material.name += " (Instance)";
                    _ownMaterial = true;
                }
                return _material;
            }
            set { sharedMaterial = value; }
        }

        internal override void OnCloned() { _ownMaterial = false; }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Color[] colors = new Color[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];

        public void Clear()
        {
            vertices = new Vector3[0];
            colors = new Color[0];
            uv = new Vector2[0];
            triangles = new int[0];
        }
    }

    public class MeshFilter : Component
    {
        Mesh _mesh;

        public Mesh mesh
        {
            // The assigned mesh itself is returned with no copy, unlike Unity, whose mesh getter
            // makes a duplicate of the assigned mesh on first read.
            get { if (_mesh == null) _mesh = new Mesh(); return _mesh; }
            set { _mesh = value; }
        }
    }

    public class Projector : Behaviour
    {
        public Material material;
    }

    public static class RenderSettings
    {
        public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
    }
}
