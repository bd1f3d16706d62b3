/*
 * Custom inspector for the AvatarSetting component and the shared base class used by the
 * world-setting editors. The base OnInspectorGUI blocks all drawing until login succeeds, then
 * draws the logo, a title row with a help button and the subclass body. The avatar editor shows a
 * dummy-avatar list and an avatar-file list. Selecting a row with an assigned file builds motion,
 * emotion and object-on-avatar sub-lists from that file's own SerializedObject and draws them
 * inside the expanded row. Row heights are computed in separate callbacks that must match the
 * drawing code. A static hierarchy hook also changes how rows holding any of the listed setting
 * components react to a left click.
 */
using System;
using System.IO;
using System.Linq;
using ALVERIX.SolvaZo.Builder;
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using ObjectType = ALVERIX.SolvaZo.Builder.Model.ObjectType;
namespace ALVERIX.SolvaZo.UI
{
    [CustomEditor(typeof(AvatarSetting))]
    public class AvatarSettingEditor : AWorldSettingEditor
    {
        /// <summary>
        /// Width of the per-row Select button; the object field in each avatar-file row is narrowed
        /// by this width plus one spacing so the two fit side by side.
        /// </summary>
        private const float BUTTON_WIDTH = 120f;
        
        protected override string ComponentTitle => TranslationDatabase.GetTranslation("AvatarSetting_Title");
        protected override string HelpButtonURL_Path => "DalnevikCloudSettings/AvatarSettings";

        /// <summary>
        /// Toolbar page shown inside the expanded avatar-file row; AvatarFileEditor.DrawReorderList
        /// returns the new value, and the height callback reads it so the reserved space matches
        /// the page drawn.
        /// </summary>
        private int _toolbarSelectedIndex = 0;
        /// <summary>
        /// Sub-lists for the selected avatar file, rebuilt by the avatar-file list's
        /// onSelectCallback and bound to that file's SerializedObject, not to this editor's.
        /// </summary>
        private UnityEditorInternal.ReorderableList _motionList, _emotionList, _objectAvatarList;
        /// <summary>
        /// Index of the avatar-file row that expands to show the sub-lists; -1 means no row is
        /// expanded, so every row gets only its field height.
        /// </summary>
        private int _itemSelectedIndex = -1;
        /// <summary>
        /// The avatar file the sub-lists were last built from; the draw callback compares it with
        /// the selected row's current reference to detect a swapped file.
        /// </summary>
        private Object _listsSource;
        
        private ReorderableList _avatarFileList;
        private ReorderableList _dummyAvatarList;

        public override void Awake()
        {
            // Sets the flag read by the base OnInspectorGUI so the logo is drawn above this
            // inspector.
            DrawIcon = true;
        }
        
        public override void OnEnable()
        {
            base.OnEnable();
            // The lists are built once per editor instance and reused on later enables, so their
            // callbacks keep pointing at the same serializedObject.
            if (_dummyAvatarList == null) _dummyAvatarList = DummyAvatarEditorHelper.InitialDummyAvatarList(target as AvatarSetting);
            if (_avatarFileList == null) InitialReorderablelist(serializedObject);
        }

        protected override void DrawCustomInspector()
        {
            if (LoginManager.getLogin() == false)
            {
                HEOEditorCommon.NotLoginAlert();
                return;
            }
            
            // The change check spans every field below, so any edit in the block is applied once
            // at the end.
            using (var check = new EditorGUI.ChangeCheckScope())
            {
                serializedObject.Update();
                var iconProp = serializedObject.FindProperty("_AvatarIcon");
                var before = iconProp.boolValue;
                EditorGUILayout.PropertyField(iconProp,new GUIContent(TranslationDatabase.GetTranslation("HEOWorldSetting_BasicInfo_AvatarIconShow")));
                
                // The icon toggle is written back at once when it flips, rather than waiting for
                // the end of the scope.
                if (before != iconProp.boolValue)
                {
                    serializedObject.ApplyModifiedProperties();
                }
                
                var so = serializedObject;
                // If the list is missing it is only created on this pass and first drawn on the
                // next one.
                if(_dummyAvatarList == null)
                {
                    _dummyAvatarList = DummyAvatarEditorHelper.InitialDummyAvatarList(target as AvatarSetting);
                } else
                {
                    so.Update();
                    _dummyAvatarList.DoLayoutList();
                }
                
                // Same deferred pattern as the dummy list: build on this pass, draw from the next
                // pass on.
                if (_avatarFileList == null)
                {
                    InitialReorderablelist(serializedObject);
                } else
                {
                    _avatarFileList.DoLayoutList();
                }
                
                var text = TranslationDatabase.GetTranslation("HEOWorldSetting_Create_AvatarFile");
                if (GUILayout.Button(text))
                {
                    // SaveFilePanel returns an absolute file-system path, or an empty string when
                    // the dialog is cancelled.
                    string path = EditorUtility.SaveFilePanel(text, Application.dataPath, "avatarfile", "asset");

                    if (!string.IsNullOrEmpty(path))
                    {
                        // CreateAsset needs a project-relative path, so everything before "Assets"
                        // is cut off; for example "C:/Project/Assets/Avatars/a.asset" becomes
                        // "Assets/Avatars/a.asset".
                        int assetsIndex = path.IndexOf("Assets");
                        path = path.Substring(assetsIndex);
                        
                        // The new asset is filled by AvatarFileEditor.GetDefaultAvatarFile; it is
                        // not added to the _avatarFiles list here.
                        AssetDatabase.CreateAsset(AvatarFileEditor.GetDefaultAvatarFile(),path);
                    }
                }

                if (check.changed)
                {
                    serializedObject.ApplyModifiedProperties();
                }
            }
        }
        
        /// <summary>
        /// Builds the avatar-file list over the "_avatarFiles" array with drag, header, add and
        /// remove enabled. Its draw, height and select callbacks share _itemSelectedIndex,
        /// _listsSource, _toolbarSelectedIndex and the three sub-lists, so changing one callback's
        /// use of that state usually means changing the others too.
        /// </summary>
        private void InitialReorderablelist(SerializedObject obj)
        {
            var avatarFilesProp = obj.FindProperty("_avatarFiles");
            _avatarFileList = new ReorderableList(obj, avatarFilesProp, true, true, true, true)
            {
                drawHeaderCallback = (rect) =>
                {
                    EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("HEOWorldSttting_Avatars_AvatarFile"));
                },
                drawNoneElementCallback = rect =>
                {
                    EditorGUI.LabelField(rect,TranslationDatabase.GetTranslation("HEOActionTrigger_ListIsEmpty"));
                },
                drawElementCallback = (rect, index, selected, focused) =>
                {
                    // avatarFilesProp is captured from the SerializedObject passed in, so the row
                    // index is resolved against that object on every repaint.
                    var itemProp = avatarFilesProp.GetArrayElementAtIndex(index);
                    var h = EditorGUI.GetPropertyHeight(itemProp);
                    var objectRect = new Rect(
                        rect.x,
                        rect.y + EditorGUIUtility.standardVerticalSpacing,
                        rect.width - BUTTON_WIDTH - EditorGUIUtility.standardVerticalSpacing,
                        h
                    );
                    EditorGUI.PropertyField(objectRect,itemProp,new GUIContent($"{TranslationDatabase.GetTranslation("HEOWorldSttting_Avatars_AvatarFile")} {index}"));

                    var buttonRect = new Rect(
                        objectRect.xMax + EditorGUIUtility.standardVerticalSpacing,
                        rect.y + EditorGUIUtility.standardVerticalSpacing,
                        BUTTON_WIDTH,
                        h
                    );

                    if (GUI.Button(buttonRect, TranslationDatabase.GetTranslation("General_Select")))
                    {
                        // GetWindow reuses an open dialog of this type, so only the latest Select
                        // button's callback is kept.
                        AvatarFileSelectDialog window = EditorWindow.GetWindow<AvatarFileSelectDialog>(utility: true,TranslationDatabase.GetTranslation("HEOWorldSttting_Avatars_AvatarFile"));
                        window.SelectedCallback = (selectedObject) =>
                        {
                            // The chosen object is written to the row captured when the button was
                            // clicked and applied right away, because the dialog reports its
                            // choice outside this inspector's change check.
                            itemProp.objectReferenceValue = selectedObject;
                            itemProp.serializedObject.ApplyModifiedProperties();
                        };
                        window.Show();
                    }

                    // Only the selected row whose reference is set expands; an empty selected row
                    // draws just its field.
                    if (index == _itemSelectedIndex && itemProp.objectReferenceValue)
                    {
                        // If the selected row now points at a different file than the sub-lists
                        // were built from, for example after a new pick through the Select dialog,
                        // selection is replayed through onSelectCallback so the sub-lists rebind
                        // to the new file.
                        if (_listsSource != itemProp.objectReferenceValue)
                        {
                            _avatarFileList.index = index;
                            _avatarFileList.onSelectCallback(_avatarFileList);
                        }
                        // A fresh SerializedObject of the avatar file is created on every repaint
                        // and handed to the sub-list drawer.
                        SerializedObject serObj = new SerializedObject(itemProp.objectReferenceValue);
                        // The sub-list area takes the rest of the row below the object field; its
                        // height comes from the height the elementHeightCallback reserved for this
                        // row.
                        var secRect = new Rect(
                            rect.x,
                            objectRect.yMax + EditorGUIUtility.standardVerticalSpacing,
                            rect.width,
                            rect.yMax - objectRect.yMax
                        );
                    
                        _toolbarSelectedIndex = AvatarFileEditor.DrawReorderList(secRect, _motionList, _emotionList, _objectAvatarList,serObj, _toolbarSelectedIndex);
                    }
                }
            };

            // Row height is the field height plus one spacing; the selected, non-empty row also
            // adds the sub-list height for the current toolbar page, so this has to follow the
            // same conditions as the draw callback.
            _avatarFileList.elementHeightCallback = (int index) =>
            {
                float calculatedHeight = 0f;
                var itemProp = _avatarFileList.serializedProperty.GetArrayElementAtIndex(index);
                              
                calculatedHeight += EditorGUI.GetPropertyHeight(itemProp) + EditorGUIUtility.standardVerticalSpacing;
                
                if (_itemSelectedIndex == index && itemProp.objectReferenceValue)
                {
                    var serObj = new SerializedObject(itemProp.objectReferenceValue);

                    calculatedHeight += AvatarFileEditor.GetSelectedHeight(serObj,_motionList, _emotionList, _objectAvatarList, _toolbarSelectedIndex) +
                        EditorGUIUtility.standardVerticalSpacing;
                }
                return calculatedHeight;
            };

            // Runs when the user clicks a row, and also from the draw callback when the selected
            // row's file has changed.
            _avatarFileList.onSelectCallback = (list) =>
            {
                _itemSelectedIndex = list.index;
                var itemProp = _avatarFileList.serializedProperty.GetArrayElementAtIndex(_itemSelectedIndex);
                // On an empty row the index is still recorded, but the previous sub-lists and
                // _listsSource stay as they were.
                if (!itemProp.objectReferenceValue) return;
                _listsSource = itemProp.objectReferenceValue;
                        
                var serObj = new SerializedObject(itemProp.objectReferenceValue);
                        
                // Motion and emotion sub-lists are built by MotionFieldLayout against the file's
                // "motions" and emotion data.
                MotionFieldLayout.InitialzeMotionList(out _motionList, serObj, "motions");
                MotionFieldLayout.InitializeEmotionList(out _emotionList, serObj);
                var objectOnAvatar = serObj.FindProperty("objectOnAvatars");
                // The sub-list and its element callbacks are bound to serObj, the avatar file's
                // own SerializedObject captured here.
                _objectAvatarList = new ReorderableList(serObj, objectOnAvatar)
                {
                    drawElementCallback = (rect, index, isActive, isFocused) =>
                    {
                        DrawElement(rect, index, isActive, isFocused, serObj);
                    },
                    drawNoneElementCallback = DrawNoneElement,
                    elementHeightCallback = (int index) =>
                    {
                        return CalculateElementHeight(index, serObj);
                    }
                };
            };
        }

        /// <summary>
        /// Draws one object-on-avatar entry as a vertical stack: name, type popup, a file field
        /// chosen by type, position, rotation and target with a bone picker. Each row begins one
        /// standard spacing below the previous one, and CalculateElementHeight must add the same
        /// heights and spacings.
        /// </summary>
        private void DrawElement(Rect rect, int index, bool isActive, bool isFocused, SerializedObject cachedSerializedObject)
        {
            EditorGUI.BeginChangeCheck();
            // The element is looked up again from the cached SerializedObject on every call, so it
            // always reflects the current array contents.
            var element = cachedSerializedObject.FindProperty("objectOnAvatars").GetArrayElementAtIndex(index);

            var nameProp = element.FindPropertyRelative("name");
            var nameRect = new Rect(rect.x, rect.y + EditorGUIUtility.standardVerticalSpacing, rect.width, EditorGUI.GetPropertyHeight(nameProp));
            EditorGUI.PropertyField(nameRect, nameProp,new GUIContent(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_Name")));

            // The popup position is written straight into enumValueIndex, so these entries line up
            // with the ObjectType values by order alone.
            string[] choices = { "Heo (.heo)", "Hep (.hep)", "Audio (.mp3)" };
            var objTypeProp = element.FindPropertyRelative("objecttype");
            var objTypeRect = new Rect(rect.x, nameRect.yMax + EditorGUIUtility.standardVerticalSpacing, rect.width, EditorGUI.GetPropertyHeight(objTypeProp));

            // The type row is split 45/55 between the label and the popup.
            var leftRect = new Rect(objTypeRect.x, objTypeRect.y, objTypeRect.width * 0.45f, objTypeRect.height);
            var rightRect = new Rect(objTypeRect.x + leftRect.width, objTypeRect.y, objTypeRect.width * 0.55f, objTypeRect.height);

            EditorGUI.LabelField(leftRect, TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_ObjectType"));

            var before = objTypeProp.enumValueIndex;
            var after = EditorGUI.Popup(rightRect, before, choices);

            // A type change is written to the avatar file immediately, so the file field chosen
            // below already matches the new type.
            if (after != before)
            {
                objTypeProp.enumValueIndex = after;
                objTypeProp.serializedObject.ApplyModifiedProperties();
            }
            
            // heo and hep both edit the "heoOrHep" field; any other value falls to the audio clip
            // field.
            var objectType = (ObjectType)objTypeProp.enumValueIndex;
            
            Rect objRect;
            if (objectType == ObjectType.heo)
            {
                var heoProp = element.FindPropertyRelative("heoOrHep");
                // The field is 60 units narrower to leave room for the Select button to its right.
                objRect = new Rect(rect.x, rightRect.yMax + EditorGUIUtility.standardVerticalSpacing, rect.width - 60, EditorGUI.GetPropertyHeight(heoProp));
                var selectButtonRect = new Rect(
                    objRect.xMax + EditorGUIUtility.standardVerticalSpacing, 
                    objRect.y, 
                    60,
                    EditorStyles.objectField.lineHeight);

                EditorGUI.ObjectField(objRect, heoProp, new GUIContent(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_File")));
                if (GUI.Button(selectButtonRect, new GUIContent(TranslationDatabase.GetTranslation("General_Select"))))
                {
                    var windows = EditorWindow.GetWindow<FilteredObjectSelector>(utility: true,TranslationDatabase.GetTranslation("General_Select"));
                    // The selector lists only assets whose path ends in ".heo"; the callback
                    // stores the choice only when it is a TextAsset and ignores anything else.
                    windows.Set(s => s.EndsWith(".heo"), asset =>
                    {
                        if (asset is TextAsset asset1)
                        {
                            heoProp.objectReferenceValue = asset1;
                            heoProp.serializedObject.ApplyModifiedProperties();
                        }
                    });
                }
            }
            else if(objectType == ObjectType.hep)
            {
                var hepProp = element.FindPropertyRelative("heoOrHep");
                objRect = new Rect(rect.x, rightRect.yMax + EditorGUIUtility.standardVerticalSpacing, rect.width - 60, EditorGUI.GetPropertyHeight(hepProp));
                var selectButtonRect = new Rect(
                    objRect.xMax + EditorGUIUtility.standardVerticalSpacing, 
                    objRect.y, 
                    60,
                    EditorStyles.objectField.lineHeight);

                EditorGUI.ObjectField(objRect, hepProp, new GUIContent(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_File")));
                if (GUI.Button(selectButtonRect, new GUIContent(TranslationDatabase.GetTranslation("General_Select"))))
                {
                    var windows = EditorWindow.GetWindow<FilteredObjectSelector>(utility: true,TranslationDatabase.GetTranslation("General_Select"));
                    // Same picker as the heo branch, filtered to ".hep" paths and writing into the
                    // same "heoOrHep" field.
                    windows.Set(s => s.EndsWith(".hep"), asset =>
                    {
                        if (asset is TextAsset asset1)
                        {
                            hepProp.objectReferenceValue = asset1;
                            hepProp.serializedObject.ApplyModifiedProperties();
                        }
                    });
                }
            }
            else
            {
                // The audio branch has no Select button, so its field uses the full row width.
                var choicedProp = element.FindPropertyRelative("audioClip");
                objRect = new Rect(rect.x, rightRect.yMax + EditorGUIUtility.standardVerticalSpacing, rect.width, EditorGUI.GetPropertyHeight(choicedProp));
                EditorGUI.ObjectField(objRect, choicedProp, new GUIContent(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_File")));
            }
            
            var posProp = element.FindPropertyRelative("posInEditor");
            var posRect = new Rect(rect.x, objRect.yMax + EditorGUIUtility.standardVerticalSpacing, rect.width, EditorGUI.GetPropertyHeight(posProp));
            EditorGUI.PropertyField(posRect, posProp,new GUIContent(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_Pos")));
            
            var rotProp = element.FindPropertyRelative("rotateInEditor");
            var rotateRect = new Rect(rect.x, posRect.yMax + EditorGUIUtility.standardVerticalSpacing, rect.width, EditorGUI.GetPropertyHeight(rotProp));
            EditorGUI.PropertyField(rotateRect, rotProp,new GUIContent(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_Rotate")));

            var targetProp = element.FindPropertyRelative("target");
            var targetRect = new Rect(
                rect.x, 
                rotateRect.yMax + EditorGUIUtility.standardVerticalSpacing, 
                rect.width - 60, 
                EditorGUI.GetPropertyHeight(targetProp));
            
            // The bone-picker button sits two spacings to the right of the target field and uses a
            // single text-field line height.
            var selectRect = new Rect(
                targetRect.xMax + EditorGUIUtility.standardVerticalSpacing * 2, 
                targetRect.y, 
                60,
                EditorStyles.textField.lineHeight);

            EditorGUI.PropertyField(targetRect, targetProp,new GUIContent(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_Target")));

            if (VKCEditorUIHelper.ChangelessButton(selectRect))
            {
                // SelectBoneWindow receives the target property and the element index.
                SelectBoneWindow.Open(targetProp, index);
            }

            // Edits made directly in the fields are applied here; the picker callbacks above apply
            // their own changes when they fire later.
            if (EditorGUI.EndChangeCheck())
            {
                cachedSerializedObject.ApplyModifiedProperties();
            }
        }

        /// <summary>
        /// Shared empty-list message for the object-on-avatar sub-list.
        /// </summary>
        private void DrawNoneElement(Rect rect)
        {
            string message = TranslationDatabase.GetTranslation("HEOActionTrigger_ListIsEmpty");
            EditorGUI.LabelField(rect, message);
        }

        /// <summary>
        /// Mirrors DrawElement's layout: six row heights plus spacing. For example, if each row is
        /// 18 and the spacing is 2, the result is 6 × 18 + 7 × 2 = 122.
        /// </summary>
        private float CalculateElementHeight(int index, SerializedObject cachedSerializedObject)
        {
            var element =  cachedSerializedObject.FindProperty("objectOnAvatars").GetArrayElementAtIndex(index);
            float h = 0;
            
            h += EditorGUI.GetPropertyHeight(element.FindPropertyRelative("name"));
            var objTypeProp = element.FindPropertyRelative("objecttype");
            h += EditorGUI.GetPropertyHeight(objTypeProp);

            var objecttype = (ObjectType)objTypeProp.enumValueIndex;
            // Mirrors the branch choice in DrawElement, so a type change also changes the reserved
            // height.
            if (objecttype == ObjectType.heo || objecttype == ObjectType.hep)
            {
                h += EditorGUI.GetPropertyHeight(element.FindPropertyRelative("heoOrHep"));
            }
            else
            {
                h += EditorGUI.GetPropertyHeight(element.FindPropertyRelative("audioClip"));
            }
            
            h += EditorGUI.GetPropertyHeight(element.FindPropertyRelative("posInEditor"));
            h += EditorGUI.GetPropertyHeight(element.FindPropertyRelative("rotateInEditor"));
            h += EditorGUI.GetPropertyHeight(element.FindPropertyRelative("target"));
            // Seven spacings: one above each of the six rows drawn in DrawElement, plus one more
            // below the last row.
            h += EditorGUIUtility.standardVerticalSpacing * 7;
            return h;
        }
    }
    
    /// <summary>
    /// Base editor for the world-setting components. OnInspectorGUI sets the drawing order and
    /// subclasses supply the body through DrawCustomInspector, plus a title, help path and button
    /// visibility through the virtual properties.
    /// </summary>
    public abstract class AWorldSettingEditor : UnityEditor.Editor
    {
        /// <summary>
        /// Icon file name joined with PathManager.GetIconFolderPath when Awake loads LogoLarge.
        /// </summary>
        protected static readonly string LOGO_NAME = "DalnevikCloudIcon2.png";
        /// <summary>
        /// Root of the help pages; OnHelpButtonClicked appends a version segment, an optional
        /// language segment and HelpButtonURL_Path.
        /// </summary>
        private readonly string BASE_URL = "https://sdk-docs.example/docs/";
        
        private TranslationSettings _settings;
        
        protected Texture2D LogoLarge;
        
        public bool DrawTabButtons = false;
        public Tab SelectedTab = Tab.BaseSetting;
        public bool DrawIcon = true;

        protected abstract void DrawCustomInspector();

        /// <summary>
        /// Path appended to the help address; the default empty string leads to the version root.
        /// </summary>
        protected virtual string HelpButtonURL_Path => "";
        protected virtual string ComponentTitle => "";
        protected virtual bool IsFooterButtonVisible => false;
        protected virtual bool IsHeliScriptTemplateButtonVisible => false;
        
        public virtual void Awake()
        {
            // LogoLarge is loaded here, so a subclass that overrides Awake without calling base
            // skips this load.
            string logoPath = Path.Combine(PathManager.GetIconFolderPath, LOGO_NAME);
            LogoLarge = AssetDatabase.LoadAssetAtPath<Texture2D>(logoPath);
        }
        
        public virtual void OnEnable()
        {
            // Either event marks the inspected object dirty so its changes get saved; the handlers
            // are removed again in OnDisable, and the two methods must stay paired.
            MyAvatar.FileSelected += SetFileDirty;
            DummyAvatarEditorHelper.FileSelected += SetFileDirty;
        }

        /// <summary>
        /// Runs each time the editor loads scripts, registering the hierarchy row callback once per
        /// load.
        /// </summary>
        [InitializeOnLoadMethod]
        public static void LockHierarchy()
        {
            EditorApplication.hierarchyWindowItemOnGUI += DisableHierarchyChange;
        }

        public virtual void OnDisable()
        {
            MyAvatar.FileSelected -= SetFileDirty;
            DummyAvatarEditorHelper.FileSelected -= SetFileDirty;
        }

        protected virtual void SetFileDirty()
        {
            // Marks the inspected component as changed so Unity saves it with the scene.
            EditorUtility.SetDirty(target);
        }

        public override void OnInspectorGUI()
        {
            // The same login gate also appears at the top of
            // AvatarSettingEditor.DrawCustomInspector.
            if (LoginManager.getLogin() == false)
            {
                HEOEditorCommon.NotLoginAlert();
                return;
            }
            
            if (DrawIcon)
            {
                LogoHelper.DrawLogoLayout(EditorGUIUtility.currentViewWidth);
            }
            // Order: logo, title and help row, subclass body, then the optional HeliScript
            // template button at the bottom.
            DrawHeaderToolbar();
            DrawCustomInspector();
            
            if (IsHeliScriptTemplateButtonVisible)
            {
                DrawHeliScriptTemplateButton();
            }
        }

        /// <summary>
        /// Hierarchy row callback. For rows whose GameObject carries any of the seven listed
        /// setting components, a left click inside the widened row selects the object and consumes
        /// the event, so the hierarchy does not handle that click itself.
        /// </summary>
        private static void DisableHierarchyChange(int instanceID, Rect selectionRect)
        {
            GameObject go = EditorUtility.InstanceIDToObject(instanceID) as GameObject;
            if (go != null)
            {
                if (go.GetComponent<BaseSetting>() != null ||
                    go.GetComponent<WorldCameraSetting>() != null ||
                    go.GetComponent<AvatarSetting>() != null ||
                    go.GetComponent<RenderingSetting>() != null ||
                    go.GetComponent<MyAvatarsSetting>() != null ||
                    go.GetComponent<PlayerSetting>() != null || 
                    go.GetComponent<DespawnHeightSetting>() != null)
                {
                    Event e = Event.current;

                    Rect rect = selectionRect;
                    rect.xMin = 0f; // 横位置を0に
                    // Widens the clickable area 50 units to the right, in addition to moving its
                    // left edge to 0.
                    rect.xMax += 50;

                    if (e.type == EventType.MouseDown && e.button == 0 && rect.Contains(e.mousePosition))
                    {
                        Selection.activeGameObject = go; // 明示的に選択
                        e.Use(); // イベントを消費して折りたたみなどを防ぐ
                    }
                }
            }
        }
        
        private void DrawHeaderToolbar()
        {
            GUILayout.BeginHorizontal();

            // --- 左上のラベル ---
            GUILayout.Label(ComponentTitle, EditorStyles.boldLabel);

            // 中央寄せ or 左右に分けたいときは Flexible を使うと便利
            GUILayout.FlexibleSpace();

            // --- 右上のボタン（例：HELP）---
            if (GUILayout.Button(new GUIContent(TranslationDatabase.GetTranslation("Help_Title"))))
            {
                OnHelpButtonClicked();
            }

            GUILayout.EndHorizontal();
        }

        protected virtual void OnHelpButtonClicked()
        {
            // Looks up the package that contains this assembly and reduces its version to
            // major.minor for the help address.
            string versionString = GetSubstringUntilFirstPeriod(UnityEditor.PackageManager.PackageInfo.FindForAssembly(typeof(AWorldSettingEditor).Assembly).version);

            _settings = TranslationSettings.instance;
            var language = _settings.Language;
            // Japanese puts HelpButtonURL_Path right after the version; English and every other
            // language add an "/en/" segment.
            switch (language)
            {
                case SystemLanguage.Japanese:
                    Application.OpenURL(BASE_URL + versionString + "/" + HelpButtonURL_Path);
                    break;
                case SystemLanguage.English:
                    Application.OpenURL(BASE_URL + versionString + "/en/" + HelpButtonURL_Path);
                    break;
                default:
                    Application.OpenURL(BASE_URL + versionString + "/en/" + HelpButtonURL_Path);
                    break;
            }
        }
        
        /// <summary>
        /// Despite its name, this cuts at the second period: "1.4.2" gives "1.4", while "1.4" and
        /// "1" have at most one period and are returned unchanged.
        /// </summary>
        private static string GetSubstringUntilFirstPeriod(string input)
        {
            int firstPeriodIndex = input.IndexOf('.');
            if (firstPeriodIndex >= 0)
            {
                int secondPeriodIndex = input.IndexOf('.', firstPeriodIndex + 1);

                if (secondPeriodIndex >= 0)
                {
                    return input.Substring(0, secondPeriodIndex); 
                }
                else
                {
                    return input; 
                }
            }
            else
            {
                return input;
            }
        }
        
        
        /// <summary>
        /// Draws a layout property field labelled with the translated text for the key.
        /// </summary>
        protected void DrawProperty(string translateName,SerializedProperty prop)
        {
            EditorGUILayout.PropertyField(prop,new GUIContent(TranslationDatabase.GetTranslation(translateName)));
        }

        /// <summary>
        /// Looks the property up by name on this editor's serializedObject before drawing it.
        /// </summary>
        protected void DrawProperty(string translateName, string propertyName)
        {
            EditorGUILayout.PropertyField(serializedObject.FindProperty(propertyName),new GUIContent(TranslationDatabase.GetTranslation(translateName)));
        }

        private void DrawHeliScriptTemplateButton()
        {
            // Returns early unless the button was clicked on this pass.
            if (!GUILayout.Button(new GUIContent(TranslationDatabase.GetTranslation("HeliScriptTemplateWindow_Button")))) return;
            HeliScriptTemplateWindow.ShowWindow();
        }

        /// <summary>
        /// Shared toolbar content and style for the setting tabs.
        /// </summary>
        protected static class TabStyles
        {
            private static GUIContent[] _tabToggles = null;
            public static GUIContent[] TabToggles
            {
                get
                {
                    // The GUIContent array is created once; the labels below are refreshed on
                    // every access so a language change shows without rebuilding.
                    if (_tabToggles == null)
                    {
                        _tabToggles = new[]
                        {
                            new GUIContent("BaseSettings"),
                            new GUIContent("CameraSettings"),
                            new GUIContent("RenderingSettings"),
                            new GUIContent("AvatarFieldSettings"),
                            new GUIContent("MyAvatarsSettings")
                        };
                    }

                    _tabToggles[0].text = TranslationDatabase.GetTranslation("HEOWorldSetting_BasicInfo");
                    _tabToggles[1].text = TranslationDatabase.GetTranslation("HEOWorldSetting_Camera");
                    // Elements 2 and 3 receive the avatar and rendering labels in the order of the
                    // Tab enum, not the order of the placeholder texts above.
                    _tabToggles[3].text = TranslationDatabase.GetTranslation("HEOWorldSetting_Rendering");
                    _tabToggles[2].text = TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars");
                    _tabToggles[4].text = TranslationDatabase.GetTranslation("HEOWorldSetting_MyAvatars");
                    return _tabToggles;
                }
            }
            /// <summary>
            /// A string converts to GUIStyle by looking up a style of that name in the current GUI
            /// skin.
            /// </summary>
            public static readonly GUIStyle TabButtonStyle = "LargeButton";
            public static readonly GUI.ToolbarButtonSize TabButtonSize = GUI.ToolbarButtonSize.FitToContents;
        }

        /// <summary>
        /// Tab order matches the indices of TabStyles.TabToggles, so a toolbar index and a Tab
        /// value can be cast to each other.
        /// </summary>
        public enum Tab
        {
            BaseSetting,
            CameraSetting,
            AvatarFieldSetting,
            RenderingSetting,
            MyAvatarsSetting
        }
    }
}
