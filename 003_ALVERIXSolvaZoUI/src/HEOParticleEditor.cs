/*
 * Shows an inspector for HEOParticle components once the login check passes. It covers show,
 * autoplay and loop, a .hep text asset picker, and advanced options, most of them read from the
 * serialized "_particle" field. Every pass also copies each selected particle's transform position
 * and Euler angles into its own serialized pos and rotate arrays. When a control changes, the
 * drawn target's values are applied and its autoplay, loop and hep are copied onto every selected
 * particle. The picker button's callback sets hep on all targets directly, with undo and dirty
 * marking.
 */
using System.IO;
using System.Linq;
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    [CustomEditor(typeof(HEOParticle))]
    [CanEditMultipleObjects]
    public class HEOParticleEditor : CustomBaseEditor
    {
        private HEOParticle particle;
        private SerializedProperty particleProperty;

        protected override string ComponentTitle
        {
            get
            {
                return TranslationDatabase.GetTranslation("HEOParticle_Title");
            }
        }

        protected override string HelpButtonURL_Path => "VKCComponents/VKCItemParticle";

        protected override bool IsCloneButtonVisible => true;

        protected override void DrawCustomInspector()
        {
            if (!LoginManager.getLogin())
            {
                HEOEditorCommon.NotLoginAlert();
                return;
            }
            // target is the first selected object, and its values are the source for what is
            // copied onto the other selected particles further down.
            particle = (HEOParticle)target;
            particleProperty = serializedObject.FindProperty("_particle");

            // The transform copies below are applied to each selected particle on every pass.
            using (var changed = new EditorGUI.ChangeCheckScope())
            {
                VKCEditorUIHelper.DrawPropertyRelative(particleProperty, "show", "HEOItem_Show");

                using (new EditorGUILayout.HorizontalScope())
                {
                    DrawHEPProperty();

                    VKCEditorUIHelper.DrawSelectTextAssetButton(
                        new OnSelectFile(OnSelectFile), null, new string[] { ".hep" });
                }

                VKCEditorUIHelper.DrawPropertyRelative(particleProperty, "autoplay", "HEOParticle_Autoplay");
                VKCEditorUIHelper.DrawPropertyRelative(particleProperty, "loop", "HEOParticle_Loop");

                // Runs on every pass, whether or not anything changed. Each particle gets its own
                // SerializedObject so that it receives its own transform, not the drawn one's.
                foreach (var item in targets.OfType<HEOParticle>())
                {
                    var itemObject = new SerializedObject(item);
                    var itemParticleProperty = itemObject.FindProperty("_particle");
                    // Pos
                    SetVector3PropertyRelative(itemParticleProperty, "pos", item.transform.position);
                    // Rotate
                    SetVector3PropertyRelative(itemParticleProperty, "rotate", item.transform.eulerAngles);
                    itemObject.ApplyModifiedProperties();
                }

                // The foldout state is kept on the drawn component's field directly, not through
                // serializedObject.
                particle.isAdvancedFoldout = EditorGUILayout.Foldout(particle.isAdvancedFoldout, TranslationDatabase.GetTranslation("HEOTextPlane_Advanced"));
                if (particle.isAdvancedFoldout)
                {
                    EditorGUI.indentLevel++;

                    VKCEditorUIHelper.DrawPropertyRelative(particleProperty, "autoloading", "HEOItem_Particle_AutoLoading");
                    VKCEditorUIHelper.DrawPropertyRelative(particleProperty, "clickable", "HEOObject_Clickable");
                    VKCEditorUIHelper.DrawLimitedIntProperty(serializedObject, "_Priority", "HEOItem_Priority", 0, int.MaxValue);
                    VKCEditorUIHelper.DrawPropertyRelative(particleProperty, "showphotomode", "HEOItem_ShowPhotoMode");

                    EditorGUI.indentLevel--;
                }

                EditorGUI.indentLevel--;
                Undo.RecordObject(particle, "Set value");

                // Check for changes
                if (changed.changed)
                {
                    serializedObject.ApplyModifiedProperties();
                    // The loop includes the drawn particle itself, so it assigns its own values to
                    // itself as well.
                    foreach (var item in targets.OfType<HEOParticle>())
                    {
                        item.particle.autoplay = particle.particle.autoplay;
                        item.particle.loop = particle.particle.loop;
                        item.hep = particle.hep;
                    }
                }
            }
        }

        /// <summary>
        /// Draw hep proeprty. If Newton json file is input, hep file is not update.
        /// </summary>
        private void DrawHEPProperty()
        {
            var hepProp = serializedObject.FindProperty("hep");
            var selectedFile = EditorGUILayout.ObjectField(
                               ".hep", hepProp.objectReferenceValue, typeof(TextAsset), false) as TextAsset;
            // A non-null pick replaces the reference only when the asset path's extension is
            // exactly ".hep" (case-sensitive). For "a.json" or "b.HEP" the previous value stays.
            // Clearing the field to null always clears the reference.
            if (selectedFile != null)
            {
                if (Path.GetExtension(AssetDatabase.GetAssetPath(selectedFile)) == ".hep")
                {
                    // This write lives in serializedObject and takes effect when the caller
                    // applies modified properties after detecting the change.
                    hepProp.objectReferenceValue = selectedFile;
                }
            }
            else
            {
                hepProp.objectReferenceValue = selectedFile;
            }
        }

        /// <summary>
        /// Receives the file chosen with the select button; anything that isn't a TextAsset becomes
        /// null through the cast. It records undo for every target before any change, then assigns
        /// the drawn particle's hep to each target and marks each one dirty.
        /// </summary>
        private void OnSelectFile(UnityEngine.Object file)
        {
            Undo.RecordObjects(targets, "Set value");
            particle.hep = file as TextAsset;
            EditorUtility.SetDirty(particle);
            foreach (var item in targets.OfType<HEOParticle>())
            {
                item.hep = particle.hep;
                EditorUtility.SetDirty(item);
            }
        }

        /// <summary>
        /// Writes x, y and z into elements 0, 1 and 2 of the named array, which needs at least
        /// three elements. Nothing is applied here; the caller must call ApplyModifiedProperties.
        /// </summary>
        private static void SetVector3PropertyRelative(SerializedProperty serializedProperty,
                                                       string propertyName, Vector3 transform)
        {
            var posRelative = serializedProperty.FindPropertyRelative(propertyName);
            posRelative.GetArrayElementAtIndex(0).floatValue = transform.x;
            posRelative.GetArrayElementAtIndex(1).floatValue = transform.y;
            posRelative.GetArrayElementAtIndex(2).floatValue = transform.z;
        }
    }
}
