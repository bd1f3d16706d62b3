/*
 * Provides the multi-object inspector for HEOActionTrigger and the static steps that bring older
 * triggers up to date. The inspector is drawn only after a login check. It shows an enable toggle
 * and the action list through an ActionFieldLayout bound to the primary target's actions, then
 * copies any change to every other selected trigger. The VersionUpdate hook gathers every trigger
 * in the active scene, including inactive ones. It first moves old click-guide references into a
 * new HEOClickguide component, then lets each action update itself from the version info. While
 * the editor is enabled, an ActionTypePopup selection also marks the target dirty.
 */
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ALVERIX.SolvaZo.UI
{
    [CustomEditor(typeof(HEOActionTrigger))]
    [CanEditMultipleObjects]
    public class HEOActionTriggerEditor : CustomBaseEditor
    {
        protected override string ComponentTitle
        {
            get { return TranslationDatabase.GetTranslation("HEOActionTrigger_Title"); }
        }

        protected override string HelpButtonURL_Path
        {
            get { return "VKCComponents/VKCAttributeActionTrigger"; }
        }

        protected override bool IsFooterButtonVisible { get => false; }

        /// <summary>
        /// Created on the first draw around the action list the primary target holds at that
        /// moment, then reused by every later draw.
        /// </summary>
        private ActionFieldLayout acField;
        /// <summary>
        /// Subscribes to a static event, so the matching unsubscribe in OnDisable keeps a closed
        /// editor from still receiving selections.
        /// </summary>
        public void OnEnable()
        {
            ActionTypePopup.ActionSelected += SetActionTriggerDirty;
        }

        public void OnDisable()
        {
            ActionTypePopup.ActionSelected -= SetActionTriggerDirty;
        }

        protected override void DrawCustomInspector()
        {
            // Without a login nothing is drawn and no value can be changed.
            if (!Core.LoginManager.getLogin())
            {
                HEOEditorCommon.NotLoginAlert();
                return;
            }

            var HEOActionTrigger = target as HEOActionTrigger;

            if (acField == null)
            {
                acField = new ActionFieldLayout(HEOActionTrigger.actionTrigger.actions);
            }

            // Set Enable

            EditorGUI.BeginChangeCheck();

            // Recording all targets before the toggle lets one undo step restore the enable flag
            // on every selected trigger.
            Undo.RecordObjects(targets, "Set value");
            HEOActionTrigger.actionTrigger.enable =
                EditorGUILayout.Toggle(TranslationDatabase.GetTranslation("HEOActionTrigger_Enable"),
                    HEOActionTrigger.actionTrigger.enable);

            if (EditorGUI.EndChangeCheck())
            {
                EditorUtility.SetDirty(HEOActionTrigger);
                // The toggle only wrote to the primary target, so its value is pushed to each
                // selected trigger; the primary is included and simply gets its own value back.
                foreach (var HEOActionTriggerInstance in targets.OfType<HEOActionTrigger>())
                {
                    HEOActionTriggerInstance.actionTrigger.enable = HEOActionTrigger.actionTrigger.enable;
                    EditorUtility.SetDirty(HEOActionTriggerInstance);
                }
            }

            // Actions

            EditorGUI.BeginChangeCheck();

            Undo.RecordObjects(targets, "Set value");
            acField.ShowVariableActionField();

            // ShowVariableActionField edits the primary target's list in place, which makes that
            // list the source for the copies below.
            if (EditorGUI.EndChangeCheck())
            {
                EditorUtility.SetDirty(HEOActionTrigger);
                foreach (var HEOActionTriggerInstance in targets.OfType<HEOActionTrigger>())
                {
                    // Every other selected trigger gets its own copy of the list and its actions,
                    // so a later edit of one trigger leaves the others as they are.
                    if (HEOActionTriggerInstance != HEOActionTrigger)
                        HEOActionTriggerInstance.actionTrigger.actions = HEOActionTrigger.actionTrigger.actions.Select(action => action.clone()).ToList();
                    EditorUtility.SetDirty(HEOActionTriggerInstance);
                }
            }
        }

        /// <summary>
        /// Handler for ActionTypePopup.ActionSelected; it marks only the primary target dirty, not
        /// the other selected triggers.
        /// </summary>
        public void SetActionTriggerDirty()
        {
            EditorUtility.SetDirty(target);
        }

        //v0.1.0-beta.13以前の方式でクリックガイドが構成されていた場合は、
        //クリックガイドを構成するGameObject参照の取得のみOnVersionUpdateで行う。
        private static void UpgradeClickGuide(SerializedObject serObj)
        {
            var target = serObj.targetObject as HEOActionTrigger;

            SerializedProperty area = serObj.FindProperty("areacollider");
            SerializedProperty frame = serObj.FindProperty("guideframe");

            //クリックガイドが生成("構成"ではないので注意)されているなら
            if (area.objectReferenceValue != null || frame.objectReferenceValue != null)
            {
                // The old frame and area objects are handed to the new component through a
                // temporary editor's SetClickGuide.
                var clickGuide = target.gameObject.AddComponent<HEOClickguide>();
                var editor = CreateEditor(clickGuide) as HEOClickguidEditor;
                editor.SetClickGuide(frame.objectReferenceValue as GameObject, area.objectReferenceValue as GameObject);

                // Clearing both references and applying makes the move happen once: a later call
                // finds both null and adds no second HEOClickguide.
                area.objectReferenceValue = null;
                frame.objectReferenceValue = null;
                serObj.ApplyModifiedProperties();
            }
        }

        //以前の仕様のHEOActionTriggerにはクリックガイドが存在しライフサイクルが
        //無かったため、VersionUpdateがcallされる場合は新規作成の場合のみであることが
        //保証されている。
        [VersionUpdate]
        public static void OnVersionUpdate(VersionInfo info)
        {
            var triggers = new List<HEOActionTrigger>();
            var scene = SceneManager.GetActiveScene();

            foreach (var root in scene.GetRootGameObjects())
            {
                // Passing true includes inactive children, so disabled triggers are upgraded too.
                triggers.AddRange(root.GetComponentsInChildren<HEOActionTrigger>(true));
            }

            // Click guides are moved before the actions are updated.
            UpgradeClickGuide(triggers);
            UpgradeActionTriggerActions(triggers, info);
        }

        private static void UpgradeActionsList(SerializedObject serObj)
        {
            var actTrigger = serObj.targetObject as HEOActionTrigger;
            foreach (var action in actTrigger.actionTrigger.actions)
            {
                if (action is CallScript cs)
                {
                    // Splits the CallScript text on commas and rewrites the fields only when there
                    // are more than two parts: "Comp,Func,a,b" gives componentName "Comp",
                    // functionName "Func" and stringArg "a,b", while "Comp,Func" is left
                    // unchanged.
                    var array = cs.text;
                    var items = array.Split(',').ToList();

                    if (items != null && array.Split(',').ToList().Count > 2)
                    {
                        if (0 < items.Count)
                        {
                            cs.componentName = items[0];
                        }
                        if (1 < items.Count)
                        {
                            cs.functionName = items[1];
                        }
                        if (2 < items.Count)
                        {
                            // Every part after the second is joined back with commas, so an
                            // argument that contained commas is restored whole.
                            items = items.Skip(2).ToList();
                            cs.stringArg = string.Join(",", items);
                        }
                    }
                }
            }
        }

        private static void UpgradeActionTriggerActions(List<HEOActionTrigger> triggers, VersionInfo info)
        {
            foreach (var trig in triggers)
            {
                UpgradeIActions(trig, info);
            }
        }

        /// <summary>
        /// Each action receives the same version info; what onUpdate changes depends on the
        /// action's own type.
        /// </summary>
        public static void UpgradeIActions(HEOActionTrigger trigger, VersionInfo info)
        {
            foreach (var action in trigger.actionTrigger.actions)
            {
                action.onUpdate(info);
            }
        }

        /// <summary>
        /// Each trigger is wrapped in a fresh SerializedObject, so its changes are applied per
        /// trigger by the single-object overload.
        /// </summary>
        public static void UpgradeClickGuide(IEnumerable<HEOActionTrigger> actions)
        {
            foreach (var action in actions)
            {
                UpgradeClickGuide(new SerializedObject(action));
            }
        }

        public static void UpgradeActionsList(IEnumerable<HEOActionTrigger> actions)
        {
            foreach (var action in actions)
            {
                UpgradeActionsList(new SerializedObject(action));
            }
        }
    }
}
