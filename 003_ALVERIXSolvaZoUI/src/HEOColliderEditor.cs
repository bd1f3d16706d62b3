/*
 * Draws the inspector for HEOCollider in two parts. The first part sets colliderType and
 * colliderTarget directly on the component through two popups, records Undo, marks the object
 * dirty, and copies both values to every selected collider. The second part draws physics and
 * extrude settings plus a grounding-detection popup, and writes them through serializedObject. In
 * the target popup, slot 0 is reserved, so every enum value is shown one slot higher than its
 * number.
 */
using System.Collections.Generic;
using System.Linq;
using heliodor;
using HEOExporter;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    [CanEditMultipleObjects]
    [CustomEditor(typeof(HEOCollider))]
    public class HEOColliderEditor : CustomBaseEditor
    {
        protected override string ComponentTitle
        {
            get { return TranslationDatabase.GetTranslation("HEOCollider_Title"); }
        }

        protected override string HelpButtonURL_Path
        {
            get { return "VKCComponents/VKCNodeCollider"; }
        }

        protected override bool IsFooterButtonVisible
        {
            get { return false; }
        }

        protected override void DrawCustomInspector()
        {
            if (!LoginManager.getLogin())
            {
                HEOEditorCommon.NotLoginAlert();
                return;
            }

            // まずは data の実体を取得
            var data = target as HEOCollider;
            // Recorded before the popups so that the direct field writes below can be undone.
            Undo.RecordObject(data, "Set value");
            EditorGUI.BeginChangeCheck();

            string[] toolbarColliderTypeList =
            {
                TranslationDatabase.GetTranslation("HEOColliderType_Collider"),
                TranslationDatabase.GetTranslation("HEOColliderType_Clickable"),
                TranslationDatabase.GetTranslation("HEOColliderType_Area"),
                TranslationDatabase.GetTranslation("HEOColliderType_Occlusion"),
                TranslationDatabase.GetTranslation("HEOColliderType_InView")
            };

            int selectIndex = (int) data.colliderType;
            // The popup index is the enum's numeric value, so the label order must follow the
            // enum's values starting at 0.
            selectIndex = EditorGUILayout.Popup(TranslationDatabase.GetTranslation("HEOCollider_Type"), selectIndex,
                toolbarColliderTypeList);
            data.colliderType = (HEOComponent.EHEOColliderType) selectIndex;

            string[] toolbarList = new string[System.Enum.GetValues(typeof(HEOComponent.EHEOColliderTarget)).Length];
            Dictionary<HEOComponent.EHEOColliderTarget, string> colliderTarget =
                new Dictionary<HEOComponent.EHEOColliderTarget, string>();
            foreach (HEOComponent.EHEOColliderTarget val in System.Enum.GetValues(typeof(HEOComponent.EHEOColliderTarget)))
            {
                string translation = TranslationDatabase.GetTranslation("HEOColliderTarget_" + val.ToString());
                colliderTarget.Add(val, translation);
                // Each value v goes into slot v+1 of an array sized to the number of values. This
                // fills the array only when the values run from -1 upward without gaps; for
                // example, -1, 0 and 1 fill slots 0, 1 and 2.
                toolbarList[((int) val) + 1] = translation;
            }

            // Shifts by one for display: a stored value of -1 shows as slot 0, and picking slot 2
            // writes back the value 1.
            selectIndex = (int) data.colliderTarget;
            selectIndex++;
            selectIndex = EditorGUILayout.Popup(TranslationDatabase.GetTranslation("HEOCollider_Target"), selectIndex,
                toolbarList);
            data.colliderTarget = (HEOComponent.EHEOColliderTarget) (selectIndex - 1);

            // True when either popup changed in this draw.
            if (EditorGUI.EndChangeCheck())
            {
                // dataの変更を保存
                EditorUtility.SetDirty(data);
                // Mutipul Edit
                foreach (var item in targets.OfType<HEOCollider>())
                {
                    // Copies the first target's type and target to every selected collider. Those
                    // other objects are recorded for Undo and marked dirty.
                    Undo.RecordObject(item, "Set value");
                    item.colliderType = data.colliderType;
                    item.colliderTarget = data.colliderTarget;
                    EditorUtility.SetDirty(item);
                }
            }

            using (var scope = new EditorGUI.ChangeCheckScope())
            {
                // Refreshes the serialized copy so it includes the direct field writes made above
                // before anything is applied.
                serializedObject.Update();

                EditorGUILayout.LabelField(TranslationDatabase.GetTranslation("HEOCollider_Physics"),
                    EditorStyles.boldLabel);
                var usePhysics = serializedObject.FindProperty("usePhysics");
                string usePhysicsLabel = TranslationDatabase.GetTranslation("HEOCollider_UsePhysics");
                EditorGUILayout.PropertyField(usePhysics, new GUIContent(usePhysicsLabel));

                var fixedPhysics = serializedObject.FindProperty("Fixed");
                string fixedLabel = TranslationDatabase.GetTranslation("HEOCollider_Fixed");
                EditorGUILayout.PropertyField(fixedPhysics, new GUIContent(fixedLabel));

                var enableBody = serializedObject.FindProperty("EnableBody");
                string enableBodyLabel = TranslationDatabase.GetTranslation("HEOCollider_EnableBody");
                EditorGUILayout.PropertyField(enableBody, new GUIContent(enableBodyLabel));

                var mass = serializedObject.FindProperty("mass");
                string massLabel = TranslationDatabase.GetTranslation("HEOCollider_Mass");
                EditorGUILayout.PropertyField(mass, new GUIContent(massLabel));

                var restitution = serializedObject.FindProperty("restitution");
                string restitutionLabel = TranslationDatabase.GetTranslation("HEOCollider_Restitution");
                EditorGUILayout.PropertyField(restitution, new GUIContent(restitutionLabel));

                EditorGUILayout.LabelField(TranslationDatabase.GetTranslation("HEOCollider_ExtrudeParam"),
                    EditorStyles.boldLabel);

                var allowCrossOver = serializedObject.FindProperty("AllowCrossOver");
                string allowCrossOverLabel = TranslationDatabase.GetTranslation("HEOCollider_AllowCrossOver");
                EditorGUILayout.PropertyField(allowCrossOver, new GUIContent(allowCrossOverLabel));

                var crossOverRate = serializedObject.FindProperty("CrossOverRate");
                string crossOverRateLabel = TranslationDatabase.GetTranslation("HEOCollider_CrossOverRate");
                EditorGUILayout.PropertyField(crossOverRate, new GUIContent(crossOverRateLabel));

                var extrudeSpeed = serializedObject.FindProperty("ExtrudeSpeed");
                string extrudeSpeedLabel = TranslationDatabase.GetTranslation("HEOCollider_ExtrudeSpeed");
                EditorGUILayout.PropertyField(extrudeSpeed, new GUIContent(extrudeSpeedLabel));

                var groundingDetection = serializedObject.FindProperty("GroundingDetection");
                string[] groundingDetectionArray =
                {
                    TranslationDatabase.GetTranslation("HEOCollider_GroundingDetection_Auto"),
                    TranslationDatabase.GetTranslation("HEOCollider_GroundingDetection_Enable"),
                    TranslationDatabase.GetTranslation("HEOCollider_GroundingDetection_Disable")
                };
                // enumValueIndex is the position in the enum's declared list, so Auto, Enable and
                // Disable must match that declaration order.
                int index = groundingDetection.enumValueIndex;
                EditorGUI.BeginChangeCheck();
                index = EditorGUILayout.Popup(TranslationDatabase.GetTranslation("HEOCollider_GroundingDetection"),
                    index, groundingDetectionArray);
                if (EditorGUI.EndChangeCheck())
                {
                    groundingDetection.enumValueIndex = index;
                    // Applied as soon as the popup changes; the apply below also covers the
                    // property fields.
                    serializedObject.ApplyModifiedProperties();
                }

                if (scope.changed)
                {
                    serializedObject.ApplyModifiedProperties();
                }
            }
        }
    }
}
