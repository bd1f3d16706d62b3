/*
 * Lets an editor user pick an action type and append a new instance of it to a caller-supplied
 * action list. When the popup opens, it scans every loaded assembly for types carrying
 * ActionAttribute. It records each type in parallel lists and also groups them by category in a
 * sorted dictionary. OnGUI shows a search field: an empty search gives a category column plus that
 * category's actions, and any text gives a flat filtered list. Clicking an action runs a max-count
 * check, may add an instance, raises the static ActionSelected event and closes the window. A
 * separate static helper draws an actions header with right-aligned copy and paste buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEngine;
namespace ALVERIX.SolvaZo.Builder.Components
{
    public static class ActionsHeaderDrawer
    {
        /// <summary>
        /// The label spans the whole rect while the two 80-pixel buttons sit at its right end; with
        /// xMax 400, copy covers 240–320 and paste covers 320–400.
        /// </summary>
        public static void Draw(Rect rect, Action onCopyCallback, Action onPasteCallback)
        {
            EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("HEOActionTrigger_Actions"));
            var buttonWidth = 80;

            {
                var copyRect = rect;
                copyRect.x = rect.xMax - buttonWidth * 2;
                copyRect.width = buttonWidth;
                var label = TranslationDatabase.GetTranslation("HEOActionTrigger_Copy");
                if (GUI.Button(copyRect, label)) onCopyCallback();
            }

            {
                var pasteRect = rect;
                pasteRect.x = rect.xMax - buttonWidth;
                pasteRect.width = buttonWidth;
                var label = TranslationDatabase.GetTranslation("HEOActionTrigger_Paste");
                if (GUI.Button(pasteRect, label)) onPasteCallback();
            }
        }
    }

    public class ActionTypePopup : PopupWindowContent
    {
        public delegate void ActionSelectedDelegate();

        /// <summary>
        /// The caller's list; new actions are appended to it directly, so the caller sees them
        /// without any return value.
        /// </summary>
        private readonly List<IAction> target;

        /// <summary>
        /// Shared colours that are overwritten each time a style is built, picked by whether the
        /// editor uses the dark (pro) skin.
        /// </summary>
        private static Color _dalnevikIconColor;
        private static Color _categoryBGColor;
        private GUIStyle selectedButtonStyle;
        private GUIStyle defaultButtonStyle;

        /// <summary>
        /// Any non-empty text switches OnGUI from category mode to flat search mode.
        /// </summary>
        private string SearchText = "";
        /// <summary>
        /// Empty until a category button is clicked; while empty, an info label is shown instead of
        /// an item list.
        /// </summary>
        private string _category = "";

        /// <summary>
        /// These three lists are filled together, so the same index gives a type, its label and its
        /// search tag.
        /// </summary>
        private List<Type> _actionTypes;
        private List<string> _actionTypesName;
        private List<string> _actionTypesSearchTag;
        /// <summary>
        /// Maps an ActionCategory string to its actions; the SortedDictionary keeps the keys in
        /// sorted order.
        /// </summary>
        private SortedDictionary<string, List<ActionInfo>> _actionDict;
        private readonly float itemHeight = EditorGUIUtility.singleLineHeight + 5f;
        private readonly float categoryWidth = 150f;
        private readonly float scrollBarWidth = 10f;
        private readonly float rectOffset = 5f;

        private Vector2 categorySC = Vector2.zero;
        private Vector2 itemSC = Vector2.zero;


        private readonly GUIStyle searchInfoStyle = new GUIStyle(GUI.skin.label)
        {
            wordWrap = true
        };

        public static event ActionSelectedDelegate ActionSelected;

        public ActionTypePopup(List<IAction> actions)
        {
            target = actions;
        }

        public override Vector2 GetWindowSize()
        {
            // Keys.Count and Values.Count both equal the number of categories, so the height is
            // one row per category with a floor of 70; 14 categories with an 18-pixel line give 23
            // * 14 = 322.
            var height = Mathf.Max(70, itemHeight * Mathf.Max(_actionDict.Values.Count, _actionDict.Keys.Count));
            return (new Vector2(400, height));
        }

        /// <summary>
        /// Builds a fresh style and a fresh 4x4 texture on every call, which happens once per
        /// category button each time the GUI is drawn.
        /// </summary>
        private GUIStyle GetSelectedButtonStyle()
        {
            if (EditorGUIUtility.isProSkin)
            {
                _dalnevikIconColor = new Color(0.1f, 0.3f, 0.6f);
            }
            else
            {
                _dalnevikIconColor = new Color(0f, 0.7f, 0.9f);
            }
            selectedButtonStyle = new GUIStyle(GUI.skin.label)
            {
                normal = new GUIStyleState()
                {
                    textColor = GUI.skin.button.normal.textColor,
                    background = MakeTex(4, 4, _dalnevikIconColor)
                },
                hover = new GUIStyleState()
                {
                    textColor = GUI.skin.button.normal.textColor
                },
                alignment = TextAnchor.MiddleLeft,
                fontSize = 14,
            };
            return selectedButtonStyle;
        }

        private GUIStyle GetDefaultButtonStyle()
        {
            if (EditorGUIUtility.isProSkin)
            {
                _categoryBGColor = new Color(0.3f, 0.3f, 0.3f);
            }
            else
            {
                _categoryBGColor = new Color(0.8f, 0.8f, 0.8f);
            }

            defaultButtonStyle = new GUIStyle(GUI.skin.label)
            {
                normal = new GUIStyleState()
                {
                    textColor = GUI.skin.button.normal.textColor,
                    background = MakeTex(4, 4, _categoryBGColor)
                },
                hover = new GUIStyleState()
                {
                    textColor = GUI.skin.button.normal.textColor
                },
                alignment = TextAnchor.MiddleLeft,
                fontSize = 14,
            };
            return defaultButtonStyle;
        }

        public void DrawCategoryButton(string key, string label)
        {
            // key is compared with the stored category and later used as the dictionary key, while
            // label only forms the translation key.
            var style = (key.Equals(_category)) ? GetSelectedButtonStyle() : GetDefaultButtonStyle();
            // Button width is 150 - 10 - 5 = 135 so the column stays inside categoryWidth.
            if (GUILayout.Button(TranslationDatabase.GetTranslation("HEOActionCategory_" + label), style, GUILayout.Width(categoryWidth - scrollBarWidth - rectOffset))
            )
            {
                _category = key;
            }
        }

        public override void OnGUI(Rect rect)
        {
            // Focus
            var controlName = String.Format("{0}_{1}", TranslationDatabase.GetTranslation("Action_Find"), GUIUtility.GetControlID(FocusType.Passive));
            // The name mixes translated text with a control ID so FocusTextInControl below can
            // target this exact field.
            GUI.SetNextControlName(controlName);
            SearchText = EditorGUILayout.TextField(TranslationDatabase.GetTranslation("Action_Find"), SearchText, GUILayout.Width(rect.width - scrollBarWidth));
            // Focus is forced only when no named control has it, which keeps the search field
            // active for typing without taking focus from another named control.
            if (GUI.GetNameOfFocusedControl() == String.Empty)
            {
                EditorGUI.FocusTextInControl(controlName);
            }
            // Body
            using (new EditorGUILayout.HorizontalScope())
            {

                if (string.IsNullOrEmpty(SearchText))
                {
                    EditorGUILayout.BeginVertical();
                    // Each key here must equal an ActionCategory string used by at least one
                    // action type, because the selected key is indexed straight into _actionDict
                    // below.
                    DrawCategoryButton("Basics", "Basics");
                    DrawCategoryButton("Operation", "Operation");
                    DrawCategoryButton("Item", "Item");
                    DrawCategoryButton("Node", "Node");
                    DrawCategoryButton("Object", "Object");
                    DrawCategoryButton("Fade", "Fade");
                    DrawCategoryButton("Transform", "Transform");
                    // The key keeps the slash to match the category string, while the label drops
                    // it to build the translation key.
                    DrawCategoryButton("Motion/Emotion", "MotionEmotion");
                    DrawCategoryButton("Heliscript", "HeliScript");
                    DrawCategoryButton("Physics Engine", "PhysicsEngine");
                    DrawCategoryButton("Window State", "WindowState");
                    DrawCategoryButton("Voice Chat", "VoiceChat");
                    DrawCategoryButton("Web", "Web");
                    DrawCategoryButton("Others", "Others");
                    EditorGUILayout.EndVertical();

                    if (string.IsNullOrEmpty(_category))
                    {
                        GUILayout.Label(TranslationDatabase.GetTranslation("ActionTypePopup_Search_info"), searchInfoStyle);
                    }
                    else
                    {
                        EditorGUILayout.BeginVertical();
                        // The items take whatever width the category column leaves; a 400-wide
                        // popup gives 250, and 240 per button after the scroll bar.
                        var itemWidth = rect.width - categoryWidth;
                        using (var sv = new EditorGUILayout.ScrollViewScope(itemSC, GUILayout.Width(itemWidth)))
                        {
                            itemSC = sv.scrollPosition;
                            for (int i = 0; i < _actionDict[_category].Count; i++)
                            {
                                string label = _actionDict[_category][i].showLabel;
                                if (GUILayout.Button(label, GUILayout.Width(itemWidth - scrollBarWidth)))
                                {
                                    AddModelFromActionType(_actionDict[_category][i].type);
                                    OnActionSelected();
                                    // The window closes after any click, including one where the
                                    // max-count check added nothing.
                                    editorWindow.Close();
                                }
                            }
                        }
                        EditorGUILayout.EndVertical();
                    }
                }
                else
                {
                    // Search mode ignores categories and walks all discovered types in discovery
                    // order.
                    using (var sv = new EditorGUILayout.ScrollViewScope(itemSC))
                    {
                        itemSC = sv.scrollPosition;

                        for (int i = 0; i < _actionTypes.Count; i++)
                        {
                            string label = _actionTypesName[i];
                            string searchTag = _actionTypesSearchTag[i];
                            // Matching is a case-insensitive substring test on the search tag
                            // rather than the shown label, so "mov" matches a tag such as "Move
                            // Object".
                            if (string.IsNullOrEmpty(SearchText) ||
                                searchTag.ToString().ToLower().Contains(SearchText.ToLower()))
                            {
                                if (GUILayout.Button(label))
                                {
                                    AddModelFromActionType(_actionTypes[i]);
                                    OnActionSelected();
                                    editorWindow.Close();
                                }
                            }
                        }

                    }
                }
            }


        }

        private void OnActionSelected()
        {
            // The event is static, so every subscriber is notified whichever popup instance made
            // the selection.
            ActionSelected?.Invoke();
        }

        public override void OnOpen()
        {
            InitializeActionTypes();
        }

        /// <summary>
        /// Rebuilt from scratch on every open, so an action type added to any loaded assembly
        /// appears the next time the popup opens.
        /// </summary>
        public void InitializeActionTypes()
        {
            _actionTypesName = new List<string>();
            _actionTypesSearchTag = new List<string>();
            _actionTypes = new List<Type>();
            _actionDict = new SortedDictionary<string, List<ActionInfo>>();

            // Reflects over every type in every loaded assembly, so the cost grows with the size
            // of the editor domain.
            var attributedTypes = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(x => x.GetTypes())
                .Where(y => y.GetCustomAttribute<ActionAttribute>() != null);
            foreach (Type item in attributedTypes)
            {
                ActionAttribute attribute = item.GetCustomAttribute<ActionAttribute>();
                _actionTypes.Add(item);
                _actionTypesName.Add(attribute.ShowLabel);
                _actionTypesSearchTag.Add(attribute.ShowSearchTag);
                var actionInfo = new ActionInfo(item);
                // Groups by category, creating the list on the first type seen for that category.
                if (_actionDict.ContainsKey(attribute.ActionCategory))
                    _actionDict[attribute.ActionCategory].Add(actionInfo);
                else
                    _actionDict.Add(attribute.ActionCategory, new List<ActionInfo>() { actionInfo });
            }
        }

        public override void OnClose()
        {
        }

        private void AddModelFromActionType(Type type)
        {
            ActionAttribute attribute = type.GetCustomAttribute<ActionAttribute>();

            // When the limit is reached, IsMaxCountCheck has already shown a dialog and nothing is
            // added; otherwise Activator needs a public parameterless constructor on the type.
            if (IsMaxCountCheck(attribute, type))
            {
            }
            else target.Add(Activator.CreateInstance(type) as IAction);
        }

        /// <summary>
        /// Returns true only when the limit is reached. A missing attribute or a MaxCount of 0
        /// means unlimited. Only exact type matches in the target list count, so subclasses are not
        /// counted. With MaxCount 1 and one existing instance, 1 &gt;= 1 shows the dialog and
        /// blocks the add.
        /// </summary>
        private bool IsMaxCountCheck(ActionAttribute action, Type srcType)
        {
            int MaxCount = 0;
            if (action == null)
            {
                return false;
            }

            MaxCount = action.MaxCount;

            if (MaxCount == 0)
            {
                return false;
            }

            var length = target.Count(x => x.GetType() == srcType);
            if (length >= MaxCount)
            {
                var actionName = TranslationDatabase.GetTranslation("HEOActionLabel_" + action.ActionType);
                var contents = TranslationDatabase.GetTranslation("ActionTypePopup_MaxCount_info");
                var titleTemplate = TranslationDatabase.GetTranslation("ActionTypePopup_MaxCount_Title");
                // The translated templates receive the action name and the limit in that order,
                // and the title template receives only the name.
                var content = String.Format(contents, actionName, MaxCount);
                var title = String.Format(titleTemplate, actionName);
                EditorUtility.DisplayDialog(title, content, "OK");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Produces a solid-colour texture used as a button background; Apply uploads the filled
        /// pixels so the texture can be drawn.
        /// </summary>
        private static Texture2D MakeTex(int width, int height, Color col)
        {
            Color[] pix = new Color[width * height];

            for (int i = 0; i < pix.Length; i++)
            {
                pix[i] = col;
            }

            Texture2D result = new Texture2D(width, height);
            result.SetPixels(pix);
            result.Apply();
            return result;
        }

        /// <summary>
        /// Holds a type with its attribute and label for category mode, so labels need no second
        /// attribute lookup while drawing.
        /// </summary>
        private class ActionInfo
        {
            public Type type;
            public ActionAttribute attribute;
            public string showLabel;

            public ActionInfo(Type type)
            {
                this.type = type;
                this.attribute = type.GetCustomAttribute<ActionAttribute>();
                this.showLabel = attribute.ShowLabel;
            }
        }
    }
}
