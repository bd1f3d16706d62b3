/*
 * Models a clickable overlay as a set of named images plus clickable items. Each item has a
 * collider given by center and size, rendering and behaviour switches, and positioned click
 * images. Every class keeps private Unity-serialized fields behind properties that carry explicit
 * lowercase JSON names, so the Unity inspector and the Newtonsoft output work on the same data.
 * Default constructors give strings, arrays and lists non-null starting values.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components {
    [Serializable]
    public class ClickableUI {

        [SerializeField]
        private List<Image> _images = new List<Image>();
        [SerializeField]
        private List<ClickableItem> _clickableItems = new List<ClickableItem>();

        [JsonProperty("images")]
        public List<Image> Images {
            get {
                return _images;
            }
            set {
                _images = value;
            }
        }

        [JsonProperty("clickableitems")]
        public List<ClickableItem> ClickableItems {
            get {
                return _clickableItems;
            }
            set {
                _clickableItems = value;
            }
        }

        public ClickableUI() {
            _images = new List<Image>();
            _clickableItems = new List<ClickableItem>();
        }
    }
    
    [Serializable]
    public class Image {
        [SerializeField]
        private string _name;
        [SerializeField]
        private string _filename_png;
        [SerializeField]
        private string _filename_astc;
        [SerializeField]
        private string _filename_etc2;
        [SerializeField]
        private Texture2D _texture;

        [JsonIgnore]
        public Texture2D Texture {
            get {
                return _texture;
            }
            set {
                _texture = value;
            }
        }

        [JsonProperty("name")]
        public string Name {
            get {
                return _name;
            }
            set {
                _name = value;
            }
        }
        [JsonProperty("filename_png")]
        public string FilenamePng {
            get {
                return _filename_png;
            }
            set {
                _filename_png = value;
            }
        }
        [JsonProperty("filename_astc")]
        public string FilenameAstc {
            get {
                return _filename_astc;
            }
            set {
                _filename_astc = value;
            }
        }
        /// <summary>
        /// Private, but Newtonsoft still reads and writes it because of JsonProperty. Other C# code
        /// can set the ETC2 file name only through the five-argument constructor.
        /// </summary>
        [JsonProperty("filename_etc2")]
        private string FilenameEtc2 {
            get {
                return _filename_etc2;
            }
            set {
                _filename_etc2 = value;
            }
        }

        public Image() {
            _name = "";
            _texture = null;
            _filename_png = string.Empty;
            _filename_astc = string.Empty;
            _filename_etc2 = string.Empty;
        }

        /// <summary>
        /// Stores the texture reference and the three file names as given, with no null checks.
        /// </summary>
        public Image(string name, Texture2D texture, string filename_png, string filename_astc, string filename_etc2) {
            _name = name;
            _texture = texture;
            _filename_png = filename_png;
            _filename_astc = filename_astc;
            _filename_etc2 = filename_etc2;
        }
    }
    
    [Serializable]
    public class ClickableItem {

        [SerializeField]
        private string _name;
        /// <summary>
        /// In this namespace Collider resolves to the data class below, not UnityEngine.Collider,
        /// because types of the enclosing namespace take precedence over using directives.
        /// </summary>
        [SerializeField]
        private Collider _collider;
        [SerializeField]
        private bool _alphablending;
        [SerializeField]
        private bool _billboard;
        [SerializeField]
        private bool _foregroundrendering;
        [SerializeField]
        private bool _move;
        [SerializeField]
        private bool _animation;
        [SerializeField]
        private float _animatespeed;
        [SerializeField]
        private bool _doubleside;
        [SerializeField]
        private bool _autohide;
        [SerializeField]
        private float _hiddentime;
        [SerializeField]
        private List<ClickImage> _clickimages = new List<ClickImage>();

        [JsonProperty("name")]
        public string Name {
            get => _name;
            set => _name = value;
        }

        [JsonProperty("collider")]
        public Collider Collider {
            get => _collider;
            set => _collider = value;
        }

        [JsonProperty("alphablending")]
        public bool Alphablending {
            get => _alphablending;
            set => _alphablending = value;
        }
        [JsonProperty("billboard")]
        public bool Billboard {
            get => _billboard;
            set => _billboard = value;
        }
        [JsonProperty("foregroundrendering")]
        public bool Foregroundrendering {
            get => _foregroundrendering;
            set => _foregroundrendering = value;
        }
        [JsonProperty("move")]
        public bool Move {
            get => _move;
            set => _move = value;
        }
        [JsonProperty("animation")]
        public bool Animation {
            get => _animation;
            set => _animation = value;
        }
        [JsonProperty("animatespeed")]
        public float Animatespeed {
            get => _animatespeed;
            set => _animatespeed = value;
        }
        [JsonProperty("doubleside")]
        public bool Doubleside {
            get => _doubleside;
            set => _doubleside = value;
        }
        [JsonProperty("clickimages")]
        public List<ClickImage> ClickImages {
            get => _clickimages;
            set => _clickimages = value;
        }
        [JsonProperty("autohide")]
        public bool Autohide {
            get => _autohide;
            set => _autohide = value;
        }
        [JsonProperty("hiddentime")]
        public float Hiddentime {
            get => _hiddentime;
            set => _hiddentime = value;
        }

        /// <summary>
        /// Defaults: alphablending, billboard, foregroundrendering, move and autohide on;
        /// doubleside and animation off; hiddentime 5; animatespeed 1. The collider has center and
        /// size all zero.
        /// </summary>
        public ClickableItem() {
            _name = string.Empty;
            _collider = new Collider();
            _alphablending = true;
            _billboard = true;
            _doubleside = false;
            _foregroundrendering = true;
            _move = true;
            _autohide = true;
            _hiddentime = 5f;
            _animation = false;
            _animatespeed = 1f;
            _clickimages = new List<ClickImage>();
        }

        /// <summary>
        /// The parameter order is name, collider, alphaBlending, biilboard, doubleSide,
        /// foregroundRendering, move, autoHide, hiddenTime, animation, animatespeed, clickImages,
        /// which differs from the JSON property order, so positional callers must follow it. The
        /// collider and the list are stored by reference, not copied.
        /// </summary>
        public ClickableItem(string name, Collider collider, bool alphaBlending, bool biilboard, bool doubleSide, bool foregroundRendering, bool move, bool autoHide, float hiddenTime, bool animation, float animatespeed, List<ClickImage> clickImages) {
            _name = name;
            _collider = collider;
            _alphablending = alphaBlending;
            _billboard = biilboard;
            _doubleside = doubleSide;
            _foregroundrendering = foregroundRendering;
            _move = move;
            _autohide = autoHide;
            _hiddentime = hiddenTime;
            _animation = animation;
            _animatespeed = animatespeed;
            _clickimages = clickImages;
        }
    }

    [Serializable]
    public class Collider {

        [SerializeField]
        private float[] _center;
        [SerializeField]
        private float[] _size;

        [JsonProperty("center")]
        public float[] Center {
            get {
                return _center;
            }
            set {
                _center = value;
            }
        }
        [JsonProperty("size")]
        public float[] Size {
            get {
                return _size;
            }
            set {
                _size = value;
            }
        }

        public Collider() {
            _center = new float[3];
            _size = new float[3];
        }
    }

    [Serializable]
    public class ClickImage {
        [SerializeField]
        private string _name;
        [SerializeField]
        private float[] _pos;
        [SerializeField]
        private float[] _rotate;
        [SerializeField]
        private float[] _size;

        [JsonProperty("name")]
        public string Name {
            get {
                return _name;
            }
            set {
                _name = value;
            }
        }

        [JsonProperty("pos")]
        public float[] Pos {
            get {
                return _pos;
            }
            set {
                _pos = value;
            }
        }
        [JsonProperty("rotate")]
        public float[] Rotate {
            get {
                return _rotate;
            }
            set {
                _rotate = value;
            }
        }
        [JsonProperty("size")]
        public float[] Size {
            get {
                return _size;
            }
            set {
                _size = value;
            }
        }

        /// <summary>
        /// Size defaults to 1 on every axis while position and rotation start at zero, so a default
        /// image is at the origin with size one.
        /// </summary>
        public ClickImage() {
            _name = string.Empty;
            _pos = new float[3];
            _rotate = new float[3];
            _size = new float[3] { 1f, 1f, 1f };
        }

        /// <summary>
        /// Keeps the passed arrays by reference, so later changes to them show through here.
        /// </summary>
        public ClickImage(string name, float[] pos, float[] rotate, float[] size) {
            _name = name;
            _pos = pos;
            _rotate = rotate;
            _size = size;
        }
    }
}
