/*
 * Configures an action that opens a comic viewer and exports its page images into the build
 * output. The editor draws one of two layouts chosen by viewerType: texture mode takes the pages
 * from a reorderable list of Texture2D assets, and custom path mode has the user type the page
 * count instead. Both layouts share the name, ID and opening-direction fields. Before a build or
 * upload, OutputComicTexture writes each listed texture to data/comic under the matching base
 * folder, named from textureName, index and the 1-based list position.
 */
using heliodor;
using ALVERIX.SolvaZo.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [Serializable]
    public class OpenComicViewer : IAction
    {
        public static int ActionMaxCount = 1;
        /// <summary>
        /// Prefixed to each enum name to form a translation key, e.g.
        /// OpenComicViewerType_TextureMode.
        /// </summary>
        public const string OPEN_COMIC_VIEWER_HEAD = "OpenComicViewerType_"; // 翻訳データベースに登録する際に使用
        public enum OpenComicViewerType
        {
            TextureMode,
            CustomPathMode
        }
        [JsonIgnore]
        public OpenComicViewerType viewerType = OpenComicViewerType.TextureMode;
        /// <summary>
        /// Translated captions for the mode toolbar, rebuilt from the enum names on every
        /// ShowComponentLayout call, so it stays null until the first draw.
        /// </summary>
        public string[] BUTTON_TABS;
        /// <summary>
        /// Pixel height of each list row, also counted once per texture in PropertyHeight.
        /// </summary>
        public const int TEXTURE_SIZE = 40;
        [JsonIgnore]
        public List<Texture2D> Textures = new List<Texture2D>();
        /// <summary>
        /// Created lazily on the first texture-mode draw and bound to the Textures list itself, so
        /// adding, removing or reordering in the list changes Textures directly; clone does not
        /// copy it.
        /// </summary>
        private ReorderableList _reoderableList = null;
        public string name;

        [JsonIgnore]
        public string textureName;
        public int index;
        /// <summary>
        /// In texture mode this is overwritten with the list count on export; in custom path mode
        /// it is typed in by hand.
        /// </summary>
        public int numof;
        public bool flag; // 開くときに右か左か
        public string type => "opencomicviewer";

        [JsonIgnore]
        public int fieldLength => 4;
        /// <summary>
        /// Custom path mode needs a fixed 135 pixels, and texture mode adds 40 per texture with
        /// room for at least one row: 3 textures give 135 + 120 = 255, and an empty list gives 175.
        /// Any other mode value yields 0.
        /// </summary>
        int IAction.PropertyHeight
        {
            get
            {
                if (viewerType == OpenComicViewerType.CustomPathMode)
                {
                    return 135;
                }
                else if (viewerType == OpenComicViewerType.TextureMode)
                {
                    return 135 + TEXTURE_SIZE * Mathf.Max(1, Textures.Count);
                }
                return 0;
            }
        }

        public void ShowComponentLayout(Rect rect)
        {
            // The captions must exist before either layout passes them to GUI.Toolbar, and
            // rebuilding them on each draw picks up the current translations.
            BUTTON_TABS = new string[Enum.GetNames(typeof(OpenComicViewerType)).Length];
            for (int i = 0; i < Enum.GetNames(typeof(OpenComicViewerType)).Length; i++)
            {
                BUTTON_TABS[i] = TranslationDatabase.GetTranslation(OPEN_COMIC_VIEWER_HEAD + Enum.GetNames(typeof(OpenComicViewerType))[i]);
            }
            if (viewerType == OpenComicViewerType.TextureMode)
            {
                DrawTextureMode(rect);
            }
            else if (viewerType == OpenComicViewerType.CustomPathMode)
            {
                DrawPathMode(rect);
            }
        }
        private void DrawPathMode(Rect rect)
        {
            Rect ru2 = new Rect(rect.x, rect.y, rect.width * 0.5f, 20f);
            Rect ru3 = new Rect(rect.x + rect.width * 0.5f, rect.y, rect.width * 0.5f, 20);
            EditorGUI.LabelField(ru2, TranslationDatabase.GetTranslation("HEOActionLabel_OpenComicViewer"));
            // A tab switch takes effect on the next draw, when ShowComponentLayout picks the other
            // layout and PropertyHeight the other height.
            viewerType = (OpenComicViewerType)GUI.Toolbar(ru3, (int)viewerType, BUTTON_TABS);

            Rect r = new Rect(rect.x, rect.y + 25, rect.width, 20f);
            textureName = EditorGUI.TextField(r, TranslationDatabase.GetTranslation("HEOAction_Name"), textureName);
            // Rebuilt from the typed text on each draw: typing intro stores comic/intro_, and a
            // null textureName gives comic/_.
            name = "comic/" + textureName + "_";
            Rect r2 = new Rect(rect.x, rect.y + 45, rect.width, 20f);
            index = EditorGUI.IntField(r2, TranslationDatabase.GetTranslation("OpenComicViewer_ID"), index);
            Rect r3 = new Rect(rect.x, rect.y + 65, rect.width, 20f);
            // Only this mode asks for the image count, because texture mode takes it from the list
            // at export time.
            numof = EditorGUI.IntField(r3, TranslationDatabase.GetTranslation("HEOAction_NumOfImages"), numof);
            Rect r4 = new Rect(rect.x, rect.y + 85, rect.width, 20f);
            DrawOpeningDirection(r4);

            Rect r6 = new Rect(rect.x, rect.y + 105, rect.width, 20f);
            EditorGUI.HelpBox(r6, TranslationDatabase.GetTranslation("HEOActionType_OpenComicViewer_Info"), MessageType.Info);
        }
        private void DrawTextureMode(Rect rect)
        {
            // The list has to exist before DoList is called below.
            if (_reoderableList == null)
            {
                CreateReoderableList();
            }

            Rect ru2 = new Rect(rect.x, rect.y, rect.width * 0.5f, 20f);
            Rect ru3 = new Rect(rect.x + rect.width * 0.5f, rect.y, rect.width * 0.5f, 20);
            EditorGUI.LabelField(ru2, TranslationDatabase.GetTranslation("HEOActionLabel_OpenComicViewer"));
            viewerType = (OpenComicViewerType)GUI.Toolbar(ru3, (int)viewerType, BUTTON_TABS);

            Rect r = new Rect(rect.x, rect.y + 25, rect.width, 20f);
            textureName = EditorGUI.TextField(r, TranslationDatabase.GetTranslation("HEOAction_Name"), textureName);
            name = "comic/" + textureName + "_";
            Rect r2 = new Rect(rect.x, rect.y + 45, rect.width, 20f);
            index = EditorGUI.IntField(r2, TranslationDatabase.GetTranslation("OpenComicViewer_ID"), index);
            Rect r4 = new Rect(rect.x, rect.y + 65, rect.width, 20f);
            DrawOpeningDirection(r4);

            // Fills the space below the four header rows, and its rows are TEXTURE_SIZE high to
            // match the texture-mode height.
            Rect r3 = new Rect(rect.x, rect.y + 85, rect.width, rect.height - 40);
            _reoderableList.DoList(r3);
        }

        private void CreateReoderableList()
        {
            _reoderableList = new ReorderableList(Textures, typeof(Texture2D), true, true, true, true)
            {
                elementHeight = TEXTURE_SIZE,

                drawHeaderCallback = (Rect r) =>
                {
                    EditorGUI.LabelField(r, TranslationDatabase.GetTranslation("OpenComicViewer_GraphList"));
                },

                drawElementCallback = (Rect r, int index, bool isActive, bool isFocused) =>
                {
                    var texture = Textures[index];
                    var name = "Null";
                    if (texture != null)
                    {
                        name = texture.name;
                    }
                    // Writes the picked asset back into the same slot; the label shows the current
                    // texture's name, or Null for an empty slot.
                    Textures[index] = EditorGUI.ObjectField(r, name, texture, typeof(Texture2D), false) as Texture2D;
                },

                onAddCallback = (ReorderableList l) =>
                {
                    // New entries start empty and are filled through the object field;
                    // OutputComicTexture writes no file for null slots.
                    l.list.Add(null);
                },

                onRemoveCallback = (ReorderableList l) =>
                {
                    // Removes the currently selected entry from Textures.
                    l.list.RemoveAt(l.index);
                },
            };
        }

        private void DrawOpeningDirection(Rect rect)
        {
            string[] toolbarTexts = { TranslationDatabase.GetTranslation("OpenComicViewer_Open_Right"), TranslationDatabase.GetTranslation("OpenComicViewer_Open_Left") };
            string label = TranslationDatabase.GetTranslation("HEOAction_Flag");
            // Right maps to tab 0 and false, and left maps to tab 1 and true.
            int buttonValue = flag ? 1 : 0;

            Rect labelRect = new Rect(rect.x, rect.y, rect.width * 0.5f, 20);
            Rect toolbarRect = new Rect(rect.x + (rect.width * 0.5f), rect.y + 1, rect.width * 0.5f, 18);

            EditorGUI.LabelField(labelRect, label);
            flag = (GUI.Toolbar(toolbarRect, buttonValue, toolbarTexts)) == 1;
        }

        private static string FixName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;
            name = name.Replace("\\", "");
            name = name.Replace("/", "");
            return name;
        }

        public void OutputComicTexture(bool isUpload)
        {
            // The folder is created even in custom path mode, before the mode check returns.
            string path = GetComicTexture(isUpload);
            if (viewerType != OpenComicViewerType.TextureMode)
                return;
            // Keeps the exported count equal to the number of list slots, null slots included.
            numof = Textures.Count;
            foreach (var texture in Textures)
            {
                string srcPath = AssetDatabase.GetAssetPath(texture);
                var ext = Path.GetExtension(srcPath);
                // For example, textureName intro, index 3 and a .png texture first found at list
                // position 1 give intro_3_2.png.
                var dstPath = Path.Combine(path, string.Format("{0}_{1}_{2}{3}", textureName, index, Textures.IndexOf(texture) + 1, ext));
                if (texture != null)
                {
                    // Uploads always go through resizing and PNG encoding. Builds do so only while
                    // the editor preference read below is 1, which is also its default; otherwise
                    // they copy the source file as it is and overwrite any earlier copy.
                    if (isUpload)
                    {
                        if (!Directory.Exists(path ?? ""))
                        {
                            Directory.CreateDirectory(path ?? "");
                        }
                        TextureResizeCopy(texture, dstPath);
                    }
                    else
                    {
                        if (PlayerPrefs.GetInt("VKETCLOUD_USE_POWER_OF_TWO_SIZE_FOR_TEXTURE_OVERRIDE", 1) == 1)
                        {
                            if (!Directory.Exists(path ?? ""))
                            {
                                Directory.CreateDirectory(path ?? "");
                            }
                            TextureResizeCopy(texture, dstPath);
                        }
                        else
                        {
                            File.Copy(srcPath, dstPath, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the upload or release base folder, appends data/comic, and creates the folder if
        /// needed before returning it.
        /// </summary>
        private string GetComicTexture(bool isUpload)
        {
            string relativePath = "data/comic";
            var baseDir = isUpload ? PathManager.GetUploadFolderPath : PathManager.GetReleaseFolderPath;
            var path = Path.Combine(baseDir, relativePath);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return path;
        }

        /// <summary>
        /// Build hook that exports to the release folder, where resizing depends on the preference.
        /// </summary>
        public void SetDataBeforeBuild()
        {
            OutputComicTexture(false);
        }

        /// <summary>
        /// Upload hook that exports to the upload folder with resizing always applied.
        /// </summary>
        public void SetDataBeforeUpload()
        {
            OutputComicTexture(true);
        }

        public void onUpdate(VersionInfo info)
        {
        }

        /// <summary>
        /// Copies the texture's pixels, replaces each side that is not a power of two with the
        /// importer's maximum texture size, and writes the result as PNG to exportPath, replacing
        /// any file there. For example, 1000x512 with a maximum of 2048 becomes 2048x512, while
        /// 1024x512 is written at its own size.
        /// </summary>
        public static void TextureResizeCopy(Texture2D texture, string exportPath)
        {
            string path = AssetDatabase.GetAssetPath(texture);
            TextureImporter textureImporter = (AssetImporter.GetAtPath(path) as TextureImporter);
            bool isReadable = textureImporter.isReadable;
            // GetPixels needs a readable texture, so the importer is made readable for the copy
            // and reimported only when the flag actually changed.
            textureImporter.isReadable = true;
            if (!isReadable) textureImporter.SaveAndReimport();

            //まずはPOW解除のために一時テクスチャを作ります.
            //作ったこと無いフォーマットだとエラー出るかも
            Texture2D tmp = new Texture2D(
                texture.width, texture.height,
                (textureImporter.DoesSourceTextureHaveAlpha()) ? TextureFormat.ARGB32 : TextureFormat.RGB24,
                false);

            //コピー
            Color[] p = texture.GetPixels();
            // The temporary texture is uncompressed and has alpha only when the source does; Apply
            // commits the copied pixels before any scaling.
            tmp.SetPixels(p);
            tmp.Apply();

            //リサイズでPOTになるのがわかってる時点で2の累乗
            int height = texture.height;
            int width = texture.width;
            // Stays true only when both sides are already powers of two, and in that case no
            // scaling is done.
            bool isPow2 = true;
            if (Mathf.IsPowerOfTwo(height) == false)
            {
                isPow2 = false;
                height = textureImporter.maxTextureSize;
            }
            if (Mathf.IsPowerOfTwo(width) == false)
            {
                isPow2 = false;
                width = textureImporter.maxTextureSize;
            }
            if (isPow2 == false)
            {
                tmp = TextureScaler.Scale(tmp, width, height);
            }
            // The importer flag is put back before writing the file, and the texture is reimported
            // when the flag was changed.
            textureImporter.isReadable = isReadable;
            if (!isReadable) textureImporter.SaveAndReimport();

            using (FileStream fs = File.Open(exportPath, FileMode.Create))
            {
                using (BinaryWriter bw = new BinaryWriter(fs))
                {
                    byte[] buf = tmp.EncodeToPNG();
                    bw.Write(buf);
                }
            }
        }

        /// <summary>
        /// Copies the settings and the texture references into a new list. The clone builds its own
        /// reorderable list and tab captions on its first draw.
        /// </summary>
        public IAction clone()
        {
            OpenComicViewer w = new OpenComicViewer()
            {
                viewerType = viewerType,
                name = name,
                index = index,
                textureName = textureName,
                flag = flag,
                numof = numof,
            };
            foreach (var tex in Textures)
            {
                w.Textures.Add(tex);
            }

            return w;
        }
    }
}
