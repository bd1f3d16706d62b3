/*
 * Avatar-icon nameplate settings: show and position-adjust toggles, three adjust offsets, a
 * position, a scale and z. Each vector is edited through a JsonIgnore Vector3 property and
 * exported as a three-float array built from its private backing field. Row layout depends on
 * posadjust and on whether an Inspector window is narrower than 331, where vector rows get extra
 * height. PropertyHeight and ShowComponentLayout test the same two conditions and must agree.
 */
using ALVERIX.SolvaZo.Core;
using Newtonsoft.Json;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [Nameplate("AvatarIcon")]
    [System.Serializable]
    public class NameplateAvataricon : INameplate
    {
        /// <summary>
        /// Fixed type label exported alongside the public fields.
        /// </summary>
        public string type => "avataricon";
        public bool show;      
        public bool posadjust;
        /// <summary>
        /// Private but SerializeField, so Unity keeps them while JSON sees them only through the
        /// array getters.
        /// </summary>
        [SerializeField]
        private Vector3 _adjustoffset0InEditor;
        [SerializeField]
        private Vector3 _adjustoffset1InEditor;
        [SerializeField]
        private Vector3 _adjustoffset2InEditor;
        [SerializeField]
        private Vector3 _posInEditor;
        [SerializeField]
        private Vector3 _scaleInEditor;
        
        
        public float z;

        /// <summary>
        /// Rect caches rebuilt on each ShowComponentLayout call; when posadjust is false the adjust
        /// rects keep older values but are not drawn.
        /// </summary>
        private UnityEngine.Rect labelRect;
        private UnityEngine.Rect showRect;
        private UnityEngine.Rect posadjustRect;
        private UnityEngine.Rect adjust0Rect;
        private UnityEngine.Rect adjust1Rect;
        private UnityEngine.Rect adjust2Rect;
        private UnityEngine.Rect posRect;
        private UnityEngine.Rect scaleRect;
        private UnityEngine.Rect zRect;




        /// <summary>
        /// Heights match each layout's last row: wide without adjust puts z at 100, so 100+18 gives
        /// 120; wide with adjust puts it at 160, giving 180. When narrow, z sits at 140 or 260,
        /// giving 160 or 280.
        /// </summary>
        int INameplate.PropertyHeight
        {
            get
            {
                var width = 331f;

            // The type is matched by name because InspectorWindow is internal to UnityEditor.
            foreach (EditorWindow window in
                    Resources.FindObjectsOfTypeAll<EditorWindow>())
                {
                    if (window.GetType().Name == "InspectorWindow")
                    {
                        if (window.position.width < width)
                            if (posadjust == true)
                                return 280;
                            else
                                return 160;
                        // Reached only when the first Inspector found is wide enough, so only that
                        // window decides the height.
                        break;
                    }
                }
                    if (posadjust == true)
                        return 180;
                    else
                        return 120;
            }
        }



        /// <summary>
        /// A new array is built on each read, so writing into the returned array does not change
        /// the stored offset.
        /// </summary>
        public float[] adjustoffset0
        {
            get
            {
                return new float[] { _adjustoffset0InEditor.x, _adjustoffset0InEditor.y, _adjustoffset0InEditor.z };
            }
        }

        /// <summary>
        /// Kept out of JSON so the offset is exported only in its float-array form.
        /// </summary>
        [JsonIgnore]
        public Vector3 adjustoffset0InEditor
        {
            get { return _adjustoffset0InEditor; }

            set
            {
                _adjustoffset0InEditor = value;
            }
        }

        public float[] adjustoffset1
        {
            get
            {
                return new float[] { _adjustoffset1InEditor.x, _adjustoffset1InEditor.y, _adjustoffset1InEditor.z };
            }
        }

        [JsonIgnore]
        public Vector3 adjustoffset1InEditor
        {
            get { return _adjustoffset1InEditor; }

            set
            {
                _adjustoffset1InEditor = value;
            }
        }
        public float[] adjustoffset2
        {
            get
            {
                return new float[] { _adjustoffset2InEditor.x, _adjustoffset2InEditor.y, _adjustoffset2InEditor.z };
            }
        }

        [JsonIgnore]
        public Vector3 adjustoffset2InEditor
        {
            get { return _adjustoffset2InEditor; }

            set
            {
                _adjustoffset2InEditor = value;
            }
        }

        public float[] pos
        {
            get
            {
                return new float[] { _posInEditor.x, _posInEditor.y, _posInEditor.z };
            }
        }

        [JsonIgnore]
        public Vector3 posInEditor
        {
            get { return _posInEditor; }

            set
            {
                _posInEditor = value;
            }
        }

        public float[] scale
        {
            get
            {
                return new float[] { _scaleInEditor.x, _scaleInEditor.y, _scaleInEditor.z };
            }
        }

        [JsonIgnore]
        public Vector3 scaleInEditor
        {
            get { return _scaleInEditor; }

            set
            {
                _scaleInEditor = value;
            }
        }

        [JsonIgnore] public int fieldLength => 5;


        public void ShowComponentLayout(Rect rect)
        {
            // Must equal the width threshold in PropertyHeight so drawn rows fit the reserved
            // height.
            var width = 331f;

            // Wide layout: each row sits 20 pixels below the one before, with the adjust rows
            // between posadjust and pos.
            if (posadjust == true)
            {
                labelRect = new UnityEngine.Rect(rect.x, rect.y, rect.width, 20);
                showRect = new UnityEngine.Rect(rect.x, rect.y + 20, rect.width, 18f);
                posadjustRect = new UnityEngine.Rect(rect.x, rect.y + 40, rect.width, 18f);
                adjust0Rect = new UnityEngine.Rect(rect.x, rect.y + 60, rect.width, 18f);
                adjust1Rect = new UnityEngine.Rect(rect.x, rect.y + 80, rect.width, 18f);
                adjust2Rect = new UnityEngine.Rect(rect.x, rect.y + 100, rect.width, 18f);
                posRect = new UnityEngine.Rect(rect.x, rect.y + 120, rect.width, 18);
                scaleRect = new UnityEngine.Rect(rect.x, rect.y + 140, rect.width, 18);
                zRect = new UnityEngine.Rect(rect.x, rect.y + 160, rect.width, 18);

            }
            else
            {
                labelRect = new UnityEngine.Rect(rect.x, rect.y, rect.width, 20);
                showRect = new UnityEngine.Rect(rect.x, rect.y + 20, rect.width, 18f);
                posadjustRect = new UnityEngine.Rect(rect.x, rect.y + 40, rect.width, 18f);
                posRect = new UnityEngine.Rect(rect.x, rect.y + 60, rect.width, 18);
                scaleRect = new UnityEngine.Rect(rect.x, rect.y + 80, rect.width, 18);
                zRect = new UnityEngine.Rect(rect.x, rect.y + 100, rect.width, 18);

            }

            // No break here: the narrow rects apply if any open Inspector is narrower than the
            // threshold.
            foreach (EditorWindow window in
                Resources.FindObjectsOfTypeAll<EditorWindow>())
            {
                if (window.GetType().Name == "InspectorWindow")
                {
                    if (window.position.width < width)
                    {
                        if (posadjust == true)
                        {
                            labelRect = new UnityEngine.Rect(rect.x, rect.y, rect.width, 20);
                            showRect = new UnityEngine.Rect(rect.x, rect.y + 20, rect.width, 18f);
                            posadjustRect = new UnityEngine.Rect(rect.x, rect.y + 40, rect.width, 18f);
                            adjust0Rect = new UnityEngine.Rect(rect.x, rect.y + 60, rect.width, 18f);
                            // Adjust and vector rows step by 40 in the narrow layout, and pos and
                            // scale take 36 pixels of height.
                            adjust1Rect = new UnityEngine.Rect(rect.x, rect.y + 100, rect.width, 18f);
                            adjust2Rect = new UnityEngine.Rect(rect.x, rect.y + 140, rect.width, 18f);
                            posRect = new UnityEngine.Rect(rect.x, rect.y + 180, rect.width, 36f);
                            scaleRect = new UnityEngine.Rect(rect.x, rect.y + 220, rect.width, 36f);
                            zRect = new UnityEngine.Rect(rect.x, rect.y + 260, rect.width, 18f);
                        }
                        else
                        {
                            labelRect = new UnityEngine.Rect(rect.x, rect.y, rect.width, 20);
                            showRect = new UnityEngine.Rect(rect.x, rect.y + 20, rect.width, 18f);
                            posadjustRect = new UnityEngine.Rect(rect.x, rect.y + 40, rect.width, 18f);
                            posRect = new UnityEngine.Rect(rect.x, rect.y + 60, rect.width, 36);
                            scaleRect = new UnityEngine.Rect(rect.x, rect.y + 100, rect.width, 36);
                            zRect = new UnityEngine.Rect(rect.x, rect.y + 140, rect.width, 18);
                        }
                    }
                }
            }

            EditorGUI.LabelField(labelRect, TranslationDatabase.GetTranslation("HEONameplate_AvatarIcon_Label"));
            // Rects were chosen from posadjust's value before this toggle, so a change is laid out
            // from the next call.
            show = EditorGUI.Toggle(showRect, TranslationDatabase.GetTranslation("HEONameplate_Show"), show);
            posadjust = EditorGUI.Toggle(posadjustRect, TranslationDatabase.GetTranslation("HEONameplate_PosAdjust"), posadjust);
            if (posadjust == true)
            {
                // Drawn only while posadjust is on; the stored offsets keep their values while
                // hidden.
                adjustoffset0InEditor = EditorGUI.Vector3Field(adjust0Rect, TranslationDatabase.GetTranslation("HEONameplate_PosAdjust") + "_0" , adjustoffset0InEditor);
                adjustoffset1InEditor = EditorGUI.Vector3Field(adjust1Rect, TranslationDatabase.GetTranslation("HEONameplate_PosAdjust") + "_1", adjustoffset1InEditor);
                adjustoffset2InEditor = EditorGUI.Vector3Field(adjust2Rect, TranslationDatabase.GetTranslation("HEONameplate_PosAdjust") + "_2", adjustoffset2InEditor);
            }

            posInEditor = EditorGUI.Vector3Field(posRect, TranslationDatabase.GetTranslation("HEONameplate_Pos"), posInEditor);
            scaleInEditor = EditorGUI.Vector3Field(scaleRect, TranslationDatabase.GetTranslation("HEONameplate_Scale"), scaleInEditor);
            // The z label is the literal "Z" rather than a translated string.
            z = EditorGUI.FloatField(zRect, "Z" , z);
        }

        public void OnUpdate(VersionInfo info)
        {
        }
    }
}
