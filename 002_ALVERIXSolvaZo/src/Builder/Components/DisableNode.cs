/*
 * A single inspector-drawn action that gathers a field, one of its nodes and three switches. It
 * keeps the exported name and nodename in step with the GameObjects picked on each draw. Clone
 * gives a copy that shares the same scene references.
 */
using ALVERIX.SolvaZo.Core;
using Newtonsoft.Json;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    /// <summary>
    /// Disables a node in one step: on export it is split into HideNode, DisableClickableNode and
    /// DisableCollider actions, one for each flag set (see ActionTrigger.BuildExport).
    /// </summary>
    [System.Serializable]
    public class DisableNode : IAction
    {
        [JsonIgnore] public bool SelectMode = false;
        /// <summary>
        /// The item (HEOField or HEOObject) holding the node, and the node itself.
        /// </summary>
        [JsonIgnore] public GameObject targetRoot;
        /// <summary>
        /// The GameObjects are left out of JSON; name and nodename carry them instead.
        /// </summary>
        [JsonIgnore] public GameObject target;
        public string name;
        public string nodename;
        public bool hideNode = true;
        public bool clickable = true;
        public bool enableCollider = true;

        public string type => "disablenode";
        [JsonIgnore] public int fieldLength => 5;
        /// <summary>
        /// Six 20-pixel rows: the label plus five controls placed at offsets 20 to 100.
        /// </summary>
        int IAction.PropertyHeight => 20 * 6;

        public void ShowComponentLayout(Rect rect)
        {
            EditorGUI.LabelField(new Rect(rect.x, rect.y, rect.width, 20), TranslationDatabase.GetTranslation("HEOActionLabel_DisableNode"));
            targetRoot = (GameObject)EditorGUI.ObjectField(new Rect(rect.x, rect.y + 20, rect.width, 18), TranslationDatabase.GetTranslation("HEOAction_TargetField"), targetRoot, typeof(GameObject), true);
            target = (GameObject)EditorGUI.ObjectField(new Rect(rect.x, rect.y + 40, rect.width, 18), TranslationDatabase.GetTranslation("HEOAction_TargetNode"), target, typeof(GameObject), true);
            // The names are refreshed from the picked objects on every draw; clearing a field
            // leaves the last name in place.
            if (targetRoot != null) name = targetRoot.name;
            if (target != null) nodename = target.name;
            hideNode = EditorGUI.Toggle(new Rect(rect.x, rect.y + 60, rect.width, 18), "Hide", hideNode);
            clickable = EditorGUI.Toggle(new Rect(rect.x, rect.y + 80, rect.width, 18), "Clickable", clickable);
            enableCollider = EditorGUI.Toggle(new Rect(rect.x, rect.y + 100, rect.width, 18), "Collider", enableCollider);
        }

        public void onUpdate(VersionInfo info)
        {
        }

        public IAction clone()
        {
            // A shallow copy: both instances refer to the same scene GameObjects.
            return new DisableNode
            {
                SelectMode = SelectMode, targetRoot = targetRoot, target = target, name = name, nodename = nodename,
                hideNode = hideNode, clickable = clickable, enableCollider = enableCollider
            };
        }
    }
}
