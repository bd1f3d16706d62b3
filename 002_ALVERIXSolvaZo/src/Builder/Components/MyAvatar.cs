/*
 * Settings for user-supplied avatars: a use flag, a content filter, and lists of motions, emotions
 * and attached objects. In JSON the motions go out through the name-keyed motionDic, the objects
 * as a plain list, and the emotions are ignored. The editor draws motions and objects with
 * ReorderableLists built by the Initialzeâ€¦ methods. Those must be called before drawing and
 * again whenever the wrapped list is replaced, because each list keeps the reference it was given.
 * Select buttons open a FilteredObjectSelector whose callback stores the chosen asset and raises
 * the static FileSelected event.
 */
using System;
using System.Collections.Generic;
using ALVERIX.SolvaZo.Builder.Model;
using ALVERIX.SolvaZo.Core;
using Newtonsoft.Json;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;
using UnityEngine.Scripting.APIUpdating;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [Serializable]
    [MovedFrom(true, "ALVERIX.SolvaZo.Builder.Model", "ALVERIX.SolvaZo.Builder.Components")]
    public class MyAvatar : IExportable
    {
        /// <summary>
        /// Width taken from the right of a row for the Select button next to an object field.
        /// </summary>
        public static readonly float SELECT_BUTTON_WIDTH = 60f;
        [Serializable]
        public class Filter
        {
            public bool nsfw;
            public int polygon = 50000;
        }
        
        [SerializeField] public bool use = true;
        /// <summary>
        /// Created inline, so a new MyAvatar starts with nsfw off and a polygon value of 50000.
        /// </summary>
        [SerializeField] public Filter filter = new Filter();
        [JsonIgnore] [SerializeField] public List<MotionBlock> motions = new List<MotionBlock>();
        /// <summary>
        /// Editor-only drawing state built over motions by InitialzeMotionList. It is not exported.
        /// </summary>
        [JsonIgnore] [SerializeField] public ReorderableList reorderbleMotions;
        [JsonIgnore] [SerializeField] public List<EmotionBlock> emotions = new List<EmotionBlock>();
        [JsonIgnore] [SerializeField] public ReorderableList reorderbleEmotions;
        [SerializeField] public List<ObjectOnAvatar> objects = new List<ObjectOnAvatar>();
        [JsonIgnore] [SerializeField] public ReorderableList reorderbleObject;

        /// <summary>
        /// Unnamed motions map to the empty-string key. A name that appears again, or a second
        /// unnamed motion, replaces the earlier entry, so the last one with that name is exported.
        /// </summary>
        [JsonProperty("motions")]
        public Dictionary<string, MotionBlock> motionDic
        {
            get
            {
                var d = new Dictionary<string, MotionBlock>();
                for (var i = 0; i < motions.Count; i++)
                {
                    // Null and empty names share the empty-string key, because a Dictionary cannot
                    // take a null key.
                    if (string.IsNullOrEmpty(motions[i].motionName))
                    {
                        d[string.Empty] = motions[i];
                    }
                    else
                    {
                        d[motions[i].motionName] = motions[i];
                    }
                }

                return d;
            }
        }

        public delegate void FileSelectedDelegate();

        /// <summary>
        /// Static, so subscribers hear selections made through any MyAvatar instance.
        /// </summary>
        public static event FileSelectedDelegate FileSelected;

        private void OnFileSelected()
        {
            FileSelected?.Invoke();
        }
        
        /// <summary>
        /// The four true flags make the list draggable and give it a header, an add button and a
        /// remove button. Add and remove change motions directly, because the list wraps that same
        /// List.
        /// </summary>
        public void InitialzeMotionList()
        {
            reorderbleMotions = new ReorderableList(this.motions, typeof(MotionBlock), true, true, true, true);
            reorderbleMotions.drawHeaderCallback = rect =>
            {
                EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Motion"));
            };
            reorderbleMotions.drawNoneElementCallback = (rect =>
            {
                EditorGUI.LabelField(rect,
                    TranslationDatabase.GetTranslation("HEOActionTrigger_ListIsEmpty"));
            });
            reorderbleMotions.elementHeightCallback = MotionHeightCallback;
            reorderbleMotions.drawElementCallback = (rect, index, selected, focused) =>
                MotionBlockDrawCallback(rect, index);
        }

        
        /// <summary>
        /// Mirrors InitialzeMotionList for objects, using ObjectOnAvatarDrawCallback and
        /// ObjectHeightCallback.
        /// </summary>
        public void InitialzeObjectList()
        {
            reorderbleObject = new ReorderableList(this.objects, typeof(ObjectOnAvatar), true, true, true, true);
            reorderbleObject.drawHeaderCallback = rect =>
            {
                EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects"));
            };
            reorderbleObject.drawNoneElementCallback = (rect =>
            {
                EditorGUI.LabelField(rect,
                    TranslationDatabase.GetTranslation("HEOActionTrigger_ListIsEmpty"));
            });
            reorderbleObject.elementHeightCallback = ObjectHeightCallback;
            reorderbleObject.drawElementCallback = (rect, index, selected, focused) =>
                ObjectOnAvatarDrawCallback(rect, index);
        }

        /// <summary>
        /// When the list is empty, the only row is the one-line empty label. Otherwise six rows are
        /// drawn, with a spacing above each and one below the last. With a line height of 18 and a
        /// spacing of 2 that is 108 + 14 = 122.
        /// </summary>
        private float ObjectHeightCallback(int index) =>
            objects.Count <= 0 ? EditorStyles.textField.lineHeight :
                EditorStyles.textField.lineHeight * 6 + EditorGUIUtility.standardVerticalSpacing * 7;

        /// <summary>
        /// The six motion rows are name, hem file, loop, use action, circle shadow and collision
        /// detection. They are sized the same way as object rows.
        /// </summary>
        private float MotionHeightCallback(int index) =>
            motions.Count <= 0 ? EditorStyles.textField.lineHeight :
                EditorStyles.textField.lineHeight * 6 + EditorGUIUtility.standardVerticalSpacing * 7;

        private float EmotionHeightCallback(int index) =>
            emotions.Count <= 0 ? EditorStyles.textField.lineHeight :
                EditorStyles.textField.lineHeight * 3 + EditorGUIUtility.standardVerticalSpacing * 5;

        /// <summary>
        /// Lays out rows top to bottom, each below the previous one's yMax. The file row and the
        /// audio row share one slot, since only one of them is drawn for a given object type.
        /// </summary>
        private void ObjectOnAvatarDrawCallback(Rect rect, int index)
        {
            var nameRect = new Rect(rect.x, rect.y + EditorGUIUtility.standardVerticalSpacing, rect.width,
                EditorStyles.textField.lineHeight);
            var objType = new Rect(rect.x, nameRect.yMax + EditorGUIUtility.standardVerticalSpacing, rect.width,
                EditorStyles.objectField.lineHeight);
            // The audio field spans the full width because it has no Select button. The file field
            // below is narrowed by SELECT_BUTTON_WIDTH to make room for one.
            var audioFileRect = new Rect(rect.x, objType.yMax + EditorGUIUtility.standardVerticalSpacing, rect.width,
                EditorStyles.objectField.lineHeight);
            var file = new Rect(rect.x, objType.yMax + EditorGUIUtility.standardVerticalSpacing,
                rect.width - SELECT_BUTTON_WIDTH,
                EditorStyles.objectField.lineHeight);
            var fileButtonRect = new Rect(file.xMax + EditorGUIUtility.standardVerticalSpacing, file.y,
                SELECT_BUTTON_WIDTH, EditorStyles.objectField.lineHeight);
            // Placed below the file row, which has the same height as the audio row, so the lower
            // rows sit in the same place for every object type.
            var posRect = new Rect(rect.x, file.yMax + EditorGUIUtility.standardVerticalSpacing, rect.width,
                EditorStyles.objectField.lineHeight);
            var rotateRect = new Rect(rect.x, posRect.yMax + EditorGUIUtility.standardVerticalSpacing, rect.width,
                EditorStyles.objectField.lineHeight);
            var targetRect = new Rect(rect.x, rotateRect.yMax + EditorGUIUtility.standardVerticalSpacing, rect.width,
                EditorStyles.objectField.lineHeight);
            objects[index].name = EditorGUI.TextField(nameRect,
                TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_Name"), objects[index].name);
            objects[index].objecttype = (ObjectType) EditorGUI.EnumPopup(objType,
                TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_ObjectType"),
                objects[index].objecttype);
            // The heo and hep branches differ only in the extension the selector accepts. Every
            // other object type gets an AudioClip field and no Select button.
            if (objects[index].objecttype == ObjectType.heo)
            {
                objects[index].heoOrHep = EditorGUI.ObjectField(file,
                    TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_File"),
                    objects[index].heoOrHep,
                    typeof(TextAsset),
                    false) as TextAsset;
                if (ChangelessButton(fileButtonRect))
                {
                    var window = EditorWindow.GetWindow<FilteredObjectSelector>(true,
                        TranslationDatabase.GetTranslation("General_Select"));
                    // The callback runs later, when the selector window reports a choice. It
                    // writes to whatever element is at the captured index at that time.
                    window.Set(new FileNameFilter(s => s.EndsWith(".heo")), asset =>
                    {
                        objects[index].heoOrHep = asset as TextAsset;
                        OnFileSelected();
                    });
                }
            }
            else if (objects[index].objecttype == ObjectType.hep)
            {
                objects[index].heoOrHep = EditorGUI.ObjectField(file,
                    TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_File"),
                    objects[index].heoOrHep,
                    typeof(TextAsset),
                    false) as TextAsset;
                if (ChangelessButton(fileButtonRect))
                {
                    var window = EditorWindow.GetWindow<FilteredObjectSelector>(true,
                        TranslationDatabase.GetTranslation("General_Select"));
                    window.Set(new FileNameFilter(s => s.EndsWith(".hep")), asset =>
                    {
                        objects[index].heoOrHep = asset as TextAsset;
                        OnFileSelected();
                    });
                }
            }
            else
            {
                objects[index].audioClip = EditorGUI.ObjectField(audioFileRect,
                    TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_File"),
                    objects[index].audioClip,
                    typeof(AudioClip),
                    false) as AudioClip;
            }

            objects[index].posInEditor = EditorGUI.Vector3Field(posRect,
                TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_Pos"),
                objects[index].posInEditor);
            objects[index].rotateInEditor = EditorGUI.Vector3Field(rotateRect,
                TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_Rotate"),
                objects[index].rotateInEditor);
            objects[index].target = EditorGUI.TextField(targetRect,
                TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_Target"),
                objects[index].target);
        }

        /// <summary>
        /// Shares its row layout with MotionHeightCallback. Changing the number of rows here means
        /// updating that height as well.
        /// </summary>
        private void MotionBlockDrawCallback(Rect rect, int index)
        {
            var motionNameRect = new Rect(rect.x, rect.y + EditorGUIUtility.standardVerticalSpacing, rect.width,
                EditorStyles.textField.lineHeight);
            var motionHemRect = new Rect(rect.x, motionNameRect.yMax + EditorGUIUtility.standardVerticalSpacing,
                rect.width - SELECT_BUTTON_WIDTH, EditorStyles.objectField.lineHeight);
            var motionSelectHemButtonRect = new Rect(motionHemRect.xMax + EditorGUIUtility.standardVerticalSpacing,
                motionHemRect.y,
                SELECT_BUTTON_WIDTH, EditorStyles.objectField.lineHeight);
            var loopRect = new Rect(rect.x, motionHemRect.yMax + EditorGUIUtility.standardVerticalSpacing, rect.width,
                EditorStyles.toggle.lineHeight);
            var useActionFile = new Rect(rect.x, loopRect.yMax + EditorGUIUtility.standardVerticalSpacing,
                rect.width - SELECT_BUTTON_WIDTH, EditorStyles.toggle.lineHeight);
            var selectActionButtonRect = new Rect(useActionFile.xMax + EditorGUIUtility.standardVerticalSpacing,
                useActionFile.y,
                SELECT_BUTTON_WIDTH, useActionFile.height);
            var drawCircleShadow = new Rect(rect.x, useActionFile.yMax + EditorGUIUtility.standardVerticalSpacing,
                rect.width, EditorStyles.toggle.lineHeight);

            var collisonDetecionRect = new Rect(rect.x,
                drawCircleShadow.yMax + EditorGUIUtility.standardVerticalSpacing,
                rect.width, EditorStyles.toggle.lineHeight);
            motions[index].motionName = EditorGUI.TextField(motionNameRect,
                TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_MotionName"), motions[index].motionName);
            motions[index].hem = EditorGUI.ObjectField(motionHemRect,
                    TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_MotionHEM"),
                    motions[index].hem,
                    typeof(TextAsset),
                    false) as
                TextAsset;
            if (ChangelessButton(motionSelectHemButtonRect))
            {
                var window = EditorWindow.GetWindow<FilteredObjectSelector>(true,
                    TranslationDatabase.GetTranslation("General_Select"));
                window.Set(new FileNameFilter(s => s.EndsWith(".hem")), asset =>
                {
                    motions[index].hem = asset as TextAsset;
                    OnFileSelected();
                });
            }

            motions[index].loop = EditorGUI.Toggle(loopRect,
                TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_MotionLoop"), motions[index].loop);
            motions[index].isUseAction = EditorGUI.Toggle(useActionFile,
                TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_MotionUseAction"),
                motions[index].isUseAction);
            // The button next to the use-action toggle opens the action dialog for this motion's
            // actions list.
            if (ChangelessButton(selectActionButtonRect))
            {
                MotionActionDialog.OpenDialog(motions[index].actions);
            }

            motions[index].drawcircleshadow = EditorGUI.Toggle(drawCircleShadow,
                TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_DrawCircleShadow"),
                motions[index].drawcircleshadow);

            motions[index].collisiondetection = EditorGUI.Toggle(collisonDetecionRect,
                TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_CollisionDetection"),
                motions[index].collisiondetection);
        }

        /// <summary>
        /// Ends the caller's open change check, and invokes onChanged if a field changed before the
        /// button. It then draws the button and opens a new check. This keeps the button press out
        /// of the change tracking. It must be called while a BeginChangeCheck is open, and it
        /// leaves one open for the caller to end.
        /// </summary>
        public static bool ChangelessButton(Rect rect, Action onChanged = null)
        {
            if (EditorGUI.EndChangeCheck())
            {
                onChanged?.Invoke();
            }

            var value = GUI.Button(rect, TranslationDatabase.GetTranslation("General_Select"));
            EditorGUI.BeginChangeCheck();
            return value;
        }


        public void SetFilePath(bool isUpload)
        {
        }
    }
}
