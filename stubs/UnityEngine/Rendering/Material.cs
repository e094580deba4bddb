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

        public Shader shader { get => m_Shader; set => m_Shader = value; }

        public int renderQueue { get => m_RenderQueue < 0 ? 2000 : m_RenderQueue; set => m_RenderQueue = value; }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        public bool SetPass(int pass) => true;

        public bool HasProperty(string name) =>
            vectors.ContainsKey(name) || floats.ContainsKey(name) || textures.ContainsKey(name);
        public bool HasProperty(int nameID) => HasProperty(Shader.IdToName(nameID));

        public void SetColor(string name, Color value) => vectors[name] = new Vector4(value.r, value.g, value.b, value.a);
        public void SetColor(int nameID, Color value) => SetColor(Shader.IdToName(nameID), value);
        public Color GetColor(string name)
        {
            Vector4 v = GetVector(name);
            return new Color(v.x, v.y, v.z, v.w);
        }
        public Color GetColor(int nameID) => GetColor(Shader.IdToName(nameID));

        public void SetVector(string name, Vector4 value) => vectors[name] = value;
        public void SetVector(int nameID, Vector4 value) => SetVector(Shader.IdToName(nameID), value);
        public Vector4 GetVector(string name) => vectors.TryGetValue(name, out Vector4 v) ? v : default;
        public Vector4 GetVector(int nameID) => GetVector(Shader.IdToName(nameID));

        public void SetFloat(string name, float value) => floats[name] = value;
        public void SetFloat(int nameID, float value) => SetFloat(Shader.IdToName(nameID), value);
        public float GetFloat(string name) => floats.TryGetValue(name, out float f) ? f : 0f;
        public float GetFloat(int nameID) => GetFloat(Shader.IdToName(nameID));

        // Integers are kept as floats, as the engine's SetInt does.
        public void SetInt(string name, int value) => SetFloat(name, value);
        public void SetInt(int nameID, int value) => SetFloat(nameID, value);
        public int GetInt(string name) => (int)GetFloat(name);
        public int GetInt(int nameID) => (int)GetFloat(nameID);

        public void SetTexture(string name, Texture value) => textures[name] = value;
        public void SetTexture(int nameID, Texture value) => SetTexture(Shader.IdToName(nameID), value);
        public Texture GetTexture(string name) => textures.TryGetValue(name, out Texture t) ? t : null;
        public Texture GetTexture(int nameID) => GetTexture(Shader.IdToName(nameID));
    }
}
