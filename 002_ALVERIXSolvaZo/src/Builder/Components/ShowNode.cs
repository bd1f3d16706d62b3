/*
 * Edits an action that points at a scene object and at a node of that object. The object carries
 * HEOObject or HEOField. With HEOField, the node is a second GameObject chosen from MeshFilter
 * objects through the picker; with HEOObject, the node is free text. Both GameObjects are kept as
 * scene paths with lazily filled caches. The name and nodename properties report the live
 * selection when SelectMode is on and return the stored strings otherwise. ShowComponentLayout
 * writes through the target and targetNode setters, so each edit updates the paths as well as the
 * caches.
 */
using System;
using ALVERIX.SolvaZo.Core;
using Newtonsoft.Json;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [Serializable]
    [Action("ShowNode", ActionCategory = "Node")]
    public class ShowNode : IAction
    {
        /// <summary>
        /// Neither Unity nor JSON serializes this private cache. Once it is empty, the target
        /// getter refills it from targetPath.
        /// </summary>
        [JsonIgnore] private GameObject _targetCache;

        [JsonIgnore] private GameObject _targetNodeCache;


        /// <summary>
        /// The target setter writes this scene path, and the getter reads it back whenever the
        /// cache is null.
        /// </summary>
        [JsonIgnore] public string targetPath;
        [JsonIgnore] public string targetNodePath;

        private string _name;

        private string _nodename;
        /// <summary>
        /// Node name typed for HEOObject targets, which nodename returns while SelectMode is on.
        /// </summary>
        [JsonIgnore] [SerializeField] public string targetNodeInString;

        [JsonIgnore] private string label;

        /// <summary>
        /// When true, name and nodename ignore the stored strings and derive their values from the
        /// current selection. clone does not copy this flag, so a copy starts with false.
        /// </summary>
        [JsonIgnore] public bool SelectMode = false;

        public string type => "shownode";

        /// <summary>
        /// Two rows below the title: one for the target and one for the node. The popup sizes
        /// itself to 22 * (2 + 1) = 66 pixels.
        /// </summary>
        [JsonIgnore] public int fieldLength => 2;

        int IAction.PropertyHeight => 60;

        public string name
        {
            get
            {
                // Falls back to the target's name when no name was stored. With _name empty and a
                // target called Field01 the result is Field01; with no target it is an empty
                // string.
                if (SelectMode || string.IsNullOrEmpty(_name))
                {
                    return target == null ? "" : target.name;
                }

                return _name;
            }
            set => _name = value;
        }

        public string nodename
        {
            get
            {
                if (SelectMode)
                {
                    // HEOField is checked before HEOObject, so a target with both components
                    // reports the picked node, not the typed text.
                    if (target != null && target.GetComponent<HEOField>() != null)
                    {
                        return targetNode == null ? "" : targetNode.name;
                    }

                    if (target != null && target.GetComponent<HEOObject>() != null)
                    {
                        return targetNodeInString;
                    }

                    return "";
                }

                // Fills _nodename once from the node. After that the stored string is returned
                // even if the node behind the cache changes, though the targetNode setter rewrites
                // it.
                if (string.IsNullOrEmpty(_nodename) && targetNode != null)
                {
                    _nodename = targetNode.name;
                }

                return _nodename;
            }
            set => _nodename = value;
        }


        [JsonIgnore]
        public GameObject target
        {
            // Unity's overloaded != treats a destroyed object as null, so a lost cache falls
            // through to a path lookup and keeps whatever that lookup returns.
            get => _targetCache != null
                ? _targetCache
                : (_targetCache = GameObjectUtility.FindGameObjectByPath(targetPath));
            set
            {
                _targetCache = value;
                targetPath = GameObjectUtility.GetGameObjectPath(value);
            }
        }

        [JsonIgnore]
        public GameObject targetNode
        {
            get => _targetNodeCache != null
                ? _targetNodeCache
                : (_targetNodeCache = GameObjectUtility.FindGameObjectByPath(targetNodePath));
            set
            {
                _targetNodeCache = value;
                targetNodePath = GameObjectUtility.GetGameObjectPath(value);
                // Assigning null clears the node name to an empty string rather than leaving the
                // old one.
                nodename = value == null ? string.Empty : value.name;
            }
        }

        public void ShowComponentLayout(Rect rect)
        {
            // Rows sit at y, y+20 and y+40, matching PropertyHeight 60. Fields give up 64 pixels
            // on the right to a 60-pixel button placed 62 pixels in from the edge. With a width of
            // 300 the field is 236 wide and the button spans x+238 to x+298.
            var titleRect = new Rect(rect.x, rect.y, rect.width, 20);
            var itemRect = new Rect(rect.x, rect.y + 20, rect.width - 64, 18);
            var nodeRect = new Rect(rect.x, rect.y + 40, rect.width, 18);
            var item_buttonRect = new Rect(rect.x + rect.width - 62, rect.y + 20, 60, 18);
            var nodeItemRect = new Rect(rect.x, rect.y + 40, rect.width - 64, 18);
            var node_buttonRect = new Rect(rect.x + rect.width - 62, rect.y + 40, 60, 18);

            EditorGUI.LabelField(titleRect, TranslationDatabase.GetTranslation("HEOActionLabel_ShowNode"));
            // The label shows which kind of target is set; with no target it reads as a field
            // target.
            if (target != null && target.GetComponent<HEOObject>() != null)
            {
                label = TranslationDatabase.GetTranslation("HEOAction_TargetObject");
            }
            else
            {
                label = TranslationDatabase.GetTranslation("HEOAction_TargetField");
            }

            using (new EditorGUILayout.HorizontalScope())
            {
                target = (GameObject)EditorGUI.ObjectField(itemRect, label, target, typeof(GameObject), true);
                if (GUI.Button(item_buttonRect, TranslationDatabase.GetTranslation("HEOAction_Select")))
                {
                    var window =
                        (FilteredSceneObjectSelector)EditorWindow.GetWindow(typeof(FilteredSceneObjectSelector), true,
                            TranslationDatabase.GetTranslation("HEOAction_Select"));
                    // The picker offers only objects with HEOObject or HEOField. Its callback
                    // assigns through the setter, so targetPath follows the chosen object.
                    window.Set<HEOObject, HEOField>(asset => { target = asset; });
                }
            }
            
            if (target != null && target.GetComponent<HEOObject>() != null)
            {
                // Uses the full-width rect because this row has no picker button.
                targetNodeInString = EditorGUI.TextField(nodeRect, TranslationDatabase.GetTranslation("HEOAction_TargetObject"), targetNodeInString);
            }
            else if (target != null && target.GetComponent<HEOField>() != null)
            {
                using (new EditorGUILayout.HorizontalScope())
                {
                    targetNode = (GameObject)EditorGUI.ObjectField(nodeItemRect, TranslationDatabase.GetTranslation("HEOAction_TargetNode"), targetNode, typeof(GameObject), true);
                    if (GUI.Button(node_buttonRect, TranslationDatabase.GetTranslation("HEOAction_Select")))
                    {
                        var window =
                            (FilteredSceneObjectSelector)EditorWindow.GetWindow(typeof(FilteredSceneObjectSelector), true,
                                TranslationDatabase.GetTranslation("HEOAction_Select"));
                        // The picker is limited to MeshFilter objects and receives the current
                        // target along with the callback.
                        window.Set<MeshFilter>(asset => { targetNode = asset; }, target);
                    }
                }
            }
        }


        public void onUpdate(VersionInfo info)
        {
        }

        /// <summary>
        /// Assigning through the setters also copies the scene paths. The name and nodename values
        /// are taken as they read at clone time; nodename is set after targetNode, whose setter
        /// would otherwise overwrite it.
        /// </summary>
        public IAction clone()
        {
            // The caches in the copy refer to the same scene objects as the original.
            var action = new ShowNode
            {
                name = this.name,
                target = this.target,
                targetNode = this.targetNode,
                nodename = this.nodename,
                targetNodeInString = targetNodeInString
            };
            return action;
        }
    }
}
