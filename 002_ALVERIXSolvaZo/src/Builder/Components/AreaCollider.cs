/*
 * Describes an area trigger that has two polymorphic action lists, actions and leaveactions, plus
 * display flags, components and properties. BuildExport and UploadExport run the same expansion on
 * both lists, and each list gets its own snapshot. Enablenode and disablenode entries become the
 * show/hide, clickable and collider actions their flags select, window-state actions output their
 * texture, and each visited action goes to IActionHelper's build or upload hook. RevertBackActions
 * puts both lists back from their snapshots and must run between exports, since each export
 * snapshots whatever the lists currently hold.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ALVERIX.SolvaZo.Core;


namespace ALVERIX.SolvaZo.Builder.Components
{
    [Serializable]
    public class AreaCollider
    {
        public string name;

        /// <summary>
        /// Get-only but still written to JSON, so exported area colliders always report
        /// areacollider.
        /// </summary>
        public string type => "areacollider";

        [SerializeReference]
        public List<IAction> actions = new List<IAction>();

        [SerializeReference]
        public List<IAction> leaveactions = new List<IAction>();

        public bool showphotomode = true;
        public bool clickable = false;
        public bool autoloading = true;
        public bool show = true;

        [SerializeReference]
        public List<string> components = new List<string>();

        [SerializeReference]
        public List<Dictionary<string, string>> properties = new List<Dictionary<string, string>>();
        public AreaCollider()
        {
            actions = new List<IAction>();
            leaveactions = new List<IAction>();
            components = new List<string>();
            properties = new List<Dictionary<string, string>>();
        }

        /// <summary>
        /// One snapshot per list; the isLeaveAction argument decides which of the two a call
        /// overwrites.
        /// </summary>
        private List<IAction> originalActionsBackup = null;
        private List<IAction> originalLeaveActionsBackup = null;

        public void BuildExport()
        {
            ReplaceEnableAndDisableNodeActions(actions, false, false);
            ReplaceEnableAndDisableNodeActions(leaveactions, false, true);
        }
        public void UploadExport()
        {
            ReplaceEnableAndDisableNodeActions(actions, true, false);
            ReplaceEnableAndDisableNodeActions(leaveactions, true, true);
        }
        /// <summary>
        /// isLeaveAction only chooses the snapshot slot. The passed list is edited in place
        /// whichever field it is, so passing the wrong flag pairs a snapshot with the wrong list on
        /// revert.
        /// </summary>
        public void ReplaceEnableAndDisableNodeActions(List<IAction> actions,bool isUpload,bool isLeaveAction)
        {
            if (isLeaveAction)
            {
                originalLeaveActionsBackup = new List<IAction>(actions);
            }
            else
            {
                originalActionsBackup = new List<IAction>(actions);
            }

            for (int i = 0; i < actions.Count; i++)
            {
                var action = actions[i];

                // The cast below assumes an action reporting type enablenode is an EnableNode; any
                // other class with that string throws InvalidCastException.
                if (action.type == "enablenode")
                {
                    List<IAction> newActions = new List<IAction>();
                    EnableNode enableNodeAction = (EnableNode)action;

                    if (enableNodeAction.showNode)
                    {
                        // Replacements map targetRoot to target and target to targetNode, and copy
                        // name, nodename and SelectMode.
                        newActions.Add(new ShowNode { target = enableNodeAction.targetRoot, targetNode = enableNodeAction.target , name = enableNodeAction.name,nodename = enableNodeAction.nodename,SelectMode = enableNodeAction.SelectMode});
                    }
                    if (enableNodeAction.clickable)
                    {
                        newActions.Add(new EnableClickableNode { target = enableNodeAction.targetRoot, targetNode = enableNodeAction.target, name = enableNodeAction.name, nodename = enableNodeAction.nodename , SelectMode = enableNodeAction.SelectMode});
                    }
                    if (enableNodeAction.enableCollider) 
                    {
                        newActions.Add(new EnableCollider { target = enableNodeAction.targetRoot, targetNode = enableNodeAction.target, name = enableNodeAction.name, nodename = enableNodeAction.nodename, SelectMode = enableNodeAction.SelectMode });
                    }



                    actions.RemoveAt(i);
                    actions.InsertRange(i, newActions);
                    // Example: three replacements at index 0 fill 0 to 2, i becomes 2 and the next
                    // pass reads 3. An entry with every flag false is removed outright; i steps
                    // back one so the action that shifted into its place is read.
                    i += newActions.Count - 1;
                }
                // Checks the original action read at the top of the pass; a single type string can
                // match only one branch.
                if (action.type == "disablenode")
                {
                    List<IAction> newActions = new List<IAction>();

                    DisableNode disableNodeAction = (DisableNode)action;
                    if (disableNodeAction.hideNode)
                    {
                        newActions.Add(new HideNode { target = disableNodeAction.targetRoot, targetNode = disableNodeAction.target, name = disableNodeAction.name, nodename = disableNodeAction.nodename, SelectMode = disableNodeAction.SelectMode});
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

                // Receives the element read at the top of the pass. For an expanded entry that is
                // the removed original. The inserted replacements, skipped by the index jump,
                // reach neither hook.
                if (!isUpload)
                {
                    IActionHelper.BuildExportMethod(action);
                }
                else
                {
                    IActionHelper.UploadExportMethod(action);
                }
            }
        }
        /// <summary>
        /// Each list is restored only when its snapshot exists, so a revert before any export
        /// leaves both lists untouched.
        /// </summary>
        public void RevertBackActions()
        {
            if (originalActionsBackup is not null)
            {
                actions.Clear();
                actions.AddRange(originalActionsBackup);
            }

            if(originalLeaveActionsBackup is not null)
            {
                leaveactions.Clear();
                leaveactions.AddRange(originalLeaveActionsBackup);
            }
        }
    }
}
