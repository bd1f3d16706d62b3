/*
 * Editor-side model of a "moveto" action built from three scene GameObjects and a float time. The
 * GameObjects are excluded from JSON; the public read-only properties name, targetname and
 * targetnodename turn them into names, with empty strings for missing objects. ShowComponentLayout
 * draws three object rows, each with a Select button that opens a FilteredSceneObjectSelector
 * given a component type, and then a time field. clone copies the time and the three references,
 * so both actions point at the same scene objects.
 */
using System;
using Newtonsoft.Json;
using UnityEditor;
using UnityEngine;
using ALVERIX.SolvaZo.Core;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [Action("MoveTo", ActionCategory = "Transform")]
    [Serializable]
    public class MoveTo : IAction
    {
        /// <summary>
        /// Not JsonIgnored, so time is serialized directly; it is edited last, in the full-width
        /// row at y + 80.
        /// </summary>
        public float time;

        [JsonIgnore]
        public GameObject target;

        [JsonIgnore]
        public GameObject destination;

        [JsonIgnore]
        public GameObject targetNodeInDestination;

        public string type => "moveto";

        [JsonIgnore]
        public int fieldLength => 4;

        /// <summary>
        /// These properties are what Newtonsoft serializes in place of the ignored GameObjects;
        /// Unity's == null also treats a destroyed object as missing, yielding "".
        /// </summary>
        public string name => target == null ? "" : target.name;
        public string targetname => destination == null ? "" : destination.name;
        public string targetnodename
        {
            get
            {
                // The node name is reported only when destination carries an HEOField; with any
                // other destination, or none, the result is "" even if targetNodeInDestination is
                // set.
                if (destination != null && destination.GetComponent<HEOField>() != null)
                {
                    return targetNodeInDestination == null ? "" : targetNodeInDestination.name;
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// 100 pixels: heading, three 20-pixel object rows at offsets 20 to 60, and the 20-pixel
        /// time row at 80.
        /// </summary>
        int IAction.PropertyHeight => 100;

        public void ShowComponentLayout(Rect rect)
        {
            Rect left = new Rect(rect.x, rect.y, rect.width, 20);
            Rect r0 = new Rect(rect.x, rect.y + 20, rect.width - 64, 18);
            Rect r1 = new Rect(rect.x + rect.width - 62, rect.y + 20, 60, 18);
            Rect r2 = new Rect(rect.x, rect.y + 40, rect.width - 64, 18);
            Rect r3 = new Rect(rect.x + rect.width - 62, rect.y + 40, 60, 18);
            Rect r4 = new Rect(rect.x, rect.y + 60, rect.width - 64, 18);
            Rect r5 = new Rect(rect.x + rect.width - 62, rect.y + 60, 60, 18);
            Rect timeRect = new Rect(rect.x, rect.y + 80, rect.width, 20);

            EditorGUI.LabelField(left, TranslationDatabase.GetTranslation("HEOActionLabel_MoveTo"));

            using (new EditorGUILayout.HorizontalScope())
            {
                // The final true lets scene objects, not just assets, be assigned.
                target = (GameObject)EditorGUI.ObjectField(r0, TranslationDatabase.GetTranslation("HEOAction_TargetItem"), target, typeof(GameObject), true);

                if (GUI.Button(r1, TranslationDatabase.GetTranslation("HEOAction_Select")))
                {
                    var window = (FilteredSceneObjectSelector)(EditorWindow.GetWindow(typeof(FilteredSceneObjectSelector), true, TranslationDatabase.GetTranslation("HEOAction_Select")));
                    window.Set<HEOObject>((asset) =>
                    {
                        target = asset;
                    });
                }
            }

            using (new EditorGUILayout.HorizontalScope())
            {
                destination = (GameObject)EditorGUI.ObjectField(r2, TranslationDatabase.GetTranslation("HEOAction_DestinationRoot"), destination, typeof(GameObject), true);

                if (GUI.Button(r3, TranslationDatabase.GetTranslation("HEOAction_Select")))
                {
                    var window = (FilteredSceneObjectSelector)(EditorWindow.GetWindow(typeof(FilteredSceneObjectSelector), true, TranslationDatabase.GetTranslation("HEOAction_Select")));
                    window.Set<HEOField>((asset) =>
                    {
                        destination = asset;
                    });
                }
            }

            using (new EditorGUILayout.HorizontalScope())
            {
                targetNodeInDestination = (GameObject)EditorGUI.ObjectField(r4, TranslationDatabase.GetTranslation("HEOAction_ObjectInDestinationRoot"), targetNodeInDestination, typeof(GameObject), true);

                if (GUI.Button(r5, TranslationDatabase.GetTranslation("HEOAction_Select")))
                {
                    var window = (FilteredSceneObjectSelector)(EditorWindow.GetWindow(typeof(FilteredSceneObjectSelector), true, TranslationDatabase.GetTranslation("HEOAction_Select")));
                    // This selector also receives the current destination, which may be null if
                    // none has been chosen yet.
                    window.Set<Transform>((asset) =>
                    {
                        targetNodeInDestination = asset;
                    }, destination);
                }
            }

            this.time = EditorGUI.FloatField(timeRect, TranslationDatabase.GetTranslation("HEOAction_Time"), this.time);
        }

        public void onUpdate(VersionInfo info)
        {
        }

        public IAction clone()
        {
            var clone = new MoveTo() {
                target = target,
                destination = destination,
                targetNodeInDestination = targetNodeInDestination,
                time = time
            };
            return clone;
        }
    }
}
