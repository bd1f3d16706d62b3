/*
 * An editor window collects a world's name, description, one required thumbnail and up to nine
 * optional images, then sends them to a remote service that creates the world. OnGUI redraws the
 * whole form on every GUI event. Each image slot is a path field paired with a preview texture,
 * and the picker and drop-box helpers write into that pair through ref parameters. IsFormValid and
 * GetValidationMessage check the same fields to enable the create button and to list what is
 * missing. CreateWorld gathers the filled paths, gets a token, awaits the upload and raises
 * WorldCreated, while _isCreating stops a second run from starting during the wait.
 */
namespace ALVERIX.SolvaZo.UI
{
    using System;
    using System.Collections.Generic;
    using System.Net.Http;

    using UnityEditor;
    using UnityEngine;

    using ALVERIX.SolvaZo.Core;
    using ALVERIX.SolvaZo.Pipeline;

    public class AddWorldWindow : EditorWindow
    {
        /// <summary>
        /// Typed into the name field. It must be non-blank and at most 30 characters for the form
        /// to be valid, but it is never trimmed to that length.
        /// </summary>
        string _worldName = string.Empty;
        /// <summary>
        /// Cut to 500 characters on every frame by DrawWorldDescriptionField. A value that is empty
        /// or only whitespace makes the form invalid.
        /// </summary>
        string _worldDescription = string.Empty;
        /// <summary>
        /// The only required image. Empty means no image is chosen, and in that state the drop box
        /// shows the drag target instead of a preview.
        /// </summary>
        string _thumbnailPath = string.Empty;
        /// <summary>
        /// Detail image slots 1 to 3. Each path goes with the texture field of the same number, and
        /// empty slots are left out when the world is created.
        /// </summary>
        string _thumbnailAdditionalPath1 = string.Empty;
        string _thumbnailAdditionalPath2 = string.Empty;
        string _thumbnailAdditionalPath3 = string.Empty;
        /// <summary>
        /// Loading screen slots for PC and mobile, shown with the landscape limit notes.
        /// </summary>
        string _loadingScreenPCPath1 = string.Empty;
        string _loadingScreenPCPath2 = string.Empty;
        string _loadingScreenPCPath3 = string.Empty;
        /// <summary>
        /// Loading screen slots for mobile only, shown with the portrait limit notes.
        /// </summary>
        string _loadingScreenMobilePath1 = string.Empty;
        string _loadingScreenMobilePath2 = string.Empty;
        string _loadingScreenMobilePath3 = string.Empty;

        List<string> _additionalThumbnails = new List<string>();
        List<string> _loadingScreensHorizontal = new List<string>();
        List<string> _loadingScreensVertical = new List<string>();

        /// <summary>
        /// Preview textures decoded from the chosen files. They are used only for display in the
        /// drop boxes, because the upload is given file paths.
        /// </summary>
        Texture2D _thumbnailTexture;
        Texture2D _thumbnailAdditionalTexture1;
        Texture2D _thumbnailAdditionalTexture2;
        Texture2D _thumbnailAdditionalTexture3;
        Texture2D _loadingScreenPCTexture1;
        Texture2D _loadingScreenPCTexture2;
        Texture2D _loadingScreenPCTexture3;
        Texture2D _loadingScreenMobileTexture1;
        Texture2D _loadingScreenMobileTexture2;
        Texture2D _loadingScreenMobileTexture3;

        /// <summary>
        /// Foldout state. The optional slots are drawn only while it is true, but paths already
        /// chosen stay set and are still sent when the section is folded.
        /// </summary>
        bool _showAdvancedSettings = false;
        Vector2 _scrollPosition = Vector2.zero;
        /// <summary>
        /// True from the start of CreateWorld until its finally block. It greys out the create
        /// button and makes a second call return at once.
        /// </summary>
        bool _isCreating = false;

        /// <summary>
        /// Pixel gap used on all four sides of the form and as the outer margin of every drop box.
        /// </summary>
        readonly int MARGIN = 30;

        /// <summary>
        /// Static, so the index passed to ShowWindow is set before OnEnable runs. It indexes both
        /// _licenseContents and User.licenese, so the two arrays must stay in the same order.
        /// </summary>
        static int _selectLicenseIndex;

        /// <summary>
        /// One popup entry per license. It stays null when the license array is null or empty, and
        /// that keeps the form invalid.
        /// </summary>
        GUIContent[] _licenseContents;
        /// <summary>
        /// Static event raised after a world is created and before the completion dialog.
        /// Subscribers stay attached beyond the life of any one window.
        /// </summary>
        public static event Action WorldCreated;

        /// <summary>
        /// Stores the index first and then lets GetWindow reuse an open window or create one. The
        /// equal minimum and maximum widths fix the width at 600, while the height can range from
        /// 300 to 1000.
        /// </summary>
        public static void ShowWindow(int selectedLicenseIndex)
        {
            _selectLicenseIndex = selectedLicenseIndex;
            AddWorldWindow window = GetWindow<AddWorldWindow>(TranslationDatabase.GetTranslation("WorldUpload_AddWorld"));
            window.minSize = new Vector2(600, 300);
            window.maxSize = new Vector2(600, 1000);
            window.Show();
        }

        /// <summary>
        /// Runs when the window is created or reloaded, so the team list reflects User.licenese at
        /// that moment. Later changes to the licenses are not picked up until the window is enabled
        /// again.
        /// </summary>
        private void OnEnable()
        {
            FetchLicenseTeams();
        }

        private void FetchLicenseTeams()
        {
            // With no license array, _licenseContents is left as it was, so the team section shows
            // the loading box and the form cannot be submitted.
            if (User.licenese == null)
            {
                return;
            }
            // ライセンスの数だけ配列を初期化
            if (User.licenese.Length != 0)
            {
                // Allocated only when there is at least one license. With zero licenses the loop
                // below does not run.
                _licenseContents = new GUIContent[User.licenese.Length];
            }

            for (int i = 0; i < User.licenese.Length; i++)
            {
                // A license whose _Name is null leaves its element of the array null.
                if (_licenseContents != null && User.licenese[i]._Name != null)
                {
                    _licenseContents[i] = new GUIContent(User.licenese[i]._Name ?? "");
                }
            }
        }

        /// <summary>
        /// Layout groups are nested: scroll, then horizontal, then vertical. The End calls at the
        /// bottom must close them in reverse order.
        /// </summary>
        void OnGUI()
        {
            // The returned offset is stored so the scroll position persists between repaints.
            _scrollPosition = EditorGUILayout.BeginScrollView(_scrollPosition);

            EditorGUILayout.BeginHorizontal();
            GUILayout.Space(MARGIN);
            EditorGUILayout.BeginVertical();
            GUILayout.Space(MARGIN);

            DrawTeamSelection();

            // チーム名とワールド名の間のスペースを追加
            EditorGUILayout.Space();

            DrawWorldNameField();

            EditorGUILayout.Space();

            DrawWorldDescriptionField();

            EditorGUILayout.Space();

            DrawThumbnailSelectionField();

            EditorGUILayout.Space();

            // A larger foldout style is built on each call, because OnGUI runs many times per
            // second.
            GUIStyle foldoutStyle = new GUIStyle(EditorStyles.foldout)
            {
                fontSize = 18,
            };
            _showAdvancedSettings = EditorGUILayout.Foldout(_showAdvancedSettings, TranslationDatabase.GetTranslation("WorldUpload_AddWorld_OptionalSetting"), foldoutStyle);
            if (_showAdvancedSettings)
            {
                DrawAdvancedSettings();
            }
            EditorGUILayout.Space();

            // Disables the create button until the form passes validation and while a creation is
            // running. It is reset straight after the button, so later controls are not greyed out.
            GUI.enabled = IsFormValid() && !_isCreating;
            // The button returns true only on the click event. CreateWorld then starts
            // asynchronously and OnGUI carries on without waiting for it.
            if (GUILayout.Button(TranslationDatabase.GetTranslation("WorldUpload_AddWorld_CreateWorld"), GUILayout.Height(40)))
            {
                CreateWorld();
            }
            GUI.enabled = true;

            // Shown under the button while any rule fails. It lists one line per failing rule.
            if (!IsFormValid())
            {
                EditorGUILayout.HelpBox(GetValidationMessage(), MessageType.Warning);
            }
            GUILayout.Space(MARGIN);
            EditorGUILayout.EndVertical();
            GUILayout.Space(MARGIN);
            EditorGUILayout.EndHorizontal();
            EditorGUILayout.EndScrollView();
        }

        void DrawTeamSelection()
        {
            Label.Title(TranslationDatabase.GetTranslation("WorldUpload_AddWorld_TeamSelection"));
            if (_licenseContents != null && _licenseContents.Length != 0)
            {
                // Popup returns the chosen index, which is written back to the static field that
                // CreateWorld reads.
                int newLicenseIndex = EditorGUILayout.Popup(_selectLicenseIndex, _licenseContents);
                if (newLicenseIndex != _selectLicenseIndex)
                {
                    _selectLicenseIndex = newLicenseIndex;
                }
            }
            else
            {
                // Shown whenever there are no team entries, whether the license array was null or
                // empty.
                EditorGUILayout.HelpBox(TranslationDatabase.GetTranslation("WorldUpload_AddWorld_TeamSelection_Loading"), MessageType.Info);
            }
        }

        void DrawWorldNameField()
        {
            Label.Title(TranslationDatabase.GetTranslation("WorldUpload_AddWorld_WorldName"));
            Label.Normal("※" + TranslationDatabase.GetTranslation("WorldUpload_AddWorld_WorldName_Limit"));
            // Names over 30 characters stay in the field, and the length rule then reports them
            // rather than cutting them.
            _worldName = EditorGUILayout.TextField(_worldName);
        }

        void DrawWorldDescriptionField()
        {
            Label.Title(TranslationDatabase.GetTranslation("WorldUpload_AddWorld_WorldDescription"));
            Label.Normal("※" + TranslationDatabase.GetTranslation("WorldUpload_AddWorld_WorldDescription_Limit"));
            _worldDescription = EditorGUILayout.TextArea(_worldDescription, GUILayout.Height(100));
            // Unlike the name, an over-long description is cut rather than flagged. For example,
            // pasting 520 characters keeps the first 500.
            if (_worldDescription.Length > 500)
            {
                _worldDescription = _worldDescription.Substring(0, 500);
            }
        }

        /// <summary>
        /// The picker row and the drop box take the same ref fields, so either one updates the main
        /// thumbnail slot.
        /// </summary>
        void DrawThumbnailSelectionField()
        {
            Label.Title(TranslationDatabase.GetTranslation("WorldUpload_AddWorld_WorldThumbnail"));
            DrawThumbnailImageLimit();
            EditorGUILayout.Space();
            Label.Normal(TranslationDatabase.GetTranslation("WorldUpload_AddWorld_Thumbnail"));
            DrawImagePathSelection(ref _thumbnailPath, ref _thumbnailTexture);
            EditorGUILayout.BeginHorizontal();

            EditorGUILayout.Space();
            DrawDragAndDropImage(ref _thumbnailPath, ref _thumbnailTexture);
            EditorGUILayout.Space();

            EditorGUILayout.EndHorizontal();
        }

        /// <summary>
        /// Taking the path and texture by ref lets one method serve every image slot, and
        /// assignments here write straight into the caller's fields. The row holds a read-only
        /// path, a select button and, once a path is set, a delete button.
        /// </summary>
        void DrawImagePathSelection(ref string imagePath, ref Texture2D imageTexture, params GUILayoutOption[] options)
        {
            EditorGUILayout.BeginHorizontal(options);
            // Disabling makes the path display read-only. GUI.enabled is then set back to true
            // whatever its earlier value was.
            GUI.enabled = false;
            EditorGUILayout.TextField(imagePath);
            GUI.enabled = true;

            // セレクトボタン
            if (GUILayout.Button(TranslationDatabase.GetTranslation("WorldUpload_AddWorld_WorldThumbnail_Setting"), GUILayout.MinWidth(60)))
            {
                string title = TranslationDatabase.GetTranslation("WorldUpload_AddWorld_WorldThumbnail_SelectWindow");
                // The filter array holds pairs of a display name and comma-separated extensions.
                string[] filters = new string[] { "Image files", "png, jpg, jpeg" };
                string path = EditorUtility.OpenFilePanelWithFilters(title, Application.dataPath, filters); // 画像ファイルだけ選択可能
                // Cancelling the panel gives an empty path, and the slot keeps its current image.
                if (string.IsNullOrEmpty(path)) return;

                // The size is checked before any bytes are read. A file over 3 MB shows a dialog
                // and leaves the slot unchanged. The extension is not checked here because the
                // panel filter limits the choice.
                if (!IsFileSizeValid(path))
                {
                    string errorInvalidFileSizeMessage = TranslationDatabase.GetTranslation("WorldUpload_AddWorld_Thumbnail_Error_InvalidFileSize");
                    EditorUtility.DisplayDialog("SolvaZo", errorInvalidFileSizeMessage, "OK");
                    return;
                }

                imagePath = path;
                // 2x2 placeholder; LoadImage replaces its size with that of the decoded image.
                imageTexture = new Texture2D(2, 2);
                imageTexture.LoadImage(System.IO.File.ReadAllBytes(path));
            }

            // 削除ボタン
            if (!string.IsNullOrEmpty(imagePath) && GUILayout.Button(TranslationDatabase.GetTranslation("WorldUpload_AddWorld_WorldThumbnail_Delete"), GUILayout.MinWidth(50)))
            {
                // Clearing the path returns the drop box to the drag target, and setting
                // GUI.changed marks the form as modified.
                imagePath = string.Empty;
                imageTexture = null;
                GUI.changed = true;
            }

            EditorGUILayout.EndHorizontal();
        }

        /// <summary>
        /// An empty slot shows a drop target that accepts one image. A filled slot shows its
        /// preview and ignores drops until the delete button clears it.
        /// </summary>
        void DrawDragAndDropImage(ref string imagePath, ref Texture2D imageTexture)
        {
            GUIStyle helpBoxStyle = new GUIStyle(EditorStyles.helpBox)
            {
                fontSize = 14,
                fixedHeight = 150,
                fixedWidth = 150,
                alignment = TextAnchor.MiddleCenter,
                imagePosition = ImagePosition.ImageAbove,
                margin = new RectOffset(MARGIN, MARGIN, MARGIN, MARGIN)
            };

            // Reserves a fixed 150x150 area that does not stretch with the window width.
            Rect dropArea = GUILayoutUtility.GetRect(150, 150, GUILayout.ExpandWidth(false));

            if (string.IsNullOrEmpty(imagePath))
            {
                string iconName = "drag-and-drop.png";
                Texture2D iconTex = (Texture2D)AssetDatabase.LoadAssetAtPath(PathManager.GetIconFolderPath + iconName, typeof(Texture2D));
                GUIContent iconContent = new GUIContent("\n" + TranslationDatabase.GetTranslation("WorldUpload_AddWorld_WorldThumbnail_DragDrop"), iconTex);
                GUI.Box(dropArea, iconContent, helpBoxStyle);

                // DragUpdated fires while hovering and sets the copy cursor, and DragPerform fires
                // on release. The window has several drop boxes, so only the box under the mouse
                // reacts.
                if (Event.current.type == EventType.DragUpdated || Event.current.type == EventType.DragPerform)
                {
                    if (dropArea.Contains(Event.current.mousePosition))
                    {
                        DragAndDrop.visualMode = DragAndDropVisualMode.Copy;

                        if (Event.current.type == EventType.DragPerform)
                        {
                            DragAndDrop.AcceptDrag();
                            if (DragAndDrop.paths != null && DragAndDrop.paths.Length > 0)
                            {
                                // Only the first dragged path is used, and the rest are ignored.
                                string filePath = DragAndDrop.paths[0];

                                // The extension is checked before the size, and the else-if
                                // branches run the checks again to choose the message. For
                                // example, a 5 MB .gif reports only the extension error.
                                if (IsExtensionValid(filePath) && IsFileSizeValid(filePath))
                                {
                                    imagePath = filePath;
                                    imageTexture = new Texture2D(2, 2);
                                    imageTexture.LoadImage(System.IO.File.ReadAllBytes(imagePath));
                                    GUI.changed = true;
                                }
                                else if (!IsExtensionValid(filePath))
                                {
                                    string errorInvalidExtensionMessage = TranslationDatabase.GetTranslation("WorldUpload_AddWorld_Thumbnail_Error_InvalidExtension");
                                    EditorUtility.DisplayDialog("SolvaZo", errorInvalidExtensionMessage, "OK");
                                }
                                else if (!IsFileSizeValid(filePath))
                                {
                                    string errorInvalidFileSizeMessage = TranslationDatabase.GetTranslation("WorldUpload_AddWorld_Thumbnail_Error_InvalidFileSize");
                                    EditorUtility.DisplayDialog("SolvaZo", errorInvalidFileSizeMessage, "OK");
                                }
                            }
                        }
                        // Consumes both hover and drop events inside this box, so other controls
                        // do not handle them as well.
                        Event.current.Use();
                    }
                }
            }
            else
            {
                // While a path is set, the box only previews the texture and accepts no drops.
                GUI.Box(dropArea, new GUIContent(imageTexture), helpBoxStyle);
            }
        }

        /// <summary>
        /// ToLower makes the match case-insensitive, so ".PNG" and ".JPEG" pass. A name without an
        /// extension yields an empty string and fails.
        /// </summary>
        bool IsExtensionValid(string filePath)
        {
            string extension = System.IO.Path.GetExtension(filePath).ToLower();
            return extension == ".png" || extension == ".jpg" || extension == ".jpeg";
        }

        /// <summary>
        /// The limit is 3 * 1024 * 1024 = 3,145,728 bytes, and a file of exactly that size passes.
        /// </summary>
        bool IsFileSizeValid(string filePath)
        {
            System.IO.FileInfo fileInfo = new System.IO.FileInfo(filePath);
            return fileInfo.Length <= 3 * 1024 * 1024; // 3MB
        }

        /// <summary>
        /// Limit notes for the main thumbnail. The three helpers below share the third note and
        /// differ only in the first two.
        /// </summary>
        void DrawThumbnailImageLimit()
        {
            Label.Normal("※" + TranslationDatabase.GetTranslation("WorldUpload_AddWorld_WorldThumbnail_Limit1"));
            Label.Normal("※" + TranslationDatabase.GetTranslation("WorldUpload_AddWorld_WorldThumbnail_Limit2"));
            Label.Normal("※" + TranslationDatabase.GetTranslation("WorldUpload_AddWorld_WorldThumbnail_Limit3"));
        }
        void DrawDetailImageLimit()
        {
            Label.Normal("※" + TranslationDatabase.GetTranslation("WorldUpload_AddWorld_WorldThumbnail_Limit1_2"));
            Label.Normal("※" + TranslationDatabase.GetTranslation("WorldUpload_AddWorld_WorldThumbnail_Limit2"));
            Label.Normal("※" + TranslationDatabase.GetTranslation("WorldUpload_AddWorld_WorldThumbnail_Limit3"));
        }
        void DrawPortraitImageLimit()
        {
            Label.Normal("※" + TranslationDatabase.GetTranslation("WorldUpload_AddWorld_WorldThumbnail_Limit1_2"));
            Label.Normal("※" + TranslationDatabase.GetTranslation("WorldUpload_AddWorld_Portlait_Limit"));
            Label.Normal("※" + TranslationDatabase.GetTranslation("WorldUpload_AddWorld_WorldThumbnail_Limit3"));
        }
        void DrawLandscpaeImageLimit()
        {
            Label.Normal("※" + TranslationDatabase.GetTranslation("WorldUpload_AddWorld_WorldThumbnail_Limit1_2"));
            Label.Normal("※" + TranslationDatabase.GetTranslation("WorldUpload_AddWorld_Landscape_Limit"));
            Label.Normal("※" + TranslationDatabase.GetTranslation("WorldUpload_AddWorld_WorldThumbnail_Limit3"));
        }


        /// <summary>
        /// Each condition here matches one message in GetValidationMessage, so a rule added to one
        /// method needs its pair in the other. Whitespace-only text fails the blank checks.
        /// </summary>
        bool IsFormValid()
        {
            return !string.IsNullOrWhiteSpace(_worldName) &&
                !string.IsNullOrWhiteSpace(_worldDescription) &&
                !string.IsNullOrWhiteSpace(_thumbnailPath) &&
                _worldName.Length <= 30 &&
                _licenseContents != null && _licenseContents.Length != 0;
        }

        /// <summary>
        /// Adds one translated line per failed rule in a fixed order: name, description, thumbnail,
        /// name length, team. For example, an empty name and no thumbnail give two lines joined by
        /// a newline.
        /// </summary>
        string GetValidationMessage()
        {
            List<string> messages = new List<string>();
            if (string.IsNullOrWhiteSpace(_worldName))
            {
                string errorWorldNameMessage = TranslationDatabase.GetTranslation("WorldUpload_AddWorld_WorldNameError");
                messages.Add(errorWorldNameMessage);
            }
            if (string.IsNullOrWhiteSpace(_worldDescription))
            {
                string errorWorldDescriptionMessage = TranslationDatabase.GetTranslation("WorldUpload_AddWorld_WorldDescriptionError");
                messages.Add(errorWorldDescriptionMessage);
            }
            if (string.IsNullOrWhiteSpace(_thumbnailPath))
            {
                string errorThumbnailMessage = TranslationDatabase.GetTranslation("WorldUpload_AddWorld_ThumbnailError");
                messages.Add(errorThumbnailMessage);
            }
            if (_worldName.Length > 30)
            {
                string errorWorldNameLengthMessage = TranslationDatabase.GetTranslation("WorldUpload_AddWorld_WorldNameLengthError");
                messages.Add(errorWorldNameLengthMessage);
            }
            if (_licenseContents == null || _licenseContents.Length == 0)
            {
                string errorTeamMessage = TranslationDatabase.GetTranslation("WorldUpload_AddWorld_TeamError");
                messages.Add(errorTeamMessage);
            }
            return string.Join("\n", messages);
        }

        /// <summary>
        /// Draws three rows of three slots each: detail images, PC loading screens and mobile
        /// loading screens. The same slot helper numbers each row 1 to 3.
        /// </summary>
        void DrawAdvancedSettings()
        {
            Label.Title(TranslationDatabase.GetTranslation("WorldUpload_AddWorld_DetailImages"));
            DrawDetailImageLimit();
            EditorGUILayout.BeginHorizontal();
            EditorGUILayout.Space();
            DrawImageSettings(ref _thumbnailAdditionalPath1, ref _thumbnailAdditionalTexture1, 1);
            DrawImageSettings(ref _thumbnailAdditionalPath2, ref _thumbnailAdditionalTexture2, 2);
            DrawImageSettings(ref _thumbnailAdditionalPath3, ref _thumbnailAdditionalTexture3, 3);
            EditorGUILayout.Space();
            EditorGUILayout.EndHorizontal();

            EditorGUILayout.Space();
            Label.Title(TranslationDatabase.GetTranslation("WorldUpload_AddWorld_LoadingImage"));
            EditorGUILayout.Space();
            Label.Normal(TranslationDatabase.GetTranslation("WorldUpload_AddWorld_LoadingImage_Sub"));
            Label.Header1(TranslationDatabase.GetTranslation("WorldUpload_AddWorld_LoadingImage_PCMobile"));
            DrawLandscpaeImageLimit();
            EditorGUILayout.BeginHorizontal();
            EditorGUILayout.Space();
            DrawImageSettings(ref _loadingScreenPCPath1, ref _loadingScreenPCTexture1, 1);
            DrawImageSettings(ref _loadingScreenPCPath2, ref _loadingScreenPCTexture2, 2);
            DrawImageSettings(ref _loadingScreenPCPath3, ref _loadingScreenPCTexture3, 3);
            EditorGUILayout.Space();
            EditorGUILayout.EndHorizontal();

            EditorGUILayout.Space();
            Label.Header1(TranslationDatabase.GetTranslation("WorldUpload_AddWorld_LoadingImage_Mobile"));
            DrawPortraitImageLimit();
            EditorGUILayout.BeginHorizontal();
            EditorGUILayout.Space();
            DrawImageSettings(ref _loadingScreenMobilePath1, ref _loadingScreenMobileTexture1, 1);
            DrawImageSettings(ref _loadingScreenMobilePath2, ref _loadingScreenMobileTexture2, 2);
            DrawImageSettings(ref _loadingScreenMobilePath3, ref _loadingScreenMobileTexture3, 3);
            EditorGUILayout.Space();
            EditorGUILayout.EndHorizontal();
            EditorGUILayout.Space();
        }

        /// <summary>
        /// Draws a 150-wide column with the numbered label, the picker row and the drop box, all
        /// bound to one slot.
        /// </summary>
        void DrawImageSettings(ref string imagePath, ref Texture2D imageTexture, int index)
        {
            EditorGUILayout.BeginVertical();
            Label.Normal(TranslationDatabase.GetTranslation("WorldUpload_AddWorld_DetailImages_Title") + index.ToString(), GUILayout.Width(150));
            DrawImagePathSelection(ref imagePath, ref imageTexture, GUILayout.Width(150));
            DrawDragAndDropImage(ref imagePath, ref imageTexture);
            EditorGUILayout.EndVertical();
        }

        /// <summary>
        /// Declared async void, so OnGUI cannot await it. Every exception inside is caught and
        /// shown as a dialog, and finally clears _isCreating even after an early return or a
        /// failure.
        /// </summary>
        async void CreateWorld()
        {
            // Guards against re-entry, because a second click can arrive while an earlier call is
            // still awaiting.
            if (_isCreating) return;
            _isCreating = true;
            try
            {
                // The popup index is applied to User.licenese directly. This relies on the popup
                // having been built from the same array in the same order.
                string licenseLabel = User.licenese[_selectLicenseIndex]._Label;
                string creatorDalnevikId = User.dalnevik_id;
                string name = _worldName;
                string description = _worldDescription;
                string thumbnailPath = _thumbnailPath;

                // Empty slots are skipped, so each list is compacted. For example, if only slots 1
                // and 3 are filled, the list has two items and slot 3's path comes second.
                List<string> additionalImagePaths = new List<string>();
                if (!string.IsNullOrEmpty(_thumbnailAdditionalPath1)) { additionalImagePaths.Add(_thumbnailAdditionalPath1); }
                if (!string.IsNullOrEmpty(_thumbnailAdditionalPath2)) { additionalImagePaths.Add(_thumbnailAdditionalPath2); }
                if (!string.IsNullOrEmpty(_thumbnailAdditionalPath3)) { additionalImagePaths.Add(_thumbnailAdditionalPath3); }

                List<string> pcLoadingImagePaths = new List<string>();
                if (!string.IsNullOrEmpty(_loadingScreenPCPath1)) { pcLoadingImagePaths.Add(_loadingScreenPCPath1); }
                if (!string.IsNullOrEmpty(_loadingScreenPCPath2)) { pcLoadingImagePaths.Add(_loadingScreenPCPath2); }
                if (!string.IsNullOrEmpty(_loadingScreenPCPath3)) { pcLoadingImagePaths.Add(_loadingScreenPCPath3); }

                List<string> mbLoadingImagePaths = new List<string>();
                if (!string.IsNullOrEmpty(_loadingScreenMobilePath1)) { mbLoadingImagePaths.Add(_loadingScreenMobilePath1); }
                if (!string.IsNullOrEmpty(_loadingScreenMobilePath2)) { mbLoadingImagePaths.Add(_loadingScreenMobilePath2); }
                if (!string.IsNullOrEmpty(_loadingScreenMobilePath3)) { mbLoadingImagePaths.Add(_loadingScreenMobilePath3); }


                string DalnevikLicenseAPI_BaseUrl = "https://license-api.worlds.example";

                // Token stored in the editor preferences and given to the Worlds client along with
                // the base address.
                var idToken = EditorPrefs.GetString("SolvaZoUserToken");
                Worlds worlds = new Worlds(DalnevikLicenseAPI_BaseUrl, idToken);

                string refreshToken = EditorPrefs.GetString("SolvaZoUserToken");
                // With no stored token the login page opens and the method returns. The finally
                // block still clears _isCreating.
                if (string.IsNullOrEmpty(refreshToken)) { LoginManager.ShowLoginBrowser(); return; }

                string clientId = AssetUploader.DalnevikAccountClientId;
                string redirectUri = "urn:ietf:wg:oauth:2.0:oob";


                // A null token result is turned into an exception by the ?? throw. The catch below
                // then shows it as an error dialog.
                var tokenResult = await AssetUploader.GetAccessTokenAsync(AssetUploader.DalnevikCloudBaseUrl, clientId, redirectUri, refreshToken)
                    ?? throw new Exception(TranslationDatabase.GetTranslation("LoginFailException_Message"));


                // The request uses the IdToken from the new token result, not the stored value
                // passed to the constructor.
                await worlds.CreateWorldAsync(tokenResult.IdToken, licenseLabel, creatorDalnevikId, name, description, thumbnailPath, additionalImagePaths, pcLoadingImagePaths, mbLoadingImagePaths, false, false, true, false);
                // Reached only if the create call finished without throwing.
                WorldCreated?.Invoke();

                string title = "SolvaZo";
                string message = TranslationDatabase.GetTranslation("WorldUpload_AddWorld_Complete_Dialog_Message");
                string ok = TranslationDatabase.GetTranslation("WorldUpload_AddWorld_Complete_Dialog_OK");
                string cancel = TranslationDatabase.GetTranslation("WorldUpload_AddWorld_Complete_Dialog_Cancel");
                // DisplayDialog returns true for the ok button. Ok opens the account page and
                // leaves the window open, while cancel closes the window.
                if (EditorUtility.DisplayDialog(title, message, ok, cancel))
                {
                    OpenMyPage();
                }
                else
                {
                    Close();
                }

            }
            catch (Exception ex)
            {
                // Any failure above, including token or upload errors, ends here with its message.
                // The form keeps its values, so the user can try again.
                EditorUtility.DisplayDialog("Error", "Create World Error: " + ex.Message, "OK");
            }
            finally
            {
                _isCreating = false;
            }
        }

        /// <summary>
        /// Opens the account's world page in the system's default browser.
        /// </summary>
        void OpenMyPage()
        {
            Application.OpenURL("https://cloud.worlds.example/account/world");
        }
    }

}
