/*
 * Holds, as a ScriptableObject asset, one override entry per TextureImporter property, each
 * pairing a value with an on/off flag. The folder import processor loads every such asset, keys it
 * by the folder it sits in, and calls Apply on each field with the importer's current value.
 * Because Apply returns either the stored value or the value it was given, the processor writes
 * every property unconditionally, yet only flagged entries change anything. The small subclasses
 * fix T for each property type. Every field starts with doOverride false, so a freshly created
 * asset leaves imported textures as they are.
 */
using System;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Core
{
    /// <summary>
    ///     特定のフォルダ内のテクスチャを一括で設定するScriptableObject。
    /// </summary>
    public class FolderTextureImportSettingOverride : ScriptableObject
    {
        /// <summary>
        ///     上書きの有無を管理するための構造体(ジェネリクス版)
        /// </summary>
        [Serializable]
        public class OverrideField<T>
        {
            /// <summary>設定値。</summary>
            public T value;

            /// <summary>上書きする場合は設定値を、しない場合はsourceをかえす。</summary>
            public T Apply(T source)
            {
                // doOverride is checked on each call rather than stored elsewhere, so turning the
                // flag on or off changes the next import without touching value. Example: for
                // anisoLevel with value 8 and doOverride true, Apply(1) returns 8 no matter what
                // the importer held.
                if (doOverride)
                    return value;

                // With doOverride false, value is ignored even if it has been filled in, and the
                // caller's value passes through: Apply(1) returns 1 whatever value holds. This is
                // the result for every field below until its flag is set, since doOverride starts
                // false.
                return source;
            }

            /// <summary>trueなら設定を上書きする。</summary>
            public bool doOverride = false;
        }

        /// <summary> TextureImporter.textureType用。 </summary>
        [Serializable]
        public class OverrideFieldTextureImporterType : OverrideField<TextureImporterType>
        {
        }

        /// <summary> TextureImporter.textureShape用。 </summary>
        [Serializable]
        public class OverrideFieldTextureImporterShape : OverrideField<TextureImporterShape>
        {
        }

        /// <summary> TextureImporter.sRGBTexture など bool 値用。 </summary>
        [Serializable]
        public class OverrideFieldBool : OverrideField<bool>
        {
        }

        /// <summary> TextureImporter.anisoLevel など int 値用。 </summary>
        [Serializable]
        public class OverrideFieldInt : OverrideField<int>
        {
        }

        /// <summary> TextureImporter.alphaSource用。 </summary>
        [Serializable]
        public class OverrideFieldTextureImporterAlphaSourcel : OverrideField<TextureImporterAlphaSource>
        {
        }

        /// <summary> TextureImporter.mipmapFilter用。 </summary>
        [Serializable]
        public class OverrideFieldTextureImporterMipFilter : OverrideField<TextureImporterMipFilter>
        {
        }

        /// <summary> TextureImporter.wrapModeのTextureWrapMode型用。 </summary>
        [Serializable]
        public class OverrideFieldTextureWrapMode : OverrideField<TextureWrapMode>
        {
        }

        /// <summary> WrapMode型用。 </summary>
        [Serializable]
        public class OverrideFieldWrapMode : OverrideField<WrapMode>
        {
        }

        /// <summary> TextureImporter.filterMode用。 </summary>
        [Serializable]
        public class OverrideFieldFilterMode : OverrideField<FilterMode>
        {
        }


        /// <summary> TextureImporter.textureType用。 </summary>
        [OverrideField] public OverrideFieldTextureImporterType textureType       = new OverrideFieldTextureImporterType();
        /// <summary> TextureImporter.textureShape用。 </summary>
        [OverrideField] public OverrideFieldTextureImporterShape textureShape     = new OverrideFieldTextureImporterShape();
        /// <summary> TextureImporter.sRGBTexture 用。 </summary>
        [OverrideField] public OverrideFieldBool sRGBTexture                      = new OverrideFieldBool();
        /// <summary> TextureImporter.alphaSource用。 </summary>
        [OverrideField] public OverrideFieldTextureImporterAlphaSourcel alphaSource = new OverrideFieldTextureImporterAlphaSourcel();
        /// <summary> TextureImporter.alphaIsTransparency用。 </summary>
        [OverrideField] public OverrideFieldBool alphaIsTransparency              = new OverrideFieldBool();
        /// <summary> TextureImporter.isReadable用。 </summary>
        [OverrideField] public OverrideFieldBool readWriteEnabled                 = new OverrideFieldBool();

        /// <summary> TextureImporter.streamingMipmaps用。 </summary>
        [OverrideField] public OverrideFieldBool streamingMipmaps = new OverrideFieldBool();
        /// <summary> TextureImporter.mipmapEnabled用。 </summary>
        [OverrideField] public OverrideFieldBool generateMipMaps  = new OverrideFieldBool();
        /// <summary> TextureImporter.borderMipmap用。 </summary>
        [OverrideField] public OverrideFieldBool borderMipMap     = new OverrideFieldBool();
        /// <summary> TextureImporter.mipmapFilter用。 </summary>
        [OverrideField] public OverrideFieldTextureImporterMipFilter mipMapFiltering = new OverrideFieldTextureImporterMipFilter();
        /// <summary> TextureImporter.mipMapsPreserveCoverage用。 </summary>
        [OverrideField] public OverrideFieldBool mipMapsPreserveCoverage = new OverrideFieldBool();
        /// <summary> TextureImporter.fadeout用。 </summary>
        [OverrideField] public OverrideFieldBool fadeoutMipMaps = new OverrideFieldBool();
        /// <summary> TextureImporter.mipmapFadeDistanceStart用。 </summary>
        [OverrideField] public OverrideFieldInt fadeRangeMin = new OverrideFieldInt();
        /// <summary> TextureImporter.mipmapFadeDistanceEnd用。 </summary>
        [OverrideField] public OverrideFieldInt fadeRangeMax = new OverrideFieldInt();

        /// <summary> TextureImporter.wrapMode用。 </summary>
        [OverrideField] public OverrideFieldTextureWrapMode wrapMode  = new OverrideFieldTextureWrapMode();
        /// <summary> TextureImporter.wrapModeU用。 </summary>
        [OverrideField] public OverrideFieldTextureWrapMode wrapModeU = new OverrideFieldTextureWrapMode();
        /// <summary> TextureImporter.wrapModeV用。 </summary>
        [OverrideField] public OverrideFieldTextureWrapMode wrapModeV = new OverrideFieldTextureWrapMode();
        /// <summary> TextureImporter.wrapModeW用。 </summary>
        [OverrideField] public OverrideFieldTextureWrapMode wrapModeW = new OverrideFieldTextureWrapMode();

        /// <summary> TextureImporter.filterMode用。 </summary>
        [OverrideField] public OverrideFieldFilterMode filterMode = new OverrideFieldFilterMode();
        /// <summary> TextureImporter.anisoLevel用。 </summary>
        [OverrideField] public OverrideFieldInt anisoLevel = new OverrideFieldInt();
    }
}
