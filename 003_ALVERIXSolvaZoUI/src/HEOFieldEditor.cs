/*
 * Draws the Unity inspector for HEOField components, and also supports editing several of them at
 * once. Nothing is drawn until a login check passes. The inspector then edits the first selected
 * field through toggles, a compression popup and two foldable collider lists. If any control
 * changed, the same values are copied from that field onto every other selected field. Each
 * field's output filename is rebuilt from its GameObject name on every draw.
 */
using System.Collections.Generic;
using System.Linq;
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    /// <summary>
    /// The values edited on target are the source that gets copied to every other selected HEOField
    /// once a change is detected.
    /// </summary>
    [CanEditMultipleObjects, CustomEditor(typeof(HEOField))]
    public class HEOFieldEditor : CustomBaseEditor
    {
        /// <summary>
        /// Foldout states for the load and unload collider lists, kept per editor instance rather
        /// than stored on the component.
        /// </summary>
        private bool _isOpenLoadCollider;
        private bool _isOpenUnLoadCollider;

        protected override string ComponentTitle => TranslationDatabase.GetTranslation("HEOField_Title");
        protected override string HelpButtonURL_Path => "VKCComponents/VKCItemField";

        
        protected override bool IsCloneButtonVisible => true;
        
        private readonly OverridesLayout overridesLayout;

        /// <summary>
        /// Runs when the inspector opens. If the parent object already holds an HEOField, a
        /// confirmation dialog is shown, and accepting it removes this newly inspected component
        /// straight away.
        /// </summary>
        private void OnEnable()
        {
            var script = (HEOField)target;
            if (script.transform.parent != null && script.transform.parent.GetComponent<HEOField>())
            {
                if (EditorUtility.DisplayDialog("SolvaZo",
                        TranslationDatabase.GetTranslation("HEOField_AddHEOFieldMessage1") + "\n" +
                        TranslationDatabase.GetTranslation("HEOField_AddHEOFieldMessage2"),
                        TranslationDatabase.GetTranslation("HEOField_AddHEOFieldMessage_Confirmation"),
                        TranslationDatabase.GetTranslation("HEOField_AddHEOFieldMessage_Rejection")))
                {
                    DestroyImmediate(script);
                }
            }
        }

        /// <summary>
        /// Each control reads from and writes straight to the target field, so EndChangeCheck only
        /// decides whether those values get spread to the other targets.
        /// </summary>
        protected override void DrawCustomInspector()
        {
            if (!LoginManager.getLogin())
            {
                HEOEditorCommon.NotLoginAlert();
                return;
            }
            var script = (target as HEOField)!;
            // Undo is recorded for every selected field before the controls write to them, so the
            // undo step captures the state before the edit.
            Undo.RecordObjects(targets, "Set value");
            // Starts the change tracking that is tested at the end of the method. Changes from the
            // foldouts and the list views below also count, since they are drawn between the two
            // calls.
            EditorGUI.BeginChangeCheck();
            
            // The filename comes only from the GameObject name, so an object named Tree gives
            // Field/Tree.heo. Renaming the object changes the path on the next draw.
            script.field.filename = "Field/" + script.name + ".heo";
            
            EditorGUILayout.HelpBox(TranslationDatabase.GetTranslation("HEOField_HelpText"), MessageType.Info);
            using (new EditorGUILayout.VerticalScope())
            {
                script.field.show = EditorGUILayout.Toggle(TranslationDatabase.GetTranslation("HEOItem_Show"), script.field.show);
                script.field.autoloading = EditorGUILayout.Toggle(TranslationDatabase.GetTranslation("HEOField_AutoLoading"), script.field.autoloading);
                // The popup index is cast straight to DracoSettingType, so the order of these four
                // labels has to match the order of the enum values 0 to 3.
                var dracoSettingOptions = new[] {
                    TranslationDatabase.GetTranslation("HEOField_DracoSetting_Unspecified")
                    ,TranslationDatabase.GetTranslation("HEOField_DracoSetting_Low")
                    ,TranslationDatabase.GetTranslation("HEOField_DracoSetting_Default")
                    ,TranslationDatabase.GetTranslation("HEOField_DracoSetting_High")
                };
                int current = (int)script.dracoSettingType;
                current = EditorGUILayout.Popup(TranslationDatabase.GetTranslation("HEOField_DracoSetting"),
                    current,
                    dracoSettingOptions);
                script.dracoSettingType = (HEOField.DracoSettingType)current;
                
                _isOpenLoadCollider =  EditorGUILayout.Foldout(_isOpenLoadCollider, TranslationDatabase.GetTranslation("HEOField_LoadCollider"));

                if (_isOpenLoadCollider)
                { 
                    // The list view is handed a copy of the current list, and its result replaces
                    // the stored list.
                    script.LoadCollider = DeletableListView.ShowList(new List<HEOAreacollider>(script.LoadCollider));
                    if (GUILayout.Button(TranslationDatabase.GetTranslation("HEOField_LoadColliderGenerate")))
                    {
                        // Creates a new GameObject in the scene with an area collider. It is
                        // placed at the field's position and rotation, and added to the load list.
                        var collider = new GameObject();
                        var i = 0;
                        collider.name = string.Format("LoadArea_{0}_{1}", script.name, i);
                        // Builds names from a counter until the name matches no entry already in
                        // the list. For example, if LoadArea_Tree_0 exists, the loop moves on to
                        // higher suffixes.
                        while (script.LoadCollider.Find(n => n.name == collider.name) != null)
                        {
                            collider.name = string.Format("LoadArea_{0}_{1}", script.name, i++);
                        }

                        var areacollider = collider.AddComponent<HEOAreacollider>();
                        collider.transform.SetPositionAndRotation(script.gameObject.transform.position, script.gameObject.transform.rotation);
                        script.LoadCollider.Add(areacollider);
                    }
                }
                
                // Mirrors the load collider section, but uses the UnLoadArea_ name prefix and the
                // unload list.
                _isOpenUnLoadCollider =  EditorGUILayout.Foldout(_isOpenUnLoadCollider, TranslationDatabase.GetTranslation("HEOField_UnLoadCollider"));
                if (_isOpenUnLoadCollider)
                {
                    script.UnLoadCollider = DeletableListView.ShowList(new List<HEOAreacollider>(script.UnLoadCollider));
                    if (GUILayout.Button(TranslationDatabase.GetTranslation("HEOField_UnLoadColliderGenerate")))
                    {
                        var collider = new GameObject();
                        var i = 0;
                        collider.name = string.Format("UnLoadArea_{0}_{1}", script.name, i);
                        while (script.UnLoadCollider.Find(n => n.name == collider.name) != null)
                        {
                            collider.name = string.Format("UnLoadArea_{0}_{1}", script.name, i++);
                        }

                        var areacollider = collider.AddComponent<HEOAreacollider>();
                        collider.transform.SetPositionAndRotation(script.gameObject.transform.position, script.gameObject.transform.rotation);
                        script.UnLoadCollider.Add(areacollider);
                    }
                }
            }
            
            // The assignment inside the condition stores the foldout state on the component
            // itself, so the advanced section stays open or closed between selections.
            if (script.isAdvancedFoldout = EditorGUILayout.Foldout(script.isAdvancedFoldout, TranslationDatabase.GetTranslation("HEOTextPlane_Advanced")))
            {
                EditorGUI.indentLevel++;
                script.field.clickable = EditorGUILayout.Toggle(TranslationDatabase.GetTranslation("HEOObject_Clickable"), script.field.clickable);
                script.field.alphaanim = EditorGUILayout.Toggle(TranslationDatabase.GetTranslation("HEOItem_AlphaAnim"), script.field.alphaanim);
                script.Priority = EditorGUILayout.IntField(TranslationDatabase.GetTranslation("HEOItem_Priority"), script.Priority);
                script.field.collisiondetection = EditorGUILayout.Toggle(TranslationDatabase.GetTranslation("HEOItem_CollisionDetection"), script.field.collisiondetection);
                script.field.showphotomode = EditorGUILayout.Toggle(TranslationDatabase.GetTranslation("HEOItem_ShowPhotoMode"), script.field.showphotomode);
                script.field.forceraycastcheckcolliderdisable = EditorGUILayout.Toggle(TranslationDatabase.GetTranslation("HEOItem_ForceRaycastCheckColliderDisable"), script.field.forceraycastcheckcolliderdisable);
                script.field.forcedrawshadowonly = EditorGUILayout.Toggle(TranslationDatabase.GetTranslation("HEOObject_ForceDrawShadowOnly"), script.field.forcedrawshadowonly);
                script.field.occlusion = EditorGUILayout.Toggle(TranslationDatabase.GetTranslation("HEOItem_OcclusionMask"), script.field.occlusion);
                EditorGUI.indentLevel--;
            }
            EditorGUI.indentLevel--;
            
            
            
            
            
            // Dirtying marks the field so Unity saves the values that the controls wrote into it.
            if (EditorGUI.EndChangeCheck())
            {
                EditorUtility.SetDirty(script);
                // Copies each shared setting from the edited field onto every selected field,
                // including the edited one, and marks each one dirty so the edit persists.
                foreach (var heoField in targets.OfType<HEOField>())
                {
                    heoField.field.autoloading = script.field.autoloading;
                    heoField.field.lookatcamera = script.field.lookatcamera;
                    heoField.LoadCollider = script.LoadCollider;
                    heoField.UnLoadCollider = script.UnLoadCollider;
                    heoField.field.alphaanim = script.field.alphaanim;
                    heoField.field.overrides = script.field.overrides;
                    heoField.field.show = script.field.show;
                    heoField.dracoSettingType = script.dracoSettingType;
                    heoField.Priority = script.Priority;
                    heoField.field.clickable = script.field.clickable;
                    heoField.field.collisiondetection = script.field.collisiondetection;
                    heoField.field.showphotomode = script.field.showphotomode;
                    heoField.field.forceraycastcheckcolliderdisable = script.field.forceraycastcheckcolliderdisable;
                    heoField.field.forcedrawshadowonly = script.field.forcedrawshadowonly;
                    heoField.field.occlusion = script.field.occlusion;
                    EditorUtility.SetDirty(heoField);
                }
            }
        }
    }
}
