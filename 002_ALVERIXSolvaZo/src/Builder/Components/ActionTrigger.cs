/*
 * Holds a named list of polymorphic actions that can be switched off, and rewrites that list for
 * export. BuildExport and UploadExport first snapshot the list. They then expand each enablenode
 * or disablenode entry into the separate show/hide, clickable and collider actions its flags
 * select, and pass the upload flag to each SetGenericWindowState's texture output.
 * RevertBackActions restores the snapshot. Each export must be followed by a revert before the
 * next export, otherwise the new snapshot holds already-expanded actions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ALVERIX.SolvaZo.Core;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [Serializable]
    public class ActionTrigger
    {
        public string name;
        public bool enable = true;

        [SerializeReference]
        public List<IAction> actions = new List<IAction>();

        /// <summary>
        /// Shallow snapshot taken at the start of each expansion. It is null until the first
        /// export, and until then RevertBackActions does nothing.
        /// </summary>
        private List<IAction> originalActionsBackup = null;

        /// <summary>
        /// Only the GameObject's name is kept; the actions list starts empty and enable starts
        /// true.
        /// </summary>
        public ActionTrigger(GameObject gameObject)
        {
            this.name = gameObject.name;
        }
        public void BuildExport()
        {
            ReplaceEnableAndDisableNodeActions(actions, false);
        }
        public void UploadExport()
        {
            ReplaceEnableAndDisableNodeActions(actions, true);
        }
        public void ReplaceEnableAndDisableNodeActions(List<IAction> actions, bool isUpload)
        {
            // The copy constructor copies element references, so the snapshot shares the same
            // action objects. It is overwritten on every call.
            originalActionsBackup = new List<IAction>(actions);

            for (int i = 0; i < actions.Count; i++)
            {
                var action = actions[i];

                // The cast below assumes that any action reporting type enablenode is an
                // EnableNode; another class using that type string would throw
                // InvalidCastException.
                if (action.type == "enablenode")
                {
                    List<IAction> newActions = new List<IAction>();
                    EnableNode enableNodeAction = (EnableNode)action;

                    if (enableNodeAction.showNode)
                    {
                        // Every replacement copies targetRoot into target and target into
                        // targetNode, and carries over name, nodename and SelectMode unchanged.
                        newActions.Add(new ShowNode { target = enableNodeAction.targetRoot, targetNode = enableNodeAction.target, name = enableNodeAction.name, nodename = enableNodeAction.nodename, SelectMode = enableNodeAction.SelectMode });
                    }
                    if (enableNodeAction.clickable)
                    {
                        newActions.Add(new EnableClickableNode { target = enableNodeAction.targetRoot, targetNode = enableNodeAction.target, name = enableNodeAction.name, nodename = enableNodeAction.nodename, SelectMode = enableNodeAction.SelectMode });
                    }
                    if (enableNodeAction.enableCollider)
                    {
                        newActions.Add(new EnableCollider { target = enableNodeAction.targetRoot, targetNode = enableNodeAction.target, name = enableNodeAction.name, nodename = enableNodeAction.nodename, SelectMode = enableNodeAction.SelectMode });
                    }
                    actions.RemoveAt(i);
                    actions.InsertRange(i, newActions);
                    // Moves i onto the last inserted replacement so the loop's i++ steps past all
                    // of them. Example: two replacements at index 3 fill 3 and 4, i becomes 4 and
                    // the next pass reads 5. With no flags set nothing is inserted, i drops to 2,
                    // and index 3, now the following action, is read next.
                    i += newActions.Count - 1;
                }
                // This tests the original action read at the top of the pass; one type string
                // cannot match both branches.
                if (action.type == "disablenode")
                {
                    List<IAction> newActions = new List<IAction>();

                    DisableNode disableNodeAction = (DisableNode)action;
                    if (disableNodeAction.hideNode)
                    {
                        newActions.Add(new HideNode { target = disableNodeAction.targetRoot, targetNode = disableNodeAction.target, name = disableNodeAction.name, nodename = disableNodeAction.nodename, SelectMode = disableNodeAction.SelectMode });
                    }
                    if (disableNodeAction.clickable) 
                    {
                        newActions.Add(new DisableClickableNode { target = disableNodeAction.targetRoot, targetNode = disableNodeAction.target, name = disableNodeAction.name, nodename = disableNodeAction.nodename, SelectMode = disableNodeAction.SelectMode });     
                    }
                    if (disableNodeAction.enableCollider)
                    {
                        newActions.Add(new DisableCollider { target = disableNodeAction.targetRoot, targetNode = disableNodeAction.target, name = disableNodeAction.name, nodename = disableNodeAction.nodename, SelectMode = disableNodeAction.SelectMode });
                    }
                    actions.RemoveAt(i);
                    actions.InsertRange(i, newActions);
                    i += newActions.Count - 1;
                }

                if (action is SetGenericWindowState)
                {
                    (action as SetGenericWindowState).OutputImageViewerTexture(isUpload);
                }
            }
        }

        /// <summary>
        /// Copies the snapshot back into the actions field, replacing expanded entries. The
        /// snapshot is kept, so reverting again restores the same list.
        /// </summary>
        public void RevertBackActions()
        {
            if (originalActionsBackup is not null)
            {
                actions.Clear();
                actions.AddRange(originalActionsBackup);
            }
        }
    }
}
