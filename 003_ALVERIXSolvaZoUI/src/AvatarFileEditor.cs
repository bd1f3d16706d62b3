/*
 * Inspector and layout helpers for AvatarFile assets: the editor draws three tabs (the avatar
 * file, a motion list and a list of objects placed on the avatar) and writes every edit through
 * the asset's SerializedObject. The instance path (OnEnable, then OnInspectorGUI each repaint)
 * uses automatic layout, while the static DrawReorderList, DrawAvatar and GetSelectedHeight pair
 * draws the same tabs into a caller-supplied Rect, so a host must size the Rect with
 * GetSelectedHeight first. Assets whose path matches one of four fixed GUIDs are drawn disabled.
 * The static LoadAssets and GetDefaultAvatarFile build new assets pre-filled with a model and nine
 * motion blocks, from the Assets/Create menu.
 */
using ALVERIX.SolvaZo.Builder;
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using System;
using System.Linq;
using System.IO;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;
using ObjectType = ALVERIX.SolvaZo.Builder.Model.ObjectType;

namespace ALVERIX.SolvaZo.UI {
    /// <summary>
    /// Custom inspector for AvatarFile; instance members keep the tab index and the two
    /// ReorderableLists built in OnEnable, while the static members are usable without an editor
    /// instance and take the SerializedObject as a parameter.
    /// </summary>
    [CustomEditor(typeof(AvatarFile))]
    [CanEditMultipleObjects]
    public class AvatarFileEditor : UnityEditor.Editor {
        /// <summary>
        /// Rebuilt on every OnInspectorGUI pass from TranslationDatabase, so the tab captions
        /// follow a language change on the next repaint.
        /// </summary>
        private string[] TAG_TITLES;
        /// <summary>
        /// Active tab: 0 draws the avatar file fields, 1 the motion list, 2 the object list; any
        /// other value draws nothing.
        /// </summary>
        int _toolSelection = 0;

        /// <summary>
        /// Built by MotionFieldLayout over the "motions" array in OnEnable and drawn on tab 1.
        /// </summary>
        ReorderableList _motionList;
        /// <summary>
        /// Bound to the "objectOnAvatars" array; its element callbacks are DrawElement and
        /// CalculateElementHeight, which must agree on the rows they lay out.
        /// </summary>
        ReorderableList _objectsList;

        /// <summary>
        /// Labels for the file-mode toolbar; position 0 (".vrm") and 1 (".hrm") are the values
        /// stored in the "fileMode" property and tested against 0 elsewhere.
        /// </summary>
        public static string[] PopupWord {
            get {
                if (_popupWord == null) {
                    _popupWord = new string[] { ".vrm", ".hrm" };
                }
                return _popupWord;
            }
        }
        /// <summary>
        /// Backing array for PopupWord, created on first access.
        /// </summary>
        static string[] _popupWord = null;
        /// <summary>
        /// GUIDs of four assets that are shown read-only; each is resolved to an asset path on
        /// every draw and compared with the path of the inspected object.
        /// </summary>
        private static readonly string DEFAULT_AVATAR_GUID = "ebb24f4484d4e384fb5e3138ac27a347";
        private static readonly string DEFAULT_LESSERMokuri_GUID = "d0c35206219564360be95cdb0648e57b";
        private static readonly string DEFAULT_DalnevikChan2_GUID = "fbb0eee0ffc184b2cb10fc2e5f3a13d1";
        private static readonly string DEFAULT_Vketnyan_GUID = "ff2e7b11c699f494daaf3dc5e0c17604";


        /// <summary>
        /// Runs when the inspector opens; stops early without a target, leaving both lists unset.
        /// </summary>
        public void OnEnable() {
            if (target == null) { return; }

            // The motion list is created and configured by MotionFieldLayout and handed back
            // through the out parameter.
            MotionFieldLayout.InitialzeMotionList(out _motionList, serializedObject, "motions");

            // These three static events keep a reference to this editor until OnDisable removes
            // the same handler, so subscribing and unsubscribing must stay paired or handlers pile
            // up across inspector reloads.
            ActionTypePopup.ActionSelected += SetActionTriggerDirty;
            MotionFieldLayout.ActionSelected += SetActionTriggerDirty;
            ActionFieldLayout.ActionSelected += SetActionTriggerDirty;


            // objects
            string noneElementText = TranslationDatabase.GetTranslation("HEOActionTrigger_ListIsEmpty");
            // The empty-list text is read once here and captured by the lambda, so it keeps the
            // language active when the editor was enabled.
            var objectOnAvatarsProperty = serializedObject.FindProperty("objectOnAvatars");
            _objectsList = new ReorderableList(serializedObject,
                objectOnAvatarsProperty) {
                drawHeaderCallback = DrawHeader,
                drawElementCallback = DrawElement,
                drawNoneElementCallback = (Rect rect) => {
                    EditorGUI.LabelField(rect, noneElementText);
                },
                elementHeightCallback = CalculateElementHeight,
            };
        }

        /// <summary>
        /// Removes exactly the handlers added in OnEnable.
        /// </summary>
        public void OnDisable() {
            ActionTypePopup.ActionSelected -= SetActionTriggerDirty;
            MotionFieldLayout.ActionSelected -= SetActionTriggerDirty;
            ActionFieldLayout.ActionSelected -= SetActionTriggerDirty;
        }

        /// <summary>
        /// Marks the inspected asset modified when an action is picked in one of the popups, so the
        /// change is saved even if it bypasses the SerializedObject.
        /// </summary>
        public void SetActionTriggerDirty() {
            EditorUtility.SetDirty(target);
        }

        /// <summary>
        /// Draw order: login gate, avatar-type check, tab captions, Update, toolbar, disabled
        /// group, active tab, ApplyModifiedProperties.
        /// </summary>
        public override void OnInspectorGUI() {
            // Without a login only an alert is drawn and nothing is editable.
            if (!LoginManager.getLogin()) {
                HEOEditorCommon.NotLoginAlert();
                return;
            }
            // Avatar types must be loaded before drawing, because DrawAvatarType indexes into
            // them; until then the inspector stays blank.
            if (AvatarTypesInitializer.AvatarTypes == null) {
                return;
            }

            TAG_TITLES = new string[]{
                TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_AvatarVRM"),
                TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Motion"),
                TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects")
            };

            // Pulls the asset's current values into the SerializedObject before any field reads
            // them; the matching apply follows the scope below.
            serializedObject.Update();
            using (new EditorGUILayout.VerticalScope(EditorStyles.helpBox)) {
                // The toolbar is drawn before the disabled group starts, so tabs can still be
                // switched on the read-only default assets.
                _toolSelection = GUILayout.Toolbar(_toolSelection, TAG_TITLES);
                // Every field of the active tab is disabled when the asset's path equals the path
                // resolved from any of the four default GUIDs.
                EditorGUI.BeginDisabledGroup(
                    AssetDatabase.GetAssetPath(serializedObject.targetObject) == AssetDatabase.GUIDToAssetPath(DEFAULT_AVATAR_GUID) ||
                    AssetDatabase.GetAssetPath(serializedObject.targetObject) == AssetDatabase.GUIDToAssetPath(DEFAULT_LESSERMokuri_GUID) ||
                    AssetDatabase.GetAssetPath(serializedObject.targetObject) == AssetDatabase.GUIDToAssetPath(DEFAULT_DalnevikChan2_GUID) ||
                    AssetDatabase.GetAssetPath(serializedObject.targetObject) == AssetDatabase.GUIDToAssetPath(DEFAULT_Vketnyan_GUID)
                );
                // Tab 2 has no wrapper method; the object list draws itself through its callbacks.
                switch (_toolSelection) {
                    case 0:
                        DrawAvatar();
                        break;
                    case 1:
                        DrawMotion();
                        break;
                    case 2:
                        _objectsList.DoLayoutList();
                        break;
                    default:
                        break;
                }
                // Closes the group opened before the switch, whichever tab was drawn.
                EditorGUI.EndDisabledGroup();
            }

            // Writes all property edits made during this pass back to the asset (with undo).
            serializedObject.ApplyModifiedProperties();

            if(GUI.changed) {
                EditorUtility.SetDirty( this );
            }
        }

        /// <summary>
        /// Draws the motion list and marks the editor dirty only when something inside the list
        /// changed this pass.
        /// </summary>
        void DrawMotion() {
            EditorGUI.BeginChangeCheck();
            _motionList.DoLayoutList();
            if(EditorGUI.EndChangeCheck()) {
                EditorUtility.SetDirty(this);
            }
        }

        /// <summary>
        /// Lays out the avatar tab: file-mode toggle, the file fields for that mode, avatar type,
        /// two thumbnails and an info box.
        /// </summary>
        void DrawAvatar() {
            var vrmProp = serializedObject.FindProperty("vrm");
            using (new EditorGUILayout.VerticalScope(EditorStyles.helpBox)) {
                var fileModeProp = serializedObject.FindProperty("fileMode");
                // Narrow inspectors stack the label above the toolbar; from 450 pixels up they sit
                // on one row.
                if (Screen.width < 450) {
                    using(new EditorGUILayout.VerticalScope()) {
                        EditorGUILayout.PrefixLabel(TranslationDatabase.GetTranslation("HEOObject_FileMode"));
                        fileModeProp.intValue = GUILayout.Toolbar(fileModeProp.intValue, PopupWord);
                    }
                }
                else {
                    using (new EditorGUILayout.HorizontalScope()) {
                        EditorGUILayout.PrefixLabel(TranslationDatabase.GetTranslation("HEOObject_FileMode"));
                        fileModeProp.intValue = GUILayout.Toolbar(fileModeProp.intValue, PopupWord);
                    }
                }

                // Mode 0 shows a single .vrm field; any other value shows the three .hrm fields.
                if (fileModeProp.intValue == 0) {
                    EditorGUILayout.BeginHorizontal();
                    EditorGUILayout.PropertyField(vrmProp, new GUIContent(".vrm"));
                    if (GUILayout.Button(new GUIContent(TranslationDatabase.GetTranslation("General_Select")), GUILayout.Width(LayoutComponent.SELECT_BUTTON_WIDTH))) {

                        // The selector invokes the callback later, after this pass's
                        // ApplyModifiedProperties has already run, so the callback applies the
                        // captured property itself; the filter lists only paths ending in ".vrm".
                        EditorWindow.GetWindow<FilteredObjectSelector>(false, TranslationDatabase.GetTranslation("General_Select")).Set((s) => s.EndsWith(".vrm"), (asset) => {
                            vrmProp.objectReferenceValue = asset;
                            serializedObject.ApplyModifiedProperties();
                        });
                    }
                    EditorGUILayout.EndHorizontal();
                }
                else {
                    // In .hrm mode three separate references are kept (png, astc and etc2), each
                    // with its own selector filtered to ".hrm".
                    EditorGUILayout.BeginHorizontal();
                    SerializedProperty pngDataProp = serializedObject.FindProperty("hrmPng");
                    EditorGUILayout.PropertyField(pngDataProp, new GUIContent(".hrm Png"));
                    if (GUILayout.Button(new GUIContent(TranslationDatabase.GetTranslation("General_Select")), GUILayout.Width(LayoutComponent.SELECT_BUTTON_WIDTH))) {
                        EditorWindow.GetWindow<FilteredObjectSelector>(false, TranslationDatabase.GetTranslation("General_Select")).Set((s) => s.EndsWith(".hrm"), (asset) => {
                            pngDataProp.objectReferenceValue = asset;
                            serializedObject.ApplyModifiedProperties();
                        });
                    }
                    EditorGUILayout.EndHorizontal();

                    EditorGUILayout.BeginHorizontal();
                    SerializedProperty astcDataProp = serializedObject.FindProperty("hrmAstc");
                    EditorGUILayout.PropertyField(astcDataProp, new GUIContent(".hrm Astc"));
                    if (GUILayout.Button(new GUIContent(TranslationDatabase.GetTranslation("General_Select")), GUILayout.Width(LayoutComponent.SELECT_BUTTON_WIDTH))) {
                        EditorWindow.GetWindow<FilteredObjectSelector>(false, TranslationDatabase.GetTranslation("General_Select")).Set((s) => s.EndsWith(".hrm"), (asset) => {
                            astcDataProp.objectReferenceValue = asset;
                            serializedObject.ApplyModifiedProperties();
                        });
                    }
                    EditorGUILayout.EndHorizontal();

                    EditorGUILayout.BeginHorizontal();
                    SerializedProperty etc2DataProp = serializedObject.FindProperty("hrmEtc2");
                    EditorGUILayout.PropertyField(etc2DataProp, new GUIContent(".hrm Etc2"));
                    if (GUILayout.Button(new GUIContent(TranslationDatabase.GetTranslation("General_Select")), GUILayout.Width(LayoutComponent.SELECT_BUTTON_WIDTH))) {
                        EditorWindow.GetWindow<FilteredObjectSelector>(false, TranslationDatabase.GetTranslation("General_Select")).Set((s) => s.EndsWith(".hrm"), (asset) => {
                            etc2DataProp.objectReferenceValue = asset;
                            serializedObject.ApplyModifiedProperties();
                        });
                    }
                    EditorGUILayout.EndHorizontal();
                }

                // The avatar-type popup is drawn by the instance overload, which uses automatic
                // layout.
                using(new EditorGUILayout.HorizontalScope()) {
                    DrawAvatarType();
                }

                using (new EditorGUILayout.HorizontalScope()) {
                    // The selectors for both thumbnails are filtered to paths ending in ".png".
                    SerializedProperty thumbnail = serializedObject.FindProperty("thumbnail");
                    GUIContent label = new GUIContent(TranslationDatabase.GetTranslation("HEOWorldSetting_Avarars_Thumbnail"));
                    EditorGUILayout.PropertyField(thumbnail, label);
                    if (GUILayout.Button(new GUIContent(TranslationDatabase.GetTranslation("General_Select")), GUILayout.Width(LayoutComponent.SELECT_BUTTON_WIDTH))) {
                        EditorWindow.GetWindow<FilteredObjectSelector>(false, TranslationDatabase.GetTranslation("General_Select")).Set((s) => s.EndsWith(".png"), (asset) => {
                            thumbnail.objectReferenceValue = asset;
                            serializedObject.ApplyModifiedProperties();
                        });
                    }
                }
                using (new EditorGUILayout.HorizontalScope()) {
                    SerializedProperty en_thumbnail = serializedObject.FindProperty("en_thumbnail");
                    GUIContent label = new GUIContent(TranslationDatabase.GetTranslation("HEOWorldSetting_Avarars_en_Thumbnail"));
                    EditorGUILayout.PropertyField(en_thumbnail, label);
                    if (GUILayout.Button(new GUIContent(TranslationDatabase.GetTranslation("General_Select")), GUILayout.Width(LayoutComponent.SELECT_BUTTON_WIDTH))) {
                        EditorWindow.GetWindow<FilteredObjectSelector>(false, TranslationDatabase.GetTranslation("General_Select")).Set((s) => s.EndsWith(".png"), (asset) => {
                            en_thumbnail.objectReferenceValue = asset;
                            serializedObject.ApplyModifiedProperties();
                        });
                    }
                }
                EditorGUILayout.HelpBox(TranslationDatabase.GetTranslation("AvatarFile_Thumbnail_Info"), MessageType.Info);
            }
        }

        static readonly TextAsset cachedAvatar;
        static readonly Texture2D cachedTexture;

        /// <summary>
        /// Header of the object list, showing the translated tab title.
        /// </summary>
        void DrawHeader(Rect rect) {
            string name = TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects");
            EditorGUI.LabelField(rect, name);
        }

        /// <summary>
        /// Draws one objectOnAvatars element as stacked rows: name, type popup, file field,
        /// position, rotation and target; each row starts one standard spacing below the previous
        /// row's bottom.
        /// </summary>
        void DrawElement(Rect rect, int index, bool isActive, bool isFocused) {
            EditorGUI.BeginChangeCheck();
            SerializedProperty element = serializedObject.FindProperty("objectOnAvatars").GetArrayElementAtIndex(index);

            //name
            SerializedProperty nameProperty = element.FindPropertyRelative("name");
            // Heights come from GetPropertyHeight, so rows that span several lines push the later
            // rows down; CalculateElementHeight sums the same heights.
            Rect nameRect = new Rect(rect.x, rect.y + EditorGUIUtility.standardVerticalSpacing, rect.width, EditorGUI.GetPropertyHeight(nameProperty));
            EditorGUI.PropertyField(nameRect, nameProperty, new GUIContent(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_Name")));

            // The popup position is stored straight as the enum index, so these labels match the
            // enum values only while their order matches its declaration order.
            string[] options = new string[] { "Heo (.heo)", "Hep (.hep)", "Audio (.mp3)" };

            // file type
            SerializedProperty typeProperty = element.FindPropertyRelative("objecttype");
            Rect typePropertyRect = new Rect(rect.x, nameRect.yMax + EditorGUIUtility.standardVerticalSpacing, rect.width, EditorGUI.GetPropertyHeight(typeProperty));
            // The type row is split 45% label and 55% popup.
            Rect typeRect1 = new Rect(typePropertyRect.x, typePropertyRect.y, typePropertyRect.width * 0.45f, typePropertyRect.height);
            Rect typeRect2 = new Rect(typePropertyRect.x + typeRect1.width, typePropertyRect.y, typePropertyRect.width * 0.55f, typePropertyRect.height);

            EditorGUI.LabelField(typeRect1, TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_ObjectType"));
            // The new index is written and applied at once, and the cast just below reads it back,
            // so the file row for the newly chosen type is drawn in the same pass.
            int beforeIndex = typeProperty.enumValueIndex;
            int afterIndex = EditorGUI.Popup(typeRect2, beforeIndex, options);
            if (afterIndex != beforeIndex) {
                typeProperty.enumValueIndex = afterIndex;
                typeProperty.serializedObject.ApplyModifiedProperties();
            }

            // Heo and hep both edit the shared "heoOrHep" field and differ only in the selector
            // filter; every other type falls through to the audio clip field.
            ObjectType type = (ObjectType)typeProperty.enumValueIndex;
            Rect objectFileRect;
            if (type == ObjectType.heo) {
                // heo or hep
                var heoHepProperty = element.FindPropertyRelative("heoOrHep");
                // The file field leaves room on the right for the select button, which is one
                // object-field line high.
                objectFileRect = new Rect(rect.x, typeRect2.yMax + EditorGUIUtility.standardVerticalSpacing, rect.width - LayoutComponent.SELECT_BUTTON_WIDTH, EditorGUI.GetPropertyHeight(heoHepProperty));
                var selectRect = new Rect(
                    objectFileRect.xMax + EditorGUIUtility.standardVerticalSpacing,
                    objectFileRect.y,
                    LayoutComponent.SELECT_BUTTON_WIDTH,
                    EditorStyles.objectField.lineHeight
                );
                EditorGUI.ObjectField(objectFileRect, heoHepProperty, new GUIContent(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_File")));
                if (GUI.Button(selectRect, new GUIContent(TranslationDatabase.GetTranslation("General_Select")))) {
                    // Here GetWindow is called with utility set to true, so the selector opens as
                    // a floating utility window, unlike the other selectors in this file.
                    EditorWindow.GetWindow<FilteredObjectSelector>(true, TranslationDatabase.GetTranslation("General_Select")).Set(
                        (s) => s.EndsWith(".heo"),
                        (asset) => {
                            // Only picks that are TextAssets are stored; any other asset type
                            // leaves the field unchanged.
                            if (asset as TextAsset != null) {
                                heoHepProperty.objectReferenceValue = asset as TextAsset;
                                serializedObject.ApplyModifiedProperties();
                            }
                        }
                    );
                }
            }
            else if (type == ObjectType.hep) {
                var heoHepProperty = element.FindPropertyRelative("heoOrHep");
                objectFileRect = new Rect(rect.x, typeRect2.yMax + EditorGUIUtility.standardVerticalSpacing, rect.width - LayoutComponent.SELECT_BUTTON_WIDTH, EditorGUI.GetPropertyHeight(heoHepProperty));
                var selectRect = new Rect(
                    objectFileRect.xMax + EditorGUIUtility.standardVerticalSpacing,
                    objectFileRect.y,
                    LayoutComponent.SELECT_BUTTON_WIDTH,
                    EditorStyles.objectField.lineHeight
                );
                EditorGUI.ObjectField(objectFileRect, heoHepProperty, new GUIContent(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_File")));
                if (GUI.Button(selectRect, new GUIContent(TranslationDatabase.GetTranslation("General_Select")))) {
                    EditorWindow.GetWindow<FilteredObjectSelector>(true, TranslationDatabase.GetTranslation("General_Select")).Set(
                        (s) => s.EndsWith(".hep"),
                        (asset) => {
                            if (asset as TextAsset != null) {
                                heoHepProperty.objectReferenceValue = asset as TextAsset;
                                serializedObject.ApplyModifiedProperties();
                            }
                        }
                    );
                }
            }
            else {
                // The audio row has no select button, so it spans the full width.
                var audioClipProperty = element.FindPropertyRelative("audioClip");
                objectFileRect = new Rect(rect.x, typeRect2.yMax + EditorGUIUtility.standardVerticalSpacing, rect.width, EditorGUI.GetPropertyHeight(audioClipProperty));
                EditorGUI.ObjectField(objectFileRect, audioClipProperty, new GUIContent(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_File")));
            }

            // position
            var posProperty = element.FindPropertyRelative("posInEditor");
            // Position, rotation and target rows follow the file row whichever type branch
            // produced it.
            Rect posRect = new Rect(rect.x, objectFileRect.yMax + EditorGUIUtility.standardVerticalSpacing, rect.width, EditorGUI.GetPropertyHeight(posProperty));

            EditorGUI.PropertyField(posRect, posProperty, new GUIContent(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_Pos")));

            // rotate
            var rotateProperty = element.FindPropertyRelative("rotateInEditor");
            Rect rotateRect = new Rect(rect.x, posRect.yMax + EditorGUIUtility.standardVerticalSpacing, rect.width, EditorGUI.GetPropertyHeight(rotateProperty));

            EditorGUI.PropertyField(rotateRect, rotateProperty, new GUIContent(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_Rotate")));

            var targetProperty = element.FindPropertyRelative("target");
            Rect targetRect = new Rect(rect.x, rotateRect.yMax + EditorGUIUtility.standardVerticalSpacing, rect.width, EditorGUI.GetPropertyHeight(targetProperty));
            EditorGUI.PropertyField(targetRect, targetProperty, new GUIContent(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_Target")));
            // Applies the element's edits only if something in this element changed since the
            // change check began.
            if (EditorGUI.EndChangeCheck()) {
                serializedObject.ApplyModifiedProperties();
            }
        }

        /// <summary>
        /// Returns the height ReorderableList reserves for one element: six property heights plus
        /// seven standard spacings. Example: with six single-line rows of 18 and spacing 2, 6 × 18
        /// + 7 × 2 = 122.
        /// </summary>
        float CalculateElementHeight(int index) {
            SerializedProperty element = serializedObject.FindProperty("objectOnAvatars").GetArrayElementAtIndex(index);
            float height = 0;
            height += EditorGUI.GetPropertyHeight(element.FindPropertyRelative("name"));

            var typeProperty = element.FindPropertyRelative("objecttype");
            height += EditorGUI.GetPropertyHeight(typeProperty); //type

            // The file row height follows the same type rule as DrawElement: heo or hep measures
            // "heoOrHep", anything else measures "audioClip".
            var t = (ObjectType)typeProperty.enumValueIndex;
            if (t == ObjectType.heo || t == ObjectType.hep) {
                height += EditorGUI.GetPropertyHeight(element.FindPropertyRelative("heoOrHep"));  //heoOrHep
            }
            else {
                height += EditorGUI.GetPropertyHeight(element.FindPropertyRelative("audioClip"));
            }

            height += EditorGUI.GetPropertyHeight(element.FindPropertyRelative("posInEditor"));   //pos
            height += EditorGUI.GetPropertyHeight(element.FindPropertyRelative("rotateInEditor"));//rotate
            height += EditorGUI.GetPropertyHeight(element.FindPropertyRelative("target"));//target

            // DrawElement places one spacing above each of its six rows; this adds a seventh.
            height += (EditorGUIUtility.standardVerticalSpacing) * 7;

            return height;
        }

        /// <summary>
        /// Layout version of the avatar-type popup; the stored label is mapped to a list position,
        /// shown, and written back only when the user picks a different entry.
        /// </summary>
        void DrawAvatarType() {
            
            EditorGUI.BeginChangeCheck();
            EditorGUILayout.PrefixLabel(TranslationDatabase.GetTranslation("AvatarFile_AvatarType"));
            SerializedProperty avatarTypeProperty = serializedObject.FindProperty("avatar_type");
            SerializedProperty avatarTypeIndexProperty = serializedObject.FindProperty("avatar_type_index");


            // An unknown or missing label shows as entry 0, but nothing is written until the user
            // changes the popup.
            int index = GetAvatarTypeIndex(avatarTypeProperty);
            var choices = GetAvatarTypeNames();
            index = EditorGUILayout.Popup(index, choices);

            // The change check covers only the popup, so the stored type is overwritten only after
            // a user pick.
            if(EditorGUI.EndChangeCheck()) {
                ApplyAvatarType(index, serializedObject);
            }
        }

        /// <summary>
        /// Rect version used by the static DrawAvatar; same steps as the layout overload.
        /// </summary>
        static void DrawAvatarType(Rect rect, SerializedObject serializedObject) {
            EditorGUI.BeginChangeCheck();
            var label = new GUIContent(TranslationDatabase.GetTranslation("AvatarFile_AvatarType"));
            EditorGUI.PrefixLabel(rect, label);
            var avatarTypeProperty = serializedObject.FindProperty("avatar_type");
            var choices = GetAvatarTypeNames();
            int index = GetAvatarTypeIndex(avatarTypeProperty);
            // The popup starts after the label column and loses its width, so label and popup
            // share the given Rect.
            rect.x += EditorGUIUtility.labelWidth;
            rect.width -= EditorGUIUtility.labelWidth;
            index = EditorGUI.Popup(rect, index, choices);

            if(EditorGUI.EndChangeCheck()) {
                ApplyAvatarType(index, serializedObject);
            }
        }

        /// <summary>
        /// Finds the position in AvatarTypes whose Label equals the stored "_label"; returns 0 for
        /// a null property, a missing "_label" or no match.
        /// </summary>
        static int GetAvatarTypeIndex(SerializedProperty avatarTypeProperty) {
            if(avatarTypeProperty == null) {
                return 0;
            }
            var labelProp = avatarTypeProperty.FindPropertyRelative("_label");
            if (labelProp == null) {
                return 0;
            }
            var currentLabel = labelProp.stringValue;
            var avatarTypes = AvatarTypesInitializer.AvatarTypes;
            // Labels are compared exactly; with duplicate labels the first match wins.
            int index = avatarTypes.ToList().FindIndex(x => x.Label == currentLabel);
            if(index == -1) { index = 0; }
            return index;
        }

        /// <summary>
        /// Display names in AvatarTypes order: Name when the editor language is Japanese, NameEn
        /// otherwise, so a popup index is also an index into AvatarTypes.
        /// </summary>
        static string[] GetAvatarTypeNames() {
            var avatarTypes = AvatarTypesInitializer.AvatarTypes;
            var choices = TranslationSettings.instance.Language == SystemLanguage.Japanese ? avatarTypes.Select(x => x.Name).ToArray() : avatarTypes.Select(x => x.NameEn).ToArray();
            return choices;
        }

        /// <summary>
        /// Copies the label and both names of the chosen entry into "avatar_type" and stores the
        /// index in "avatar_type_index"; the index must be within AvatarTypes, which holds because
        /// it comes from a popup built from that list.
        /// </summary>
        static void ApplyAvatarType(int index, SerializedObject serializedObject) {
            var avatarTypes = AvatarTypesInitializer.AvatarTypes;

            var avatarTypeProp = serializedObject.FindProperty("avatar_type");
            avatarTypeProp.FindPropertyRelative("_label").stringValue = avatarTypes[index].Label;
            avatarTypeProp.FindPropertyRelative("_name").stringValue = avatarTypes[index].Name;
            avatarTypeProp.FindPropertyRelative("_nameEn").stringValue = avatarTypes[index].NameEn;
            serializedObject.FindProperty("avatar_type_index").intValue = index;
        }


        /// <summary>
        /// Menu entry that creates a new AvatarFile asset pre-filled with the default model and
        /// motions.
        /// </summary>
        [MenuItem("Assets/Create/SolvaZo/AvatarFile")]
        public static void CreateAvatarFile() {
            LoadAssets();
            // ProjectWindowUtil starts the usual rename flow in the Project window and saves the
            // asset under the name the user confirms.
            ProjectWindowUtil.CreateAsset(GetDefaultAvatarFile(), "AvatarFile.asset");
        }

        /// <summary>
        /// Validation for the same menu path: the entry is enabled only while logged in.
        /// </summary>
        [MenuItem("Assets/Create/SolvaZo/AvatarFile", validate = true)]
        static bool ValidateMenu() {
            return LoginManager.getLogin();
        }

        /// <summary>
        /// Builds an unsaved AvatarFile in memory; the caller decides whether to save it as an
        /// asset.
        /// </summary>
        public static AvatarFile GetDefaultAvatarFile() {
            var i = ScriptableObject.CreateInstance<AvatarFile>();
            // Both getters call LoadAssets, so the model and motions are reloaded from disk on
            // each access.
            i.vrm = initialVRM;
            // Copies the array into a new List, so later additions to the asset's list do not
            // touch the static array.
            i.motions = initialMotionBlocks.ToList();
            // The id is the instance ID of this in-memory object at creation time.
            i.id = i.GetInstanceID();

            return i;
        }

        /// <summary>
        /// Reloads and returns the default model; it is null when no asset exists at the combined
        /// path.
        /// </summary>
        public static TextAsset initialVRM {
            get {
                LoadAssets();
                return INITIAL_VRM_DalnevikChan;
            }
        }

        /// <summary>
        /// File name joined to the folder from PathManager to locate the default model.
        /// </summary>
        private static readonly string INITIAL_AVATAR_NAME = "Vketchan_MToon_blendshape.vrm";
        
        /// <summary>
        /// Filled by LoadAssets; read through initialVRM.
        /// </summary>
        static TextAsset INITIAL_VRM_DalnevikChan;

        /// <summary>
        /// Reloads and returns the default motion blocks.
        /// </summary>
        public static MotionBlock[] initialMotionBlocks {
            get {
                LoadAssets();
                return INITIAL_MOTION_SET_DalnevikChan;
            }
        }

        /// <summary>
        /// Holds a two-slot array until LoadAssets first runs, which replaces it with nine blocks.
        /// </summary>
        static MotionBlock[] INITIAL_MOTION_SET_DalnevikChan = new MotionBlock[2];

        /// <summary>
        /// Reloads the default model and rebuilds the motion set from paths given by PathManager;
        /// any file missing at its path leaves that reference null without an error.
        /// </summary>
        public static void LoadAssets() {
            INITIAL_VRM_DalnevikChan = AssetDatabase.LoadAssetAtPath<TextAsset>(System.IO.Path.Combine(PathManager.GetDalnevikChanVRMFilesFolderPath, INITIAL_AVATAR_NAME));
            // Nine blocks: the idle, run and three jump motions loop, the three turn motions play
            // once, and sit loops with collision detection off; all draw the circle shadow and
            // none use an action.
            INITIAL_MOTION_SET_DalnevikChan = new MotionBlock[] {
                new MotionBlock() {
                    hem = AssetDatabase.LoadAssetAtPath<TextAsset>(Path.Combine(PathManager.GetGenericMotionFolderPath, "DalnevikCloud_Idle.hem")),
                    loop = true,
                    drawcircleshadow = true,
                    collisiondetection = true,
                    isUseAction = false,
                    motionName = "Idle"
                },
                new MotionBlock() {
                    hem = AssetDatabase.LoadAssetAtPath<TextAsset>(Path.Combine(PathManager.GetGenericMotionFolderPath, "DalnevikCloud_Jogging.hem")),
                    loop = true,
                    drawcircleshadow = true,
                    collisiondetection = true,
                    isUseAction = false,
                    motionName = "Run"
                },
                new MotionBlock() {
                    hem = AssetDatabase.LoadAssetAtPath<TextAsset>(Path.Combine(PathManager.GetGenericMotionFolderPath, "DalnevikCloud_JumpUp.hem")),
                    loop = true,
                    drawcircleshadow = true,
                    collisiondetection = true,
                    isUseAction = false,
                    motionName = "JumpUp"
                },
                new MotionBlock() {
                    hem = AssetDatabase.LoadAssetAtPath<TextAsset>(Path.Combine(PathManager.GetGenericMotionFolderPath, "DalnevikCloud_JumpAir.hem")),
                    loop = true,
                    drawcircleshadow = true,
                    collisiondetection = true,
                    isUseAction = false,
                    motionName = "JumpAir"
                },
                new MotionBlock() {
                    hem = AssetDatabase.LoadAssetAtPath<TextAsset>(Path.Combine(PathManager.GetGenericMotionFolderPath, "DalnevikCloud_JumpLand.hem")),
                    loop = true,
                    drawcircleshadow = true,
                    collisiondetection = true,
                    isUseAction = false,
                    motionName = "JumpLand"
                },
                new MotionBlock() {
                    hem = AssetDatabase.LoadAssetAtPath<TextAsset>(Path.Combine(PathManager.GetGenericMotionFolderPath, "DalnevikCloud_TurnRight.hem")),
                    loop = false,
                    drawcircleshadow = true,
                    collisiondetection = true,
                    isUseAction = false,
                    motionName = "TurnRight"
                },
                new MotionBlock() {
                    hem = AssetDatabase.LoadAssetAtPath<TextAsset>(Path.Combine(PathManager.GetGenericMotionFolderPath, "DalnevikCloud_TurnLeft.hem")),
                    loop = false,
                    drawcircleshadow = true,
                    collisiondetection = true,
                    isUseAction = false,
                    motionName = "TurnLeft"
                },
                new MotionBlock() {
                    hem = AssetDatabase.LoadAssetAtPath<TextAsset>(Path.Combine(PathManager.GetGenericMotionFolderPath, "DalnevikCloud_TurnBack.hem")),
                    loop = false,
                    drawcircleshadow = true,
                    collisiondetection = true,
                    isUseAction = false,
                    motionName = "TurnBack"
                },
                new MotionBlock() {
                    hem = AssetDatabase.LoadAssetAtPath<TextAsset>(Path.Combine(PathManager.GetGenericMotionFolderPath , "DalnevikCloud_sit.hem")),
                    loop = true,
                    drawcircleshadow = true,
                    collisiondetection = false,
                    isUseAction = false,
                    motionName = "Sit"
                }
            };
        }

        /// <summary>
        /// Shared layout constants; SELECT_BUTTON_WIDTH sizes every select button and is subtracted
        /// from the field width beside it.
        /// </summary>
        static class LayoutComponent {
            public static readonly float SELECT_BUTTON_WIDTH = 60;
            public static readonly float DEFAULT_BUTTON_HEIGHT = 20;
            public static readonly float ACTION_HEIGHT = 200;

            public static readonly Color BACK_GROUND_COLOR = new Color(0.117f, 0.117f, 0.117f, 1f);
        }

        /// <summary>
        /// RADIO_BUTTON_HEIGHT is the height of the tab toolbar row drawn by DrawReorderList and
        /// added by GetSelectedHeight.
        /// </summary>
        public static class ReorderablelistLayout {
            public const float RADIO_BUTTON_HEIGHT = 15;
        }

        /// <summary>
        /// Rect-based toolbar; returns the clicked index, or the given selection if none was
        /// clicked.
        /// </summary>
        public static int DrawToolbarButton(Rect rect, int selection, string[] tagTiles) {
            var result = GUI.Toolbar(rect, selection, tagTiles);
            return result;
        }

        /// <summary>
        /// Height a host should reserve for DrawReorderList with the same selection: the tab's
        /// content height plus the toolbar row. Example: tab 1 with a motion height of 380 gives
        /// 380 + 15 = 395.
        /// </summary>
        public static float GetSelectedHeight(SerializedObject serObjp, ReorderableList motions, ReorderableList emotions, ReorderableList objectOnAvatar, int selection) {
            float addFlagHeight = ReorderablelistLayout.RADIO_BUTTON_HEIGHT;

            switch (selection) {
                case 0:
                    return GetAvatarHeight(serObjp) + addFlagHeight;
                case 1:
                    return GetMotionHeight(serObjp, motions) + addFlagHeight;
                case 2:
                    return GetAvatarObjectHeight(serObjp, objectOnAvatar) + addFlagHeight;
                default:
                    return addFlagHeight;
            }
        }

        /// <summary>
        /// Measures the first motion's six fields and spacing and multiplies by the element count,
        /// so every element is taken to be as tall as element 0. Example: three motions of 100 each
        /// with header and footer 20 give 300 + 20 + 3 × 20 = 380.
        /// </summary>
        private static float GetMotionHeight(SerializedObject objProp, ReorderableList innerList) {
            float height = 0;
            var motions = objProp.FindProperty("motions");
            float el = 0;
            // With no motions the per-element height stays 0.
            if (motions.arraySize > 0) {

                var element = motions.GetArrayElementAtIndex(0);
                el += EditorGUI.GetPropertyHeight(element.FindPropertyRelative("motionName"));
                el += EditorGUI.GetPropertyHeight(element.FindPropertyRelative("hem"));
                el += EditorGUI.GetPropertyHeight(element.FindPropertyRelative("loop"));
                el += EditorGUI.GetPropertyHeight(element.FindPropertyRelative("isUseAction"));
                el += EditorGUI.GetPropertyHeight(element.FindPropertyRelative("drawcircleshadow"));
                el += EditorGUI.GetPropertyHeight(element.FindPropertyRelative("collisiondetection"));
                el += EditorGUIUtility.standardVerticalSpacing * 6;

            }
            if (innerList != null) {
                // Without a list the result is 0 even if motions exist.
                height += motions.arraySize * el + innerList.headerHeight + innerList.footerHeight * 3;
            }
            return height;
        }

        /// <summary>
        /// Height of the objects tab: four single lines with spacing as a base, plus for each
        /// element the heights of six named properties each followed by one spacing.
        /// </summary>
        private static float GetAvatarObjectHeight(SerializedObject serObj , ReorderableList innerList) {
            // Returned alone when no list is given.
            float height = (EditorGUIUtility.singleLineHeight + EditorGUIUtility.standardVerticalSpacing) * 4;   //first line

            if (innerList == null) return height;

            string[] targetProperties = { "name", "objecttype", "heoOrHep", "posInEditor", "rotateInEditor" ,"target" };
            // Walks every element in the list and sums property height plus spacing for each named
            // property.
            float height2 = Enumerable.Range(0, innerList.count)
                                      .Select(x => innerList.serializedProperty.GetArrayElementAtIndex(x))
                                      .SelectMany(property => targetProperties.Select(name => property.FindPropertyRelative(name)))
                                      .Sum(x => EditorGUI.GetPropertyHeight(x) + EditorGUIUtility.standardVerticalSpacing);
            // Adds one spacing between neighbouring elements; with an empty list this term is one
            // negative spacing.
            return height2 +
                   EditorGUIUtility.standardVerticalSpacing * (innerList.count - 1) +
                   height;
        }

        /// <summary>
        /// Height of the avatar tab, following the rows of the static DrawAvatar: mode toggle, one
        /// or three file rows, avatar type, two thumbnails, then one line for the info box, each
        /// with its spacing.
        /// </summary>
        private static float GetAvatarHeight(SerializedObject prop) {
            float height = 0;

            var fileModeProp = prop.FindProperty("fileMode");
            height += EditorGUI.GetPropertyHeight(fileModeProp) + EditorGUIUtility.standardVerticalSpacing;

            if (fileModeProp.intValue == 0) {
                var vrmProp = prop.FindProperty("vrm");
                height += EditorGUI.GetPropertyHeight(vrmProp) + EditorGUIUtility.standardVerticalSpacing;
            }
            else {
                var pngDataProp = prop.FindProperty("hrmPng");
                height += EditorGUI.GetPropertyHeight(pngDataProp) + EditorGUIUtility.standardVerticalSpacing;

                var astcDataProp = prop.FindProperty("hrmAstc");
                height += EditorGUI.GetPropertyHeight(astcDataProp) + EditorGUIUtility.standardVerticalSpacing;

                var etc2DataProp = prop.FindProperty("hrmEtc2");
                height += EditorGUI.GetPropertyHeight(etc2DataProp) + EditorGUIUtility.standardVerticalSpacing;
            }
            var avatarType = prop.FindProperty("avatar_type");
            height += EditorGUI.GetPropertyHeight(avatarType) + EditorGUIUtility.standardVerticalSpacing;

            var thumbnailProp = prop.FindProperty("thumbnail");
            height += EditorGUI.GetPropertyHeight(thumbnailProp) + EditorGUIUtility.standardVerticalSpacing;

            var en_thumbnailProp = prop.FindProperty("en_thumbnail");
            height += EditorGUI.GetPropertyHeight(en_thumbnailProp) + EditorGUIUtility.standardVerticalSpacing;
            // The final single line with spacing accounts for the help box.
            height += EditorGUIUtility.singleLineHeight + EditorGUIUtility.standardVerticalSpacing;

            return height;
        }

        /// <summary>
        /// Draws the tab toolbar and the selected tab inside the given Rect and returns the
        /// possibly changed selection, which the caller must keep because these static helpers hold
        /// no state.
        /// </summary>
        public static int DrawReorderList(Rect rect, ReorderableList motions , ReorderableList emotions, ReorderableList objectOnAvatars , SerializedObject cachedSerializedObject, int selection) {
            Rect tagRect = new Rect(rect.x, rect.y + EditorGUIUtility.standardVerticalSpacing, rect.width, ReorderablelistLayout.RADIO_BUTTON_HEIGHT);

            var tagTiles = new string[]{
                TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_AvatarVRM"),
                TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Motion"),
                TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects")
            };

            // The toolbar sits one spacing below the top of the Rect.
            selection = DrawToolbarButton(tagRect, selection, tagTiles);

            // The content area is whatever is left below the toolbar.
            Rect reorderableRect = new Rect(rect.x, tagRect.yMax, rect.width, rect.height - tagRect.height - EditorGUIUtility.standardVerticalSpacing);

            // Any edit in the drawn tab is applied at once, since there is no OnInspectorGUI pass
            // around this call to do it.
            using (var change = new EditorGUI.ChangeCheckScope()) {
                switch (selection) {
                    case 0:
                        DrawAvatar(reorderableRect, cachedSerializedObject);
                        break;
                    case 1:
                        EditorGUI.BeginDisabledGroup(
                            AssetDatabase.GetAssetPath(cachedSerializedObject.targetObject) == AssetDatabase.GUIDToAssetPath(DEFAULT_AVATAR_GUID) ||
                            AssetDatabase.GetAssetPath(cachedSerializedObject.targetObject) == AssetDatabase.GUIDToAssetPath(DEFAULT_LESSERMokuri_GUID) ||
                            AssetDatabase.GetAssetPath(cachedSerializedObject.targetObject) == AssetDatabase.GUIDToAssetPath(DEFAULT_DalnevikChan2_GUID) ||
                            AssetDatabase.GetAssetPath(cachedSerializedObject.targetObject) == AssetDatabase.GUIDToAssetPath(DEFAULT_Vketnyan_GUID)
                        );
                        // Either list may be null, and then that tab draws nothing; tab 0 gets its
                        // disabled check inside DrawAvatar.
                        motions?.DoList(reorderableRect);
                        EditorGUI.EndDisabledGroup();
                        break;
                    case 2:
                        EditorGUI.BeginDisabledGroup(
                            AssetDatabase.GetAssetPath(cachedSerializedObject.targetObject) == AssetDatabase.GUIDToAssetPath(DEFAULT_AVATAR_GUID) ||
                            AssetDatabase.GetAssetPath(cachedSerializedObject.targetObject) == AssetDatabase.GUIDToAssetPath(DEFAULT_LESSERMokuri_GUID) ||
                            AssetDatabase.GetAssetPath(cachedSerializedObject.targetObject) == AssetDatabase.GUIDToAssetPath(DEFAULT_DalnevikChan2_GUID) ||
                            AssetDatabase.GetAssetPath(cachedSerializedObject.targetObject) == AssetDatabase.GUIDToAssetPath(DEFAULT_Vketnyan_GUID)
                        );
                        objectOnAvatars?.DoList(reorderableRect);
                        EditorGUI.EndDisabledGroup();
                        break;
                    default:
                        break;
                }
                if (change.changed) {
                    cachedSerializedObject.ApplyModifiedProperties();
                }
            }

            // Returned so the host can store the tab chosen on this pass.
            return selection;
        }

        /// <summary>
        /// Rect version of the avatar tab; every row's Rect is computed before drawing, and only
        /// the rows for the current file mode are drawn.
        /// </summary>
        public static void DrawAvatar(Rect rect, SerializedObject serializedObject) {
            float labelWidth = EditorGUIUtility.labelWidth;

            // Show VRM/hrm
            var modeRect = new Rect(rect.x, rect.y, rect.width, EditorGUIUtility.singleLineHeight);
            var labelR = new Rect(modeRect.x, modeRect.y, labelWidth, modeRect.height);
            var popupR = new Rect(modeRect.x + labelWidth, modeRect.y, modeRect.width - labelWidth, modeRect.height);

            // Width of each field when a select button and one spacing sit to its right.
            float selectButtonWidth = rect.width - EditorGUIUtility.standardVerticalSpacing - LayoutComponent.SELECT_BUTTON_WIDTH;

            var fileModeProp = serializedObject.FindProperty("fileMode");
            // The whole tab is disabled for the four default assets; the group ends before the
            // info box.
            EditorGUI.BeginDisabledGroup(
                    AssetDatabase.GetAssetPath(serializedObject.targetObject) == AssetDatabase.GUIDToAssetPath(DEFAULT_AVATAR_GUID) ||
                    AssetDatabase.GetAssetPath(serializedObject.targetObject) == AssetDatabase.GUIDToAssetPath(DEFAULT_LESSERMokuri_GUID) ||
                    AssetDatabase.GetAssetPath(serializedObject.targetObject) == AssetDatabase.GUIDToAssetPath(DEFAULT_DalnevikChan2_GUID) ||
                    AssetDatabase.GetAssetPath(serializedObject.targetObject) == AssetDatabase.GUIDToAssetPath(DEFAULT_Vketnyan_GUID)
                );

            var content = new GUIContent(TranslationDatabase.GetTranslation("HEOObject_FileMode"));
            EditorGUI.LabelField(labelR, content);
            // Writes the toolbar result straight into "fileMode": 0 for .vrm, 1 for .hrm.
            fileModeProp.intValue = GUI.Toolbar(popupR, fileModeProp.intValue, PopupWord);
            var vrmProp = serializedObject.FindProperty("vrm");
            var vrmPHeight = EditorGUI.GetPropertyHeight(vrmProp);

            // The .vrm row and the first .hrm row both start just below the mode row, since labelR
            // has the same top and height as modeRect; only one of them is drawn.
            var obRect = new Rect(
                rect.x,
                modeRect.yMax + EditorGUIUtility.standardVerticalSpacing,
                selectButtonWidth,
                vrmPHeight
            );

            var selectRect = new Rect(
                obRect.xMax + EditorGUIUtility.standardVerticalSpacing,
                obRect.y,
                LayoutComponent.SELECT_BUTTON_WIDTH,
                vrmPHeight
            );

            var pngDataProp = serializedObject.FindProperty("hrmPng");
            var pngDPHeight = EditorGUI.GetPropertyHeight(pngDataProp);
            // The three .hrm rows chain downward, each starting one spacing below the previous
            // row's bottom.
            var pngDataRect = new Rect(
                rect.x,
                labelR.yMax + EditorGUIUtility.standardVerticalSpacing,
                selectButtonWidth,
                pngDPHeight
            );

            var pngDataSelectRect = new Rect(
                pngDataRect.xMax + EditorGUIUtility.standardVerticalSpacing,
                pngDataRect.y,
                LayoutComponent.SELECT_BUTTON_WIDTH,
                pngDPHeight
            );

            var astcDataProp = serializedObject.FindProperty("hrmAstc");
            var astcDPHeight = EditorGUI.GetPropertyHeight(astcDataProp);
            var astcDataRect = new Rect(
                rect.x,
                pngDataRect.yMax + EditorGUIUtility.standardVerticalSpacing,
                selectButtonWidth,
                astcDPHeight
            );

            var astcDataSelectRect = new Rect(
                astcDataRect.xMax + EditorGUIUtility.standardVerticalSpacing,
                astcDataRect.y,
                LayoutComponent.SELECT_BUTTON_WIDTH,
                astcDPHeight
            );

            var etc2DataProp = serializedObject.FindProperty("hrmEtc2");
            var etc2DPHeight = EditorGUI.GetPropertyHeight(etc2DataProp);
            var etc2DataRect = new Rect(
                rect.x,
                astcDataRect.yMax + EditorGUIUtility.standardVerticalSpacing,
                selectButtonWidth,
                etc2DPHeight
            );

            var etc2DataSelectRect = new Rect(
                etc2DataRect.xMax + EditorGUIUtility.standardVerticalSpacing,
                etc2DataRect.y,
                LayoutComponent.SELECT_BUTTON_WIDTH,
                etc2DPHeight
            );

            // Mode 0 draws the .vrm row; any other value draws the three .hrm rows.
            if (fileModeProp.intValue == 0) {
                EditorGUI.PropertyField(obRect, vrmProp, new GUIContent(".vrm"));

                if (GUI.Button(selectRect,"Select")) {
                    EditorWindow.GetWindow<FilteredObjectSelector>(false, TranslationDatabase.GetTranslation("General_Select")).Set((s) => s.EndsWith(".vrm"), (asset) => {
                        vrmProp.objectReferenceValue = asset;
                        serializedObject.ApplyModifiedProperties();
                    });
                }
            }
            else {
                EditorGUI.PropertyField(pngDataRect, pngDataProp, new GUIContent(".hrm Png"));

                if (GUI.Button(pngDataSelectRect, "Select")) {
                    EditorWindow.GetWindow<FilteredObjectSelector>(false, TranslationDatabase.GetTranslation("General_Select")).Set((s) => s.EndsWith(".hrm"), (asset) => {
                        pngDataProp.objectReferenceValue = asset;
                        serializedObject.ApplyModifiedProperties();
                    });
                }

                EditorGUI.PropertyField(astcDataRect, astcDataProp, new GUIContent(".hrm Astc"));

                if (GUI.Button(astcDataSelectRect, "Select")) {
                    EditorWindow.GetWindow<FilteredObjectSelector>(false, TranslationDatabase.GetTranslation("General_Select")).Set((s) => s.EndsWith(".hrm"), (asset) => {
                        astcDataProp.objectReferenceValue = asset;
                        serializedObject.ApplyModifiedProperties();
                    });
                }

                EditorGUI.PropertyField(etc2DataRect, etc2DataProp, new GUIContent(".hrm Etc2"));

                if (GUI.Button(etc2DataSelectRect, "Select")) {
                    EditorWindow.GetWindow<FilteredObjectSelector>(false, TranslationDatabase.GetTranslation("General_Select")).Set((s) => s.EndsWith(".hrm"), (asset) => {
                        etc2DataProp.objectReferenceValue = asset;
                        serializedObject.ApplyModifiedProperties();
                    });
                }
            }

            var avatarType = serializedObject.FindProperty("avatar_type");
            var avatarTypePHeight = EditorGUI.GetPropertyHeight(avatarType);
            // The avatar-type row follows the last file row drawn: the .vrm row in mode 0,
            // otherwise the etc2 row.
            var avatarTypeRect = new Rect(
                rect.x,
                fileModeProp.intValue == 0 ? obRect.yMax + EditorGUIUtility.standardVerticalSpacing : etc2DataRect.yMax + EditorGUIUtility.standardVerticalSpacing,
                selectButtonWidth,
                avatarTypePHeight
            );
            // Uses the Rect overload, which writes the chosen type only when the popup changes.
            AvatarFileEditor.DrawAvatarType(avatarTypeRect, serializedObject);

            var thumbnailProp = serializedObject.FindProperty("thumbnail");
            var thumbPHeight = EditorGUI.GetPropertyHeight(thumbnailProp);
            var thumbRect = new Rect(
                rect.x,
                avatarTypeRect.yMax + EditorGUIUtility.standardVerticalSpacing,
                selectButtonWidth,
                thumbPHeight
            );

            var thumbSelectRect = new Rect(
                thumbRect.xMax + EditorGUIUtility.standardVerticalSpacing,
                thumbRect.y,
                LayoutComponent.SELECT_BUTTON_WIDTH,
                thumbPHeight
            );
            EditorGUI.PropertyField(thumbRect, thumbnailProp, new GUIContent(TranslationDatabase.GetTranslation("HEOWorldSetting_Avarars_Thumbnail")));
            if (GUI.Button(thumbSelectRect, "Select")) {
                EditorWindow.GetWindow<FilteredObjectSelector>(false, TranslationDatabase.GetTranslation("General_Select")).Set((s) => s.EndsWith(".png"), (asset) => {
                    thumbnailProp.objectReferenceValue = asset;
                    serializedObject.ApplyModifiedProperties();
                });
            }

            var en_thumbnailProp = serializedObject.FindProperty("en_thumbnail");
            var en_thumbPHeight = EditorGUI.GetPropertyHeight(en_thumbnailProp);
            var en_thumbRect = new Rect(
                rect.x,
                thumbRect.yMax + EditorGUIUtility.standardVerticalSpacing,
                selectButtonWidth,
                en_thumbPHeight
            );

            var en_thumbSelectRect = new Rect(
                en_thumbRect.xMax + EditorGUIUtility.standardVerticalSpacing,
                en_thumbRect.y,
                LayoutComponent.SELECT_BUTTON_WIDTH,
                en_thumbPHeight
            );
            EditorGUI.PropertyField(en_thumbRect, en_thumbnailProp, new GUIContent(TranslationDatabase.GetTranslation("HEOWorldSetting_Avarars_en_Thumbnail")));
            if (GUI.Button(en_thumbSelectRect, "Select")) {
                EditorWindow.GetWindow<FilteredObjectSelector>(false, TranslationDatabase.GetTranslation("General_Select")).Set((s) => s.EndsWith(".png"), (asset) => {
                    en_thumbnailProp.objectReferenceValue = asset;
                    serializedObject.ApplyModifiedProperties();
                });
            }
            // Closing the group here keeps the info box below enabled for the default assets too.
            EditorGUI.EndDisabledGroup();
            EditorGUI.HelpBox(new Rect(rect.x, en_thumbRect.yMax + EditorGUIUtility.standardVerticalSpacing, rect.width, EditorGUIUtility.singleLineHeight),
                TranslationDatabase.GetTranslation("AvatarFile_Thumbnail_Info"), MessageType.Info);
        }
    }
}
