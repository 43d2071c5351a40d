// Stand-in for UnityEngine's Material and Shader: a shader name and a dictionary of shader properties; nothing is drawn.
// Every material has the standard _Color (white) and _MainTex properties.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, object> _properties = new Dictionary<string, object> { { "_Color", Color.white }, { "_MainTex", null } };
        internal Renderer _owner;

        public Shader shader;

        Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            _properties = new Dictionary<string, object>(source._properties);
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public Vector2 mainTextureOffset
        {
            get { return Get("_MainTex_Offset", Vector2.zero); }
            set { _properties["_MainTex_Offset"] = value; }
        }

        public Vector2 mainTextureScale
        {
            get { return Get("_MainTex_Scale", Vector2.one); }
            set { _properties["_MainTex_Scale"] = value; }
        }

        /// <summary>
        /// This is true for the two defaults and any name ever set on this material, whatever its
        /// shader, whereas Unity asks the shader.
        /// </summary>
        public bool HasProperty(string name)
        {
            return _properties.ContainsKey(name);
        }

        T Get<T>(string name, T fallback)
        {
            object v;
            return _properties.TryGetValue(name, out v) && v is T ? (T)v : fallback;
        }

        public void SetColor(string name, Color value)
        {
            _properties[name] = value;
        }

        public Color GetColor(string name)
        {
            return Get(name, default(Color));
        }

        public void SetFloat(string name, float value)
        {
            _properties[name] = value;
        }

        public void SetInt(string name, int value)
        {
            _properties[name] = (float)value;
        }

        public void SetVector(string name, Vector4 value)
        {
            _properties[name] = value;
        }

        public void SetTexture(string name, Texture value)
        {
            _properties[name] = value;
        }

        public Texture GetTexture(string name)
        {
            return Get<Texture>(name, null);
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

        Shader()
        {
        }

        /// <summary>
        /// This is always true here, with no hardware check as in Unity.
        /// </summary>
        public bool isSupported
        {
            get { return true; }
        }

        /// <summary>
        /// Any name gives a shader, made and cached on first request, whereas Unity returns null
        /// for a shader it does not have.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader shader;
            if (!s_shaders.TryGetValue(name, out shader))
                s_shaders[name] = shader = new Shader { name = name };
            return shader;
        }
    }
}
