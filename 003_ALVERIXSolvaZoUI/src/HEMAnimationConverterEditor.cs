/*
 * Provides an editor window for two conversions: humanoid animation clips plus an FBX model into
 * .hem files (Anim2HEM), and .hem text assets applied to a model through HEMConverter (HEM2Anim).
 * OnGUI refreshes the localized strings, runs Init lazily, and then draws one of two tabbed
 * layouts chosen by _convertType. The object tab gathers clips or HEM files in one shared
 * ReorderableList and a model in a drop area. Validation methods write warning strings
 * (_modelWarning, _animWarning, _animDroppedWarning), and any non-empty warning greys out the
 * convert button. Conversion runs as editor coroutines: Convert calls ConvertAnimation, which
 * drives an HEMAnimationConverter, then optionally saves the clips and calls ExportHEM, which
 * writes one .hem per clip from a temporary legacy copy of the model.
 */
using ALVERIX.SolvaZo.Core;
using ALVERIX.SolvaZo.FileManagement;
using System.Linq;
using UnityEditor;
using UnityEditor.SceneManagement;
using UnityEngine;
using System.Collections.Generic;
using UnityEditorInternal;
using System;
using System.IO;
using System.Collections;
using Unity.EditorCoroutines.Editor;
using ALVERIX.SolvaZo.Builder.Components;
using UnityEngine.Events;
using System.Diagnostics;
using UnityEngine.Animations;
using UnityEditor.Animations;
using Debug = UnityEngine.Debug;

namespace ALVERIX.SolvaZo.UI
{
    /// <summary>
    /// Both modes share _reorderableList, _tabIdx and _hierarchyScrollViewPos. The list is built
    /// once, by InitAnimClips or InitHEMClips, whichever runs first while the field is null. Open
    /// sets it back to null, so the next draw rebuilds it for the mode being shown.
    /// </summary>
    public class HEMAnimationConverterEditor : EditorWindow
    {
        /// <summary>
        /// Per-row state for one clip in the Anim2HEM list. It holds the clip, a SerializedObject
        /// over it for the settings panel in the options tab, the foldout and scroll state of that
        /// panel, and the two IK flags. InitHEMAnimationConverter passes those flags on as a
        /// {HandIK, FootIK} pair.
        /// </summary>
        [Serializable]
        public class ClipInfo
        {
            public AnimationClip Clip;
            /// <summary>
            /// Must target the same clip as Clip: the row callback rebuilds it whenever Clip
            /// changes, and UpdateAnimationsClipInfo matches entries by So.targetObject rather than
            /// by Clip.
            /// </summary>
            public SerializedObject So;
            public bool Fold;
            public bool HandIK;
            public bool FootIK;
            public Vector2 ScrollPosition;

            /// <summary>
            /// New rows start with Hand IK off, Foot IK on and the settings panel scrolled to the
            /// top.
            /// </summary>
            public ClipInfo(AnimationClip clip, bool fold)
            {
                So = new SerializedObject(clip);
                Clip = clip;
                Fold = fold;
                ScrollPosition = Vector2.zero;
                HandIK = false;
                FootIK = true;
            }
        }

        /// <summary>
        /// One row of the HEM2Anim list. CanConvert is computed once, in the constructor, so the
        /// row callbacks replace the whole entry whenever its asset changes, and that recomputes
        /// the flag.
        /// </summary>
        [Serializable]
        public class HEMClipInfo
        {
            public TextAsset Clip;
            public bool Fold;
            public bool CanConvert;

            public HEMClipInfo(TextAsset clip, bool fold)
            {
                Clip = clip;
                Fold = fold;
                var ext = Path.GetExtension(AssetDatabase.GetAssetPath(clip));
                // The comparison is exact and case-sensitive: "Assets/walk.hem" gives true, while
                // "Assets/walk.HEM" or "Assets/walk.txt" gives false. SetAnimationWarning and the
                // row's remove-button style both read this flag.
                CanConvert = ext == ".hem";
            }
        }


        /// <summary>
        /// Replaced on every ConvertAnimation run, so it holds the converter of the most recent
        /// conversion.
        /// </summary>
        internal HEMAnimationConverter _converter;
        /// <summary>
        /// Source list that UpdateAnimationsClipInfo reconciles into _animationsInfo; the drawn
        /// list and the conversion read _animationsInfo, not this property.
        /// </summary>
        public List<AnimationClip> TargetAnimations { get; internal set; }
        public List<UnityEngine.GameObject> TargetGameObject;
        /// <summary>
        /// Model slot for Anim2HEM, validated by CheckTargetModel. LegacyObj is the slot for
        /// HEM2Anim. DroppedObj receives a scene object from drag-and-drop before CheckDroppedModel
        /// decides whether it goes into a slot.
        /// </summary>
        public GameObject HumanoidObj;
        public GameObject DroppedObj;
        public GameObject LegacyObj;
        public Transform RootObj; //animation targeted root node
        /// <summary>
        /// Index into _skeletons. Index 0 is NONE; an index k greater than 0 names _boneHierarchy[k
        /// - 1], which is also the (k - 1)th key of _boneHierarchyDic.
        /// </summary>
        public int RootBoneIdx;
        /// <summary>
        /// Project-relative output folder, reset by Init. It is passed to AssetUtility and
        /// HEMConverter, and ExportHEM also uses it with System.IO directory and file checks.
        /// </summary>
        public string FolderPath;
        /// <summary>
        /// When true, Convert saves each clip with prefix and suffix, and ExportHEM names each .hem
        /// after the raw clip name. When false, the prefix and suffix go onto the .hem file names
        /// instead.
        /// </summary>
        public bool ExportAnimClip = true;

        /// <summary>
        /// Applied through AssetUtility.AddPrefixSuffix to the options preview, to saved clips, and
        /// to .hem names when clip export is off.
        /// </summary>
        string _prefix = "";
        string _suffix = "";

        /// <summary>
        /// Init appends these names directly to PathManager.GetIconFolderPath with no separator, so
        /// that folder string must already end with one.
        /// </summary>
        const string ICON_AVATAR = "HEMACModel1.png";
        const string ICON_ANIMATION = "HEMACAnimation1.png";
        const string ICON_FOLDER = "folder.png";
        const string ICON_MERGE = "HEMACMerge.png";
        const string ICON_OUTLINE = "outline.png";
        /// <summary>
        /// First entry of _skeletons; choosing it leaves the converter's Root null instead of
        /// looking up a bone.
        /// </summary>
        const string NONE = "None";
        const int ICON_SIZE = 128;

        /// <summary>
        /// Localized texts filled by UpdateLanguage; none of them is set anywhere else.
        /// </summary>
        string _windowTitle;
        string _selectAnimationWarning;
        string _selectModelWarning;
        string _saveFolderWarning;
        string _useModelWarning;
        string _useFBXWarning;
        string _useVariantPrefabWarning;
        string _useHumanoidWarning;
        string _useHumanoidAnimWarning;
        readonly string _useHEMWarning;
        string _chekRootWarning;
        string _dragAndDropTitle;
        string _convertButtonLabel;
        string _exportAnimClipLabel;
        string _exportAnimClipTooltip;

        string _saveFolderLabel;
        string _saveFolderTitle;
        string _rootMotionNodeLabel;
        string _animationLabel;
        string _characterLabel;
        string _outputLabel;

        string _hierarchyContent;
        string _modelAreaTitle;
        string _animAreaTitle;
        string _hemAreaTitle;

        string _prefixLabel;
        string _suffixLabel;
        string _previewLabel;

        /// <summary>
        /// Starts empty so the toolbar has an array to draw before UpdateLanguage fills in the two
        /// tab titles.
        /// </summary>
        string[] _tabTitles = new string[0];
        Texture2D _modelIcon; //Title Icon
        readonly Texture2D _targetIcon; //anim target icon
        Texture2D _animIcon; //Title Icon
        Texture2D _folderIcon; //Title Icon
        Texture2D _mergeIcon; //Title Icon
        Texture2D _outlineIcon; //Title Icon

        /// <summary>
        /// Language in effect at the last UpdateLanguage; OnGUI compares it on every draw to pick
        /// up a change of editor language.
        /// </summary>
        SystemLanguage _curLang;

        public enum ConvertType
        {
            HEM2Anim,
            Anim2HEM
        }
        /// <summary>
        /// Open overwrites this on every open, so the default only matters for a window restored
        /// without going through Open.
        /// </summary>
        ConvertType _convertType = ConvertType.Anim2HEM;

        /// <summary>
        /// Toolbar selection: 0 shows the object tab, and any other value shows the options tab.
        /// </summary>
        int _tabIdx;
        bool _openOutputOption = true;
        bool _openCharacterOption = true;
        bool _openHierarchyView = true;
        bool _openAnimationOption = true;
        /// <summary>
        /// Written by CheckDroppedModel, CheckTargetModel and the drop area's + and - buttons;
        /// while non-empty it blocks conversion in both modes.
        /// </summary>
        internal string _modelWarning = string.Empty;
        /// <summary>
        /// Set by CheckDroppedAnimations when a drop contained non-humanoid clips, and cleared 1.5
        /// seconds later by DelayedAction.
        /// </summary>
        string _animDroppedWarning = string.Empty;
        /// <summary>
        /// In Anim2HEM it comes from CheckTargetAnimations; in HEM2Anim from SetAnimationWarning
        /// and the HEM selection callbacks.
        /// </summary>
        internal string _animWarning = string.Empty;
        public bool ShowFBXWarning;

        /// <summary>
        /// Built in Init, which reads GUI.skin, so these styles only exist after the first OnGUI.
        /// </summary>
        GUIStyle _useFBXWarningStyle;
        GUIStyle _useFBXErrorStyle;
        GUIStyle _iconStyle;
        GUIStyle _foldoutCustomStyle;
        GUIStyle _targetModelStyle;
        GUIStyle _toggleCenterStyle;
        GUIStyle _changeClipWarningStyle;

        Vector2 _optionScrollPos;
        Vector2 _warningFBXScrollPos;
        /// <summary>
        /// Read and written both by the clip/HEM list scroll view and by the bone hierarchy view in
        /// the options tab.
        /// </summary>
        Vector2 _hierarchyScrollViewPos;
        Vector2 _animationViewPos;

        /// <summary>
        /// Toggle state per bone, with keys inserted in _boneHierarchy order. UpdateHierarhyToggle
        /// and DrawHierarchy map between key position and RootBoneIdx through that order.
        /// </summary>
        Dictionary<Transform, bool> _boneHierarchyDic;
        List<Transform> _boneHierarchy;

        /// <summary>
        /// NONE followed by each bone's path relative to HumanoidObj; this is the option list of
        /// the root-motion popup.
        /// </summary>
        string[] _skeletons;

        /// <summary>
        /// Backing lists of the object tab; Init replaces both with new empty lists.
        /// </summary>
        internal List<ClipInfo> _animationsInfo;
        internal List<HEMClipInfo> _hemsInfo;

        /// <summary>
        /// DrawSerializedObjectField expands only top-level properties named in _showProperties,
        /// and inside them skips children named in _hideProperties.
        /// </summary>
        readonly string[] _showProperties = new string[] { "m_AnimationClipSettings" };
        readonly string[] _hideProperties = new string[] {
        "m_AdditiveReferencePoseTime",
        "m_AdditiveReferencePoseClip",
        "m_HasAdditiveReferencePose"
    };

        /// <summary>
        /// Animator of the model last checked; CheckDroppedModel, CheckTargetModel and
        /// UpdateRootBoneNodeList all assign it, and CheckTargetModel reads its Hips bone.
        /// </summary>
        Animator _anim;
        /// <summary>
        /// Handle of the running conversion coroutine, kept so OnDestroy can stop it.
        /// </summary>
        EditorCoroutine _task;
        ReorderableList _reorderableList;

        /// <summary>
        /// Width of each IK column; the header and each row set aside twice this width at the right
        /// for Hand IK and Foot IK.
        /// </summary>
        readonly float IK_AREA_WIDTH = 50.0f;

        /// <summary>
        /// Public so that InitHEMList can reach it through SerializedObject.FindProperty;
        /// ShowHemObjectGUI also rebuilds it from _hemsInfo before each HEM2Anim conversion.
        /// </summary>
        public List<TextAsset> _targetHems;

        public static void OpenHEM2AnimWindow()
        {
            Open(ConvertType.HEM2Anim);
        }
        [LocalizedMenuItem("SolvaZo/", "HEMAnimationConverter_Title", "", false, 40)]
        public static void OpenAnim2HemWindow()
        {
            Open(ConvertType.Anim2HEM);
        }

        /// <summary>
        /// GetWindow returns an already open window if there is one, so setting _convertType can
        /// switch a visible window between modes. Clearing _reorderableList makes InitAnimClips or
        /// InitHEMClips rebuild it on the next draw for the current mode's list and row type.
        /// </summary>
        public static void Open(ConvertType convertType)
        {
            var win = GetWindow<HEMAnimationConverterEditor>();
            win.minSize = new Vector2(832f, 256f);
            win.titleContent = new GUIContent("HEM Animation Converter");
            win.autoRepaintOnSceneChange = true;
            win._convertType = convertType;
            win._reorderableList = null; //ウィンドウを開く度に参照のズレ修正のためオブジェクトをnullに
        }

        /// <summary>
        /// Loads the icons, resets the output folder, replaces both entry lists with empty ones,
        /// builds the GUI styles and loads the strings. OnGUI calls it whenever _modelIcon is null,
        /// so any entries listed before a re-init are dropped.
        /// </summary>
        public void Init()
        {
            string dir = PathManager.GetIconFolderPath;
            _modelIcon = AssetDatabase.LoadAssetAtPath<Texture2D>(dir + ICON_AVATAR);
            _animIcon = AssetDatabase.LoadAssetAtPath<Texture2D>(dir + ICON_ANIMATION);
            _folderIcon = AssetDatabase.LoadAssetAtPath<Texture2D>(dir + ICON_FOLDER);
            _mergeIcon = AssetDatabase.LoadAssetAtPath<Texture2D>(dir + ICON_MERGE);
            _outlineIcon = AssetDatabase.LoadAssetAtPath<Texture2D>(dir + ICON_OUTLINE);
            FolderPath = "Assets/HEMAnimationConverter/export";
            // An existing _skeletons array is kept, so the root-motion popup keeps its options
            // across a re-init.
            if (_skeletons == null)
            {
                _skeletons = new string[0];
            }
            _animationsInfo = new List<ClipInfo>();
            _hemsInfo = new List<HEMClipInfo>();

            _targetModelStyle = new GUIStyle(EditorStyles.boldLabel)
            {
                alignment = TextAnchor.UpperLeft,
                imagePosition = ImagePosition.ImageLeft,
                stretchHeight = true,
                wordWrap = true
            };

            _useFBXWarningStyle = new GUIStyle(EditorStyles.boldLabel)
            {
                alignment = TextAnchor.UpperLeft,
                imagePosition = ImagePosition.ImageLeft,
                stretchHeight = true,
                normal = new GUIStyleState() { textColor = Color.yellow },
                wordWrap = true
            };

            _useFBXErrorStyle = new GUIStyle(_useFBXWarningStyle)
            {
                normal = new GUIStyleState() { textColor = Color.yellow }
            };

            _iconStyle = new GUIStyle(EditorStyles.centeredGreyMiniLabel)
            {
                imagePosition = ImagePosition.ImageAbove,
                alignment = TextAnchor.MiddleCenter,
                stretchHeight = true,
                normal = new GUIStyleState() { textColor = Color.white },
                fontSize = 13
            };
            _foldoutCustomStyle = new GUIStyle(EditorStyles.foldoutHeader)
            {
                fontStyle = FontStyle.Bold
            };

            _toggleCenterStyle = new GUIStyle(EditorStyles.toggle);

            // GUI.skin is only valid during OnGUI, which is where Init is called from.
            _changeClipWarningStyle = new GUIStyle(GUI.skin.GetStyle("button"));
            _changeClipWarningStyle.normal = new GUIStyleState() { textColor = Color.red };

            // Runs last so every label and warning text exists before the first draw that follows
            // Init.
            UpdateLanguage();
        }

        /// <summary>
        /// Stops any running conversion when the window closes, so the coroutine does not keep
        /// working with this window's fields.
        /// </summary>
        private void OnDestroy()
        {
            if (_task != null)
            {
                EditorCoroutineUtility.StopCoroutine(_task);
            }
        }

        /// <summary>
        /// Order matters here: strings are refreshed and Init runs before either layout reads
        /// labels, icons or styles.
        /// </summary>
        private void OnGUI()
        {
            if (_curLang != TranslationDatabase.GetLanguage())
            {
                UpdateLanguage();
            }

            if (_modelIcon == null)
            {
                Init();
            }
            if (_convertType == ConvertType.HEM2Anim)
            {
                ShowHem2AnimGUI();
            }
            else
            {
                ShowAnim2HemGUI();
            }
        }

        /// <summary>
        /// Object tab for Anim2HEM: clip list, arrow and model; every other tab index shows the
        /// shared options page.
        /// </summary>
        private void ShowAnim2HemGUI()
        {
            using (new EditorGUILayout.VerticalScope())
            {
                _tabIdx = GUILayout.Toolbar(_tabIdx, _tabTitles);
                switch (_tabIdx)
                {
                    case 0:
                        ShowAnimObjectGUI();
                        break;
                    default:
                        ShowOptionGUI();
                        break;
                }
            }
        }

        /// <summary>
        /// Same tab switch as ShowAnim2HemGUI, but the object tab lists .hem assets instead of
        /// clips.
        /// </summary>
        private void ShowHem2AnimGUI()
        {
            using (new EditorGUILayout.VerticalScope())
            {
                _tabIdx = GUILayout.Toolbar(_tabIdx, _tabTitles);
                switch (_tabIdx)
                {
                    case 0:
                        ShowHemObjectGUI();
                        break;
                    default:
                        ShowOptionGUI();
                        break;
                }
            }
        }

        /// <summary>
        /// Draws three columns: the HEM list, an arrow icon, and the model slot bound to LegacyObj.
        /// Below them is a convert button that starts HEMConverter.Convert2Anim as an editor
        /// coroutine owned by this window.
        /// </summary>
        private void ShowHemObjectGUI()
        {
            using (new EditorGUILayout.HorizontalScope())
            {
                using (new EditorGUILayout.VerticalScope(GUILayout.MinWidth(224f), GUILayout.MaxWidth(Screen.width), GUILayout.ExpandHeight(true)))
                {
                    DrawHemListField(_hemsInfo);
                }
                //流し込み中の矢印
                using (new EditorGUILayout.VerticalScope(GUILayout.Width(128f), GUILayout.ExpandHeight(true)))
                {
                    GUILayout.FlexibleSpace();
                    EditorGUILayout.LabelField(new GUIContent(_mergeIcon), GUILayout.Width(ICON_SIZE), GUILayout.Height(ICON_SIZE));
                }
                //２項目目
                using (new EditorGUILayout.VerticalScope())
                {
                    DrawHumanoidModelArea(ref LegacyObj);
                }
            }
            // Conversion needs a model and at least one entry, and every warning field must be
            // empty; the HEM warnings land in _animWarning, the same field the clip checks use.
            bool noConvert = LegacyObj == null || _hemsInfo == null || _hemsInfo.Count == 0 || (!string.IsNullOrEmpty(_animWarning) || !string.IsNullOrEmpty(_animDroppedWarning)) || !string.IsNullOrEmpty(_modelWarning);
            // Greys out only the button; GUI.enabled is set back to true right after it so later
            // controls stay active.
            GUI.enabled = !noConvert;
            if (GUILayout.Button(_convertButtonLabel))
            {
                // Copies each entry's TextAsset in list order, empty slots included, into the
                // serialized list handed to the converter.
                _targetHems = _hemsInfo.Select(element => element.Clip).ToList();
                // The model is imported as humanoid (ModelImporterAnimationType.Human), and the
                // output folder, prefix and suffix come from the options tab.
                _task = EditorCoroutineUtility.StartCoroutine(HEMConverter.Convert2Anim(_targetHems, LegacyObj, ModelImporterAnimationType.Human, FolderPath, _prefix, _suffix), this);
            }
            GUI.enabled = true;
        }

        /// <summary>
        /// Builds a ReorderableList over _targetHems through a SerializedObject of this window, so
        /// every edit goes through SerializedProperty and ApplyModifiedProperties writes it back to
        /// the field. Any value outside the list reaches the row callbacks only through the
        /// captured so and hemsSP.
        /// </summary>
        private void InitHEMList()
        {
            if (_targetHems == null)
            {
                _targetHems = new List<TextAsset>();
            }
            SerializedObject so = new SerializedObject(this);
            SerializedProperty hemsSP = so.FindProperty(nameof(_targetHems));

            _reorderableList = new(so, hemsSP, true, true, true, true)
            {
                drawHeaderCallback = rect =>
                {
                    EditorGUI.LabelField(rect, "HEM Files");
                },
                drawNoneElementCallback = rect =>
                {
                    EditorGUI.LabelField(rect, "No HEM files");
                },
                drawElementCallback = (rect, index, isActive, isFocused) =>
                {
                    var changeCheckScope = new EditorGUI.ChangeCheckScope();
                    SerializedProperty element = hemsSP.GetArrayElementAtIndex(index);
                    Rect minus_rect = new Rect(rect.x, rect.y, 20, EditorGUIUtility.singleLineHeight);
                    // Row layout: a 20 px remove button, the object field, then a 60 px select
                    // button. For a 300 px row the object field gets 300 - 20 - 60 = 220 px.
                    Rect obj_rect = new Rect(minus_rect.xMax + EditorGUIUtility.standardVerticalSpacing, rect.y, rect.width - minus_rect.width - 60, EditorGUIUtility.singleLineHeight);
                    Rect select_rect = new Rect(obj_rect.xMax + EditorGUIUtility.standardVerticalSpacing, rect.y, 60, EditorGUIUtility.singleLineHeight);
                    if (GUI.Button(minus_rect, "-", EditorStyles.miniButton))
                    {
                        // Applying right away writes the shorter array back; the else branch keeps
                        // the removed index from being drawn in the same call.
                        hemsSP.DeleteArrayElementAtIndex(index);
                        so.ApplyModifiedProperties();
                    }
                    else
                    {
                        var objref = element.objectReferenceValue;
                        element.objectReferenceValue = EditorGUI.ObjectField(obj_rect, "", element.objectReferenceValue, typeof(TextAsset), false);
                        // Compares against the value before the field was drawn, so the extension
                        // check runs only on an actual change.
                        if (element.objectReferenceValue != objref)
                        {
                            so.ApplyModifiedProperties();
                            var ext = Path.GetExtension(AssetDatabase.GetAssetPath(element.objectReferenceValue));
                            if (ext != ".hem")
                            {
                                _animWarning = TranslationDatabase.GetTranslation("HEMAnimationConverter_PleaseUseHEM");
                            }
                        }
                        if (VKCEditorUIHelper.ChangelessButton(select_rect))
                        {
                            // Opens a FilteredObjectSelector limited to names ending in ".hem".
                            // Its callback runs later, after the user picks, so it writes through
                            // the captured element and then applies so itself.
                            var window = (FilteredObjectSelector)EditorWindow.GetWindow(typeof(FilteredObjectSelector), true, TranslationDatabase.GetTranslation("General_Select"));
                            window.Set(new FileNameFilter(s => s.EndsWith(".hem")), (asset) =>
                            {
                                if (asset != null)
                                {
                                    _animWarning = string.Empty;
                                }
                                element.objectReferenceValue = asset as TextAsset;
                                so.ApplyModifiedProperties();
                            });
                        }
                        if (changeCheckScope.changed)
                        {
                            so.ApplyModifiedProperties();
                        }
                    }
                },
                onAddCallback = own =>
                {
                    // Growing arraySize copies the last element into the new slot, so the new
                    // element is set to null explicitly to get an empty row.
                    hemsSP.arraySize++;
                    own.index = hemsSP.arraySize - 1;
                    var element = hemsSP.GetArrayElementAtIndex(own.index);
                    element.objectReferenceValue = null;
                    so.ApplyModifiedProperties();
                },
                onRemoveCallback = own =>
                {
                    hemsSP.DeleteArrayElementAtIndex(own.index);
                    so.ApplyModifiedProperties();
                }
            };
        }

        /// <summary>
        /// The output section is drawn in both modes; the character (root bone and hierarchy) and
        /// animation settings sections appear only for Anim2HEM.
        /// </summary>
        private void ShowOptionGUI()
        {
            using (var scroolScope = new EditorGUILayout.ScrollViewScope(_optionScrollPos))
            {
                _optionScrollPos = scroolScope.scrollPosition;

                using (new EditorGUILayout.VerticalScope(EditorStyles.helpBox))
                {
                    _openOutputOption = EditorGUILayout.Foldout(_openOutputOption, _outputLabel, _foldoutCustomStyle);
                    if (_openOutputOption)
                    {
                        using (new EditorGUI.IndentLevelScope())
                        {
                            using (new EditorGUILayout.HorizontalScope(GUILayout.ExpandWidth(true)))
                            {
                                FolderPath = EditorGUILayout.TextField(new GUIContent(_saveFolderLabel, null, "Save Folder"), FolderPath);
                                if (GUILayout.Button("...", GUILayout.Width(32)))
                                {
                                    // SaveFolderPanel returns an absolute path. Stripping
                                    // Application.dataPath and adding "Assets" makes it
                                    // project-relative: "/proj/Assets/Export" with dataPath
                                    // "/proj/Assets" becomes "Assets/Export". A cancelled panel
                                    // returns an empty string, which yields "Assets".
                                    FolderPath = EditorUtility.SaveFolderPanel(_saveFolderTitle, FolderPath, "");
                                    FolderPath = "Assets" + FolderPath.Replace(Application.dataPath, "");
                                }
                                Repaint();
                            }
                            _prefix = EditorGUILayout.TextField(_prefixLabel, _prefix);
                            _suffix = EditorGUILayout.TextField(_suffixLabel, _suffix);
                            var path = "";
                            // The preview is built from the first clip's name, or from an empty
                            // name when no clips are listed.
                            if (_animationsInfo != null && _animationsInfo.Count > 0)
                            {
                                path = _animationsInfo[0].Clip.name;
                            }
                            path = AssetUtility.AddPrefixSuffix(path, _prefix, _suffix);
                            EditorGUILayout.LabelField(_previewLabel, path + ".hem");
                            //アニメーションクリップファイル出力有効化
                            ExportAnimClip = EditorGUILayout.Toggle(new GUIContent(_exportAnimClipLabel, _exportAnimClipTooltip), ExportAnimClip);
                        }
                    }
                }

                // Returning inside the using block still disposes the scroll scope, so the scroll
                // view is closed properly.
                if (_convertType == ConvertType.HEM2Anim)
                {
                    GUILayout.FlexibleSpace();
                    return;//hem2animは下に情報が必要ないためここで区切る
                }

                //備考欄
                using (new EditorGUILayout.VerticalScope(EditorStyles.helpBox))
                {
                    _openCharacterOption = EditorGUILayout.Foldout(_openCharacterOption, _characterLabel, _foldoutCustomStyle);
                    if (_openCharacterOption)
                    {
                        using (new EditorGUI.IndentLevelScope())
                        {
                            using (new EditorGUILayout.HorizontalScope(GUILayout.ExpandWidth(true)))
                            { 
                                EditorGUILayout.LabelField(_rootMotionNodeLabel);
                                // The old index is kept so UpdateHierarhyToggle can uncheck the
                                // previous bone and check the new one in the hierarchy view.
                                int beforeIdx = RootBoneIdx;
                                RootBoneIdx = EditorGUILayout.Popup(RootBoneIdx, _skeletons);
                                if (beforeIdx != RootBoneIdx)
                                {
                                    UpdateHierarhyToggle(beforeIdx);
                                }
                            }
                            _openHierarchyView = EditorGUILayout.Foldout(_openHierarchyView, _hierarchyContent, _foldoutCustomStyle);
                            if (_openHierarchyView)
                            {
                                using (new EditorGUILayout.HorizontalScope(GUILayout.ExpandWidth(true)))
                                {
                                    GUILayout.Space(EditorGUI.indentLevel * 15);
                                    using (var scrollScope = new EditorGUILayout.ScrollViewScope(_hierarchyScrollViewPos, EditorStyles.helpBox, GUILayout.MinHeight(200f)))
                                    {
                                        _hierarchyScrollViewPos = scrollScope.scrollPosition;
                                        DrawHierarchy();
                                    }
                                }
                            }
                        }
                    }
                }
                using (new EditorGUILayout.VerticalScope(EditorStyles.helpBox))
                {
                    _openAnimationOption = EditorGUILayout.Foldout(_openAnimationOption, _animationLabel, _foldoutCustomStyle);
                    if (_openAnimationOption)
                    {
                        using (var scrollScope = new EditorGUILayout.ScrollViewScope(_animationViewPos))
                        {
                            _animationViewPos = scrollScope.scrollPosition;

                            using (new EditorGUI.IndentLevelScope())
                            {
                                // Returning from inside the nested using blocks disposes each
                                // scope in turn, so the layout groups stay balanced even though
                                // FlexibleSpace is skipped.
                                if (_animationsInfo == null)
                                {
                                    return;
                                }
                                for (int i = 0; i < _animationsInfo.Count; i++)
                                {
                                    // The foldout label comes from the SerializedObject's target,
                                    // which the row callback keeps in step with Clip.
                                    _animationsInfo[i].Fold = EditorGUILayout.Foldout(_animationsInfo[i].Fold, _animationsInfo[i].So.targetObject.name, _foldoutCustomStyle);
                                    if (_animationsInfo[i].Fold)
                                    {
                                        using (new EditorGUILayout.HorizontalScope(GUILayout.ExpandWidth(true)))
                                        {
                                            GUILayout.Space(EditorGUI.indentLevel * 15);
                                            using (var scrollScope1 = new EditorGUILayout.ScrollViewScope(_animationsInfo[i].ScrollPosition, EditorStyles.helpBox, GUILayout.MinHeight(150f), GUILayout.MaxHeight(305f)))
                                            {
                                                // DrawSerializedObjectField applies modified
                                                // properties, so edits here are written straight
                                                // into the clip asset's settings.
                                                DrawSerializedObjectField(_animationsInfo[i].So, _showProperties, _hideProperties);
                                                _animationsInfo[i].ScrollPosition = scrollScope1.scrollPosition;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                GUILayout.FlexibleSpace();
            }
        }

        /// <summary>
        /// Draws the clip list, an arrow and the HumanoidObj model area, then refreshes the cached
        /// Animator. Below them the convert button starts Convert as a coroutine once the checks
        /// pass.
        /// </summary>
        internal void ShowAnimObjectGUI()
        {
            using (new EditorGUILayout.HorizontalScope())
            {
                GUILayout.FlexibleSpace();
                using (new EditorGUILayout.VerticalScope(GUILayout.MinWidth(224f), GUILayout.MaxWidth(Screen.width), GUILayout.ExpandHeight(true)))
                {
                    DrawListField(_animationsInfo);
                }
                //流し込み中の矢印
                using (new EditorGUILayout.VerticalScope(GUILayout.Width(128f), GUILayout.ExpandHeight(true)))
                {
                    GUILayout.FlexibleSpace();
                    EditorGUILayout.LabelField(new GUIContent(_mergeIcon), GUILayout.Width(ICON_SIZE), GUILayout.Height(ICON_SIZE));
                }
                //２項目目
                DrawHumanoidModelArea(ref HumanoidObj);

                GUILayout.FlexibleSpace();
                UpdateRootBoneNodeList();
            }
            //no convert condition
            bool noConvert = HumanoidObj == null || _animationsInfo == null || _animationsInfo.Count == 0 || (!string.IsNullOrEmpty(_animWarning) || !string.IsNullOrEmpty(_animDroppedWarning)) || !string.IsNullOrEmpty(_modelWarning);
            GUI.enabled = !noConvert;

            if (GUILayout.Button(_convertButtonLabel))
            {
                // An empty folder stops here with a dialog; a clip list whose entries are all null
                // falls through without doing anything.
                if (FolderPath.Equals(""))
                {
                    EditorUtility.DisplayDialog(_windowTitle, _saveFolderWarning, "OK");
                }
                else if (_animationsInfo.Where((info) => info.Clip != null).Count() > 0)
                {
                    // The window is the owner of the coroutine, and _task keeps the handle so
                    // OnDestroy can stop it.
                    _task = EditorCoroutineUtility.StartCoroutine(Convert(), this);
                }
            }
            //no convert condition
            GUI.enabled = true;
        }

        /// <summary>
        /// Shared by both modes, with the slot passed by ref. A scene object dropped onto the area
        /// just drawn replaces the slot with CheckDroppedModel's result, which is null when the
        /// object fails validation. CheckTargetModel then re-validates HumanoidObj on every draw.
        /// </summary>
        private void DrawHumanoidModelArea(ref GameObject variable)
        {
            using (new EditorGUILayout.VerticalScope(GUILayout.MinWidth(224f), GUILayout.MaxWidth(Screen.width), GUILayout.ExpandHeight(true)))
            {
                string label = "Model";
                variable = DrawVerticalDropArea(variable, label, _modelAreaTitle + "\n" + _dragAndDropTitle);

                if (DragAndDropAreaUtility.GetSceneObject(ref DroppedObj, GUILayoutUtility.GetLastRect()))
                {
                    variable = CheckDroppedModel(DroppedObj);
                }
                CheckTargetModel();

                if (!string.IsNullOrEmpty(_modelWarning))
                {
                    EditorGUILayout.HelpBox(_modelWarning, MessageType.Warning);
                }
            }
        }

        /// <summary>
        /// With a value it shows a "-" button that clears it and an object field that accepts scene
        /// objects. When empty it shows a "+" button that loads PathManager's default FBX model,
        /// and a 128 x 128 drop box. The possibly changed value is returned, so callers must assign
        /// it.
        /// </summary>
        private T DrawVerticalDropArea<T>(T variable, string label, string a) where T : UnityEngine.Object
        {
            using (new EditorGUILayout.VerticalScope(EditorStyles.helpBox, GUILayout.MinWidth(128f), GUILayout.MaxWidth(Screen.width)))
            {
                bool isEmpty = variable == null;
                if (!isEmpty)
                {
                    EditorGUILayout.LabelField("Model");
                    using (new EditorGUILayout.HorizontalScope())
                    {
                        if (GUILayout.Button(new GUIContent("-"), GUILayout.Width(EditorGUIUtility.singleLineHeight)))
                        {
                            variable = null;
                            _modelWarning = string.Empty;
                        }
                        variable = (T)EditorGUILayout.ObjectField(variable, typeof(T), true);
                    }
                    GUILayout.FlexibleSpace();
                }
                else
                {
                    using (new EditorGUILayout.HorizontalScope())
                    {
                        GUILayout.FlexibleSpace();
                        if (GUILayout.Button(new GUIContent("+"), GUILayout.Width(EditorGUIUtility.singleLineHeight)))
                        {
                            // If the default model cannot be loaded, the slot stays empty; both
                            // branches clear the model warning.
                            var animObj = AssetDatabase.LoadAssetAtPath<T>(PathManager.GetDefaultFBXModel);
                            if (animObj != null)
                            {
                                variable = animObj;
                                _modelWarning = string.Empty;
                            }
                            else
                            {
                                variable = null;
                                _modelWarning = string.Empty;
                            }
                        }
                    }
                    //droparea
                    GUI.Box(GUILayoutUtility.GetRect(128.0f, 128.0f, _iconStyle), new GUIContent(_modelAreaTitle + "\n" + _dragAndDropTitle, _modelIcon), _iconStyle);
                }
            }
            return variable;
        }

        /// <summary>
        /// Accepts a dropped object only when it comes from an asset whose extension contains
        /// "fbx", carries an Animator, and has a ModelImporter set to Human; anything else sets a
        /// warning and returns null. For example, an instance of "Assets/Chars/Hero.fbx" imported
        /// as Humanoid is returned, while a prefab instance gets the variant warning and null.
        /// </summary>
        internal GameObject CheckDroppedModel(GameObject droppedObj)
        {
            if (droppedObj != null)
            {
                GameObject correspondModel = PrefabUtility.GetCorrespondingObjectFromOriginalSource(droppedObj);
                // Asset path of the prefab or model the dropped instance comes from; its extension
                // decides which warning applies.
                string path = PrefabUtility.GetPrefabAssetPathOfNearestInstanceRoot(correspondModel);
                _modelWarning = correspondModel == null ? _useFBXWarning : string.Empty;
                ShowFBXWarning = false;
                if (string.IsNullOrEmpty(_modelWarning))
                {
                    var extension = System.IO.Path.GetExtension(path).ToLowerInvariant();
                    if (extension.Contains("fbx"))
                    {
                        _modelWarning = string.Empty;
                    }
                    else if (extension.Contains("prefab"))
                    {
                        _modelWarning = _useVariantPrefabWarning;
                        return null;
                    }
                    else
                    {
                        _modelWarning = _useFBXWarning;
                        return null;
                    }
                }
                // TryGetComponent also stores the Animator in _anim, the field CheckTargetModel
                // later uses to find the Hips bone.
                if (!droppedObj.TryGetComponent<Animator>(out _anim))
                {
                    _modelWarning = _useHumanoidWarning;
                }
                else if (AssetImporter.GetAtPath(path) is not ModelImporter modelImporter)
                {
                    _modelWarning = _useModelWarning;
                }
                else if (modelImporter.animationType == ModelImporterAnimationType.Human)
                {
                    _modelWarning = string.Empty;
                }
                else
                {
                    _modelWarning = _useHumanoidWarning;
                }
                if (string.IsNullOrEmpty(_modelWarning))
                {
                    return droppedObj;
                }
            }
            else
            {
                _modelWarning = string.Empty;
            }
            // Null is also returned for a null drop; the caller assigns it, which empties the
            // slot.
            return null;
        }

        /// <summary>
        /// Validates HumanoidObj on every draw, in this order: FBX origin, Animator, Humanoid
        /// importer, then an identity local rotation on every ancestor of the Hips bone. Each step
        /// can overwrite the warning from the one before. When all pass it rebuilds the bone lists
        /// through UpdateHierarchyInfo.
        /// </summary>
        internal void CheckTargetModel()
        {
            if (HumanoidObj != null)
            {
                //まず与えられたオブジェクトがFBXから派生したものかどうかをチェック
                GameObject correspondModel = PrefabUtility.GetCorrespondingObjectFromOriginalSource(HumanoidObj);

                string path = string.Empty;
                _modelWarning = correspondModel == null ? _useFBXWarning : string.Empty;
                ShowFBXWarning = false;
                if (string.IsNullOrEmpty(_modelWarning))
                {
                    path = PrefabUtility.GetPrefabAssetPathOfNearestInstanceRoot(correspondModel);
                    //fbxから派生したものであれば .fbxファイルのパスを取得できるので
                    //パスの先に作成される .metaファイル内のModelタブのAnimation Type
                    var extension = System.IO.Path.GetExtension(path).ToLowerInvariant();
                    // The extension is lower-cased and tested with Contains rather than equality,
                    // so ".fbx" and ".FBX" are handled alike. Any extension that contains "fbx" passes.
                    _modelWarning = extension.Contains("fbx") ? string.Empty : _useFBXWarning;
                }
                else
                {
                    _modelWarning = string.Empty;
                }
                //Animator(humanoidであるか)チェック
                if (!HumanoidObj.TryGetComponent<Animator>(out _anim))
                {
                    _modelWarning = _useHumanoidWarning;
                }
                else if (AssetImporter.GetAtPath(path) is not ModelImporter modelImporter)
                {
                    _modelWarning = _useModelWarning;
                }
                else
                {
                    _modelWarning = modelImporter.animationType == ModelImporterAnimationType.Human ? string.Empty : _useHumanoidWarning;
                }
                //ルートノードの回転をチェックする
                if (string.IsNullOrEmpty(_modelWarning))
                {
                    // The walk starts at the Hips bone's parent and climbs to the scene root; the
                    // Hips bone's own rotation is not checked.
                    Transform parent = _anim.GetBoneTransform(HumanBodyBones.Hips).parent;
                    while (parent != null)
                    {
                        // Unity's Quaternion inequality compares by dot product with a small
                        // tolerance, so rotations that are identity up to float noise pass. An
                        // Armature node rotated by (270, 0, 0) stops the walk and appends its name
                        // and Euler angles to the warning.
                        if (parent.localRotation != Quaternion.Euler(0, 0, 0))
                        {
                            _modelWarning = _chekRootWarning + string.Format("\n{0} : rot {1}", parent.name, parent.localEulerAngles);
                            break;
                        }
                        else
                        {
                            parent = parent.parent;
                        }
                    }
                }
                //階層UI更新
                if (string.IsNullOrEmpty(_modelWarning))
                {
                    UpdateHierarchyInfo();
                }
            }
        }

        /// <summary>
        /// Reconciles _animationsInfo with TargetAnimations: missing clips are appended with their
        /// foldout closed, then entries whose clip is absent are dropped. Existing entries keep
        /// their order and settings. For example, entries [A, B] with targets [B, C] become [A, B,
        /// C], then [B, C].
        /// </summary>
        internal void UpdateAnimationsClipInfo()
        {
            if (_animationsInfo == null)
            {
                _animationsInfo = new List<ClipInfo>();
            }
            if (TargetAnimations != null)
            {
                for (int i = 0; i < TargetAnimations.Count; i++)
                {
                    // Count() runs the query within the same loop iteration, so the captured index
                    // i is still the current one when it is read.
                    var arrInfos = _animationsInfo.Where((info) => (AnimationClip)info.So.targetObject == TargetAnimations[i]);
                    if (arrInfos == null || arrInfos.Count() == 0)
                    {
                        _animationsInfo.Add(new ClipInfo(TargetAnimations[i], false));
                    }
                }
            }
            // Entries whose clip is no longer in TargetAnimations are dropped. This step
            // runs only when TargetAnimations is set.
            if (TargetAnimations != null)
            {
                _animationsInfo = _animationsInfo.Where((info) => TargetAnimations.Contains((AnimationClip)info.So.targetObject)).ToList();
            }
        }

        /// <summary>
        /// Reloads every label and warning from TranslationDatabase and records the language; it
        /// runs from Init and whenever OnGUI sees the language change.
        /// </summary>
        private void UpdateLanguage()
        {
            _curLang = TranslationDatabase.GetLanguage();

            _tabTitles = new string[] { TranslationDatabase.GetTranslation("HEMAnimationConverter_TabObject"), TranslationDatabase.GetTranslation("HEMAnimationConverter_TabOptions") };
            _windowTitle = TranslationDatabase.GetTranslation("HEMAnimationConverter_WindowTitle");
            _selectAnimationWarning = TranslationDatabase.GetTranslation("HEMAnimationConverter_SelectAnimationWarning");
            _selectModelWarning = TranslationDatabase.GetTranslation("HEMAnimationConverter_SelectModelWarning");
            _saveFolderWarning = TranslationDatabase.GetTranslation("HEMAnimationConverter_SaveFolderWarning");
            _useModelWarning = TranslationDatabase.GetTranslation("HEMAnimationConverter_PleaseUseModel");
            _useFBXWarning = TranslationDatabase.GetTranslation("HEMAnimationConverter_PleaseUseFBX");
            _useVariantPrefabWarning = TranslationDatabase.GetTranslation("HEMAnimationConverter_PleaseUseVariant");
            _useHumanoidWarning = TranslationDatabase.GetTranslation("HEMAnimationConverter_PleaseUseHumanoid");
            _useHumanoidAnimWarning = TranslationDatabase.GetTranslation("HEMAnimationConverter_PleaseUseHumanoidAnim");
            _dragAndDropTitle = TranslationDatabase.GetTranslation("HEMAnimationConverter_DandD");
            _chekRootWarning = TranslationDatabase.GetTranslation("HEMAnimationConverter_PleaseCheckRootRatation");
            _convertButtonLabel = TranslationDatabase.GetTranslation("HEMAnimationConverter_ConvertAnimation");
            _exportAnimClipLabel = TranslationDatabase.GetTranslation("HEMAnimationConverter_ExportAnimationClip");
            _exportAnimClipTooltip = TranslationDatabase.GetTranslation("HEMAnimationConverter_ExportAnimationClipTooltip");

            //options foldout
            _outputLabel = TranslationDatabase.GetTranslation("HEMAnimationConverter_OutputFoldLabel");
            _animationLabel = TranslationDatabase.GetTranslation("HEMAnimationConverter_AnimationFoldLabel");
            _characterLabel = TranslationDatabase.GetTranslation("HEMAnimationConverter_CharacterFoldLabel");

            //output options
            _saveFolderLabel = TranslationDatabase.GetTranslation("HEMAnimationConverter_SaveFolder");
            _saveFolderTitle = TranslationDatabase.GetTranslation("HEMAnimationConverter_SelectSaveFolder");
            _rootMotionNodeLabel = TranslationDatabase.GetTranslation("HEMAnimationConverter_RootMotionNode");
            _hierarchyContent = TranslationDatabase.GetTranslation("HEMAnimationConverter_HierarchyView");

            //other
            _modelAreaTitle = TranslationDatabase.GetTranslation("HEMAnimationConverter_TargetModel") + "(.fbx)";
            _animAreaTitle = TranslationDatabase.GetTranslation("HEMAnimationConverter_TargetAnimations") + "(.anim)";
            _hemAreaTitle = TranslationDatabase.GetTranslation("HEMAnimationConverter_TargetAnimations") + "(.hem)";

            _prefixLabel = TranslationDatabase.GetTranslation("HEMAnimationConverter_PrefixLabel");
            _suffixLabel = TranslationDatabase.GetTranslation("HEMAnimationConverter_SuffixLabel");
            _previewLabel = TranslationDatabase.GetTranslation("HEMAnimationConverter_PreviewLabel");
        }

        /// <summary>
        /// Editor coroutines run a yielded IEnumerator to completion, so after the first yield
        /// task.Current holds the converter's last yielded value. That value is read as the clip
        /// list, nulls are removed, and the copy is yielded as this routine's own last value;
        /// Convert reads it the same way.
        /// </summary>
        internal IEnumerator ConvertAnimation()
        {
            _converter = InitHEMAnimationConverter();
            var task = _converter.ConvertAnimation();
            yield return task;
            yield return (task.Current as List<AnimationClip>).Where((AnimationClip clip) => clip != null).ToList();
        }

        /// <summary>
        /// Copies the window's state into a new converter. TargetAnimations[i] and EnableIKs[i]
        /// describe the same row, with EnableIKs[i] = {HandIK, FootIK}. The root bone is looked up
        /// from the selected _skeletons path under HumanoidObj; NONE gives null.
        /// </summary>
        internal HEMAnimationConverter InitHEMAnimationConverter()
        {
            return new HEMAnimationConverter()
            {
                Window = this,
                HumanoidObj = HumanoidObj,
                TargetAnimations = _animationsInfo.Select((info) => info.Clip).ToArray(),
                Root = _skeletons[RootBoneIdx] == NONE ? null : FindBone(_skeletons[RootBoneIdx], HumanoidObj.transform),
                AssetPath = FolderPath,
                EnableIKs = _animationsInfo.Select((info) => new bool[] { info.HandIK, info.FootIK }).ToList()
            };
        }

        /// <summary>
        /// Runs the conversion, saves the clips when ExportAnimClip is set, then writes .hem files
        /// through ExportHEM. An empty result is turned into an exception, so it takes the failure
        /// path: an error dialog, a failed completion message, and a rethrow. The finally block
        /// always shows the completion dialog and clears the progress bar.
        /// </summary>
        internal IEnumerator Convert()
        {
            var task = ConvertAnimation();
            yield return task;
            // The filtered list that ConvertAnimation yielded last.
            var animClips = task.Current as List<AnimationClip>;
            var completeMessage = TranslationDatabase.GetTranslation("HEMAnimationConverter_ConvertSuccess");
            try
            {
                if (animClips.Count == 0)
                {
                    // A bare exception used only to route an empty result into the catch block's
                    // error dialog.
                    throw new Exception();
                }
                if (ExportAnimClip)
                {
                    foreach (AnimationClip animClip in animClips)
                    {
                        AssetUtility.SaveAsset(animClip, FolderPath, AssetUtility.AddPrefixSuffix(animClip.name, _prefix, _suffix));
                    }
                }
                ExportHEM(animClips);
            }
            catch (Exception ex)
            {
                EditorUtility.DisplayDialog(TranslationDatabase.GetTranslation("Dialog_HEMAnimationConverter_Error"), TranslationDatabase.GetTranslation("Dialog_HEMAnimationConverter_ErrorSupport"), "OK");
                EditorUtility.ClearProgressBar();
                System.Console.WriteLine(ex);
                completeMessage = TranslationDatabase.GetTranslation("HEMAnimationConverter_ConvertFailed");
                // Rethrowing keeps the original stack. The finally block runs before the exception
                // leaves the coroutine, so the user sees the error dialog and then the completion
                // dialog with the failed message.
                throw;
            }
            finally
            {
                EditorUtility.DisplayDialog(TranslationDatabase.GetTranslation("Dialog_HEMAnimationConverter_ConvertingComplete"), completeMessage, "OK");
                EditorUtility.ClearProgressBar();
            }
        }

        /// <summary>
        /// Collects AnimationClips passed in directly, then adds the clips that each passed
        /// GameObject's Animator is currently playing on layer 0. Objects without an Animator add
        /// nothing.
        /// </summary>
        private List<AnimationClip> GetClips(List<UnityEngine.Object> data)
        {
            List<AnimationClip> ret = data.OfType<AnimationClip>().ToList();

            foreach (UnityEngine.Object clip in data)
            {
                GameObject go = clip as GameObject;
                // Unity's bool conversion on Object is false for both null and destroyed objects,
                // so non-GameObjects and destroyed ones are both skipped here.
                if (!go) { continue; }

                if (go.TryGetComponent<Animator>(out var animator))
                {
                    AnimatorClipInfo[] clips = animator.GetCurrentAnimatorClipInfo(0);
                    if (clips == null || clips.Length == 0) { continue; }

                    foreach (AnimatorClipInfo currentClip in clips)
                    {
                        ret.Add(currentClip.clip);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Picks the model for the current mode and collects its bones with GetHierarchy (the root
        /// plus every descendant that has children), setting each toggle to false. Paths are taken
        /// relative to HumanoidObj. For Hero &gt; Armature &gt; Hips, _skeletons is [NONE, path of
        /// Hero, "Armature", "Armature/Hips"].
        /// </summary>
        private void UpdateHierarchyInfo()
        {
            GameObject target = _convertType == ConvertType.Anim2HEM ? HumanoidObj : LegacyObj;
            if (target == null) { return; }

            _boneHierarchyDic = new Dictionary<Transform, bool>();
            _boneHierarchy = GetHierarchy(target.transform);
            foreach (Transform obj in _boneHierarchy)
            {
                _boneHierarchyDic.Add(obj, false);
            }
            // Putting NONE first shifts every bone by one: _boneHierarchy[k] appears at
            // _skeletons[k + 1].
            _skeletons = new List<string> { NONE }.Concat(GetHerarchyPath(_boneHierarchy.ToArray())).ToArray();
        }

        /// <summary>
        /// For example, moving the popup from index 3 to index 5 sets key [2] to false and key [4]
        /// to true.
        /// </summary>
        private void UpdateHierarhyToggle(int oldIdx)
        {
            // The popup index is offset by one for NONE, so both the old and the new index
            // subtract 1. Both indexes depend on
            // Dictionary keys keeping the order in which they were inserted.
            if (oldIdx != 0)
            {
                Transform targetOldIdxBone = _boneHierarchyDic.Keys.ToArray()[oldIdx - 1];
                _boneHierarchyDic[targetOldIdxBone] = false;
            }
            if (RootBoneIdx != 0)
            {
                Transform targetNewIdxBone = _boneHierarchyDic.Keys.ToArray()[RootBoneIdx - 1];
                _boneHierarchyDic[targetNewIdxBone] = true;
            }
        }

        /// <summary>
        /// Builds the shared ReorderableList if needed, then draws one of three states inside a
        /// scroll view: no list (a "+" that creates it), an empty list (a "+" that adds
        /// PathManager's default clip), or the reorderable list itself. Clips dropped onto the
        /// scroll view are filtered to humanoid ones and appended. Then all entries are re-checked
        /// and any warnings drawn.
        /// </summary>
        private void DrawListField(List<ClipInfo> list)
        {
            GUIStyle centeredStyle = GUI.skin.GetStyle("Label");
            centeredStyle.alignment = TextAnchor.MiddleCenter;

            InitAnimClips(list, centeredStyle);

            using (var scrollScope = new EditorGUILayout.ScrollViewScope(_hierarchyScrollViewPos, EditorStyles.helpBox, GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true)))
            {
                _hierarchyScrollViewPos = scrollScope.scrollPosition;
                using (new EditorGUILayout.VerticalScope())
                {
                    if (_animationsInfo == null)
                    {
                        using (new EditorGUILayout.HorizontalScope())
                        {
                            GUILayout.FlexibleSpace();
                            if (GUILayout.Button(new GUIContent("+"), GUILayout.Width(EditorGUIUtility.singleLineHeight)))
                            {
                                _animationsInfo = new List<ClipInfo>();
                            }
                        }
                        //droparea
                        GUI.Box(GUILayoutUtility.GetRect(128.0f, 128.0f, _iconStyle), new GUIContent(_animAreaTitle + "\nDrag & Drop here", _animIcon), _iconStyle);
                    }
                    else if (_animationsInfo.Count == 0)
                    {
                        using (new EditorGUILayout.HorizontalScope())
                        {
                            GUILayout.FlexibleSpace();
                            if (GUILayout.Button(new GUIContent("+"), GUILayout.Width(EditorGUIUtility.singleLineHeight)))
                            {
                                var animObj = AssetDatabase.LoadAssetAtPath<AnimationClip>(PathManager.GetDefaultAnimClip);
                                _animationsInfo.Add(new ClipInfo(animObj, false));
                            }
                        }
                        //droparea
                        GUI.Box(GUILayoutUtility.GetRect(128.0f, 128.0f, _iconStyle), new GUIContent(_animAreaTitle + "\n" + _dragAndDropTitle, _animIcon), _iconStyle);
                    }
                    else
                    {
                        // Drawn only when entries exist; the empty states above show the drop box
                        // instead.
                        _reorderableList.DoLayoutList();
                    }
                }
            }

            // The last rect is the scroll view just closed, so drops anywhere over the list area
            // count. Accepted clips go into the list the ReorderableList was built over, with
            // their foldouts open.
            if (DragAndDropAreaUtility.GetObjects(GUILayoutUtility.GetLastRect(), out List<AnimationClip> dropItems))
            {
                dropItems = CheckDroppedAnimations(dropItems);
                dropItems.ForEach(clip =>
                {
                    _reorderableList.list.Add(new ClipInfo(clip, true));
                });
            }
            // Runs every draw, so a non-humanoid clip picked through a row's object field is
            // flagged as well as dropped ones.
            CheckTargetAnimations();

            if (!string.IsNullOrEmpty(_animWarning))
            {
                EditorGUILayout.HelpBox(_animWarning, MessageType.Warning);
            }

            if (!string.IsNullOrEmpty(_animDroppedWarning))
            {
                EditorGUILayout.HelpBox(_animDroppedWarning, MessageType.Warning);
                // This runs on every repaint while the warning shows, so several DelayedAction
                // routines can be waiting at once; the first to finish clears the warning.
                EditorCoroutineUtility.StartCoroutineOwnerless(DelayedAction());
            }
        }

        /// <summary>
        /// HEM counterpart of DrawListField. Dropped TextAssets are not filtered by extension; each
        /// becomes an HEMClipInfo, and SetAnimationWarning then flags any whose CanConvert is
        /// false.
        /// </summary>
        private void DrawHemListField(List<HEMClipInfo> list)
        {
            GUIStyle centeredStyle = GUI.skin.GetStyle("Label");
            centeredStyle.alignment = TextAnchor.MiddleCenter;

            InitHEMClips(list, centeredStyle);

            using (var scrollScope = new EditorGUILayout.ScrollViewScope(_hierarchyScrollViewPos, EditorStyles.helpBox, GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true)))
            {
                _hierarchyScrollViewPos = scrollScope.scrollPosition;
                using (new EditorGUILayout.VerticalScope())
                {
                    if (_hemsInfo == null)
                    {
                        using (new EditorGUILayout.HorizontalScope())
                        {
                            GUILayout.FlexibleSpace();
                            if (GUILayout.Button(new GUIContent("+"), GUILayout.Width(EditorGUIUtility.singleLineHeight)))
                            {
                                _hemsInfo = new List<HEMClipInfo>();
                            }
                        }
                        //droparea
                        GUI.Box(GUILayoutUtility.GetRect(128.0f, 128.0f, _iconStyle), new GUIContent(_hemAreaTitle + "\nDrag & Drop here", _animIcon), _iconStyle);
                    }
                    else if (_hemsInfo.Count == 0)
                    {
                        using (new EditorGUILayout.HorizontalScope())
                        {
                            GUILayout.FlexibleSpace();
                            if (GUILayout.Button(new GUIContent("+"), GUILayout.Width(EditorGUIUtility.singleLineHeight)))
                            {
                                _hemsInfo.Add(new HEMClipInfo(null, false));
                            }
                        }
                        //droparea
                        GUI.Box(GUILayoutUtility.GetRect(128.0f, 128.0f, _iconStyle), new GUIContent(_hemAreaTitle + "\n" + _dragAndDropTitle, _animIcon), _iconStyle);
                    }
                    else
                    {
                        _reorderableList.DoLayoutList();
                    }
                }
            }

            // Dropped items here are TextAssets wrapped as HEMClipInfo, added to the list built for
            // HEMClipInfo entries.
            if (DragAndDropAreaUtility.GetObjects(GUILayoutUtility.GetLastRect(), out List<TextAsset> dropItems))
            {
                dropItems.ForEach(clip =>
                {
                    _reorderableList.list.Add(new HEMClipInfo(clip, true));
                });
            }
            SetAnimationWarning();

            if (!string.IsNullOrEmpty(_animWarning))
            {
                EditorGUILayout.HelpBox(_animWarning, MessageType.Warning);
            }

            if (!string.IsNullOrEmpty(_animDroppedWarning))
            {
                EditorGUILayout.HelpBox(_animDroppedWarning, MessageType.Warning);
                EditorCoroutineUtility.StartCoroutineOwnerless(DelayedAction());
            }
        }

        /// <summary>
        /// Recomputes _animWarning from the list on every draw: empty when there is no list or no
        /// rows, otherwise the HEM warning as soon as one row has CanConvert false. Entries that
        /// are not HEMClipInfo are ignored.
        /// </summary>
        private void SetAnimationWarning()
        {
            if (_reorderableList == null)
            {
                _animWarning = string.Empty;
                return;
            }
            if (_reorderableList.count == 0)
            {
                _animWarning = string.Empty;
                return;
            }
            bool isValid = true;
            for (int i = 0; i < _reorderableList.count; i++)
            {
                var info = _reorderableList.list[i] as HEMClipInfo;
                if (info != null)
                {
                    if (!info.CanConvert)
                    {
                        isValid = false;
                        break;
                    }
                }
            }
            _animWarning = isValid ? string.Empty : TranslationDatabase.GetTranslation("HEMAnimationConverter_PleaseUseHEM");
        }

        /// <summary>
        /// Builds the ReorderableList over ClipInfo rows when none exists. The header splits the
        /// width into a title column and two IK columns: for a 400 px header, "Animations" gets 300
        /// px and each IK label 50 px. Rows show a remove button, the clip field and two IK
        /// toggles.
        /// </summary>
        private void InitAnimClips(List<ClipInfo> list, GUIStyle centeredStyle)
        {
            if (_reorderableList == null)
            {
                _reorderableList = new(list, typeof(ClipInfo), true, true, true, true)
                {
                    drawHeaderCallback = rect =>
                    {
                        Rect minus_rect = new Rect(rect.x, rect.y, rect.width - IK_AREA_WIDTH * 2, rect.height);
                        Rect label_rect = new Rect(minus_rect.xMax, rect.y, IK_AREA_WIDTH, rect.height);
                        Rect label2_rect = new Rect(label_rect.xMax, rect.y, IK_AREA_WIDTH, rect.height);

                        GUILayout.Space(23);
                        EditorGUI.LabelField(minus_rect, "Animations", centeredStyle);
                        EditorGUI.LabelField(label_rect, "Hand IK", centeredStyle);
                        EditorGUI.LabelField(label2_rect, "Foot IK", centeredStyle);
                    },
                    drawElementCallback = (rect, index, selected, focused) =>
                    {
                        float minus_width = 20;
                        float obj_width = rect.width - minus_width;
                        Rect minus_rect = new Rect(rect.x, rect.y, minus_width, rect.height);
                        Rect obj_rect = new Rect(minus_rect.xMax, rect.y, obj_width - IK_AREA_WIDTH * 2, rect.height);
                        Rect label_rect = new Rect(obj_rect.xMax + minus_width, rect.y, IK_AREA_WIDTH, rect.height);
                        Rect label2_rect = new Rect(label_rect.xMax, rect.y, IK_AREA_WIDTH, rect.height);

                        EditorGUILayout.BeginHorizontal();
                        // Non-humanoid clips get a red "×" remove button, matching the humanoid
                        // check in CheckTargetAnimations; both buttons remove the row.
                        if (list[index].Clip.isHumanMotion)
                        {
                            if (GUI.Button(minus_rect, new GUIContent("-")))
                            {
                                // Returning right after RemoveAt keeps the rest of the callback
                                // from reading the index just removed.
                                list.RemoveAt(index);
                                return;
                            }
                        }
                        else
                        {
                            if (GUI.Button(minus_rect, new GUIContent("×"), _changeClipWarningStyle))
                            {
                                list.RemoveAt(index);
                                return;
                            }
                        }

                        var objref = list[index].Clip;
                        list[index].Clip = EditorGUI.ObjectField(obj_rect, list[index].Clip, typeof(AnimationClip), false) as AnimationClip;
                        if (list[index].Clip != objref)
                        {
                            // Clearing the field puts a new empty AnimationClip in its place, so
                            // the row's isHumanMotion and So reads stay valid. So is rebuilt to
                            // target whichever clip the row now holds.
                            list[index].Clip = list[index].Clip == null ? new AnimationClip() : list[index].Clip;
                            list[index].So = new SerializedObject(list[index].Clip);
                        }

                        list[index].HandIK = EditorGUI.Toggle(label_rect, list[index].HandIK);
                        list[index].FootIK = EditorGUI.Toggle(label2_rect, list[index].FootIK);
                        EditorGUILayout.EndHorizontal();
                    },
                    onAddCallback = own =>
                    {
                        // New rows hold an empty AnimationClip rather than null, and open with
                        // their foldout expanded.
                        own.list.Add(new ClipInfo(new AnimationClip(), true));
                    },
                    onRemoveCallback = own =>
                    {
                        own.list.RemoveAt(own.index);
                    }
                };
            }
        }
        /// <summary>
        /// Builds the ReorderableList over HEMClipInfo rows when none exists. Each row has a remove
        /// button (a red "×" when CanConvert is false), a TextAsset field, and a select button that
        /// opens a ".hem"-filtered picker. Any change replaces the entry so its flag is recomputed.
        /// </summary>
        private void InitHEMClips(List<HEMClipInfo> list, GUIStyle centeredStyle)
        {
            if (_reorderableList == null)
            {
                _reorderableList = new(list, typeof(HEMClipInfo), true, true, true, true)
                {
                    drawHeaderCallback = rect =>
                    {
                        Rect clip_rect = new Rect(rect.x, rect.y, rect.width, rect.height);

                        GUILayout.Space(23);
                        EditorGUI.LabelField(clip_rect, "Animations", centeredStyle);
                    },
                    drawElementCallback = (rect, index, selected, focused) =>
                    {
                        // Null entries are skipped and draw as blank rows.
                        if (list[index] == null)
                        {
                            return;
                        }
                        float minus_width = 20;
                        float select_width = 60;
                        float obj_width = rect.width - minus_width - select_width;
                        Rect minus_rect = new Rect(rect.x, rect.y, minus_width, EditorGUIUtility.singleLineHeight);
                        Rect obj_rect = new Rect(minus_rect.xMax + EditorGUIUtility.standardVerticalSpacing, rect.y, obj_width, EditorGUIUtility.singleLineHeight);
                        Rect select_rect = new Rect(obj_rect.xMax + EditorGUIUtility.standardVerticalSpacing, rect.y, select_width, EditorGUIUtility.singleLineHeight);

                        EditorGUILayout.BeginHorizontal();
                        if (list[index].CanConvert)
                        {
                            if (GUI.Button(minus_rect, new GUIContent("-")))
                            {
                                list.RemoveAt(index);
                                return;
                            }
                        }
                        else
                        {
                            if (GUI.Button(minus_rect, new GUIContent("×"), _changeClipWarningStyle))
                            {
                                list.RemoveAt(index);
                                return;
                            }
                        }

                        var objref = list[index].Clip;
                        list[index].Clip = EditorGUI.ObjectField(obj_rect, list[index].Clip, typeof(TextAsset), false) as TextAsset;
                        if (list[index].Clip != objref)
                        {
                            // A new entry is built so CanConvert matches the newly chosen asset.
                            list[index] = new HEMClipInfo(list[index].Clip, true);
                        }
                        EditorGUI.BeginChangeCheck();
                        if (VKCEditorUIHelper.ChangelessButton(select_rect))
                        {
                            var window = (FilteredObjectSelector)EditorWindow.GetWindow(typeof(FilteredObjectSelector), true, TranslationDatabase.GetTranslation("General_Select"));
                            window.Set(new FileNameFilter(s => s.EndsWith(".hem")), (asset) =>
                            {
                                if (asset != null)
                                {
                                    _animWarning = string.Empty;
                                }
                                // Runs later, when the picker returns, and writes into the list
                                // and index captured when the button was clicked.
                                list[index] = new HEMClipInfo(asset as TextAsset, true);
                            });
                        }
                        EditorGUILayout.EndHorizontal();
                    },
                    onAddCallback = own =>
                    {
                        own.list.Add(new HEMClipInfo(null, true));
                    },
                    onRemoveCallback = own =>
                    {
                        own.list.RemoveAt(own.index);
                    }
                };
            }
        }

        /// <summary>
        /// Waits 1.5 seconds of real time, then clears the dropped-clip warning.
        /// </summary>
        IEnumerator DelayedAction()
        {
            yield return new WaitForSecondsRealtime(1.5f);
            _animDroppedWarning = string.Empty;
            yield break;
        }

        /// <summary>
        /// Keeps only humanoid clips from a drop and sets or clears the dropped warning to match.
        /// For example, [A humanoid, B generic] returns [A] and sets the warning. A null input is
        /// returned unchanged.
        /// </summary>
        internal List<AnimationClip> CheckDroppedAnimations(List<AnimationClip> droppedAnimations)
        {
            if (droppedAnimations != null)
            {
                var confirmAnimList = new List<AnimationClip>();
                bool allOK = true;
                foreach (var anim in droppedAnimations)
                {
                    if (anim.isHumanMotion)
                    {
                        confirmAnimList.Add(anim);
                    }
                    else
                    {
                        allOK = false;
                    }
                }
                if (!allOK)
                {
                    //process when there are included vailed files.
                    _animDroppedWarning = _useHumanoidAnimWarning;
                }
                else
                {
                    _animDroppedWarning = "";
                }
                return confirmAnimList;
            }
            else
            {
                return droppedAnimations;
            }
        }

        /// <summary>
        /// Sets _animWarning whenever any listed clip is non-humanoid, and clears it when all are
        /// humanoid. A null or empty list leaves the warning as it was.
        /// </summary>
        private void CheckTargetAnimations()
        {
            if (_animationsInfo != null)
            {
                if (_animationsInfo.Count > 0)
                {
                    bool allOK = true;
                    foreach (var anim in _animationsInfo)
                    {
                        if (!anim.Clip.isHumanMotion)
                        {
                            allOK = false;
                            break;
                        }
                    }
                    if (!allOK)
                    {
                        //process when there are included vailed files.
                        _animWarning = _useHumanoidAnimWarning;
                    }
                    else
                    {
                        _animWarning = "";
                    }
                }
            }
        }

        /// <summary>
        /// Only refreshes the cached _anim from HumanoidObj's Animator; it leaves the cache
        /// untouched when there is no model or no Animator.
        /// </summary>
        private void UpdateRootBoneNodeList()
        {
            if (HumanoidObj == null)
            {
                return;
            }
            if (HumanoidObj.TryGetComponent<Animator>(out var anim))
            {
                if (_anim == anim)
                {
                    return;
                }
                else
                {
                    _anim = anim;
                }
            }
        }

        /// <summary>
        /// Walks the object's top-level visible properties. Those named in viewProperties are
        /// expanded, and each child not named in hideProperties gets its own field. The first
        /// NextVisible(true) steps onto the first property, and the loop's NextVisible(false) runs
        /// before any name check, so that first property is never drawn. Applying at the end writes
        /// the edits to the target.
        /// </summary>
        private void DrawSerializedObjectField(SerializedObject so, string[] viewProperties, string[] hideProperties)
        {
            var iterator = so.GetIterator();
            iterator.NextVisible(true);

            while (iterator.NextVisible(false))
            {
                if (viewProperties.Contains(iterator.name))
                {
                    // Enumerating a SerializedProperty visits its child properties, which is how
                    // the members of m_AnimationClipSettings are reached.
                    foreach (SerializedProperty p in iterator)
                    {
                        if (!hideProperties.Contains(p.name))
                        {
                            EditorGUILayout.PropertyField(p, true);
                        }
                    }
                }
            }
            so.ApplyModifiedProperties();
        }

        /// <summary>
        /// Builds a path with a leading slash, excluding the scene root. For Hero &gt; Armature
        /// &gt; Hips, GetBonePath(Hips) recurses with "/Hips", then "/Armature/Hips", and returns
        /// that once it reaches Hero, which has no parent.
        /// </summary>
        private string GetBonePath(Transform node, string path = "")
        {
            if (node == null) { return path; }
            if (node.parent != null)
            {
                path = GetBonePath(node.parent, "/" + node.name + path);
            }
            return path;
        }

        /// <summary>
        /// Transform.Find accepts slash-separated paths, so a path from GetHierarchyPath usually
        /// resolves on the first call. Otherwise the search goes depth-first through children in
        /// order and returns the first match, or null.
        /// </summary>
        private Transform FindBone(string name, Transform parent)
        {
            var bone = parent.Find(name);//find from direct child
            if (bone == null)
            {
                //find from all
                for (int i = 0; i < parent.childCount; i++)
                {
                    bone = FindBone(name, parent.GetChild(i));
                    if (bone != null)
                    {
                        break;
                    }
                }
            }
            return bone;
        }

        /// <summary>
        /// Draws the name, indented with one ideographic space per level, and recurses only into
        /// children that have children of their own. The toggles are always drawn unchecked and
        /// their results are discarded.
        /// </summary>
        private void DrawTrasformHierarchy(Transform obj, int index)
        {
            using (new EditorGUILayout.VerticalScope(GUILayout.ExpandWidth(true)))
            {
                using (new EditorGUILayout.HorizontalScope(GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true)))
                {
                    EditorGUILayout.ToggleLeft(new string('\u3000', index) + obj.name, false, GUILayout.ExpandWidth(true));
                    GUILayout.FlexibleSpace();
                }
                for (int i = 0; i < obj.childCount; i++)
                {
                    var child = obj.GetChild(i);
                    if (child.childCount > 0)
                    {
                        DrawTrasformHierarchy(child, index + 1);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the bone lists on first use, then draws one toggle per bone, skipping the root at
        /// index 0. The toggles act as a single choice tied to RootBoneIdx. Checking row i sets
        /// RootBoneIdx to i + 1, the matching _skeletons entry; a stale check on any other row is
        /// cleared on the next draw. Unchecking the current row leaves RootBoneIdx unchanged.
        /// </summary>
        private void DrawHierarchy()
        {
            if (_boneHierarchyDic == null)
            {
                UpdateHierarchyInfo();
            }

            if (_boneHierarchy == null)
            {
                return;
            }
            using (new EditorGUILayout.VerticalScope(GUILayout.ExpandWidth(true)))
            {
                //Write bone names and paths
                for (int i = 1; i < _boneHierarchy.Count; i++)
                {
                    using (new EditorGUILayout.HorizontalScope(GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true)))
                    {
                        var node = _boneHierarchy[i];
                        var path = GetHierarchyPath(node);
                        // The indent follows path depth: "Armature/Hips" splits into two parts,
                        // giving two ideographic spaces.
                        var splits = path.Split('/');
                        // Clearing before the toggle is drawn makes the row show unchecked as soon
                        // as another bone has become the root.
                        if (_boneHierarchyDic[node] && i + 1 != RootBoneIdx)
                        {
                            _boneHierarchyDic[node] = false;
                        }
                        _boneHierarchyDic[node] = EditorGUILayout.ToggleLeft(new string('\u3000', splits.Count()) + node.name, _boneHierarchyDic[node], GUILayout.ExpandWidth(true));
                        if (_boneHierarchyDic[node] && i + 1 != RootBoneIdx)
                        {
                            RootBoneIdx = i + 1;
                        }
                    }
                }
            }
        }

        private string[] GetHerarchyPath(Transform[] objs)
        {
            return objs.Select((obj) => GetHierarchyPath(obj)).ToArray();
        }

        /// <summary>
        /// Pre-order walk: the starting node is always added, and below it only nodes that have
        /// children. For Hero with Armature &gt; Hips &gt; Spine &gt; Head and a Mesh leaf, it
        /// returns [Hero, Armature, Hips, Spine].
        /// </summary>
        private List<Transform> GetHierarchy(Transform obj, List<Transform> result = null)
        {
            if (result == null)
            {
                result = new List<Transform>();
            }
            result.Add(obj);
            for (int i = 0; i < obj.childCount; i++)
            {
                var child = obj.GetChild(i);
                if (child.childCount > 0)
                {
                    result = GetHierarchy(child, result);
                }
            }
            return result;
        }

        /// <summary>
        /// Path is relative to HumanoidObj in both modes; it is empty when either the bone or
        /// HumanoidObj is null.
        /// </summary>
        public string GetHierarchyPath(Transform bone)
        {
            if (bone != null && HumanoidObj != null)
            {
                return AnimationUtility.CalculateTransformPath(bone, HumanoidObj.transform);
            }
            return "";
        }

        /// <summary>
        /// Makes a legacy copy of HumanoidObj through AssetUtility, copies the avatar onto it, and
        /// creates the output folder if it does not exist. For each clip it gives the copy a fresh
        /// Animation holding only that clip, names the copy after the target file, and calls
        /// HEMExporter.ExportPublic. Finally it destroys the copy and refreshes the AssetDatabase
        /// so the new files are imported.
        /// </summary>
        public void ExportHEM(List<AnimationClip> animClips)
        {
            var animationSource = AssetUtility.CreateLegacyPrefab(HumanoidObj, out ModelImporter modelImporter, false);
            AssetUtility.CopyAvatar(HumanoidObj, animationSource);

            if (!Directory.Exists(FolderPath))
            {
                Directory.CreateDirectory(FolderPath);
            }

            foreach (AnimationClip animClip in animClips)
            {
                // Removing the previous Animation component first means each export sees only the
                // current clip.
                DestroyImmediate(animationSource.GetComponent<Animation>());
                Animation animation = animationSource.AddComponent<Animation>();
                // When clips are also exported, the clips already carry prefix and suffix, so the
                // .hem keeps the raw clip name; otherwise the prefix and suffix go here.
                var filename = ExportAnimClip ? animClip.name : AssetUtility.AddPrefixSuffix(animClip.name, _prefix, _suffix);
                // The existence check looks for name + ".hem" inside FolderPath on disk, whatever
                // the path separator. When it matches,
                // AddIncrementNum picks a new name so the earlier .hem is kept.
                if (File.Exists(Path.Combine(FolderPath, filename + ".hem")))
                {
                    filename = AssetUtility.AddIncrementNum(FolderPath, filename, "hem");
                }
                // The copy's name becomes the clip's key in the Animation component, and it is the
                // object passed to the exporter, so it must be set before both calls below.
                animationSource.name = filename;
                animation.AddClip(animClip, animationSource.name);
                animation.clip = animClip;
                HEMExporter.ExportPublic(animationSource, FolderPath);
            }
            // The temporary copy is destroyed only after every clip has been exported.
            DestroyImmediate(animationSource);
            AssetDatabase.Refresh();
        }
    }
}
