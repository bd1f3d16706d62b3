/*
 * Holds one avatar's settings for the builder: Unity serializes it for the editor, and Json.NET
 * exports it for upload. Motions are edited in the `motions` list but exported as a name-keyed
 * dictionary. Attached objects are exported straight from `objects`. `InitialzeMotionList` and
 * `InitialzeObjectList` wrap those lists in ReorderableLists whose callbacks size and draw each
 * row. The draw callbacks write edits back into the list elements. Their "select" buttons open a
 * `FilteredObjectSelector` limited by file extension, and a pick from it raises the static
 * `FileSelected` event.
 */
using System.Collections.Generic;
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using Newtonsoft.Json;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;
using UnityEngine.Scripting.APIUpdating;
using UnityEngine.UI;

namespace ALVERIX.SolvaZo.Builder.Model
{
    /// <summary>
    /// Members marked JsonIgnore are editor-only state. The rest (`use`, `filter`, `motionDic` as
    /// "motions", and `objects`) make up the exported JSON.
    /// </summary>
    [System.Serializable]
    [MovedFrom(false, "ALVERIX.SolvaZo.Builder.Model", "ALVERIX.SolvaZo.Builder.Components")]
    public class MyAvatar : IExportable
    {
        [SerializeField]
        public bool use = true;
        [SerializeField]
        public Filter filter = new Filter();

        /// <summary>
        /// Null until `InitialzeMotionList` runs, so that method must be called before this list is
        /// drawn.
        /// </summary>
        [JsonIgnore]
        [SerializeField]
        public ReorderableList reorderbleMotions;

        [JsonIgnore]
        [SerializeField]
        public ReorderableList reorderbleEmotions;

        /// <summary>
        /// Null until `InitialzeObjectList` runs.
        /// </summary>
        [JsonIgnore]
        [SerializeField]
        public ReorderableList reorderbleObject;

        /// <summary>
        /// Left out of JSON because the same data is exported through `motionDic`.
        /// </summary>
        [JsonIgnore]
        [SerializeField]
        public List<MotionBlock> motions = new List<MotionBlock>();

        [JsonIgnore]
        [SerializeField]
        public List<EmotionBlock> emotions = new List<EmotionBlock>();

        /// <summary>
        /// Rebuilt from `motions` on every read, so edits to the list show up at the next export
        /// without any syncing.
        /// </summary>
        [JsonProperty("motions")]
        public Dictionary<string, MotionBlock> motionDic
        {
            get
            {
                Dictionary<string, MotionBlock> dic = new Dictionary<string, MotionBlock>();
                for (int i = 0; i < motions.Count; i++)
                {
                    // A null or empty name is stored under the empty key. Of two unnamed motions,
                    // or two with the same name, the later one is exported.
                    if (string.IsNullOrEmpty(motions[i].motionName))
                    {
                        dic[string.Empty] = motions[i];
                    }
                    else
                    {
                        dic[motions[i].motionName] = motions[i];
                    }
                }
                return dic;
            }
        }


        /// <summary>
        /// Exported as a JSON array and also backs `reorderbleObject`, so adding, removing or
        /// reordering rows in the list UI changes this list directly.
        /// </summary>
        [SerializeField]
        public List<ObjectOnAvatar> objects = new List<ObjectOnAvatar>();

        /// <summary>
        /// Fields that share a row with a select button are made this much narrower, so the button
        /// fits at the right-hand end.
        /// </summary>
        public static readonly float SELECT_BUTTON_WIDTH = 60f;

        [System.Serializable]
        public class Filter
        {
            public bool nsfw = false;
            public int polygon = 50000; // ポリゴン数制限
        }

        public delegate void FileSelectedDelegate();
        /// <summary>
        /// Static, so a handler added here hears file picks from every MyAvatar instance. It fires
        /// after the selector callback has already stored the picked asset.
        /// </summary>
        public static event FileSelectedDelegate FileSelected;

        private void OnFileSelected()
        {
            FileSelected?.Invoke();
        }

        /// <summary>
        /// The ReorderableList keeps a reference to the `motions` instance passed here; the four
        /// true flags make it draggable, with a header and with add and remove buttons.
        /// </summary>
        public void InitialzeMotionList()
        {
            reorderbleMotions = new ReorderableList(motions, typeof(MotionBlock), true, true, true, true)
            {
                // ヘッダーの描画
                drawHeaderCallback = (Rect rect) =>
                {
                    EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Motion"));
                },
                // 要素がない場合に表示する内容の描画
                drawNoneElementCallback = (Rect rect) =>
                {
                    EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("HEOActionTrigger_ListIsEmpty"));
                },
                // 要素の高さを取得
                elementHeightCallback = (int index) =>
                {
                    return MotionHeightCallback(index);
                },
                // 要素の描画
                drawElementCallback = (Rect rect, int index, bool selected, bool focused) =>
                {
                    MotionBlockDrawCallback(rect, index);
                },
            };
        }

        /// <summary>
        /// Same setup as the motion list, but over `objects`; if `objects` is replaced by a new
        /// list later, this must be called again.
        /// </summary>
        public void InitialzeObjectList()
        {
            reorderbleObject = new ReorderableList(objects, typeof(ObjectOnAvatar), true, true, true, true)
            {
                // ヘッダーの描画
                drawHeaderCallback = (Rect rect) =>
                {
                    EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects"));
                },
                // 要素がない場合に表示する内容の描画
                drawNoneElementCallback = (Rect rect) =>
                {
                    EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("HEOActionTrigger_ListIsEmpty"));
                },
                // 要素の高さを取得
                elementHeightCallback = (int index) =>
                {
                    return ObjectHeightCallback(index);
                },
                // 要素の描画
                drawElementCallback = (Rect rect, int index, bool selected, bool focused) =>
                {
                    ObjectOnAvatarDrawCallback(rect, index);
                },
            };
        }




        /// <summary>
        /// Every row gets room for six field lines plus seven spacings, whichever object type it
        /// shows. For example, with a line height of 15 and a spacing of 2, that is 90 + 14 = 104.
        /// When the list is empty, a single line height is returned.
        /// </summary>
        float ObjectHeightCallback(int index)
        {
            var lineHeight = (objects.Count > 0) ? EditorStyles.textField.lineHeight * 6f + EditorGUIUtility.standardVerticalSpacing * 7f : EditorStyles.textField.lineHeight;
            return lineHeight;
        }

        float MotionHeightCallback(int index)
        {
            var lineHeight = (motions.Count > 0) ? EditorStyles.textField.lineHeight * 6f + EditorGUIUtility.standardVerticalSpacing * 7f : EditorStyles.textField.lineHeight;

            return lineHeight;
        }

        /// <summary>
        /// Sized for three lines and five spacings; with an empty `emotions` list it falls back to
        /// one line height.
        /// </summary>
        float EmotionHeightCallback(int index)
        {
            var lineHeight = (emotions.Count > 0) ? EditorStyles.textField.lineHeight * 3f + EditorGUIUtility.standardVerticalSpacing * 5f : EditorStyles.textField.lineHeight;

            return lineHeight;
        }

        /// <summary>
        /// Stacks six rows: name, type, file (with a select button for heo and hep), position,
        /// rotation and target.
        /// </summary>
        void ObjectOnAvatarDrawCallback(Rect rect, int index)
        {
            var nameRect = new Rect(rect.x, rect.y + EditorGUIUtility.standardVerticalSpacing, rect.width, EditorStyles.textField.lineHeight);
            var objTypeRect = new Rect(rect.x, nameRect.yMax + EditorGUIUtility.standardVerticalSpacing, rect.width, EditorStyles.objectField.lineHeight);
            var audioFileRect = new Rect(rect.x, objTypeRect.yMax + EditorGUIUtility.standardVerticalSpacing, rect.width, EditorStyles.objectField.lineHeight);
            // Sits on the same row as `audioFileRect`, and the rows below are placed from it, so
            // position, rotation and target line up the same way whatever the type.
            var heoOrHepFileWidth = new Rect(rect.x, objTypeRect.yMax + EditorGUIUtility.standardVerticalSpacing, rect.width - SELECT_BUTTON_WIDTH, EditorStyles.objectField.lineHeight);
            var heoOrHepSelectButton = new Rect(heoOrHepFileWidth.xMax + EditorGUIUtility.standardVerticalSpacing, heoOrHepFileWidth.y, SELECT_BUTTON_WIDTH, EditorStyles.objectField.lineHeight);
            var posRect = new Rect(rect.x, heoOrHepFileWidth.yMax + EditorGUIUtility.standardVerticalSpacing, rect.width, EditorStyles.objectField.lineHeight);
            var rotateRect = new Rect(rect.x, posRect.yMax + EditorGUIUtility.standardVerticalSpacing, rect.width, EditorStyles.objectField.lineHeight);
            var targetRect = new Rect(rect.x, rotateRect.yMax + EditorGUIUtility.standardVerticalSpacing, rect.width, EditorStyles.objectField.lineHeight);

            objects[index].name = EditorGUI.TextField(nameRect, TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_Name"), objects[index].name);
            objects[index].objecttype = (ObjectType)EditorGUI.EnumPopup(objTypeRect, TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_ObjectType"), objects[index].objecttype);
            // heo and hep draw the same fields and differ only in the extension the selector
            // accepts.
            if (objects[index].objecttype == ObjectType.heo)
            {
                objects[index].heoOrHep = EditorGUI.ObjectField(heoOrHepFileWidth, TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_File"), objects[index].heoOrHep, typeof(TextAsset), false) as TextAsset;
                if (ChangelessButton(heoOrHepSelectButton))
                {
                    // The first argument opens it as a utility window, and `Set` then passes it
                    // the extension filter and the callback that stores the pick.
                    var window = EditorWindow.GetWindow<FilteredObjectSelector>(true, TranslationDatabase.GetTranslation("General_Select"));
                    window.Set(
                        new FileNameFilter((string s) => { return s.EndsWith(".heo"); }),
                        new OnSelectFile((UnityEngine.Object asset) =>
                        {
                            // The callback uses the captured `index`, so the asset goes to
                            // whichever element holds that position when the pick arrives.
                            objects[index].heoOrHep = asset as TextAsset;
                            OnFileSelected();
                        })
                    );
                }
            }
            else if (objects[index].objecttype == ObjectType.hep)
            {
                objects[index].heoOrHep = EditorGUI.ObjectField(heoOrHepFileWidth, TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_File"), objects[index].heoOrHep, typeof(TextAsset), false) as TextAsset;
                if (ChangelessButton(heoOrHepSelectButton))
                {
                    var window = EditorWindow.GetWindow<FilteredObjectSelector>(true, TranslationDatabase.GetTranslation("General_Select"));
                    window.Set(
                        new FileNameFilter((string s) => { return s.EndsWith(".hep"); }),
                        new OnSelectFile((UnityEngine.Object asset) =>
                        {
                            objects[index].heoOrHep = asset as TextAsset;
                            OnFileSelected();
                        })
                    );
                }
            }
            else
            {
                // Any other type takes an AudioClip in the full-width row.
                objects[index].audioClip = EditorGUI.ObjectField(audioFileRect, TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_File"), objects[index].audioClip, typeof(AudioClip), false) as AudioClip;
            }
            objects[index].posInEditor = EditorGUI.Vector3Field(posRect, TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_Pos"), objects[index].posInEditor);
            objects[index].rotateInEditor = EditorGUI.Vector3Field(rotateRect, TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_Rotate"), objects[index].rotateInEditor);
            objects[index].target = EditorGUI.TextField(targetRect, TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_Target"), objects[index].target);
        }

        /// <summary>
        /// Lays out six rows: name, hem file with its select button, loop, use-action with its
        /// action button, circle shadow, and collision detection.
        /// </summary>
        void MotionBlockDrawCallback(Rect rect, int index)
        {
            var motionNameRect = new Rect(rect.x, rect.y + EditorGUIUtility.standardVerticalSpacing, rect.width, EditorStyles.textField.lineHeight);
            var hemTextFileWidth = new Rect(rect.x, motionNameRect.yMax + EditorGUIUtility.standardVerticalSpacing, rect.width - SELECT_BUTTON_WIDTH, EditorStyles.objectField.lineHeight);
            var hemTextSelectButton = new Rect(hemTextFileWidth.xMax + EditorGUIUtility.standardVerticalSpacing, hemTextFileWidth.y, SELECT_BUTTON_WIDTH, EditorStyles.objectField.lineHeight);
            var loopRect = new Rect(rect.x, hemTextFileWidth.yMax + EditorGUIUtility.standardVerticalSpacing, rect.width, EditorStyles.toggle.lineHeight);
            // Made narrower by the button width so the action button fits on the same row.
            var enableActionRect = new Rect(rect.x, loopRect.yMax + EditorGUIUtility.standardVerticalSpacing, rect.width - SELECT_BUTTON_WIDTH, EditorStyles.toggle.lineHeight);
            var actionSelectRect = new Rect(enableActionRect.xMax + EditorGUIUtility.standardVerticalSpacing, enableActionRect.y, SELECT_BUTTON_WIDTH, enableActionRect.height);
            var drawCircleShadowRect = new Rect(rect.x, enableActionRect.yMax + EditorGUIUtility.standardVerticalSpacing, rect.width, EditorStyles.toggle.lineHeight);

            var collisionDetectionRect = new Rect(rect.x, drawCircleShadowRect.yMax + EditorGUIUtility.standardVerticalSpacing, rect.width, EditorStyles.toggle.lineHeight);

            motions[index].motionName = EditorGUI.TextField(motionNameRect, TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_MotionName"), motions[index].motionName);
            motions[index].hem = EditorGUI.ObjectField(hemTextFileWidth, TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_MotionHEM"), motions[index].hem, typeof(TextAsset), false) as TextAsset;
            if (ChangelessButton(hemTextSelectButton))
            {
                var window = EditorWindow.GetWindow<FilteredObjectSelector>(true, TranslationDatabase.GetTranslation("General_Select"));
                window.Set(
                    new FileNameFilter((string s)=> { return s.EndsWith(".hem"); }),
                    new OnSelectFile((UnityEngine.Object asset)=>
                    {
                        motions[index].hem = asset as TextAsset;
                        OnFileSelected();
                    })
                );
            }

            motions[index].loop = EditorGUI.Toggle(loopRect, TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_MotionLoop"), motions[index].loop);
            motions[index].isUseAction = EditorGUI.Toggle(enableActionRect, TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_MotionUseAction"), motions[index].isUseAction);
            if (ChangelessButton(actionSelectRect))
            {
                // The dialog is handed this motion's own `actions` list.
                MotionActionDialog.OpenDialog(motions[index].actions);
            }
            motions[index].drawcircleshadow = EditorGUI.Toggle(drawCircleShadowRect, TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_DrawCircleShadow"), motions[index].drawcircleshadow);
            motions[index].collisiondetection = EditorGUI.Toggle(collisionDetectionRect, TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_CollisionDetection"), motions[index].collisiondetection);
        }

        /// <summary>
        /// Closes the change check the caller must have open, and calls `onChanged` if a field
        /// changed since it began. It then draws the button and opens a new check, so the caller's
        /// later `EndChangeCheck` has a matching begin and covers only what follows the button.
        /// </summary>
        public static bool ChangelessButton(Rect rect, System.Action onChanged = null)
        {
            var isClick = false;
            if (EditorGUI.EndChangeCheck())
            {
                onChanged?.Invoke();
            }
            isClick = GUI.Button(rect, TranslationDatabase.GetTranslation("General_Select"));
            EditorGUI.BeginChangeCheck();
            return isClick;
        }

        public void SetFilePath(bool isUpload)
        {
        }

    }
}
