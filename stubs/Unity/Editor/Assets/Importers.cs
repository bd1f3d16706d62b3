// Stand-in for Unity's asset importers (AssetImporter, TextureImporter, ModelImporter, AssetPostprocessor, ScriptedImporter):
// import settings live in the asset's .meta file; the postprocessors and scripted importers of the loaded assemblies run on import.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    [Flags]
    public enum ImportAssetOptions
    {
        Default = 0, ForceUpdate = 1, ForceSynchronousImport = 8, ImportRecursive = 256, DontDownloadFromCacheServer = 8192, ForceUncompressedImport = 16384
    }

    public class AssetImporter : Object
    {
        [SerializeField] string m_UserData = "";
        [SerializeField] string m_AssetBundleName = "";
        [SerializeField] string m_AssetBundleVariant = "";
        internal string path = "";
        internal bool settingsMissing;

        public string assetPath => path;
        public string userData { get => m_UserData; set => m_UserData = value ?? ""; }
        /// <summary>
        /// The bundle name and variant are stored exactly as given. Unity lowercases asset bundle
        /// names and variants.
        /// </summary>
        public string assetBundleName { get => m_AssetBundleName; set => m_AssetBundleName = value ?? ""; }
        public string assetBundleVariant { get => m_AssetBundleVariant; set => m_AssetBundleVariant = value ?? ""; }
        public bool importSettingsMissing => settingsMissing;

        /// <summary>The importer of an imported asset (the same object each time), or null.</summary>
        public static AssetImporter GetAtPath(string path) => AssetDatabase.ImporterAt(path);
        public void SaveAndReimport() => AssetDatabase.ImportAsset(path, ImportAssetOptions.ForceUpdate);
        public void SetAssetBundleNameAndVariant(string assetBundleName, string assetBundleVariant) { this.assetBundleName = assetBundleName; this.assetBundleVariant = assetBundleVariant; }
    }

    // ---- textures ----
    public enum TextureImporterType { Default = 0, Image = 0, NormalMap = 1, Bump = 1, GUI = 2, Sprite = 8, Cursor = 7, Cookie = 4, Lightmap = 6, SingleChannel = 10, Shadowmask = 11, DirectionalLightmap = 12 }
    public enum TextureImporterShape { Texture2D = 1, TextureCube = 2, Texture2DArray = 4, Texture3D = 8 }
    public enum TextureImporterAlphaSource { None = 0, FromInput = 1, FromGrayScale = 2 }
    public enum TextureImporterMipFilter { BoxFilter = 0, KaiserFilter = 1 }
    public enum TextureImporterNPOTScale { None = 0, ToNearest = 1, ToLarger = 2, ToSmaller = 3 }
    public enum TextureImporterCompression { Uncompressed = 0, Compressed = 1, CompressedHQ = 2, CompressedLQ = 3 }
    public enum TextureResizeAlgorithm { Mitchell = 0, Bilinear = 1 }
    public enum SpriteImportMode { None = 0, Single = 1, Multiple = 2, Polygon = 3 }
    public enum TextureImporterFormat
    {
        Automatic = -1, Alpha8 = 1, ARGB16 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB16 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA16 = 13, RHalf = 15, RGHalf = 16, RGBAHalf = 17,
        RFloat = 18, RGFloat = 19, RGBAFloat = 20, BC6H = 24, BC7 = 25, BC4 = 26, BC5 = 27, DXT1Crunched = 28, DXT5Crunched = 29, ETC_RGB4 = 34, ETC2_RGB4 = 45, ETC2_RGBA8 = 47,
        ASTC_4x4 = 48, ASTC_5x5 = 49, ASTC_6x6 = 50, ASTC_8x8 = 51, ASTC_10x10 = 52, ASTC_12x12 = 53, R8 = 63, ETC_RGB4Crunched = 64, ETC2_RGBA8Crunched = 65
    }

    [Serializable]
    public sealed class TextureImporterPlatformSettings
    {
        [SerializeField] string m_Name = "DefaultTexturePlatform";
        [SerializeField] bool m_Overridden;
        [SerializeField] int m_MaxTextureSize = 2048;
        [SerializeField] TextureResizeAlgorithm m_ResizeAlgorithm = TextureResizeAlgorithm.Mitchell;
        [SerializeField] TextureImporterFormat m_Format = TextureImporterFormat.Automatic;
        [SerializeField] TextureImporterCompression m_TextureCompression = TextureImporterCompression.Compressed;
        [SerializeField] int m_CompressionQuality = 50;
        [SerializeField] bool m_CrunchedCompression;
        [SerializeField] bool m_AllowsAlphaSplitting;

        public string name { get => m_Name; set => m_Name = value; }
        public bool overridden { get => m_Overridden; set => m_Overridden = value; }
        public int maxTextureSize { get => m_MaxTextureSize; set => m_MaxTextureSize = value; }
        public TextureResizeAlgorithm resizeAlgorithm { get => m_ResizeAlgorithm; set => m_ResizeAlgorithm = value; }
        public TextureImporterFormat format { get => m_Format; set => m_Format = value; }
        public TextureImporterCompression textureCompression { get => m_TextureCompression; set => m_TextureCompression = value; }
        public int compressionQuality { get => m_CompressionQuality; set => m_CompressionQuality = value; }
        public bool crunchedCompression { get => m_CrunchedCompression; set => m_CrunchedCompression = value; }
        public bool allowsAlphaSplitting { get => m_AllowsAlphaSplitting; set => m_AllowsAlphaSplitting = value; }
        public void CopyTo(TextureImporterPlatformSettings target) { if (target != null) Serialization.CopyFields(this, target); }
        internal TextureImporterPlatformSettings Copy() { var c = new TextureImporterPlatformSettings(); CopyTo(c); return c; }
    }

    /// <summary>The texture settings of a TextureImporter apart from the per-platform ones.</summary>
    public sealed class TextureImporterSettings
    {
        public TextureImporterType textureType;
        public TextureImporterShape textureShape = TextureImporterShape.Texture2D;
        public bool sRGBTexture = true;
        public TextureImporterAlphaSource alphaSource = TextureImporterAlphaSource.FromInput;
        public bool alphaIsTransparency;
        public bool readable;
        public bool streamingMipmaps;
        public bool mipmapEnabled = true;
        public bool borderMipmap;
        public TextureImporterMipFilter mipmapFilter;
        public bool mipMapsPreserveCoverage;
        public bool fadeOut;
        public int mipmapFadeDistanceStart = 1;
        public int mipmapFadeDistanceEnd = 3;
        public TextureWrapMode wrapModeU, wrapModeV, wrapModeW;
        public TextureWrapMode wrapMode { get => wrapModeU; set { wrapModeU = wrapModeV = wrapModeW = value; } }
        public FilterMode filterMode = FilterMode.Bilinear;
        public int aniso = 1;
        public TextureImporterNPOTScale npotScale = TextureImporterNPOTScale.ToNearest;
        public int spriteMode = 1;
        public float spritePixelsPerUnit = 100f;
        public Vector2 spritePivot = new Vector2(0.5f, 0.5f);
        public Vector4 spriteBorder;
        public SpriteMeshType spriteMeshType = SpriteMeshType.Tight;
        public bool convertToNormalMap;
        public float heightmapScale = 0.25f;
        public void CopyTo(TextureImporterSettings target) { if (target != null) foreach (var f in typeof(TextureImporterSettings).GetFields()) f.SetValue(target, f.GetValue(this)); }
    }

    public class TextureImporter : AssetImporter
    {
        [SerializeField] TextureImporterType m_TextureType = TextureImporterType.Default;
        [SerializeField] TextureImporterShape m_TextureShape = TextureImporterShape.Texture2D;
        [SerializeField] bool m_sRGBTexture = true;
        [SerializeField] TextureImporterAlphaSource m_AlphaSource = TextureImporterAlphaSource.FromInput;
        [SerializeField] bool m_AlphaIsTransparency;
        [SerializeField] bool m_IsReadable;
        [SerializeField] bool m_StreamingMipmaps;
        [SerializeField] bool m_MipmapEnabled = true;
        [SerializeField] bool m_BorderMipmap;
        [SerializeField] TextureImporterMipFilter m_MipmapFilter = TextureImporterMipFilter.BoxFilter;
        [SerializeField] bool m_MipMapsPreserveCoverage;
        [SerializeField] bool m_Fadeout;
        [SerializeField] int m_MipmapFadeDistanceStart = 1;
        [SerializeField] int m_MipmapFadeDistanceEnd = 3;
        [SerializeField] TextureWrapMode m_WrapU = TextureWrapMode.Repeat, m_WrapV = TextureWrapMode.Repeat, m_WrapW = TextureWrapMode.Repeat;
        [SerializeField] FilterMode m_FilterMode = FilterMode.Bilinear;
        [SerializeField] int m_Aniso = 1;
        [SerializeField] TextureImporterNPOTScale m_NPOTScale = TextureImporterNPOTScale.ToNearest;
        [SerializeField] SpriteImportMode m_SpriteMode = SpriteImportMode.Single;
        [SerializeField] float m_SpritePixelsToUnits = 100f;
        [SerializeField] Vector2 m_SpritePivot = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector4 m_SpriteBorder;
        [SerializeField] SpriteMeshType m_SpriteMeshType = SpriteMeshType.Tight;
        [SerializeField] bool m_ConvertToNormalMap;
        [SerializeField] float m_HeightScale = 0.25f;
        [SerializeField] List<TextureImporterPlatformSettings> m_PlatformSettings = new List<TextureImporterPlatformSettings> { new TextureImporterPlatformSettings() };
        internal bool sourceHasAlpha;   // read from the file header on import

        TextureImporterPlatformSettings Default
        {
            get
            {
                var d = m_PlatformSettings.FirstOrDefault(p => p.name == "DefaultTexturePlatform");
                if (d == null) m_PlatformSettings.Insert(0, d = new TextureImporterPlatformSettings());
                return d;
            }
        }

        public TextureImporterType textureType { get => m_TextureType; set => m_TextureType = value; }
        public TextureImporterShape textureShape { get => m_TextureShape; set => m_TextureShape = value; }
        public bool sRGBTexture { get => m_sRGBTexture; set => m_sRGBTexture = value; }
        public TextureImporterAlphaSource alphaSource { get => m_AlphaSource; set => m_AlphaSource = value; }
        public bool alphaIsTransparency { get => m_AlphaIsTransparency; set => m_AlphaIsTransparency = value; }
        public bool isReadable { get => m_IsReadable; set => m_IsReadable = value; }
        public bool streamingMipmaps { get => m_StreamingMipmaps; set => m_StreamingMipmaps = value; }
        public bool mipmapEnabled { get => m_MipmapEnabled; set => m_MipmapEnabled = value; }
        public bool borderMipmap { get => m_BorderMipmap; set => m_BorderMipmap = value; }
        public TextureImporterMipFilter mipmapFilter { get => m_MipmapFilter; set => m_MipmapFilter = value; }
        public bool mipMapsPreserveCoverage { get => m_MipMapsPreserveCoverage; set => m_MipMapsPreserveCoverage = value; }
        public bool fadeout { get => m_Fadeout; set => m_Fadeout = value; }
        public int mipmapFadeDistanceStart { get => m_MipmapFadeDistanceStart; set => m_MipmapFadeDistanceStart = value; }
        public int mipmapFadeDistanceEnd { get => m_MipmapFadeDistanceEnd; set => m_MipmapFadeDistanceEnd = value; }
        public TextureWrapMode wrapMode { get => m_WrapU; set { m_WrapU = m_WrapV = m_WrapW = value; } }
        public TextureWrapMode wrapModeU { get => m_WrapU; set => m_WrapU = value; }
        public TextureWrapMode wrapModeV { get => m_WrapV; set => m_WrapV = value; }
        public TextureWrapMode wrapModeW { get => m_WrapW; set => m_WrapW = value; }
        public FilterMode filterMode { get => m_FilterMode; set => m_FilterMode = value; }
        public int anisoLevel { get => m_Aniso; set => m_Aniso = value; }
        public TextureImporterNPOTScale npotScale { get => m_NPOTScale; set => m_NPOTScale = value; }
        public SpriteImportMode spriteImportMode { get => m_SpriteMode; set => m_SpriteMode = value; }
        public float spritePixelsPerUnit { get => m_SpritePixelsToUnits; set => m_SpritePixelsToUnits = value; }
        public Vector2 spritePivot { get => m_SpritePivot; set => m_SpritePivot = value; }
        public Vector4 spriteBorder { get => m_SpriteBorder; set => m_SpriteBorder = value; }
        public bool convertToNormalmap { get => m_ConvertToNormalMap; set => m_ConvertToNormalMap = value; }
        public float heightmapScale { get => m_HeightScale; set => m_HeightScale = value; }
        public int maxTextureSize { get => Default.maxTextureSize; set => Default.maxTextureSize = value; }
        public TextureImporterCompression textureCompression { get => Default.textureCompression; set => Default.textureCompression = value; }
        public int compressionQuality { get => Default.compressionQuality; set => Default.compressionQuality = value; }
        public bool crunchedCompression { get => Default.crunchedCompression; set => Default.crunchedCompression = value; }
        public TextureImporterFormat format => Default.format;

        public bool DoesSourceTextureHaveAlpha() => sourceHasAlpha;

        public TextureImporterPlatformSettings GetDefaultPlatformTextureSettings() => Default.Copy();
        public TextureImporterPlatformSettings GetPlatformTextureSettings(string platform)
        {
            var own = m_PlatformSettings.FirstOrDefault(p => p.name == platform);
            if (own != null) return own.Copy();
            var c = Default.Copy();
            c.name = platform; c.overridden = false;
            return c;
        }
        public void SetPlatformTextureSettings(TextureImporterPlatformSettings platformSettings)
        {
            if (platformSettings == null) return;
            var c = platformSettings.Copy();
            int i = m_PlatformSettings.FindIndex(p => p.name == c.name);
            if (i >= 0) m_PlatformSettings[i] = c; else m_PlatformSettings.Add(c);
        }
        public void ClearPlatformTextureSettings(string platform) => m_PlatformSettings.RemoveAll(p => p.name == platform && p.name != "DefaultTexturePlatform");

        public void ReadTextureSettings(TextureImporterSettings dest)
        {
            if (dest == null) return;
            dest.textureType = m_TextureType; dest.textureShape = m_TextureShape; dest.sRGBTexture = m_sRGBTexture; dest.alphaSource = m_AlphaSource;
            dest.alphaIsTransparency = m_AlphaIsTransparency; dest.readable = m_IsReadable; dest.streamingMipmaps = m_StreamingMipmaps; dest.mipmapEnabled = m_MipmapEnabled;
            dest.borderMipmap = m_BorderMipmap; dest.mipmapFilter = m_MipmapFilter; dest.mipMapsPreserveCoverage = m_MipMapsPreserveCoverage; dest.fadeOut = m_Fadeout;
            dest.mipmapFadeDistanceStart = m_MipmapFadeDistanceStart; dest.mipmapFadeDistanceEnd = m_MipmapFadeDistanceEnd;
            dest.wrapModeU = m_WrapU; dest.wrapModeV = m_WrapV; dest.wrapModeW = m_WrapW; dest.filterMode = m_FilterMode; dest.aniso = m_Aniso; dest.npotScale = m_NPOTScale;
            dest.spriteMode = (int)m_SpriteMode; dest.spritePixelsPerUnit = m_SpritePixelsToUnits; dest.spritePivot = m_SpritePivot; dest.spriteBorder = m_SpriteBorder;
            dest.spriteMeshType = m_SpriteMeshType; dest.convertToNormalMap = m_ConvertToNormalMap; dest.heightmapScale = m_HeightScale;
        }
        public void SetTextureSettings(TextureImporterSettings src)
        {
            if (src == null) return;
            m_TextureType = src.textureType; m_TextureShape = src.textureShape; m_sRGBTexture = src.sRGBTexture; m_AlphaSource = src.alphaSource;
            m_AlphaIsTransparency = src.alphaIsTransparency; m_IsReadable = src.readable; m_StreamingMipmaps = src.streamingMipmaps; m_MipmapEnabled = src.mipmapEnabled;
            m_BorderMipmap = src.borderMipmap; m_MipmapFilter = src.mipmapFilter; m_MipMapsPreserveCoverage = src.mipMapsPreserveCoverage; m_Fadeout = src.fadeOut;
            m_MipmapFadeDistanceStart = src.mipmapFadeDistanceStart; m_MipmapFadeDistanceEnd = src.mipmapFadeDistanceEnd;
            m_WrapU = src.wrapModeU; m_WrapV = src.wrapModeV; m_WrapW = src.wrapModeW; m_FilterMode = src.filterMode; m_Aniso = src.aniso; m_NPOTScale = src.npotScale;
            m_SpriteMode = (SpriteImportMode)src.spriteMode; m_SpritePixelsToUnits = src.spritePixelsPerUnit; m_SpritePivot = src.spritePivot; m_SpriteBorder = src.spriteBorder;
            m_SpriteMeshType = src.spriteMeshType; m_ConvertToNormalMap = src.convertToNormalMap; m_HeightScale = src.heightmapScale;
        }

        /// <summary>The size the texture gets on import: scaled to a power of two as npotScale says (not for sprites and GUI textures), then to fit maxTextureSize.</summary>
        internal (int, int) ImportedSize(int w, int h)
        {
            int Pot(int v, TextureImporterNPOTScale s)
            {
                if (v <= 0 || Mathf.IsPowerOfTwo(v)) return v;
                int up = Mathf.NextPowerOfTwo(v), down = up / 2;
                return s == TextureImporterNPOTScale.ToLarger ? up : s == TextureImporterNPOTScale.ToSmaller ? down : (v - down < up - v ? down : up);
            }
            if (m_NPOTScale != TextureImporterNPOTScale.None && m_TextureType != TextureImporterType.Sprite && m_TextureType != TextureImporterType.GUI)
            { w = Pot(w, m_NPOTScale); h = Pot(h, m_NPOTScale); }
            // Only the default platform's maxTextureSize is used, so a max size set in a
            // Standalone override has no effect here, unlike Unity. For example, 4096x1024 with a
            // default max of 2048 gives s = 0.5, which yields 2048x512.
            int max = Math.Max(1, maxTextureSize);
            if (w > max || h > max)
            {
                float s = (float)max / Math.Max(w, h);
                w = Math.Max(1, (int)Math.Round(w * s)); h = Math.Max(1, (int)Math.Round(h * s));
            }
            return (w, h);
        }

        /// <summary>The format the imported texture gets (Standalone formats).</summary>
        internal TextureFormat ImportedFormat()
        {
            // The format is derived only from alpha, texture type and the default platform's
            // compression and crunch settings. An explicit format in the default or a Standalone
            // override is never read here, while Unity imports with such a chosen format.
            bool alpha = sourceHasAlpha && m_AlphaSource != TextureImporterAlphaSource.None || m_AlphaSource == TextureImporterAlphaSource.FromGrayScale;
            if (m_TextureType == TextureImporterType.SingleChannel) return alpha ? TextureFormat.Alpha8 : TextureFormat.R8;
            if (textureCompression == TextureImporterCompression.Uncompressed) return alpha ? TextureFormat.RGBA32 : TextureFormat.RGB24;
            if (crunchedCompression) return alpha || m_TextureType == TextureImporterType.NormalMap ? TextureFormat.DXT5Crunched : TextureFormat.DXT1Crunched;
            return alpha || m_TextureType == TextureImporterType.NormalMap ? TextureFormat.DXT5 : TextureFormat.DXT1;
        }
    }

    // ---- models ----
    public enum ModelImporterAnimationType { None = 0, Legacy = 1, Generic = 2, Human = 3 }

    public class ModelImporter : AssetImporter
    {
        [SerializeField] bool m_IsReadable;
        [SerializeField] ModelImporterAnimationType m_AnimationType = ModelImporterAnimationType.Generic;
        [SerializeField] float m_GlobalScale = 1f;
        [SerializeField] bool m_ImportAnimation = true;
        [SerializeField] bool m_ImportMaterials = true;

        public bool isReadable { get => m_IsReadable; set => m_IsReadable = value; }
        public ModelImporterAnimationType animationType { get => m_AnimationType; set => m_AnimationType = value; }
        public float globalScale { get => m_GlobalScale; set => m_GlobalScale = value; }
        public bool importAnimation { get => m_ImportAnimation; set => m_ImportAnimation = value; }
        public bool importMaterials { get => m_ImportMaterials; set => m_ImportMaterials = value; }
    }

    /// <summary>Base of the project's import hooks: instance methods run per asset during import, OnPostprocessAllAssets after each batch.</summary>
    public class AssetPostprocessor
    {
        internal string path_ = "";
        internal AssetImporter importer_;
        public string assetPath { get => path_; set => path_ = value; }
        public AssetImporter assetImporter => importer_;
        public virtual int GetPostprocessOrder() => 0;
        public virtual uint GetVersion() => 0;
        public void LogWarning(string warning) => Debug.LogWarning(warning);
        /// <summary>
        /// The context object is dropped and only the text is logged. Unity passes the context on
        /// to the log entry, so selecting the message highlights that object.
        /// </summary>
        public void LogWarning(string warning, Object context) => Debug.LogWarning(warning);
        public void LogError(string warning) => Debug.LogError(warning);
        /// <summary>
        /// The context is ignored here as well, unlike Unity, which links the logged error to the
        /// context object.
        /// </summary>
        public void LogError(string warning, Object context) => Debug.LogError(warning);
    }
}

namespace UnityEditor.AssetImporters
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class ScriptedImporterAttribute : Attribute
    {
        public int version { get; private set; }
        public string[] fileExtensions { get; private set; }
        public string[] overrideFileExtensions { get; private set; }
        public int importQueuePriority { get; private set; }
        public ScriptedImporterAttribute(int version, string ext) : this(version, new[] { ext }, 0) { }
        public ScriptedImporterAttribute(int version, string[] exts) : this(version, exts, 0) { }
        public ScriptedImporterAttribute(int version, string ext, int importQueueOffset) : this(version, new[] { ext }, importQueueOffset) { }
        public ScriptedImporterAttribute(int version, string[] exts, int importQueueOffset) { this.version = version; fileExtensions = exts ?? new string[0]; importQueuePriority = importQueueOffset; }
        public ScriptedImporterAttribute(int version, string[] exts, string[] overrideExts) { this.version = version; fileExtensions = exts ?? new string[0]; overrideFileExtensions = overrideExts; }
    }

    /// <summary>A project importer for its own file extensions; the objects it adds are what the asset loads as.</summary>
    public abstract class ScriptedImporter : AssetImporter
    {
        public abstract void OnImportAsset(AssetImportContext ctx);
        public virtual bool SupportsRemappedAssetType(Type type) => false;
    }

    public class AssetImportContext
    {
        internal readonly List<(string id, Object obj)> objects = new List<(string, Object)>();
        internal Object main;
        internal AssetImportContext(string path) { assetPath = path; }

        public string assetPath { get; }
        public Object mainObject => main;
        public void AddObjectToAsset(string identifier, Object obj) { if (obj == null) return; objects.RemoveAll(x => x.id == identifier); objects.Add((identifier, obj)); }
        /// <summary>
        /// The thumbnail is ignored and the object is added as by the two-argument overload. Unity
        /// uses the thumbnail as the object's icon.
        /// </summary>
        public void AddObjectToAsset(string identifier, Object obj, Texture2D thumbnail) => AddObjectToAsset(identifier, obj);
        public void SetMainObject(Object obj) { main = obj; }
        public void GetObjects(List<Object> objects) { objects.Clear(); objects.AddRange(this.objects.Select(x => x.obj)); }
        /// <summary>
        /// Each of these three dependency calls has an empty body, so nothing is recorded and a
        /// change to the named asset, artifact or custom dependency never triggers a reimport. In
        /// Unity, the asset is reimported when such a registered dependency changes.
        /// </summary>
        public void DependsOnSourceAsset(string path) { }
        public void DependsOnArtifact(string path) { }
        public void DependsOnCustomDependency(string dependencyName) { }
        /// <summary>
        /// The object argument is ignored and the message goes to the plain console log. Unity ties
        /// an import error or warning to the given object and to the asset's import result.
        /// </summary>
        public void LogImportError(string msg, Object obj = null) => Debug.LogError(msg);
        public void LogImportWarning(string msg, Object obj = null) => Debug.LogWarning(msg);
    }
}
