/*
 * Editor-side action that picks a target object and a node inside it to hide, serialized as the
 * type key "hidenode" with name and nodename. Scene objects are held in caches backed by hierarchy
 * paths and resolved on demand through GameObjectUtility. The node row depends on the target: an
 * HEOObject target takes the node as typed text, an HEOField target takes a node object picked
 * from a selector, and any other target shows no node row. SelectMode makes name and nodename
 * follow the current picks instead of the stored strings.
 */
using ALVERIX.SolvaZo.Core;
using Newtonsoft.Json;
using System;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [System.Serializable]
    [Action("HideNode", ActionCategory = "Node")]
    public class HideNode : IAction
    {
        [JsonIgnore]
        public bool SelectMode = false;

        public string type { get => "hidenode"; }
        [JsonIgnore]
        public int fieldLength { get => 2; }
        int IAction.PropertyHeight { get => 20 * 3; }
        [JsonIgnore]
        private GameObject _targetCache;
        [JsonIgnore]
        private GameObject _targetNodeCache;
        [JsonIgnore]
        public string targetPath;
        [JsonIgnore]
        public string targetNodePath;

        private string _name;
        private string _nodename;
        [JsonIgnore]
        public string targetNodeInString;
        [JsonIgnore]
        private string label;
        public string name
        {
            get
            {
                // The stored _name wins unless SelectMode is on or nothing was stored; in those
                // cases the target's current name is used, or empty when there is no target.
                if (SelectMode || string.IsNullOrEmpty(_name))
                    return target == null ? "" : target.name;
                return _name;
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
                // In SelectMode the node name comes from whatever the target kind uses for its
                // node row, and it is empty for a missing target or a target of another kind.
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
                else
                {
                    // Outside SelectMode the name is filled once from targetNode when empty, and
                    // is then kept.
                    if (string.IsNullOrEmpty(_nodename) && targetNode != null)
                    {
                        _nodename = targetNode.name;
                    }
                    return _nodename;
                }
            }
            set
            {
                _nodename = value;
            }
        }

        [JsonIgnore]
        public GameObject target
        {
            get
            {
                // A missing or destroyed cached object triggers a path lookup; a failed lookup
                // leaves the cache null, so the next access searches again.
                return _targetCache != null ? _targetCache : (_targetCache = GameObjectUtility.FindGameObjectByPath(targetPath));
            }
            set
            {
                _targetCache = value;
                // Keeping the path beside the cache lets target be found again by hierarchy path
                // after the cache is lost; null stores an empty path, which resolves to null.
                targetPath = GameObjectUtility.GetGameObjectPath(value);
            }
        }

        [JsonIgnore]
        public GameObject targetNode
        {
            get
            {
                return _targetNodeCache != null ? _targetNodeCache : (_targetNodeCache = GameObjectUtility.FindGameObjectByPath(targetNodePath));
            }
            set
            {
                _targetNodeCache = value;
                targetNodePath = GameObjectUtility.GetGameObjectPath(value);
                // Picking a node also overwrites the stored node name, or empties it when the node
                // is cleared.
                nodename = value == null ? string.Empty : value.name;
            }
        }

        public void ShowComponentLayout(Rect rect)
        {
            Rect labelRect = new Rect(rect.x, rect.y, rect.width, 20);
            Rect ItemNameRect = new Rect(rect.x, rect.y + 20, rect.width - 60 - 4, 18);
            Rect nodeNameRect = new Rect(rect.x, rect.y + 40, rect.width, 18);
            Rect ItemSelectRect = new Rect(rect.x + rect.width - 60 - 2, rect.y + 20, 60, 18);
            Rect nodeSelectRect = new Rect(rect.x, rect.y + 40, rect.width - 60 - 4, 18);
            Rect nodeSelectRectBtn = new Rect(rect.x + rect.width - 60 - 2, rect.y + 40, 60, 18);

            EditorGUI.LabelField(labelRect, TranslationDatabase.GetTranslation("HEOActionLabel_HideNode"));
            // The target field's label says object or field, depending on whether the current
            // target carries HEOObject.
            if (target != null && target.GetComponent<HEOObject>() != null)
            {
                label = TranslationDatabase.GetTranslation("HEOAction_TargetObject");
            }
            else
            {
                label = TranslationDatabase.GetTranslation("HEOAction_TargetField");
            }

            using (var horizontalScope = new EditorGUILayout.HorizontalScope())
            {
                target = (GameObject)EditorGUI.ObjectField(ItemNameRect, label, target, typeof(GameObject), true);
                if (GUI.Button(ItemSelectRect, TranslationDatabase.GetTranslation("HEOAction_Select")))
                {
                    var window = (FilteredSceneObjectSelector)EditorWindow.GetWindow(typeof(FilteredSceneObjectSelector), true, TranslationDatabase.GetTranslation("HEOAction_Select"));
                    window.Set<HEOObject, HEOField>((asset) =>
                    {
                        target = asset;
                    });
                }
            }

            if (target != null && target.GetComponent<HEOObject>() != null)
            {
                targetNodeInString = EditorGUI.TextField(nodeNameRect, TranslationDatabase.GetTranslation("HEOAction_TargetObject"), targetNodeInString);
            }
            else if (target != null && target.GetComponent<HEOField>() != null)
            {
                using (var horizontalScope = new EditorGUILayout.HorizontalScope())
                {
                    targetNode = (GameObject)EditorGUI.ObjectField(nodeSelectRect, TranslationDatabase.GetTranslation("HEOAction_TargetNode"), targetNode, typeof(GameObject), true);
                    if (GUI.Button(nodeSelectRectBtn, TranslationDatabase.GetTranslation("HEOAction_Select")))
                    {
                        var window = (FilteredSceneObjectSelector)EditorWindow.GetWindow(typeof(FilteredSceneObjectSelector), true, TranslationDatabase.GetTranslation("HEOAction_Select"));
                        // The node selector is filtered to MeshFilter and is also given the
                        // current target.
                        window.Set<MeshFilter>((asset) =>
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
            HideNode clone = new HideNode();
            // The clone gets the node name as this instance reports it and the same target object;
            // the clone's own name then follows that target.
            clone.nodename = nodename;
            clone.target = target;
            return clone;
        }
    }
}
