/*
 * A node action whose exported type is "enablecollider". It stores the target and node as
 * hierarchy paths and holds the resolved GameObjects in caches. The exported name and nodename
 * follow either those objects (in SelectMode) or the stored strings. The drawer asks for the node
 * as text on an HEOObject target and through a Collider-filtered picker on an HEOField target.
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
    /// Enables a collider on a node. The logic is identical to DisableCollider and only the
    /// exported type and labels differ. A change to one class should be mirrored in the other.
    /// </summary>
    [Serializable]
    public class EnableCollider : IAction
    {
        /// <summary>
        /// Object caches; the public path strings below are what survive a reload and let the
        /// objects be found again.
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
        /// This field is private, so it is left out of JSON and only the name property is exported.
        /// </summary>
        private string _name;

        private string _nodename;
        /// <summary>
        /// The node name entered as text for HEOObject targets.
        /// </summary>
        [JsonIgnore]
        public string targetNodeInString;

        [JsonIgnore]
        public bool SelectMode = false;

        [JsonIgnore]
        private string label;

        public string type { get { return "enablecollider"; }}

        [JsonIgnore]
        public int fieldLength
        {
            get { return 2; }
        }

        /// <summary>
        /// 60 pixels covers three 20-pixel rows: the label, the target row and the node row.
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
                // The stored _name wins only when SelectMode is off and it is non-empty. Otherwise
                // the target's current name is used, or "" when there is no target.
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
                // In SelectMode nodename ignores the stored value. An HEOField target gives the
                // picked node's name, an HEOObject target gives the typed text, and anything else
                // gives "".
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
                // Filled lazily from the node the first time it is read while empty, then kept as
                // is.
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
                // A destroyed cached object compares equal to null under Unity's operator, so the
                // lookup by path runs again.
                return _targetCache != null ? _targetCache : _targetCache = GameObjectUtility.FindGameObjectByPath(targetPath);
            }
            set {
                _targetCache = value;
                // Storing the path alongside the cache is what lets the target be recovered after
                // the cache is cleared.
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
                // Assigning a node resets nodename to that node's name, or to empty for null.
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

            EditorGUI.LabelField(label_rect1, TranslationDatabase.GetTranslation("HEOActionLabel_EnableCollider"));
            // The label reflects the target as it was before this frame's object field runs.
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
                    // The selection arrives through the callback, after this draw, and goes
                    // through the target setter so the path is kept.
                    w.Set<HEOObject, HEOField>((GameObject asset) =>
                    {
                        target = asset; 
                    });
                }
            }

            // A target with neither component gets no node input at all.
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
                        // The picker is limited to Collider objects and given the target; its
                        // choice sets targetNode, which also rewrites nodename.
                        w.Set<UnityEngine.Collider>((GameObject asset) =>
                        {
                            targetNode = asset;
                        }, target);
                    }
                }
            }
        }

        public void onUpdate(VersionInfo info)
        {
        }

        public IAction clone()
        {
            // targetNode is copied first, so the nodename assigned after it is kept.
            EnableCollider tmp = new EnableCollider() { target = target, targetNode = targetNode, nodename = nodename };
            return tmp;
        }
    }
}
