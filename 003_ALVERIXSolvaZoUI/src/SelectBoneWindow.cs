/*
 * Opens a small editor window where a humanoid bone is picked from foldout groups. The chosen bone
 * name, camelCased, is then written into the caller's target. One Open overload writes into an
 * object entry of a MyAvatarsSetting, the other into a string SerializedProperty. Each overload
 * clears the other target, so SetBone can tell them apart. OnGUI draws one foldout per group key.
 * DrowPartsButton lists the bones whose group matches that foldout's position, and a click in
 * SetBone stores the name, marks or applies the change, and closes the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALVERIX.SolvaZo.Builder;
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    public class SelectBoneWindow : EditorWindow
    {
        #region WindowPublicMethod

        /// <summary>
        /// GetWindow reuses an open window of this type, so a second Open retargets it; the
        /// foldouts are reset each time.
        /// </summary>
        public static void Open(MyAvatarsSetting MyAvatarSetting, int index)
        {
            TypeFoldouts = new bool[BoneTypeString.Length];
            var window = GetWindow<SelectBoneWindow>(
                true,
                TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_SelectBone")
            );
            // Clearing the property target makes SetBone write into the avatar setting entry at
            // index.
            window._avatarFileTargetObject = null;
            window._myAvatarSetting = MyAvatarSetting;
            window._targetObjectIndex = index;
        }

        public static void Open(SerializedProperty targetProp, int index)
        {
            TypeFoldouts = new bool[BoneTypeString.Length];
            var window = GetWindow<SelectBoneWindow>(
                true,
                TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_SelectBone")
            );
            // Clearing the avatar setting makes SetBone write into targetProp; index is stored but
            // not used on that path.
            window._myAvatarSetting = null;
            window._avatarFileTargetObject = targetProp;
            window._targetObjectIndex = index;
        }

        #endregion

        #region DrawWindowLayout

        SerializedProperty _avatarFileTargetObject;
        MyAvatarsSetting _myAvatarSetting;
        int _targetObjectIndex;

        /// <summary>
        /// The order of these values has to match BoneTypeString, because DrowPartsButton compares
        /// the cast enum value with the foldout position.
        /// </summary>
        enum BoneType
        {
            Head,
            Body,
            RightArm,
            RightHand,
            LeftArm,
            LeftHand,
            RightLeg,
            LeftLeg
        }
        /// <summary>
        /// Assigns each humanoid bone offered for selection to one group; a bone missing from this
        /// table never gets a button.
        /// </summary>
        private Dictionary<HumanBodyBones, BoneType> _targetBoneList = new Dictionary<HumanBodyBones, BoneType>()
        {
            { HumanBodyBones.Head, BoneType.Head },
            { HumanBodyBones.RightEye, BoneType.Head },
            { HumanBodyBones.LeftEye, BoneType.Head },
            { HumanBodyBones.Jaw, BoneType.Head },
            { HumanBodyBones.Neck, BoneType.Head },

            { HumanBodyBones.UpperChest, BoneType.Body },
            { HumanBodyBones.Chest, BoneType.Body },
            {HumanBodyBones.Spine, BoneType.Body },
            { HumanBodyBones.Hips, BoneType.Body },

            {HumanBodyBones.RightShoulder, BoneType.RightArm },
            {HumanBodyBones.RightUpperArm, BoneType.RightArm },
            {HumanBodyBones.RightLowerArm, BoneType.RightArm },
            {HumanBodyBones.RightHand, BoneType.RightArm },

            {HumanBodyBones.RightThumbProximal, BoneType.RightHand },
            {HumanBodyBones.RightThumbIntermediate, BoneType.RightHand },
            {HumanBodyBones.RightThumbDistal, BoneType.RightHand },
            {HumanBodyBones.RightIndexProximal, BoneType.RightHand },
            {HumanBodyBones.RightIndexIntermediate, BoneType.RightHand },
            {HumanBodyBones.RightIndexDistal, BoneType.RightHand },
            {HumanBodyBones.RightMiddleProximal, BoneType.RightHand },
            {HumanBodyBones.RightMiddleIntermediate, BoneType.RightHand },
            {HumanBodyBones.RightMiddleDistal, BoneType.RightHand },
            {HumanBodyBones.RightRingProximal, BoneType.RightHand },
            {HumanBodyBones.RightRingIntermediate, BoneType.RightHand },
            {HumanBodyBones.RightRingDistal, BoneType.RightHand },
            {HumanBodyBones.RightLittleProximal, BoneType.RightHand },
            {HumanBodyBones.RightLittleIntermediate, BoneType.RightHand },
            {HumanBodyBones.RightLittleDistal, BoneType.RightHand },

            {HumanBodyBones.LeftShoulder, BoneType.LeftArm },
            {HumanBodyBones.LeftUpperArm, BoneType.LeftArm },
            {HumanBodyBones.LeftLowerArm, BoneType.LeftArm },
            {HumanBodyBones.LeftHand, BoneType.LeftArm },

            {HumanBodyBones.LeftThumbProximal, BoneType.LeftHand },
            {HumanBodyBones.LeftThumbIntermediate, BoneType.LeftHand },
            {HumanBodyBones.LeftThumbDistal, BoneType.LeftHand },
            {HumanBodyBones.LeftIndexProximal, BoneType.LeftHand },
            {HumanBodyBones.LeftIndexIntermediate, BoneType.LeftHand },
            {HumanBodyBones.LeftIndexDistal, BoneType.LeftHand },
            {HumanBodyBones.LeftMiddleProximal, BoneType.LeftHand },
            {HumanBodyBones.LeftMiddleIntermediate, BoneType.LeftHand },
            {HumanBodyBones.LeftMiddleDistal, BoneType.LeftHand },
            {HumanBodyBones.LeftRingProximal, BoneType.LeftHand },
            {HumanBodyBones.LeftRingIntermediate, BoneType.LeftHand },
            {HumanBodyBones.LeftRingDistal, BoneType.LeftHand },
            {HumanBodyBones.LeftLittleProximal, BoneType.LeftHand },
            {HumanBodyBones.LeftLittleIntermediate, BoneType.LeftHand },
            {HumanBodyBones.LeftLittleDistal, BoneType.LeftHand },

            {HumanBodyBones.RightUpperLeg, BoneType.RightLeg },
            {HumanBodyBones.RightLowerLeg, BoneType.RightLeg },
            {HumanBodyBones.RightFoot, BoneType.RightLeg },
            {HumanBodyBones.RightToes, BoneType.RightLeg },

            {HumanBodyBones.LeftUpperLeg, BoneType.LeftLeg },
            {HumanBodyBones.LeftLowerLeg, BoneType.LeftLeg },
            {HumanBodyBones.LeftFoot, BoneType.LeftLeg },
            {HumanBodyBones.LeftToes, BoneType.LeftLeg }
        };

        /// <summary>
        /// These are translation keys, one per BoneType value and in the same order. The array
        /// length sets both the foldout count and the size of TypeFoldouts.
        /// </summary>
        private static string[] BoneTypeString = new string[]
        {
            "AvatarFile_Object_Target_Head",
            "AvatarFile_Object_Target_Body",
            "AvatarFile_Object_Target_RightArm",
            "AvatarFile_Object_Target_RightHand",
            "AvatarFile_Object_Target_LeftArm",
            "AvatarFile_Object_Target_LeftHand",
            "AvatarFile_Object_Target_RightLeg",
            "AvatarFile_Object_Target_LeftLeg"
        };

        /// <summary>
        /// This is static, so every open window shares the fold state. It is reset by Open, and
        /// recreated by OnGUI when a script reload has cleared it.
        /// </summary>
        private static bool[] TypeFoldouts;

        private Vector2 _scrollPos = Vector2.zero;
        private void OnGUI()
        {
            // A script reload clears static fields, so the array is rebuilt here before it is
            // indexed.
            if (TypeFoldouts == null)
            {
                TypeFoldouts = new bool[BoneTypeString.Length];
            }
            using (var scrollView = new EditorGUILayout.ScrollViewScope(_scrollPos))
            {
                _scrollPos = scrollView.scrollPosition;
                // メニューの表示
                for (int i = 0; i < BoneTypeString.Length; i++)
                {
                    // The assignment stores the new fold state and the same value decides whether
                    // the group's buttons are drawn.
                    if (TypeFoldouts[i] =
                        EditorGUILayout.Foldout(TypeFoldouts[i], TranslationDatabase.GetTranslation(BoneTypeString[i]))
                       )
                    {
                        DrowPartsButton(i);
                    }
                }
            }
        }

        /// <summary>
        /// i is a foldout position, matched against each bone's group after casting it to int; for
        /// example i = 3 lists the fifteen right-hand finger bones.
        /// </summary>
        private void DrowPartsButton(int i)
        {
            foreach (var BoneKV in _targetBoneList.Where(n => (int)n.Value == i))
            {
                // Button labels use the same camelCased name that is stored, such as
                // "rightUpperArm" for HumanBodyBones.RightUpperArm.
                SetBone(PascalToCamelCase(BoneKV.Key.ToString()));
            }
        }

        private void SetBone(string BoneName)
        {
            if (GUILayout.Button(BoneName))
            {
                if (_avatarFileTargetObject != null)
                {
                    // Applying the modified properties writes the value through to the serialized
                    // object.
                    _avatarFileTargetObject.stringValue = BoneName;
                    _avatarFileTargetObject.serializedObject.ApplyModifiedProperties();
                }
                else
                {
                    _myAvatarSetting.myavatar.objects[_targetObjectIndex].target = BoneName;
                    // SetDirty flags the asset so the direct field change gets saved.
                    EditorUtility.SetDirty(_myAvatarSetting);
                }
                // Closing after any click means one window picks exactly one bone.
                this.Close();
            }
        }

        #endregion

        /// <summary>
        /// Only the first character is lowercased, so "Head" gives "head" and "UpperChest" gives
        /// "upperChest"; null and empty strings are returned unchanged.
        /// </summary>
        public static string PascalToCamelCase(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }
            return char.ToLower(str[0]) + str.Substring(1);
        }
    }
}
