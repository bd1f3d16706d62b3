/*
 * Provides the Unity inspector for HEONameplate components and supports editing several at once.
 * When the user is logged in, it draws a nameplate field layout bound to the first target's
 * nameplate collection. When a change is detected, it assigns that collection to every selected
 * component. While enabled, it listens to a static popup selection event so picking a nameplate
 * type marks the target dirty. A static upgrade path gathers every HEONameplate in the active
 * scene and passes version info to each nameplate entry's OnUpdate.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;
using UnityEngine.SceneManagement;
using ALVERIX.SolvaZo.Core;
using ALVERIX.SolvaZo.Builder.Components;

namespace ALVERIX.SolvaZo.UI
{
    [CanEditMultipleObjects]
    [CustomEditor(typeof(HEONameplate))]
    public class HEONameplateEditor : CustomBaseEditor
    {
        /// <summary>
        /// Built lazily on the first draw from the first target's collection, then reused, so it
        /// stays bound to that object's nameplate.
        /// </summary>
        NameplateFieldLayout nmField;

        protected override string ComponentTitle
        {
            get { return TranslationDatabase.GetTranslation(nameof(TranslationString.HEONameplate_Title)); }
        }

        protected override string HelpButtonURL_Path
        {
            get
            {
                return "VKCComponents/VKCSettingNameplate";
            }
        }

        protected override bool IsFooterButtonVisible
        {
            get
            {
                return false;
            }
        }

        public void OnEnable()
        {
            NameplateTypePopup.NameplateSelected += SetNameplateDirty;
        }

        /// <summary>
        /// Removes the handler added in OnEnable so the static event stops calling this editor once
        /// it is disabled.
        /// </summary>
        public void OnDisable()
        {
            NameplateTypePopup.NameplateSelected -= SetNameplateDirty;
        }

        protected override void DrawCustomInspector()
        {
            // Returning early means a logged-out user sees only the alert and no fields.
            if (!LoginManager.getLogin())
            {
                HEOEditorCommon.NotLoginAlert();
                return;
            }

            var script = target as HEONameplate;
            EditorGUI.BeginChangeCheck();

            if (nmField == null)
            {
                nmField = new NameplateFieldLayout(script.nameplate);
            }
            nmField.ShowVariableNameplateField();

            Undo.RecordObject(script, "Set value");
            if (EditorGUI.EndChangeCheck())
            {
                EditorUtility.SetDirty(script);

                // targets includes the first target itself, so every selected component ends up
                // holding the first target's nameplate value.
                foreach (var item in targets.OfType<HEONameplate>())
                {
                    item.nameplate = script.nameplate;
                }
            }
        }

        public void SetNameplateDirty()
        {
            EditorUtility.SetDirty(target);
        }


        /// <summary>
        /// The true argument also collects components on inactive objects, but only from roots of
        /// the active scene.
        /// </summary>
        [VersionUpdate]
        public static void OnVersionUpdate(VersionInfo info)
        {
            List<HEONameplate> heoNameplates = new List<HEONameplate>();
            Scene scene = SceneManager.GetActiveScene();
            foreach (GameObject go in scene.GetRootGameObjects())
            {
                heoNameplates.AddRange(go.GetComponentsInChildren<HEONameplate>(true));
            }
            UpgradeNameplates(heoNameplates, info);
        }

        private static void UpgradeNameplatesList(SerializedObject serObj)
        {
            var hEONameplate = serObj.targetObject as HEONameplate;
            foreach (INameplate instantiateMessage in hEONameplate.nameplate)
            {
            }
        }

        private static void UpgradeNameplates(List<HEONameplate> triggers, VersionInfo info)
        {
            foreach (HEONameplate script in triggers)
            {
                UpgradeINameplates(script, info);
            }
        }

        /// <summary>
        /// Calls OnUpdate on each nameplate entry in collection order, passing the same version
        /// info to all.
        /// </summary>
        public static void UpgradeINameplates(HEONameplate trigger, VersionInfo info)
        {
            foreach (INameplate nameplate in trigger.nameplate)
            {
                nameplate.OnUpdate(info);
            }
        }

        /// <summary>
        /// Wraps each component in a new SerializedObject before handing it to the private
        /// overload.
        /// </summary>
        public static void UpgradeNameplatesList(IEnumerable<HEONameplate> nameplates)
        {
            foreach (var nameplate in nameplates)
            {
                UpgradeNameplatesList(new SerializedObject(nameplate));
            }
        }
    }
}
