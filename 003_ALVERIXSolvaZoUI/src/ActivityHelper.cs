/*
 * Extension methods that turn JSON float arrays into Unity vectors, colours and rotations, plus a
 * GameObject menu entry that gathers the selected objects under a new "VKC Activity Exporter"
 * object. The bool method reports whether the selection holds one of the listed HEO component
 * types, or an IItem on an object or below it.
 */
using System;
using System.Collections.Generic;
using ALVERIX.SolvaZo.Builder.Components;
using heliodor;
using ALVERIX.SolvaZo.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    public static class ActivityHelper
    {
        #region Extension

        /// <summary>
        /// Rotates in local space about Z, then X, then Y, using the angles in degrees at indices
        /// 2, 0 and 1. The rotation is added to the current one, so the result matches the array
        /// only on a transform that starts unrotated.
        /// </summary>
        public static void RotateAsDalnevikCloudEuler(this Transform transform, float[] dalnevikCloudEuler)
        {
            transform.Rotate(Vector3.forward * dalnevikCloudEuler[2], Space.Self);
            transform.Rotate(Vector3.right * dalnevikCloudEuler[0], Space.Self);
            transform.Rotate(Vector3.up * dalnevikCloudEuler[1], Space.Self);
        }

        /// <summary>
        /// These methods read fixed indices without checking the length, so a shorter array throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static Vector3 FloatArrayToVector3(this float[] pos)
        {
            return new Vector3(pos[0], pos[1], pos[2]);
        }

        public static Color FloatArrayToColor(this float[] pos)
        {
            return new Color(pos[0], pos[1], pos[2], pos[3]);
        }

        public static Vector2 IntArrayToVector2(int[] pos)
        {
            return new Vector2(pos[0], pos[1]);
        }

        public static Vector2 FloatArrayToVector2(this float[] pos)
        {
            return new Vector2(pos[0], pos[1]);
        }

        /// <summary>
        /// Stores the four values as x, y, z, w without normalising them; like IntArrayToVector2,
        /// it is not an extension method.
        /// </summary>
        public static Quaternion FloatArrayToQuaternion(float[] rotate)
        {
            return new Quaternion(rotate[0], rotate[1], rotate[2], rotate[3]);
        }

        #endregion

        private static readonly List<Type> _MATCH_TYPE = new List<Type>()
        {
              typeof(HEOAnimation)
            , typeof(HEOCollider)
            , typeof(HEOCylinderCollider)
            , typeof(HEOMeshCollider)
            , typeof(HEOMirror)
            , typeof(HEOShadow)
            , typeof(HEOUVScroller)
            , typeof(HEOLODLevel)
            , typeof(HEOInfo)
            , typeof(HEOObject)
            , typeof(HEOPlane)
            , typeof(HEOTextPlane)
        };

        [LocalizedMenuItem("GameObject/", "HEOActivity_ExportAsActivity", "", false, 22)]
        public static bool ValidateExportAsActivity()
        {
            // Returns true at the first selected object that has a listed component on itself or
            // an IItem on itself or a child; an empty selection gives false.
            foreach (var go in Selection.gameObjects)
            {
                foreach (var match_type in _MATCH_TYPE)
                {
                    if (go.GetComponent(match_type) != null) return true;
                    if (go.GetComponentInChildren<IItem>() != null) return true;
                }
            }

            return false;
        }

        [LocalizedMenuItem("GameObject/", "HEOActivity_ExportAsActivity", "", false, 22)]
        public static void ExportAsActivity()
        {
            var selected_objects = Selection.gameObjects;
            // The new object is created at the scene root. Each selected object is reparented
            // under it and keeps its world position, rotation and scale.
            var obj = new GameObject("VKC Activity Exporter");

            var exporter = obj.AddComponent<VKCActivityExporter>();
            foreach (var selected in selected_objects)
            {
                selected.transform.SetParent(obj.transform);
            }
        }
    }
}
