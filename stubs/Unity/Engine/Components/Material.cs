// Stand-in for Unity's Shader and Material: a shader is a name with its declared properties and tags (built-ins, or parsed from a .shader file);
// a material keeps its shader name and property values in serialized lists, so it can be saved as plain JSON.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine.Rendering
{
    public enum ShaderPropertyType { Color, Vector, Float, Range, Texture, Int }
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
    public enum RenderQueue { Background = 1000, Geometry = 2000, AlphaTest = 2450, GeometryLast = 2500, Transparent = 3000, Overlay = 4000 }
    public enum CullMode { Off, Front, Back }
    public enum CompareFunction { Disabled, Never, Less, Equal, LessEqual, Greater, NotEqual, GreaterEqual, Always }
    public enum BlendMode { Zero, One, DstColor, SrcColor, OneMinusDstColor, SrcAlpha, OneMinusSrcColor, DstAlpha, OneMinusDstAlpha, SrcAlphaSaturate, OneMinusSrcAlpha }
    public enum ReflectionProbeUsage { Off, BlendProbes, BlendProbesAndSkybox, Simple }
    public enum LightProbeUsage { Off, BlendProbes, UseProxyVolume = 4, CustomProvided = 5 }
    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
    public enum DefaultReflectionMode { Skybox, Custom }
}

namespace UnityEngine
{
    using UnityEngine.Rendering;

    public sealed class Shader : Object
    {
        internal sealed class Property
        {
            public string name, description;
            public ShaderPropertyType type;
            public Vector4 defaultVector;
            public float defaultFloat;
            public string defaultTexture;
            public Vector2 range;
        }

        internal readonly List<Property> properties = new List<Property>();
        internal readonly Dictionary<string, string> tags = new Dictionary<string, string>();
        internal readonly List<string> keywords = new List<string>();

        static readonly Dictionary<string, Shader> registry = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly List<string> idNames = new List<string>();

        Shader() { }

        public int renderQueue => QueueFromTag(tags.TryGetValue("Queue", out var q) ? q : "Geometry");
        /// <summary>
        /// This stub always reports the shader as supported, unlike Unity, which returns false when
        /// the shader cannot run on the current graphics device.
        /// </summary>
        public bool isSupported => true;
        /// <summary>
        /// This stub always gives one pass, unlike Unity, which returns the number of passes in the
        /// shader's active subshader.
        /// </summary>
        public int passCount => 1;
        public int GetPropertyCount() => properties.Count;
        public string GetPropertyName(int propertyIndex) => properties[propertyIndex].name;
        public int GetPropertyNameId(int propertyIndex) => PropertyToID(properties[propertyIndex].name);
        public ShaderPropertyType GetPropertyType(int propertyIndex) => properties[propertyIndex].type;
        public string GetPropertyDescription(int propertyIndex) => properties[propertyIndex].description;
        public int FindPropertyIndex(string propertyName) => properties.FindIndex(p => p.name == propertyName);
        public float GetPropertyDefaultFloatValue(int propertyIndex) => properties[propertyIndex].defaultFloat;
        public Vector4 GetPropertyDefaultVectorValue(int propertyIndex) => properties[propertyIndex].defaultVector;
        public string GetPropertyTextureDefaultName(int propertyIndex) => properties[propertyIndex].defaultTexture;
        public Vector2 GetPropertyRangeLimits(int propertyIndex) => properties[propertyIndex].range;
        internal Property FindProp(string propertyName) => properties.FirstOrDefault(p => p.name == propertyName);

        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                if (ids.TryGetValue(name ?? "", out var id)) return id;
                idNames.Add(name ?? "");
                return ids[name ?? ""] = idNames.Count;
            }
        }
        internal static string IDToName(int id) { lock (ids) return id >= 1 && id <= idNames.Count ? idNames[id - 1] : null; }

        /// <summary>The shader of that name: a built-in one, one already loaded, or one declared by a .shader file in the project; else null.</summary>
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (registry) if (registry.TryGetValue(name, out var s) && s) return s;
            var builtin = Builtin(name);
            if (builtin != null) return builtin;
            foreach (var root in new[] { "Assets", "Packages" })
            {
                var dir = Path.Combine(Application.projectPath, root);
                if (!Directory.Exists(dir)) continue;
                foreach (var file in Directory.EnumerateFiles(dir, "*.shader", SearchOption.AllDirectories))
                {
                    string text;
                    try { text = File.ReadAllText(file); } catch (IOException) { continue; }
                    if (DeclaredName(text) == name) return FromSource(text);
                }
            }
            return null;
        }

        static string DeclaredName(string source)
        {
            var m = Regex.Match(StripComments(source), "^\\s*Shader\\s+\"([^\"]*)\"", RegexOptions.Multiline);
            return m.Success ? m.Groups[1].Value : null;
        }
        static string StripComments(string s) => Regex.Replace(Regex.Replace(s, "/\\*.*?\\*/", "", RegexOptions.Singleline), "//[^\\n]*", "");

        static void Register(Shader s) { lock (registry) registry[s.name] = s; }

        /// <summary>Reads a ShaderLab source: its name, its Properties block and its first Tags block.</summary>
        internal static Shader FromSource(string source)
        {
            var text = StripComments(source ?? "");
            var s = new Shader { name = DeclaredName(text) ?? "" };
            var props = Regex.Match(text, "Properties\\s*\\{");
            if (props.Success)
            {
                int depth = 1, i = props.Index + props.Length, start = i;
                while (i < text.Length && depth > 0) { if (text[i] == '{') depth++; else if (text[i] == '}') depth--; i++; }
                var body = text.Substring(start, Math.Max(0, i - start - 1));
                var line = new Regex("(?:\\[[^\\]]*\\]\\s*)*(_?[A-Za-z_][A-Za-z0-9_]*)\\s*\\(\\s*\"([^\"]*)\"\\s*,\\s*([A-Za-z0-9]+)\\s*(?:\\(([^)]*)\\))?\\s*\\)\\s*=\\s*(\"[^\"]*\"\\s*\\{[^}]*\\}|\\([^)]*\\)|[-+0-9.eE]+)");
                foreach (Match m in line.Matches(body))
                {
                    var p = new Property { name = m.Groups[1].Value, description = m.Groups[2].Value };
                    var kind = m.Groups[3].Value.ToLowerInvariant();
                    var value = m.Groups[5].Value.Trim();
                    switch (kind)
                    {
                        case "color": p.type = ShaderPropertyType.Color; p.defaultVector = ParseVector(value); break;
                        case "vector": p.type = ShaderPropertyType.Vector; p.defaultVector = ParseVector(value); break;
                        case "range":
                            p.type = ShaderPropertyType.Range; p.defaultFloat = ParseFloat(value);
                            var r = m.Groups[4].Value.Split(',');
                            if (r.Length == 2) p.range = new Vector2(ParseFloat(r[0]), ParseFloat(r[1]));
                            break;
                        case "int": case "integer": p.type = ShaderPropertyType.Int; p.defaultFloat = ParseFloat(value); break;
                        case "float": p.type = ShaderPropertyType.Float; p.defaultFloat = ParseFloat(value); break;
                        default: p.type = ShaderPropertyType.Texture; var q = Regex.Match(value, "\"([^\"]*)\""); p.defaultTexture = q.Success ? q.Groups[1].Value : ""; break;
                    }
                    s.properties.Add(p);
                }
            }
            var tags = Regex.Match(text, "Tags\\s*\\{([^}]*)\\}");
            if (tags.Success)
                foreach (Match m in Regex.Matches(tags.Groups[1].Value, "\"([^\"]*)\"\\s*=\\s*\"([^\"]*)\""))
                    s.tags[m.Groups[1].Value] = m.Groups[2].Value;
            foreach (Match m in Regex.Matches(text, "#pragma\\s+(?:multi_compile|shader_feature)(?:_local)?\\s+([^\\n]*)"))
                foreach (var k in m.Groups[1].Value.Split(new[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries))
                    if (k != "_" && !k.StartsWith("__") && !s.keywords.Contains(k)) s.keywords.Add(k);
            if (s.name.Length > 0) Register(s);
            return s;
        }

        static float ParseFloat(string s) => float.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : 0f;
        static Vector4 ParseVector(string s)
        {
            var parts = s.Trim('(', ')', ' ').Split(',').Select(ParseFloat).ToArray();
            return new Vector4(parts.Length > 0 ? parts[0] : 0, parts.Length > 1 ? parts[1] : 0, parts.Length > 2 ? parts[2] : 0, parts.Length > 3 ? parts[3] : 0);
        }

        internal static int QueueFromTag(string tag)
        {
            var m = Regex.Match(tag ?? "", "^\\s*([A-Za-z]+)\\s*([+-]\\s*\\d+)?\\s*$");
            if (!m.Success) return int.TryParse(tag, out var n) ? n : (int)RenderQueue.Geometry;
            int baseQueue = Enum.TryParse<RenderQueue>(m.Groups[1].Value, true, out var q) ? (int)q : (int)RenderQueue.Geometry;
            return baseQueue + (m.Groups[2].Success ? int.Parse(m.Groups[2].Value.Replace(" ", "")) : 0);
        }

        // ---- Unity's built-in shaders, with the properties and tags they declare ----
        static Shader Builtin(string name)
        {
            string src;
            const string mainTex = "_MainTex (\"Base (RGB)\", 2D) = \"white\" {}\n";
            const string color = "_Color (\"Main Color\", Color) = (1,1,1,1)\n";
            switch (name)
            {
                case "Standard":
                case "Standard (Specular setup)":
                    src = "_Color (\"Color\", Color) = (1,1,1,1)\n_MainTex (\"Albedo\", 2D) = \"white\" {}\n_Cutoff (\"Alpha Cutoff\", Range(0.0, 1.0)) = 0.5\n"
                        + "_Glossiness (\"Smoothness\", Range(0.0, 1.0)) = 0.5\n_GlossMapScale (\"Smoothness Scale\", Range(0.0, 1.0)) = 1.0\n_SmoothnessTextureChannel (\"Smoothness texture channel\", Float) = 0\n"
                        + (name == "Standard" ? "_Metallic (\"Metallic\", Range(0.0, 1.0)) = 0.0\n_MetallicGlossMap (\"Metallic\", 2D) = \"white\" {}\n" : "_SpecColor (\"Specular\", Color) = (0.2,0.2,0.2)\n_SpecGlossMap (\"Specular\", 2D) = \"white\" {}\n")
                        + "_SpecularHighlights (\"Specular Highlights\", Float) = 1.0\n_GlossyReflections (\"Glossy Reflections\", Float) = 1.0\n"
                        + "_BumpScale (\"Scale\", Float) = 1.0\n_BumpMap (\"Normal Map\", 2D) = \"bump\" {}\n_Parallax (\"Height Scale\", Range (0.005, 0.08)) = 0.02\n_ParallaxMap (\"Height Map\", 2D) = \"black\" {}\n"
                        + "_OcclusionStrength (\"Strength\", Range(0.0, 1.0)) = 1.0\n_OcclusionMap (\"Occlusion\", 2D) = \"white\" {}\n_EmissionColor (\"Color\", Color) = (0,0,0)\n_EmissionMap (\"Emission\", 2D) = \"white\" {}\n"
                        + "_DetailMask (\"Detail Mask\", 2D) = \"white\" {}\n_DetailAlbedoMap (\"Detail Albedo x2\", 2D) = \"grey\" {}\n_DetailNormalMapScale (\"Scale\", Float) = 1.0\n_DetailNormalMap (\"Normal Map\", 2D) = \"bump\" {}\n"
                        + "_UVSec (\"UV Set for secondary textures\", Float) = 0\n_Mode (\"__mode\", Float) = 0.0\n_SrcBlend (\"__src\", Float) = 1.0\n_DstBlend (\"__dst\", Float) = 0.0\n_ZWrite (\"__zw\", Float) = 1.0\n";
                    return FromSource($"Shader \"{name}\" {{ Properties {{\n{src}}} SubShader {{ Tags {{ \"RenderType\"=\"Opaque\" \"PerformanceChecks\"=\"False\" }} }}\n"
                        + "#pragma shader_feature_local _NORMALMAP\n#pragma shader_feature_local _ _ALPHATEST_ON _ALPHABLEND_ON _ALPHAPREMULTIPLY_ON\n#pragma shader_feature _EMISSION\n#pragma shader_feature_local _METALLICGLOSSMAP\n}");
                case "Unlit/Texture": return FromSource($"Shader \"{name}\" {{ Properties {{ {mainTex} }} SubShader {{ Tags {{ \"RenderType\"=\"Opaque\" }} }} }}");
                case "Unlit/Color": return FromSource($"Shader \"{name}\" {{ Properties {{ {color} }} SubShader {{ Tags {{ \"RenderType\"=\"Opaque\" }} }} }}");
                case "Unlit/Transparent": return FromSource($"Shader \"{name}\" {{ Properties {{ {mainTex} }} SubShader {{ Tags {{ \"Queue\"=\"Transparent\" \"IgnoreProjector\"=\"True\" \"RenderType\"=\"Transparent\" }} }} }}");
                case "Unlit/Transparent Cutout":
                    return FromSource($"Shader \"{name}\" {{ Properties {{ {mainTex} _Cutoff (\"Alpha cutoff\", Range(0,1)) = 0.5\n }} SubShader {{ Tags {{ \"Queue\"=\"AlphaTest\" \"IgnoreProjector\"=\"True\" \"RenderType\"=\"TransparentCutout\" }} }} }}");
                case "Legacy Shaders/Diffuse":
                case "Mobile/Diffuse":
                    return FromSource($"Shader \"{name}\" {{ Properties {{ {color}{mainTex} }} SubShader {{ Tags {{ \"RenderType\"=\"Opaque\" }} }} }}");
                case "Sprites/Default":
                case "UI/Default":
                    return FromSource($"Shader \"{name}\" {{ Properties {{ _MainTex (\"Sprite Texture\", 2D) = \"white\" {{}}\n_Color (\"Tint\", Color) = (1,1,1,1)\n }} SubShader {{ Tags {{ \"Queue\"=\"Transparent\" \"IgnoreProjector\"=\"True\" \"RenderType\"=\"Transparent\" \"PreviewType\"=\"Plane\" \"CanUseSpriteAtlas\"=\"True\" }} }} }}");
                case "Skybox/6 Sided":
                    return FromSource($"Shader \"{name}\" {{ Properties {{ _Tint (\"Tint Color\", Color) = (.5, .5, .5, .5)\n_Exposure (\"Exposure\", Range(0, 8)) = 1.0\n_Rotation (\"Rotation\", Range(0, 360)) = 0\n"
                        + "_FrontTex (\"Front [+Z]\", 2D) = \"grey\" {{}}\n_BackTex (\"Back [-Z]\", 2D) = \"grey\" {{}}\n_LeftTex (\"Left [+X]\", 2D) = \"grey\" {{}}\n_RightTex (\"Right [-X]\", 2D) = \"grey\" {{}}\n_UpTex (\"Up [+Y]\", 2D) = \"grey\" {{}}\n_DownTex (\"Down [-Y]\", 2D) = \"grey\" {{}}\n"
                        + " }} SubShader {{ Tags {{ \"Queue\"=\"Background\" \"RenderType\"=\"Background\" \"PreviewType\"=\"Skybox\" }} }} }}");
                case "Skybox/Procedural":
                    return FromSource($"Shader \"{name}\" {{ Properties {{ _SunSize (\"Sun Size\", Range(0,1)) = 0.04\n_AtmosphereThickness (\"Atmosphere Thickness\", Range(0,5)) = 1.0\n_SkyTint (\"Sky Tint\", Color) = (.5, .5, .5, 1)\n_GroundColor (\"Ground\", Color) = (.369, .349, .341, 1)\n_Exposure (\"Exposure\", Range(0, 8)) = 1.3\n"
                        + " }} SubShader {{ Tags {{ \"Queue\"=\"Background\" \"RenderType\"=\"Background\" \"PreviewType\"=\"Skybox\" }} }} }}");
                case "Hidden/InternalErrorShader":
                    return FromSource($"Shader \"{name}\" {{ SubShader {{ Tags {{ \"RenderType\"=\"Opaque\" }} }} }}");
            }
            return null;
        }
    }

    /// <summary>Material property values, kept in serialized lists.</summary>
    public class Material : Object
    {
        [Serializable] internal class FloatEntry { public string name; public float value; }
        [Serializable] internal class ColorEntry { public string name; public Color value; }
        [Serializable] internal class TexEntry { public string name; public Texture texture; public Vector2 offset; public Vector2 scale = Vector2.one; }
        [Serializable] internal class TagEntry { public string name; public string value; }

        [SerializeField] string m_Shader = "";
        [SerializeField] List<FloatEntry> m_Floats = new List<FloatEntry>();
        [SerializeField] List<FloatEntry> m_Ints = new List<FloatEntry>();
        [SerializeField] List<ColorEntry> m_Colors = new List<ColorEntry>();
        [SerializeField] List<TexEntry> m_TexEnvs = new List<TexEntry>();
        [SerializeField] List<string> m_ShaderKeywords = new List<string>();
        [SerializeField] List<TagEntry> m_StringTagMap = new List<TagEntry>();
        [SerializeField] int m_CustomRenderQueue = -1;
        [SerializeField] bool m_EnableInstancingVariants;
        [SerializeField] bool m_DoubleSidedGI;
        [NonSerialized] Shader shaderCache;

        Material() { }
        public Material(Shader shader)
        {
            if (shader is null) throw new ArgumentNullException(nameof(shader), "Value cannot be null.");
            this.shader = shader;
        }
        public Material(Material source)
        {
            if (source is null) throw new ArgumentNullException(nameof(source));
            Serialization.CopyFields(source, this);
            shaderCache = source.shaderCache;
        }

        public Shader shader
        {
            get
            {
                if (shaderCache is null || !shaderCache || shaderCache.name != m_Shader) shaderCache = Shader.Find(m_Shader);
                return shaderCache;
            }
            set
            {
                shaderCache = value;
                m_Shader = value ? value.name : "";
                if (value) foreach (var p in value.properties) InitDefault(p);
            }
        }

        void InitDefault(Shader.Property p)
        {
            switch (p.type)
            {
                case ShaderPropertyType.Color:
                case ShaderPropertyType.Vector:
                    if (ColorAt(p.name) == null) m_Colors.Add(new ColorEntry { name = p.name, value = p.defaultVector }); break;
                case ShaderPropertyType.Texture:
                    if (TexAt(p.name) == null) m_TexEnvs.Add(new TexEntry { name = p.name }); break;
                case ShaderPropertyType.Int:
                    if (m_Ints.All(e => e.name != p.name)) m_Ints.Add(new FloatEntry { name = p.name, value = p.defaultFloat }); break;
                default:
                    if (FloatAt(p.name) == null) m_Floats.Add(new FloatEntry { name = p.name, value = p.defaultFloat }); break;
            }
        }

        FloatEntry FloatAt(string n) => m_Floats.FirstOrDefault(e => e.name == n) ?? m_Ints.FirstOrDefault(e => e.name == n);
        ColorEntry ColorAt(string n) => m_Colors.FirstOrDefault(e => e.name == n);
        TexEntry TexAt(string n) => m_TexEnvs.FirstOrDefault(e => e.name == n);
        TexEntry TexFor(string n) { var t = TexAt(n); if (t == null) m_TexEnvs.Add(t = new TexEntry { name = n }); return t; }
        static string N(int id) => Shader.IDToName(id) ?? "";

        public int renderQueue { get => m_CustomRenderQueue >= 0 ? m_CustomRenderQueue : (shader ? shader.renderQueue : (int)RenderQueue.Geometry); set => m_CustomRenderQueue = value; }
        public int rawRenderQueue => m_CustomRenderQueue;
        public bool enableInstancing { get => m_EnableInstancingVariants; set => m_EnableInstancingVariants = value; }
        public bool doubleSidedGI { get => m_DoubleSidedGI; set => m_DoubleSidedGI = value; }
        /// <summary>
        /// This stub always gives one pass, unlike Unity, which returns the pass count of the
        /// material's shader.
        /// </summary>
        public int passCount => 1;

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }

        public bool HasProperty(string name) => (shader && shader.FindProp(name) != null) || FloatAt(name) != null || ColorAt(name) != null || TexAt(name) != null;
        public bool HasProperty(int nameID) => HasProperty(N(nameID));
        public bool HasFloat(string name) => FloatAt(name) != null;
        public bool HasInt(string name) => FloatAt(name) != null;
        public bool HasColor(string name) => ColorAt(name) != null;
        public bool HasVector(string name) => ColorAt(name) != null;
        public bool HasTexture(string name) => TexAt(name) != null;

        public void SetFloat(string name, float value)
        {
            var e = m_Floats.FirstOrDefault(x => x.name == name) ?? m_Ints.FirstOrDefault(x => x.name == name);
            if (e == null) m_Floats.Add(e = new FloatEntry { name = name });
            e.value = value;
        }
        public void SetFloat(int nameID, float value) => SetFloat(N(nameID), value);
        public float GetFloat(string name) => FloatAt(name)?.value ?? (shader?.FindProp(name)?.defaultFloat ?? 0f);
        public float GetFloat(int nameID) => GetFloat(N(nameID));
        public void SetInt(string name, int value) => SetFloat(name, value);
        public void SetInt(int nameID, int value) => SetFloat(N(nameID), value);
        public int GetInt(string name) => (int)GetFloat(name);
        public int GetInt(int nameID) => GetInt(N(nameID));
        public void SetInteger(string name, int value) => SetFloat(name, value);
        public int GetInteger(string name) => (int)GetFloat(name);

        public void SetColor(string name, Color value) { var e = ColorAt(name); if (e == null) m_Colors.Add(e = new ColorEntry { name = name }); e.value = value; }
        public void SetColor(int nameID, Color value) => SetColor(N(nameID), value);
        public Color GetColor(string name) => ColorAt(name)?.value ?? (Color)(shader?.FindProp(name)?.defaultVector ?? Vector4.zero);
        public Color GetColor(int nameID) => GetColor(N(nameID));
        public void SetVector(string name, Vector4 value) => SetColor(name, value);
        public void SetVector(int nameID, Vector4 value) => SetColor(N(nameID), value);
        public Vector4 GetVector(string name) => GetColor(name);
        public Vector4 GetVector(int nameID) => GetColor(N(nameID));

        public void SetTexture(string name, Texture value) => TexFor(name).texture = value;
        public void SetTexture(int nameID, Texture value) => SetTexture(N(nameID), value);
        public Texture GetTexture(string name) => TexAt(name)?.texture;
        public Texture GetTexture(int nameID) => GetTexture(N(nameID));
        public void SetTextureOffset(string name, Vector2 value) => TexFor(name).offset = value;
        public void SetTextureOffset(int nameID, Vector2 value) => SetTextureOffset(N(nameID), value);
        public Vector2 GetTextureOffset(string name) => TexAt(name)?.offset ?? Vector2.zero;
        public Vector2 GetTextureOffset(int nameID) => GetTextureOffset(N(nameID));
        public void SetTextureScale(string name, Vector2 value) => TexFor(name).scale = value;
        public void SetTextureScale(int nameID, Vector2 value) => SetTextureScale(N(nameID), value);
        public Vector2 GetTextureScale(string name) => TexAt(name)?.scale ?? Vector2.one;
        public Vector2 GetTextureScale(int nameID) => GetTextureScale(N(nameID));

        IEnumerable<string> TextureNames()
        {
            var names = new List<string>();
            if (shader) names.AddRange(shader.properties.Where(p => p.type == ShaderPropertyType.Texture).Select(p => p.name));
            names.AddRange(m_TexEnvs.Select(t => t.name).Where(n => !names.Contains(n)));
            return names;
        }
        public string[] GetTexturePropertyNames() => TextureNames().ToArray();
        public void GetTexturePropertyNames(List<string> outNames) { outNames.Clear(); outNames.AddRange(TextureNames()); }
        public int[] GetTexturePropertyNameIDs() => TextureNames().Select(Shader.PropertyToID).ToArray();
        public void GetTexturePropertyNameIDs(List<int> outNames) { outNames.Clear(); outNames.AddRange(GetTexturePropertyNameIDs()); }

        public string[] shaderKeywords { get => m_ShaderKeywords.ToArray(); set => m_ShaderKeywords = (value ?? new string[0]).Distinct().ToList(); }
        public void EnableKeyword(string keyword) { if (!m_ShaderKeywords.Contains(keyword)) m_ShaderKeywords.Add(keyword); }
        public void DisableKeyword(string keyword) => m_ShaderKeywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => m_ShaderKeywords.Contains(keyword);

        public void SetOverrideTag(string tag, string val)
        {
            m_StringTagMap.RemoveAll(t => t.name == tag);
            if (!string.IsNullOrEmpty(val)) m_StringTagMap.Add(new TagEntry { name = tag, value = val });
        }
        public string GetTag(string tag, bool searchFallbacks) => GetTag(tag, searchFallbacks, "");
        public string GetTag(string tag, bool searchFallbacks, string defaultValue)
        {
            var own = m_StringTagMap.FirstOrDefault(t => t.name == tag);
            if (own != null) return own.value;
            return shader && shader.tags.TryGetValue(tag, out var v) ? v : defaultValue;
        }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            var keepShader = m_Shader; var keepCache = shaderCache;
            var keepName = name;
            Serialization.CopyFields(mat, this);
            m_Shader = keepShader; shaderCache = keepCache; name = keepName;
        }
        /// <summary>
        /// This stub activates nothing and always returns true, ignoring the pass index. Unity
        /// instead sets up the given pass for immediate rendering and can return false when that
        /// pass should not be drawn.
        /// </summary>
        public bool SetPass(int pass) => true;
        /// <summary>
        /// This stub always gives -1, as if no pass had that name, and ignores the argument. Unity
        /// returns the index of the pass whose name matches.
        /// </summary>
        public int FindPass(string passName) => -1;
        public void Lerp(Material start, Material end, float t)
        {
            foreach (var f in start.m_Floats) SetFloat(f.name, Mathf.Lerp(f.value, end.GetFloat(f.name), t));
            foreach (var c in start.m_Colors) SetColor(c.name, Color.Lerp(c.value, end.GetColor(c.name), t));
        }
    }

    /// <summary>Per-renderer property overrides.</summary>
    public sealed class MaterialPropertyBlock
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public bool isEmpty => values.Count == 0;
        public void Clear() => values.Clear();
        public void SetFloat(string name, float value) => values[name] = value;
        public void SetInt(string name, int value) => values[name] = (float)value;
        public void SetColor(string name, Color value) => values[name] = (Vector4)value;
        public void SetVector(string name, Vector4 value) => values[name] = value;
        public void SetTexture(string name, Texture value) => values[name] = value;
        public float GetFloat(string name) => values.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public int GetInt(string name) => (int)GetFloat(name);
        public Color GetColor(string name) => values.TryGetValue(name, out var v) && v is Vector4 c ? (Color)c : default;
        public Vector4 GetVector(string name) => values.TryGetValue(name, out var v) && v is Vector4 c ? c : default;
        public Texture GetTexture(string name) => values.TryGetValue(name, out var v) ? v as Texture : null;
        internal MaterialPropertyBlock Copy() { var b = new MaterialPropertyBlock(); foreach (var kv in values) b.values[kv.Key] = kv.Value; return b; }
    }
}

namespace UnityEditor
{
    using UnityEngine;

    public static class ShaderUtil
    {
        public enum ShaderPropertyType { Color, Vector, Float, Range, TexEnv, Int }
        public static int GetPropertyCount(Shader s) => s.GetPropertyCount();
        public static string GetPropertyName(Shader s, int propertyIdx) => s.GetPropertyName(propertyIdx);
        public static string GetPropertyDescription(Shader s, int propertyIdx) => s.GetPropertyDescription(propertyIdx);
        public static ShaderPropertyType GetPropertyType(Shader s, int propertyIdx)
        {
            switch (s.GetPropertyType(propertyIdx))
            {
                case UnityEngine.Rendering.ShaderPropertyType.Color: return ShaderPropertyType.Color;
                case UnityEngine.Rendering.ShaderPropertyType.Vector: return ShaderPropertyType.Vector;
                case UnityEngine.Rendering.ShaderPropertyType.Range: return ShaderPropertyType.Range;
                case UnityEngine.Rendering.ShaderPropertyType.Texture: return ShaderPropertyType.TexEnv;
                case UnityEngine.Rendering.ShaderPropertyType.Int: return ShaderPropertyType.Int;
                default: return ShaderPropertyType.Float;
            }
        }
        public static float GetRangeLimits(Shader s, int propertyIdx, int defminmax)
        {
            var r = s.GetPropertyRangeLimits(propertyIdx);
            return defminmax == 0 ? s.GetPropertyDefaultFloatValue(propertyIdx) : defminmax == 1 ? r.x : r.y;
        }
        /// <summary>
        /// This stub always gives false, unlike Unity, which reports true for properties marked
        /// with the HideInInspector attribute. The parser in FromSource skips such bracketed
        /// attributes, so their presence is not recorded here.
        /// </summary>
        public static bool IsShaderPropertyHidden(Shader s, int propertyIdx) => false;
    }
}
