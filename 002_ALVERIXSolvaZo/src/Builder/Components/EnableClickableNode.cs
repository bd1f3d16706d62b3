/*
 * An inspector-drawn action that resolves its target and node GameObjects from stored hierarchy
 * paths, caching the objects once found. The exported name and nodename are worked out from those
 * objects, and SelectMode decides whether they are read live or taken from the stored strings. The
 * drawer changes the node input to suit the target's component: a text box for HEOObject, an
 * object field and a Collider-filtered picker for HEOField. Picker windows report back through
 * callbacks that set the same properties.
 */
using ALVERIX.SolvaZo.Core;
using Newtonsoft.Json;
using System;
using UnityEditor;
using UnityEditor.SceneManagement;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    /// <summary>
    /// Enables clicking on a node. The target is either an HEOObject, where the node is given as
    /// text, or an HEOField, where the node is picked as a scene GameObject. Only type, name and
    /// nodename are exported.
    /// </summary>
    [Serializable]
    public class EnableClickableNode : IAction
    {
        /// <summary>
        /// Caches for the resolved objects. The public path strings next to them are what
        /// identifies the objects again after a reload.
        /// </summary>
        [JsonIgnore]
        private GameObject _targetCache;
        [JsonIgnore]
        private GameObject _targetNodeCache;
        [JsonIgnore]
        public string targetPath;
        [JsonIgnore]
        public string targetNodePath;

        /// <summary>
        /// This field is private, so Json.NET does not write it; the public name property is what
        /// gets exported.
        /// </summary>
        private string _name;

        private string _nodename;
        /// <summary>
        /// The node name typed by hand when the target is an HEOObject.
        /// </summary>
        [JsonIgnore]
        public string targetNodeInString;

        [JsonIgnore]
        public bool SelectMode = false;

        [JsonIgnore]
        private string label;

        public string type { get { return "enableclickablenode"; }}

        [JsonIgnore]
        public int fieldLength
        {
            get { return 2; }
        }

        /// <summary>
        /// Three 20-pixel rows: the label, the target and the node.
        /// </summary>
        int IAction.PropertyHeight
        {
            get
            {
                return 60;
            }
        }


        public string name
        {
            get
            {
                // With SelectMode off and _name "Door", this gives "Door"; with _name empty and
                // target "Gate", it gives "Gate"; with no target, it gives "".
                return SelectMode || string.IsNullOrEmpty(_name) ? target == null ? "" : target.name : _name;
            }
            set
            {
                _name = value;
            }
        }

        public string nodename
        {
            get
            {
                // In SelectMode the value is worked out afresh from the target's component each
                // time, and any stored _nodename is ignored.
                if (SelectMode)
                {
                    if (target != null && target.GetComponent<HEOField>() != null)
                    {
                        return targetNode == null ? "" : targetNode.name;
                    }
                    else if (target != null && target.GetComponent<HEOObject>() != null)
                    {
                        return targetNodeInString;
                    }
                    return "";
                }
                // The node's name is copied once, when nothing is stored; later renames of the
                // node are not picked up.
                if (string.IsNullOrEmpty(_nodename) && targetNode != null) {_nodename = targetNode.name;}
                return _nodename;
            }
            set
            {
                _nodename = value;
            }
        }

        [JsonIgnore]
        public GameObject target {
            get {
                // Unity's overloaded != treats a destroyed object as null, so a stale cache falls
                // back to a lookup by path.
                return _targetCache != null ? _targetCache : _targetCache = GameObjectUtility.FindGameObjectByPath(targetPath);
            }
            set {
                _targetCache = value;
                // The path is stored together with the object, so the target can be found again
                // once the cache is lost.
                targetPath = GameObjectUtility.GetGameObjectPath(value);
            }
        }
        [JsonIgnore]
        public GameObject targetNode
        {
            get
            {
                return _targetNodeCache != null ? _targetNodeCache : _targetNodeCache = GameObjectUtility.FindGameObjectByPath(targetNodePath);
            }
            set
            {
                _targetNodeCache = value;
                targetNodePath = GameObjectUtility.GetGameObjectPath(value);
                // Setting the node always overwrites nodename, so assign nodename after targetNode
                // if it has to differ.
                nodename = value == null ? string.Empty : value.name;
            }
        }

        public void ShowComponentLayout(Rect rect)
        {
            Rect label_rect1 = new Rect(rect.x, rect.y, rect.width, 20);
            Rect target_rect1 = new Rect(rect.x, rect.y + 20, rect.width - 64, 18);
            Rect target_rect2 = new Rect(rect.x, rect.y + 40, rect.width, 18);
            Rect btn_rect1 = new Rect(rect.x + rect.width - 62, rect.y + 20, 60, 18);
            Rect btn_rect2 = new Rect(rect.x, rect.y + 40, rect.width - 64, 18);
            Rect btn_rect3 = new Rect(rect.x + rect.width - 62, rect.y + 40, 60, 18);

            EditorGUI.LabelField(label_rect1, TranslationDatabase.GetTranslation("HEOActionLabel_EnableClickableNode"));
            // The label is chosen from the target as it stands before this frame's edit.
            if (target != null && target.GetComponent<HEOObject>() != null)
            {
                label = TranslationDatabase.GetTranslation("HEOAction_TargetObject");
            }
            else
            {
                label = TranslationDatabase.GetTranslation("HEOAction_TargetField");
            }
            using (new EditorGUILayout.HorizontalScope()) {
                target = (GameObject)EditorGUI.ObjectField(target_rect1, label, target, typeof(GameObject), true);
                if (GUI.Button(btn_rect1, TranslationDatabase.GetTranslation("HEOAction_Select")))
                {
                    FilteredSceneObjectSelector w = (FilteredSceneObjectSelector)EditorWindow.GetWindow(typeof(FilteredSceneObjectSelector), true, TranslationDatabase.GetTranslation("HEOAction_Select"));
                    // The callback runs later, when the user picks in the selector window, and it
                    // goes through the target setter so the path is recorded.
                    w.Set<HEOObject, HEOField>((GameObject asset) =>
                    {
                        target = asset; 
                    });
                }
            }

            // The node input depends on the target's component; a target with neither HEOObject
            // nor HEOField gets no node row.
            if (target != null && target.GetComponent<HEOObject>() != null)
            {
                targetNodeInString = EditorGUI.TextField(target_rect2, TranslationDatabase.GetTranslation("HEOAction_TargetObject"), targetNodeInString);
            }
            else if (target != null && target.GetComponent<HEOField>() != null)
            {
                using (new EditorGUILayout.HorizontalScope())
                {
                    targetNode = (GameObject)EditorGUI.ObjectField(btn_rect2, TranslationDatabase.GetTranslation("HEOAction_TargetNode"), targetNode, typeof(GameObject), true);
                    if (GUI.Button(btn_rect3, TranslationDatabase.GetTranslation("HEOAction_Select")))
                    {
                        FilteredSceneObjectSelector w = (FilteredSceneObjectSelector)EditorWindow.GetWindow(typeof(FilteredSceneObjectSelector), true, TranslationDatabase.GetTranslation("HEOAction_Select"));
                        // The selector is filtered to Collider objects and given the target; the
                        // chosen object becomes targetNode and so also rewrites nodename.
                        w.Set<UnityEngine.Collider>((GameObject asset) =>
                        {
                            targetNode = asset;
                        }, target);
                    }
                }
            }
        }

        void IAction.onUpdate(VersionInfo info)
        {
        }

        public IAction clone()
        {
            // targetNode is copied first, so the nodename assigned after it is kept.
            EnableClickableNode tmp = new EnableClickableNode() { target = target, targetNode = targetNode, nodename = nodename };
            return tmp;
        }
    }
}
