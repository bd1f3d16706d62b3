/*
 * Holds an editable copy of ten TextureImporter settings for one texture, next to the importer
 * they were read from. Each property setter stores its value and then recomputes hasChanged by
 * comparing all ten copied fields with baseImporter. Because of this, hasChanged becomes false
 * again when every value is set back to the importer's. Revert copies the importer's values again;
 * the constructor calls it, so a new instance starts unchanged and needs a non-null importer. This
 * class itself never writes values back to the importer.
 */
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    public class ImporterDifference
    {
        /// <summary>
        /// Stored from the constructor index and not read in this class.
        /// </summary>
        public int sortIdx;
        /// <summary>
        /// A selection flag kept apart from the settings; its setter does not touch hasChanged.
        /// </summary>
        private bool isTarget;
        public string path;
        public string name;

        public TextureImporter baseImporter;
        public Texture2D texture;
        public Vector2 rawPixelSize;
        
        /// <summary>
        /// Only the setters, through CheckDiff, and Revert assign this value.
        /// </summary>
        public bool hasChanged { get; private set; }
        public bool IsTarget
        {
            get
            {
                return isTarget;
            }
            set
            {
                isTarget = value;
            }
        }


        /// <summary>
        /// Revert writes these backing fields directly and skips the setters, so it sets hasChanged
        /// itself.
        /// </summary>
        TextureImporterType textureType;
        public TextureImporterType TextureType
        {
            get => textureType;
            set
            {
                textureType = value;
                // All ten fields are compared, not only this one: setting MaxTextureSize from 2048
                // to 1024 gives true, and setting it back to 2048 gives false if nothing else
                // differs.
                hasChanged = CheckDiff();
            }
        }

        bool isReadable;
        public bool IsReadable
        {
            get => isReadable;
            set
            {
                isReadable = value;
                hasChanged = CheckDiff();
            }
        }

        bool mipmapEnabled;
        public bool MipmapEnabled
        {
            get => mipmapEnabled;
            set
            {
                mipmapEnabled = value;
                hasChanged = CheckDiff();
            }
        }

        FilterMode filterMode;
        public FilterMode FilterMode
        {
            get => filterMode;
            set
            {
                filterMode = value;
                hasChanged = CheckDiff();
            }
        }

        int anisoLevel;
        public int AnisoLevel
        {
            get => anisoLevel;
            set
            {
                anisoLevel = value;
                // The value is compared as given; no range is enforced here.
                hasChanged = CheckDiff();
            }
        }

        TextureImporterNPOTScale npotScale;
        public TextureImporterNPOTScale NpotScale
        {
            get => npotScale;
            set
            {
                npotScale = value;
                hasChanged = CheckDiff();
            }
        }

        int maxTextureSize;
        public int MaxTextureSize
        {
            get => maxTextureSize;
            set
            {
                maxTextureSize = value;
                hasChanged = CheckDiff();
            }
        }

        bool crunchedCompression;
        public bool CrunchedCompression
        {
            get => crunchedCompression;
            set
            {
                crunchedCompression = value;
                hasChanged = CheckDiff();
            }
        }

        TextureImporterCompression textureCompression;
        public TextureImporterCompression TextureCompression
        {
            get => textureCompression;
            set
            {
                textureCompression = value;
                hasChanged = CheckDiff();
            }
        }

        int compressionQuality;
        public int CompressionQuality
        {
            get => compressionQuality;
            set
            {
                compressionQuality = value;
                hasChanged = CheckDiff();
            }
        }

        public ImporterDifference(int index, string _path, TextureImporter ti, Texture2D _texture, Vector2 _rawPixelSize)
        {
            sortIdx = index;
            path = _path;
            // Takes the text after the last '/', so "Assets/Tex/wood.png" becomes "wood.png"; a
            // path with no '/' gives index -1 + 1 = 0 and keeps the whole path.
            name = path.Substring(path.LastIndexOf('/') + 1);
            baseImporter = ti;
            texture = _texture;
            rawPixelSize = _rawPixelSize;

            // Must run after baseImporter is assigned, because it reads every value from it.
            Revert();
        }

        bool CheckDiff()
        {
            // Returns at the first field that differs; baseImporter is read live, so changes made
            // on the importer itself show up only at the next setter call.
            if (textureType != baseImporter.textureType) { return true; }
            if (isReadable != baseImporter.isReadable) { return true; }
            if (mipmapEnabled != baseImporter.mipmapEnabled) { return true; }
            if (filterMode != baseImporter.filterMode) { return true; }
            if (anisoLevel != baseImporter.anisoLevel) { return true; }
            if (npotScale != baseImporter.npotScale) { return true; }
            if (maxTextureSize != baseImporter.maxTextureSize) { return true; }
            if (crunchedCompression != baseImporter.crunchedCompression) { return true; }
            if (textureCompression != baseImporter.textureCompression) { return true; }
            if (compressionQuality != baseImporter.compressionQuality) { return true; }
            return false;
        }

        public void Revert()
        {
            textureType = baseImporter.textureType;
            isReadable = baseImporter.isReadable;
            mipmapEnabled = baseImporter.mipmapEnabled;
            filterMode = baseImporter.filterMode;
            anisoLevel = baseImporter.anisoLevel;
            npotScale = baseImporter.npotScale;
            maxTextureSize = baseImporter.maxTextureSize;
            crunchedCompression = baseImporter.crunchedCompression;
            textureCompression = baseImporter.textureCompression;
            compressionQuality = baseImporter.compressionQuality;

            // Every copied field now equals the importer's, so a CheckDiff run here would also
            // return false.
            hasChanged = false;
        }

    }
}
