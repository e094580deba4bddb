// Stand-in for the engine's Material (UnityEngine): a shader and the colours, floats, vectors and textures set on it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private static Material defaultMaterial;

        [SerializeField] private Shader m_Shader;
        [SerializeField] private int m_RenderQueue = -1;
        // Colours and vectors share one store, as in the engine.
        private readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        // The renderer whose material/materials getter made this copy.
        internal Renderer instanceOwner;

        public Material(Shader shader)
        {
            m_Shader = shader;
            vectors["_Color"] = new Vector4(1f, 1f, 1f, 1f);
            textures["_MainTex"] = null;
        }

        public Material(Material source)
        {
            m_Shader = source.m_Shader;
            m_RenderQueue = source.m_RenderQueue;
            foreach (var kv in source.vectors) vectors[kv.Key] = kv.Value;
            foreach (var kv in source.floats) floats[kv.Key] = kv.Value;
            foreach (var kv in source.textures) textures[kv.Key] = kv.Value;
            name = source.name;
        }

        // What the engine's primitives and placeholders carry ("Default-Material"); for the stand-in's own use.
        internal static Material DefaultMaterial =>
            defaultMaterial != null ? defaultMaterial
            : defaultMaterial = new Material(Shader.Find("Standard")) { name = "Default-Material" };

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        public bool SetPass(int pass) => true;

        public void SetColor(string name, Color value) => vectors[name] = new Vector4(value.r, value.g, value.b, value.a);
        public Color GetColor(string name)
        {
            Vector4 v = GetVector(name);
            return new Color(v.x, v.y, v.z, v.w);
        }

        public Vector4 GetVector(string name) => vectors.TryGetValue(name, out Vector4 v) ? v : default;

        public void SetFloat(string name, float value) => floats[name] = value;

        public void SetTexture(string name, Texture value) => textures[name] = value;
    }
}
