/*
 * Holds the scene rendering settings that are both stored by Unity in the editor and written to
 * JSON with Newtonsoft.Json. Exported values are plain arrays, strings, numbers and flags, while
 * editor-only values such as colour pickers and popup indices are JsonIgnore and are rebuilt from
 * the exported ones by UpdateEditorOnlyValues. The nested Bloom, LightScattering and IBL classes
 * keep private serialized backing fields for Unity and expose public properties for JSON, whose
 * getters return neutral values while use is false. Clone copies the whole tree, delegating to
 * each nested class's own Clone or to a JSON round trip.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [Serializable]
    public class Rendering
    {
        /// <summary>
        /// Plain public arrays, so both Unity and JSON carry them; UpdateEditorOnlyValues and the
        /// constructor read three entries of bgcolor.
        /// </summary>
        public float[] lightdir;
        public float[] lightcolor;
        public float[] bgcolor;

        /// <summary>
        /// Unity stores this private field, but Newtonsoft skips private fields by default and the
        /// property below is JsonIgnore, so only bgcolor reaches JSON.
        /// </summary>
        [SerializeField]
        private Color _bgColorInEditor;
        [JsonIgnore]
        public Color bgColorInEditor
        {
            get { return _bgColorInEditor; }
            set { _bgColorInEditor = value; }
        }
        
        public bool pbr = true;
        public float lightintensity = 1;
        public float lightmapintensity = 1;
        public float fadeintime = 2;
        /// <summary>
        /// Public field, so Unity keeps it, but JsonIgnore keeps it out of the export;
        /// UpdateEditorOnlyValues derives it from shadowtype.
        /// </summary>
        [JsonIgnore]
        public int shadowTypeIndex = 0;
        /// <summary>
        /// Default "round" matches popup index 0, the default of shadowTypeIndex.
        /// </summary>
        public string shadowtype = "round";
        public float shadowbias = 0.001f;
        public float shadowareasize = 3;
        public float shadowfadesize = 1;
        public float projectionnear = 0.1f;
        public float projectionfar = 500;
        public float projectiondeg = 70;
        public Bloom bloom = new Bloom();
        public LightScattering lightscattering = new LightScattering();
        public IBL ibl = new IBL();
        public SSAO ssao = new SSAO();
        public ToneMap tonemap = new ToneMap();
        public DOF dof = new DOF();
        public bool mtoonuselightcolor = false;
        public int autolowresfpsthreshold = 0;

        public Rendering()
        {
            // Each instance gets its own new arrays here, though Clone later overwrites them with
            // the source's arrays.
            lightdir = new float[3] { -1, -2, -1 };
            lightcolor = new float[3] { 1, 1, 1 };
            // A new float[3] is all zeros, so the editor colour starts as black, with the alpha of
            // 1 that the three-argument Color constructor gives.
            bgcolor = new float[3];

            bgColorInEditor = new Color(bgcolor[0], bgcolor[1], bgcolor[2]);
        }

        /// <summary>
        /// The three top-level arrays are assigned by reference, so the clone and the source share
        /// them: writing lightdir[0] on one changes both. The other settings, including
        /// lightintensity, lightmapintensity, shadowTypeIndex, ssao and tonemap, are copied too,
        /// with ssao, tonemap and dof as separate instances.
        /// </summary>
        public Rendering Clone()
        {
            return new Rendering()
            {
                pbr = this.pbr,
                lightintensity = this.lightintensity,
                lightmapintensity = this.lightmapintensity,
                shadowTypeIndex = this.shadowTypeIndex,
                lightdir = this.lightdir,
                lightcolor = this.lightcolor,
                bgcolor = this.bgcolor,
                _bgColorInEditor = _bgColorInEditor,
                fadeintime = this.fadeintime,
                shadowtype = this.shadowtype,
                shadowbias = this.shadowbias,
                shadowareasize = this.shadowareasize,
                shadowfadesize = this.shadowfadesize,
                projectionnear = this.projectionnear,
                projectionfar = this.projectionfar,
                projectiondeg = this.projectiondeg,
                bloom = this.bloom.Clone(),
                lightscattering = this.lightscattering.Clone(),
                ibl = this.ibl.Clone(),
                ssao = JsonConvert.DeserializeObject<SSAO>(JsonConvert.SerializeObject(this.ssao)),
                tonemap = JsonConvert.DeserializeObject<ToneMap>(JsonConvert.SerializeObject(this.tonemap)),
                dof = JsonConvert.DeserializeObject<DOF>(JsonConvert.SerializeObject(this.dof)),
                mtoonuselightcolor = this.mtoonuselightcolor,
                autolowresfpsthreshold = this.autolowresfpsthreshold,
            };
        }

        /// <summary>
        /// Sets the editor-only values (colour pickers, popup indices) from the exported values,
        /// as after reading the settings from JSON, which carries only the latter.
        /// </summary>
        public void UpdateEditorOnlyValues()
        {
            // Needs bgcolor to hold at least three entries, or indexing throws.
            bgColorInEditor = new Color(bgcolor[0], bgcolor[1], bgcolor[2]);
            // The shadow popup lists "round" then "normalshadowmap".
            shadowTypeIndex = shadowtype == "normalshadowmap" ? 1 : 0;
            // The nested updates read the private backing fields directly, so they work even while
            // use is false.
            lightscattering.UpdateEditorOnlyValues();
            ibl.UpdateEditorOnlyValues();
        }

        [Serializable]
        public class Bloom
        {
            [SerializeField]
            private bool _use;
            [SerializeField]
            private float _intensity;
            [SerializeField]
            private float _threshold;

            /// <summary>
            /// Unity stores the private fields above; JSON goes through these public properties, so
            /// what is exported depends on use.
            /// </summary>
            public bool use
            {
                get => _use;
                set => _use = value;
            }
            public float intensity
            {
                // With use false, the export writes 0 for intensity and threshold, yet the stored
                // 0.2 and 0.8 survive in the editor; reading such JSON back calls the setters with
                // 0 and replaces them.
                get => _use ? _intensity : 0;
                set => _intensity = value;
            }
            public float threshold
            {
                get => _use ? _threshold : 0;
                set => _threshold = value;
            }

            public Bloom()
            {
                _use = false;
                _intensity = 0.2f;
                _threshold = 0.8f;
            }

            public Bloom Clone()
            {
                // Sets the backing fields directly, which the nested class may do, so a disabled
                // bloom keeps its stored values instead of the zeros the getters would give.
                return new Bloom()
                {
                    _use = this._use,
                    _intensity = this._intensity,
                    _threshold = this._threshold,
                };
            }
        }

        [Serializable]
        public class LightScattering
        {
            [SerializeField]
            private bool _use;
            [SerializeField]
            private float _betar;
            [SerializeField]
            private float _betam;
            [SerializeField]
            private float _g;
            [SerializeField]
            private float _distance;
            [SerializeField]
            private float[] _lightcolor;
            [SerializeField]
            private float[] _suncolor;

            [SerializeField]
            private Color _lightColorInEditor;
            [SerializeField]
            private Color _sunColorInEditor;

            public bool use
            {
                get => _use;
                set => _use = value;
            }
            public float betar
            {
                get => _use ? _betar : 0;
                set => _betar = value;
            }
            public float betam
            {
                get => _use ? _betam : 0;
                set => _betam = value;
            }
            public float g
            {
                get => _use ? _g : 0;
                set => _g = value;
            }
            public float distance
            {
                get => _use ? _distance : 0;
                set => _distance = value;
            }
            /// <summary>
            /// While disabled, each read returns a new array, so writing into the returned array
            /// changes nothing stored.
            /// </summary>
            public float[] lightcolor
            {
                get => _use ? _lightcolor : new float[] { 1, 1, 1 };
                set => _lightcolor = value;
            }
            public float[] suncolor
            {
                // With use false this reads {0.85, 0.85, 0.85} whatever _suncolor holds, for
                // example the constructor's {0.85, 0.85, 1}.
                get => _use ? _suncolor : new float[] { 0.85f, 0.85f, 0.85f };
                set => _suncolor = value;
            }

            [JsonIgnore]
            public Color lightColorInEditor
            {
                get => _lightColorInEditor;
                set => _lightColorInEditor = value;
            }

            [JsonIgnore]
            public Color sunColorInEditor
            {
                get => _sunColorInEditor;
                set => _sunColorInEditor = value;
            }

            public LightScattering()
            {
                _use = false;
                _betar = 0.8f;
                _betam = 0.68f;
                _g = 0;
                _distance = 150;
                _lightcolor = new float[] { 1, 1, 1 };
                _suncolor = new float[] { 0.85f, 0.85f, 1 };

                // The editor colours start in step with the default arrays; after an array
                // changes, UpdateEditorOnlyValues brings them back in step.
                _lightColorInEditor = new Color(_lightcolor[0], _lightcolor[1], _lightcolor[2]);
                _sunColorInEditor = new Color(_suncolor[0], _suncolor[1], _suncolor[2]);
            }

            public LightScattering Clone()
            {
                return new LightScattering()
                {
                    _use = this._use,
                    _betar = this._betar,
                    _betam = this._betam,
                    _g = this._g,
                    _distance = this._distance,
                    _lightcolor = this._lightcolor,
                    _suncolor = this._suncolor,
                    _lightColorInEditor = this._lightColorInEditor,
                    _sunColorInEditor = this._sunColorInEditor
                };
            }

            public void UpdateEditorOnlyValues()
            {
                // Both arrays must hold at least three entries, or indexing throws.
                _lightColorInEditor = new Color(_lightcolor[0], _lightcolor[1], _lightcolor[2]);
                _sunColorInEditor = new Color(_suncolor[0], _suncolor[1], _suncolor[2]);
            }
        }

        [Serializable]
        public class IBL
        {
            [SerializeField]
            private bool _use;
            [SerializeField]
            private string _ibldiffuse;
            [SerializeField]
            private string _iblspecular;
            [SerializeField]
            private int _ibldiffusesize;
            [SerializeField]
            private int _iblspecularsize;
            [SerializeField]
            private int _iblspecularmipmapcount;
            [SerializeField]
            private int _ibldiffuseIndex;
            [SerializeField]
            private int _iblspecularIndex;
            [SerializeField]
            private string[] _cubemap_diffuse;
            [SerializeField]
            private string[] _cubemap_specular;

            public bool use
            {
                get => _use;
                set => _use = value;
            }
            /// <summary>
            /// While disabled, both texture paths export as "" and every size and count as 0,
            /// whatever is stored.
            /// </summary>
            public string ibldiffuse
            {
                get => _use ? _ibldiffuse : "";
                set => _ibldiffuse = value;
            }
            public string iblspecular
            {
                get => _use ? _iblspecular : "";
                set => _iblspecular = value;
            }
            public int ibldiffusesize
            {
                get => _use ? _ibldiffusesize : 0;
                set => _ibldiffusesize = value;
            }
            public int iblspecularsize
            {
                get => _use ? _iblspecularsize : 0;
                set => _iblspecularsize = value;
            }
            public int iblspecularmipmapcount
            {
                get => _use ? _iblspecularmipmapcount : 0;
                set => _iblspecularmipmapcount = value;
            }
            /// <summary>
            /// The popup indices and the cubemap name lists are JsonIgnore, so they live only in
            /// Unity's storage and, for the indices, are rebuilt by UpdateEditorOnlyValues.
            /// </summary>
            [JsonIgnore]
            public int ibldiffuseIndex
            {
                get => _use ? _ibldiffuseIndex : 0;
                set => _ibldiffuseIndex = value;
            }
            [JsonIgnore]
            public int iblspecularIndex
            {
                get => _use ? _iblspecularIndex : 0;
                set => _iblspecularIndex = value;
            }
            [JsonIgnore]
            public string[] cubemap_diffuse
            {
                // Reads null while disabled, and also while enabled until something assigns the
                // list, since the constructor leaves both lists null.
                get => _use ? _cubemap_diffuse : null;
                set => _cubemap_diffuse = value;
            }
            [JsonIgnore]
            public string[] cubemap_specular
            {
                get => _use ? _cubemap_specular : null;
                set => _cubemap_specular = value;
            }

            public IBL()
            {
                _use = false;
                _ibldiffuse = "ibl/diffuse/ibl_diffuse_cube_0.png";
                _iblspecular = "ibl/specular/ibl_specular_cube_0_0.png";
                // The index fields are left at 0, which selects 512 in the size popup, until
                // UpdateEditorOnlyValues runs; for these defaults it sets diffuse to index 2 and
                // specular to index 0.
                _ibldiffusesize = 128;
                _iblspecularsize = 512;
                _iblspecularmipmapcount = 6;
            }

            public IBL Clone()
            {
                return new IBL()
                {
                    _use = this._use,
                    _ibldiffuse = this._ibldiffuse,
                    _iblspecular = this._iblspecular,
                    _ibldiffusesize = this._ibldiffusesize,
                    _iblspecularsize = this._iblspecularsize,
                    _iblspecularmipmapcount = this._iblspecularmipmapcount,
                    _ibldiffuseIndex = this._ibldiffuseIndex,
                    _iblspecularIndex = this._iblspecularIndex,
                    _cubemap_diffuse = this._cubemap_diffuse,
                    _cubemap_specular = this._cubemap_specular,
                };
            }

            /// <summary>
            /// The size popups list 512, 256, 128 and 64; a size not among them keeps its index.
            /// </summary>
            public void UpdateEditorOnlyValues()
            {
                var sizes = new[] { 512, 256, 128, 64 };
                // Example: size 128 is found at position 2, so the index becomes 2; size 100 gives
                // -1 and the old index stays.
                if (Array.IndexOf(sizes, _ibldiffusesize) >= 0) _ibldiffuseIndex = Array.IndexOf(sizes, _ibldiffusesize);
                if (Array.IndexOf(sizes, _iblspecularsize) >= 0) _iblspecularIndex = Array.IndexOf(sizes, _iblspecularsize);
            }
        }

        [Serializable]
        public class SSAO
        {
            /// <summary>
            /// Unlike Bloom, these are plain public fields, so JSON carries the stored values even
            /// while use is false.
            /// </summary>
            public bool use = false;
            public float radius = 0.700000f;
            public float selfshadowcounter = 0.200000f;
            public float attenuation = 3.000000f;
            public float minz = 0.020000f;
            public float colbleed = 0.200000f;
            public float aoratio = 3.000000f;
            public bool hsp = true;
            public bool fakebloom = false;

            public SSAO()
            {
                // Repeats the field initializers, so both paths give the same defaults.
                use = false;
                radius = 0.700000f;
                selfshadowcounter = 0.200000f;
                attenuation = 3.000000f;
                minz = 0.020000f;
                colbleed = 0.200000f;
                aoratio = 3.000000f;
                hsp = true;
                fakebloom = false;
            }
        }

        [Serializable]
        public class ToneMap
        {
            public bool use;
            public string type;

            [Serializable]
            public class GtToneMap
            {
                public float peakluminance;
                public float contrast;
                public float linearstart;
                public float linearlength;
                public float blacktightness;
                public float blacklowerlimit;

                public GtToneMap()
                {
                    peakluminance = 1.000000f;
                    contrast = 1.000000f;
                    linearstart = 0.220000f;
                    linearlength = 0.400000f;
                    blacktightness = 1.330000f;
                    blacklowerlimit = 0.000000f;
                }
            }

            /// <summary>
            /// A public field holding a class, so Clone's JSON round trip copies it as a separate
            /// instance too.
            /// </summary>
            public GtToneMap gttonemap = new GtToneMap();

            public ToneMap()
            {
                use = false;
                type = "gttonemap";
                gttonemap = new GtToneMap();
            }
        }

        /// <summary>
        /// Depth of field: the focus point and the blur strength, both from 0 to 1.
        /// </summary>
        [Serializable]
        public class DOF
        {
            /// <summary>
            /// Plain public fields, exported as stored even while use is false.
            /// </summary>
            public bool use = false;
            public float focus = 0.5f;
            public float blur = 0.5f;
        }
        
    }
}
