/*
 * Draws the inspector for MyAvatarsSetting. The use flag and the NSFW and polygon filters go
 * through serialized properties. Motions and objects are shown in two ReorderableLists bound
 * directly to the target's live myavatar lists. Each element's draw callback lays out its rows by
 * hand, matching the heights its height callback returns. It writes values straight into the list
 * items, recording undo first and marking the target dirty when anything changed. OnEnable
 * rebuilds both lists and subscribes to ActionTypePopup.ActionSelected, and OnDisable
 * unsubscribes. Files picked through FilteredObjectSelector raise the static FileSelected event.
 */
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Builder;
using System.Collections.Generic;
using System.Security.Principal;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;
using ALVERIX.SolvaZo.Core;
using ObjectOnAvatar = ALVERIX.SolvaZo.Builder.Model.ObjectOnAvatar;

namespace ALVERIX.SolvaZo.UI
{
    [CustomEditor(typeof(MyAvatarsSetting))]
    public class MyAvatarsSettingEditor : AWorldSettingEditor
    {
        /// <summary>
        /// Both lists wrap the target's live List objects rather than serialized properties. Edits
        /// therefore bypass serializedObject, which is why the draw callbacks call
        /// Undo.RecordObject and SetDirty themselves.
        /// </summary>
        public ReorderableList reorderbleMotions;
        public ReorderableList reorderbleObject;
        /// <summary>
        /// Width taken from the right of a field row to place its Select button; the field beside
        /// it shrinks by the same amount.
        /// </summary>
        public static readonly float SELECT_BUTTON_WIDTH = 60f;

        protected override string ComponentTitle => TranslationDatabase.GetTranslation("MyAvatarSetting_Title");
        protected override string HelpButtonURL_Path => "DalnevikCloudSettings/MyAvatarSettings";

        /// <summary>
        /// Wraps myavatar.motions with dragging, header, add and remove all enabled. The four
        /// callbacks forward to MotionHeightCallback and MotionBlockDrawCallback or draw translated
        /// labels. OnEnable calls this before any draw, since DrawCustomInspector uses
        /// reorderbleMotions without a null check.
        /// </summary>
        public void InitialzeMotionList()
        {
            MyAvatarsSetting myAvatarsSetting = (MyAvatarsSetting)target;
            reorderbleMotions = new ReorderableList(myAvatarsSetting.myavatar.motions, typeof(MotionBlock), true, true, true, true)
            {
                drawHeaderCallback = (Rect rect) =>
                {
                    EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Motion"));
                },
                drawNoneElementCallback = (Rect rect) =>
                {
                    EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("HEOActionTrigger_ListIsEmpty"));
                },
                elementHeightCallback = (int index) =>
                {
                    return MotionHeightCallback(index);
                    
                },
                drawElementCallback = (Rect rect, int index, bool selected, bool focused) =>
                {
                    MotionBlockDrawCallback(rect, index);
                }
            };
        }
        
        /// <summary>
        /// Same setup as the motion list, but over myavatar.objects, with ObjectHeightCallback and
        /// ObjectOnAvatarDrawCallback.
        /// </summary>
        public void InitialzeObjectList()
        {
            MyAvatarsSetting myAvatarsSetting = (MyAvatarsSetting)target;
            reorderbleObject = new ReorderableList(myAvatarsSetting.myavatar.objects, typeof(ObjectOnAvatar), true, true, true, true)
            {
                drawHeaderCallback = (Rect rect) =>
                {
                    EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects"));
                },
                drawNoneElementCallback = (Rect rect) =>
                {
                    EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("HEOActionTrigger_ListIsEmpty"));
                },
                elementHeightCallback = (int index) =>
                {
                    return ObjectHeightCallback(index);
                    
                },
                drawElementCallback = (Rect rect, int index, bool selected, bool focused) =>
                {
                    ObjectOnAvatarDrawCallback(rect, index);
                }
            };
        }
        
        /// <summary>
        /// Returns a fixed height per element. It is one text line for an empty list, 8 lines plus
        /// 18 spacings in narrow mode, and 6 lines plus 16 spacings in wide mode. With a line
        /// height of 14 and spacing of 2, that gives 148 and 116. The extra height in narrow mode
        /// covers the Vector3 fields, which the draw callback pushes down.
        /// </summary>
        private float ObjectHeightCallback(int index)
        {
            //要素が無効な場合のハイトを追加
            MyAvatarsSetting myAvatarsSetting = (MyAvatarsSetting)target;
            if (myAvatarsSetting.myavatar.objects.Count <= 0)
            {
                return EditorStyles.textField.lineHeight;
            }
            if(!EditorGUIUtility.wideMode)
            {
                return EditorStyles.textField.lineHeight * (2 + (2 * 3))
                + EditorGUIUtility.standardVerticalSpacing * 18;
            }

            return EditorStyles.textField.lineHeight * (2 + (2 * 2))
                + EditorGUIUtility.standardVerticalSpacing * 16;
        }
        /// <summary>
        /// Six rows of content (name, file, loop, action, circle shadow, collision) need 6 lines
        /// plus 7 spacings. With a line height of 14 and spacing of 2, that gives 84 + 14 = 98.
        /// </summary>
        private float MotionHeightCallback(int index)
        {
            //要素が無効な場合のハイトを追加
            MyAvatarsSetting myAvatarsSetting = (MyAvatarsSetting)target;
            if (myAvatarsSetting.myavatar.motions.Count <= 0)
            {
                return EditorStyles.textField.lineHeight;
            }

            return EditorStyles.textField.lineHeight * (2 + (2 * 2))
                + EditorGUIUtility.standardVerticalSpacing * 7;
        }
        private void ObjectOnAvatarDrawCallback(Rect rect, int index)
        {
            MyAvatarsSetting myAvatarsSetting = (MyAvatarsSetting)target;
            // Recorded before the fields write their new values, so undo restores the old ones.
            Undo.RecordObject(myAvatarsSetting, "Set value");
            // Paired with EndChangeCheck at the end, so the whole element's fields count as one
            // change test.
            EditorGUI.BeginChangeCheck();
            // objList is the target's own list, so each assignment below changes the asset
            // directly.
            List<ObjectOnAvatar> objList = myAvatarsSetting.myavatar.objects;

            //---------------//
            //1行目
            var texrecttmp = new Rect(rect.x, rect.y + EditorGUIUtility.standardVerticalSpacing, rect.width, EditorStyles.textField.lineHeight);

            //2行目
            var texrectF = ReorderableListSpacer.GetNextRect(texrecttmp);
            var audioRect = ReorderableListSpacer.GetNextRect(texrectF);

            //3行目
            var texrect = new Rect(rect.x, texrectF.yMax + (EditorGUIUtility.standardVerticalSpacing * 2), rect.width - SELECT_BUTTON_WIDTH, EditorStyles.objectField.lineHeight);
            // The button sits just right of the narrowed file field, two spacings away, on the
            // same row.
            var changeTargetButton = new Rect(texrect.xMax + (EditorGUIUtility.standardVerticalSpacing * 2), texrect.y, SELECT_BUTTON_WIDTH, EditorStyles.objectField.lineHeight);

            //4,5行目
            var texpos = ReorderableListSpacer.GetNextRect(audioRect);
            var texrot = ReorderableListSpacer.GetNextRect(texpos);
            var targetRect = new Rect(rect.x, ReorderableListSpacer.GetNextHeight(texrot) + 2f, rect.width - SELECT_BUTTON_WIDTH, EditorStyles.textField.lineHeight);
            // The bone Select button is placed beside the target field with the same two-spacing
            // gap.
            var changeTargetButton2 = new Rect(targetRect.xMax + (EditorGUIUtility.standardVerticalSpacing * 2), targetRect.y, SELECT_BUTTON_WIDTH, EditorStyles.textField.lineHeight);

            objList[index].name = EditorGUI.TextField(texrecttmp, TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_Name"), objList[index].name);
            objList[index].objecttype = (ALVERIX.SolvaZo.Builder.Model.ObjectType)EditorGUI.EnumPopup(texrectF, TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_ObjectType"), objList[index].objecttype);

            // The object type decides which file field appears. heo and hep share heoOrHep
            // but filter for .heo and .hep files. Any other type edits audioClip on the second row
            // instead.
            if (objList[index].objecttype == ALVERIX.SolvaZo.Builder.Model.ObjectType.heo)
            {
                objList[index].heoOrHep = EditorGUI.ObjectField(texrect, TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_File"), objList[index].heoOrHep, typeof(TextAsset), false) as TextAsset;
                // The callback captures objList and index, writes the picked asset into that same
                // item, then raises FileSelected. EndsWith is case-sensitive here, so a name
                // ending in ".HEO" is filtered out.
                if (VKCEditorUIHelper.ChangelessButton(changeTargetButton))
                {
                    EditorWindow.GetWindow<FilteredObjectSelector>(true, TranslationDatabase.GetTranslation("General_Select")).Set(new FileNameFilter(s => s.EndsWith(".heo")), asset =>
                    {
                        objList[index].heoOrHep = asset as TextAsset;
                        OnFileSelected();
                    });
                }
            }
            else if (objList[index].objecttype == ALVERIX.SolvaZo.Builder.Model.ObjectType.hep)
            {
                objList[index].heoOrHep = EditorGUI.ObjectField(texrect, TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_File"), objList[index].heoOrHep, typeof(TextAsset), false) as TextAsset;
                if (VKCEditorUIHelper.ChangelessButton(changeTargetButton))
                {
                    // Same picker as the heo branch, but only names ending in ".hep" are offered.
                    EditorWindow.GetWindow<FilteredObjectSelector>(true, TranslationDatabase.GetTranslation("General_Select")).Set(new FileNameFilter(s => s.EndsWith(".hep")), asset =>
                    {
                        objList[index].heoOrHep = asset as TextAsset;
                        OnFileSelected();
                    });
                }
            }
            else
            {
                objList[index].audioClip = EditorGUI.ObjectField(audioRect, TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_File"), objList[index].audioClip, typeof(AudioClip), false) as AudioClip;
            }

            if (!EditorGUIUtility.wideMode)
            {
                // In narrow mode each Vector3Field takes two lines. The rotation row is moved down
                // two lines plus four spacings below the position row, and the target row two
                // lines plus five spacings below that, matching the narrow height in
                // ObjectHeightCallback.
                texrot.y = texpos.y + EditorStyles.textField.lineHeight * 2 + (EditorGUIUtility.standardVerticalSpacing * 4);
                targetRect.y = texrot.y + EditorStyles.textField.lineHeight * 2 + (EditorGUIUtility.standardVerticalSpacing * 5);
            }

            objList[index].posInEditor = EditorGUI.Vector3Field(texpos, TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_Pos"), objList[index].posInEditor);
            objList[index].rotateInEditor = EditorGUI.Vector3Field(texrot, TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_Rotate"), objList[index].rotateInEditor);
            objList[index].target = EditorGUI.TextField(targetRect, TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_Target"), objList[index].target);

            if (VKCEditorUIHelper.ChangelessButton(changeTargetButton2))
            {
                // Opens bone selection for this element, passing the setting and the element's
                // index.
                SelectBoneWindow.Open(myAvatarsSetting, index);
            }
            //----------------//
            // The target is marked dirty only when a field in this row changed, so the direct list
            // edits get saved.
            if (EditorGUI.EndChangeCheck())
            {
                serializedObject.ApplyModifiedProperties();
                EditorUtility.SetDirty(myAvatarsSetting);
            }
        }

        /// <summary>
        /// Lays out six stacked rows for one motion. The action button shares the fourth row with
        /// the "use action" toggle. Values are written straight into the live motions list, with
        /// undo and dirty handling done the same way as for objects.
        /// </summary>
        private void MotionBlockDrawCallback(Rect rect,int index)
        {
            MyAvatarsSetting myAvatarsSetting = (MyAvatarsSetting)target;
            // Recorded before any field writes, so undo restores the motion's previous values.
            Undo.RecordObject(myAvatarsSetting, "Set value");
            EditorGUI.BeginChangeCheck();
            List<MotionBlock> motionList = myAvatarsSetting.myavatar.motions;
 
            //---------------//
            //1行目
            var texrecttmp = new Rect(rect.x, rect.y + EditorGUIUtility.standardVerticalSpacing, rect.width, EditorStyles.textField.lineHeight);
            //2行目
            var texrect = new Rect(rect.x, texrecttmp.yMax + EditorGUIUtility.standardVerticalSpacing, rect.width - SELECT_BUTTON_WIDTH, EditorStyles.objectField.lineHeight);
            var changeFileButton = new Rect(texrect.xMax + EditorGUIUtility.standardVerticalSpacing, texrect.y, SELECT_BUTTON_WIDTH, EditorStyles.objectField.lineHeight);
            //3行目
            var texrectF = new Rect(rect.x, texrect.yMax + EditorGUIUtility.standardVerticalSpacing,
                rect.width, EditorStyles.toggle.lineHeight);
            //4行目
            var loopRect = new Rect(rect.x, texrectF.yMax + EditorGUIUtility.standardVerticalSpacing,
                rect.width - SELECT_BUTTON_WIDTH, EditorStyles.toggle.lineHeight);
            var isActionButton = new Rect(loopRect.xMax + EditorGUIUtility.standardVerticalSpacing, loopRect.y,
                SELECT_BUTTON_WIDTH, loopRect.height);

            //5行目
            var drawcircle = new Rect(rect.x, loopRect.yMax + EditorGUIUtility.standardVerticalSpacing,
                rect.width, EditorStyles.toggle.lineHeight);
            var collisiondetection = new Rect(rect.x, drawcircle.yMax + EditorGUIUtility.standardVerticalSpacing,
                rect.width, EditorStyles.toggle.lineHeight);

            motionList[index].motionName = EditorGUI.TextField(texrecttmp, TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_MotionName"), motionList[index].motionName);
            motionList[index].hem = EditorGUI.ObjectField(texrect, TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_MotionHEM"), motionList[index].hem, typeof(TextAsset), false) as TextAsset;
            if (VKCEditorUIHelper.ChangelessButton(changeFileButton))
            {
                // Only names ending in ".hem" are offered. The callback writes the chosen asset
                // into this motion and raises FileSelected.
                EditorWindow.GetWindow<FilteredObjectSelector>(true, TranslationDatabase.GetTranslation("General_Select")).Set(new FileNameFilter(s => s.EndsWith(".hem")), asset =>
                {
                    motionList[index].hem = asset as TextAsset;
                    OnFileSelected();
                });
            }

            motionList[index].loop = EditorGUI.Toggle(texrectF, TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_MotionLoop"), motionList[index].loop);
            motionList[index].isUseAction = EditorGUI.Toggle(loopRect, TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_MotionUseAction"), motionList[index].isUseAction);
            // The toggle is drawn first, so turning it off greys out the actions button in the
            // same frame.
            EditorGUI.BeginDisabledGroup(!motionList[index].isUseAction);
            if (VKCEditorUIHelper.ChangelessButton(isActionButton))
            {
                // Hands the dialog this motion's own actions list, so edits there change the
                // motion in place.
                MotionActionDialog.OpenDialog(motionList[index].actions);
            }
            EditorGUI.EndDisabledGroup();
            motionList[index].drawcircleshadow = EditorGUI.Toggle(drawcircle, TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_DrawCircleShadow"), motionList[index].drawcircleshadow);
            motionList[index].collisiondetection = EditorGUI.Toggle(collisiondetection, TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_CollisionDetection"), motionList[index].collisiondetection);

            if (EditorGUI.EndChangeCheck())
            {
                serializedObject.ApplyModifiedProperties();
                // Marks the asset dirty so that direct writes to motionList, which
                // serializedObject does not track, are saved.
                EditorUtility.SetDirty(myAvatarsSetting);
            }
        }

        public override void Awake()
        {
            // Only the icon flag is set here; both lists are built in OnEnable.
            DrawIcon = true;
        }
        public override void OnEnable()
        {
            // ActionSelected is static, so each subscription here is matched by an unsubscription
            // in OnDisable to stop calls reaching a disabled editor.
            ActionTypePopup.ActionSelected += SetActionTriggerDirty;
            InitialzeObjectList();
            InitialzeMotionList();
        }
        public override void OnDisable()
        {
            ActionTypePopup.ActionSelected -= SetActionTriggerDirty;
        }

        /// <summary>
        /// Runs when an action is chosen in ActionTypePopup and marks the target dirty, so the
        /// change is saved.
        /// </summary>
        public void SetActionTriggerDirty()
        {
            EditorUtility.SetDirty(target);
        }

        /// <summary>
        /// Static, so all subscribers hear every file pick from any instance of this editor;
        /// handlers receive no arguments.
        /// </summary>
        public static event FileSelectedDelegate FileSelected;

        public delegate void FileSelectedDelegate();

        private void OnFileSelected()
        {
            FileSelected?.Invoke();
        }

        /// <summary>
        /// Returns early without a login. Otherwise it draws the serialized use and filter fields,
        /// then both reorderable lists. The lists call the height and draw callbacks once per
        /// element.
        /// </summary>
        protected override void DrawCustomInspector()
        {
            if (!LoginManager.getLogin())
            {
                HEOEditorCommon.NotLoginAlert();
                return;
            }

            serializedObject.Update();
            using (var changeCheckScope = new EditorGUI.ChangeCheckScope())
            {
                var _myAvatar = serializedObject.FindProperty("_myavatar");
                var use = _myAvatar.FindPropertyRelative("use");
                DrawProperty("HEOWorldSetting_MyAvatars_Use_MyAvatar", use);   

                EditorGUILayout.LabelField(TranslationDatabase.GetTranslation("HEOWorldSetting_MyAvatars_Filter"), EditorStyles.boldLabel);
                var filter = _myAvatar.FindPropertyRelative("filter");
                // The filter fields are nested properties under _myavatar.filter, each given a
                // translated label.
                DrawProperty("HEOWorldSetting_MyAvatars_Filter_NSFW", filter.FindPropertyRelative("nsfw"));
                DrawProperty("HEOWorldSetting_MyAvatars_Filter_Polygon",  filter.FindPropertyRelative("polygon"));

                // Drawn inside the change check, so list edits also trigger the apply below.
                reorderbleMotions.DoLayoutList();
                reorderbleObject.DoLayoutList();
                // Applies the serialized fields above when their controls raised the GUI change
                // flag.
                if (changeCheckScope.changed) serializedObject.ApplyModifiedProperties();
            }
        }
    }
}
