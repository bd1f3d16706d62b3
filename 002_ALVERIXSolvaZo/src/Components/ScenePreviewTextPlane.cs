/*
 * Renders a string onto a hidden mesh plane for a scene preview, one textured quad per glyph of a
 * dynamic Arial font taken from the operating system. Draw rebuilds only when the given Data
 * differs from the last drawn value, while ForceDraw always rebuilds; both create the mesh, font
 * and material on first use. DrawMesh then splits the text into rows and lays out each glyph,
 * using the anchor helpers for row start, vertical offset and horizontal alignment.
 */
#region

using System;
using System.Collections.Generic;
using UnityEngine;
using ALVERIX.SolvaZo.Builder;
using Color = UnityEngine.Color;
using Object = UnityEngine.Object;

#endregion

namespace ALVERIX.SolvaZo.Components
{
    [AddComponentMenu("")]
    [RequireComponent(typeof(MeshFilter))]
    [RequireComponent(typeof(MeshRenderer))]
    class ScenePreviewTextPlane : MonoBehaviour
    {
        /// <summary>
        /// Point size requested for the dynamic font and the scale of its glyph metrics. Glyph
        /// values are divided by a rate derived from it to turn them into mesh units.
        /// </summary>
        const int _fontTexSize = 256;

        /// <summary>
        /// Local position the plane takes for each anchor, on a square of side 1 centred on the
        /// parent's origin. The mesh is laid out so the text's anchor point sits at the plane's
        /// origin.
        /// </summary>
        readonly Dictionary<TextAnchor, Vector3> _anchorPositions = new Dictionary<TextAnchor, Vector3>
        {
            { TextAnchor.UpperLeft, new Vector3(-0.5f, 0.5f, 0f) },
            { TextAnchor.MiddleLeft, new Vector3(-0.5f, 0f, 0f) },
            { TextAnchor.LowerLeft, new Vector3(-0.5f, -0.5f, 0f) },
            { TextAnchor.UpperCenter, new Vector3(0f, 0.5f, 0f) },
            { TextAnchor.MiddleCenter, new Vector3(0f, 0f, 0f) },
            { TextAnchor.LowerCenter, new Vector3(0f, -0.5f, 0f) },
            { TextAnchor.UpperRight, new Vector3(0.5f, 0.5f, 0f) },
            { TextAnchor.MiddleRight, new Vector3(0.5f, 0f, 0f) },
            { TextAnchor.LowerRight, new Vector3(0.5f, -0.5f, 0f) },
        };

        Font _font;

        Mesh _mesh;
        MeshFilter _filter;
        MeshRenderer _renderer;

        Data _cache;
        bool _initialized;

        public void Draw(Data data)
        {
            if (!_initialized) Initialize();
            if (_cache == data) return;
            DrawInternal(data);
            _cache = data;
        }

        public void ForceDraw(Data data)
        {
            if (!_initialized) Initialize();
            DrawInternal(data);
            _cache = data;
        }

        void DrawInternal(Data data)
        {
            // Sizes are rescaled into mesh units: a font size of 64 becomes 0.0625, a character
            // space of 10 becomes about 0.0195, and a negative spacing is clamped to 0.
            var trueData = new Data(
                data.Text,
                data.Color,
                1f / 1024f * data.FontSize,
                Mathf.Max(0f, data.CharaSpace / 512f),
                Mathf.Max(0f, data.LineSpace / 512f),
                data.Wrap,
                data.Anchor,
                data.TextureSize);
            FetchTransform(trueData.Anchor, trueData.TextureSize);
            DrawMesh(trueData);
        }

        void Initialize()
        {
            // Hides the object from the hierarchy. Each plane gets its own font, named after its
            // instance ID, and renders with that font's material.
            gameObject.hideFlags = HideFlags.HideInHierarchy;
            _filter = gameObject.GetComponent<MeshFilter>();
            _renderer = gameObject.GetComponent<MeshRenderer>();
            _mesh = new Mesh { name = "TextMesh" };
            _font = Font.CreateDynamicFontFromOSFont("Arial", _fontTexSize);
            _font.name = $"{gameObject.GetInstanceID()}";
            _filter.sharedMesh = _mesh;
            _renderer.sharedMaterial = _font.material;
            _initialized = true;
        }

        void DrawMesh(Data data)
        {
            // Clearing first lets the new arrays be shorter than the old ones; Unity rejects fewer
            // vertices while old triangles still point past them.
            _mesh.Clear();
            // Loads the glyphs into the font texture so GetCharacterInfo succeeds and the UVs read
            // below are current.
            _font.RequestCharactersInTexture(data.Text);
            // With a font size of 0.0625 the rate is 128 / 0.0625 = 2048, so a full 256-unit glyph
            // cell maps to 0.125 mesh units, the same as fontPitch.
            var rate = _fontTexSize / 2 / data.FontSize;
            // Sized for every character, newlines and missing glyphs included; unfilled slots stay
            // zero and form zero-area triangles that draw nothing.
            var vertices = new Vector3[data.Text.Length * 4];
            var triangles = new int[data.Text.Length * 6];
            var uv = new Vector2[data.Text.Length * 4];
            var colors = new Color[data.Text.Length * 4];
            var rowStrs = DivieStringByRow(data);
            var fontPitch = data.FontSize * 2;
            var charaIndex = 0;
            var height = data.LineSpace * (rowStrs.Length - 1) + rowStrs.Length * fontPitch;
            var pos = GetStartYPosition(data.Anchor, height);
            foreach (var str in rowStrs)
            {
                // Width starts with the gaps between characters and then gains each found glyph's
                // advance in mesh units.
                var width = (str.Length - 1) * data.CharaSpace;
                var charaInfos = new List<CharacterInfo>();
                // Tracks the row's lowest glyph bottom in x, starting at 256, and its highest
                // glyph top in y, starting at 0.
                var range = Vector2.right * _fontTexSize;
                foreach (var item in str)
                {
                    if (!_font.GetCharacterInfo(item, out var chara)) continue;
                    charaInfos.Add(chara);
                    range.x = Mathf.Min(range.x, chara.minY);
                    range.y = Mathf.Max(range.y, chara.maxY);
                    width += chara.advance / rate;
                }
                var offset = GetYOffset(data.Anchor, range);
                pos.x = RowOffset(data.Anchor, width);
                foreach (var chara in charaInfos)
                {
                    // Subtracting the cell size hangs each glyph below pos, so pos marks the top
                    // of the row. With the anchor offset added, the glyphs then sit at the row's
                    // top, middle or bottom.
                    var maxY = chara.maxY + offset - _fontTexSize;
                    var minY = chara.minY + offset - _fontTexSize;
                    // Corners go top-left, top-right, bottom-right, bottom-left, matching the UV
                    // order. The triangles 0-1-2 and 0-2-3 wind clockwise as seen from the
                    // negative z side.
                    vertices[4 * charaIndex + 0] = pos + new Vector3(chara.minX, maxY, 0f) / rate;
                    vertices[4 * charaIndex + 1] = pos + new Vector3(chara.maxX, maxY, 0f) / rate;
                    vertices[4 * charaIndex + 2] = pos + new Vector3(chara.maxX, minY, 0f) / rate;
                    vertices[4 * charaIndex + 3] = pos + new Vector3(chara.minX, minY, 0f) / rate;
                    colors[4 * charaIndex + 0] = data.Color;
                    colors[4 * charaIndex + 1] = data.Color;
                    colors[4 * charaIndex + 2] = data.Color;
                    colors[4 * charaIndex + 3] = data.Color;
                    uv[4 * charaIndex + 0] = chara.uvTopLeft;
                    uv[4 * charaIndex + 1] = chara.uvTopRight;
                    uv[4 * charaIndex + 2] = chara.uvBottomRight;
                    uv[4 * charaIndex + 3] = chara.uvBottomLeft;
                    triangles[6 * charaIndex + 0] = 4 * charaIndex + 0;
                    triangles[6 * charaIndex + 1] = 4 * charaIndex + 1;
                    triangles[6 * charaIndex + 2] = 4 * charaIndex + 2;
                    triangles[6 * charaIndex + 3] = 4 * charaIndex + 0;
                    triangles[6 * charaIndex + 4] = 4 * charaIndex + 2;
                    triangles[6 * charaIndex + 5] = 4 * charaIndex + 3;
                    pos += new Vector3(chara.advance / rate + data.CharaSpace, 0f, 0f);
                    charaIndex++;
                }
                pos.x = 0;
                pos.y -= fontPitch + data.LineSpace;
            }
            _mesh.vertices = vertices;
            _mesh.triangles = triangles;
            _mesh.uv = uv;
            _mesh.SetColors(colors);
            _mesh.RecalculateBounds();
            _mesh.RecalculateNormals();
        }

        /// <summary>
        /// Breaks a line when its running width in mesh units passes 1, the plane's width. inserted
        /// counts the added breaks, because str grows while i still indexes the original text. For
        /// example, at rate 2048 with advances of 512 and no spacing, the widths run 0.25, 0.5,
        /// 0.75 and 1.0, and the fifth character, at 1.25, starts a new row.
        /// </summary>
        string[] DivieStringByRow(Data data)
        {
            var str = data.Text;
            if (data.Wrap)
            {
                var rate = _fontTexSize / 2 / data.FontSize;
                var range = 0f;
                var inserted = 0;
                for (var i = 0; i < data.Text.Length; i++)
                {
                    if (data.Text[i] == '\n')
                    {
                        range = 0f;
                        continue;
                    }
                    if (!_font.GetCharacterInfo(data.Text[i], out var info)) continue;
                    range += info.advance / rate;
                    // When the running width exceeds 1, a break is inserted before this character
                    // and width restarts from this character.
                    if (range > 1f)
                    {
                        str = str.Insert(i + inserted, "\n");
                        inserted++;
                        range = info.advance / rate + data.CharaSpace;
                        continue;
                    }
                    // Spacing follows each character, including one moved to a new row.
                    range += data.CharaSpace;
                }
            }
            return str.Split('\n');
        }

        /// <summary>
        /// Returns where the block's top edge starts, so that the anchor point ends up at the top,
        /// middle or bottom of the whole block.
        /// </summary>
        Vector3 GetStartYPosition(TextAnchor anchor, float height)
        {
            return anchor switch
            {
                TextAnchor.UpperLeft => Vector3.zero,
                TextAnchor.UpperCenter => Vector3.zero,
                TextAnchor.UpperRight => Vector3.zero,
                TextAnchor.MiddleLeft => new Vector3(0f, height / 2f, 0f),
                TextAnchor.MiddleCenter => new Vector3(0f, height / 2f, 0f),
                TextAnchor.MiddleRight => new Vector3(0f, height / 2f, 0f),
                TextAnchor.LowerLeft => new Vector3(0f, height, 0f),
                TextAnchor.LowerCenter => new Vector3(0f, height, 0f),
                TextAnchor.LowerRight => new Vector3(0f, height, 0f),
                _ => Vector3.zero,
            };
        }

        /// <summary>
        /// Returns the amount added to the glyph Y values of a row. Upper anchors move the highest
        /// top to 256, middle anchors move the span's centre to 128, and lower anchors move the
        /// lowest bottom to 0; DrawMesh then subtracts 256.
        /// </summary>
        float GetYOffset(TextAnchor anchor, Vector2 yRange)
        {
            if (anchor == TextAnchor.UpperLeft || anchor == TextAnchor.UpperCenter || anchor == TextAnchor.UpperRight)
            {
                return _fontTexSize - yRange.y;
            }
            if (anchor == TextAnchor.MiddleLeft || anchor == TextAnchor.MiddleCenter || anchor == TextAnchor.MiddleRight)
            {
                var center = (yRange.y + yRange.x) / 2f;
                return _fontTexSize / 2 - center;
            }
            return -yRange.x;
        }

        /// <summary>
        /// Left alignment starts the row at 0, centre alignment at minus half the width, and right
        /// alignment at minus the whole width, so the row ends at 0.
        /// </summary>
        float RowOffset(TextAnchor anchor, float width)
        {
            return anchor switch
            {
                TextAnchor.UpperLeft => 0f,
                TextAnchor.MiddleLeft => 0f,
                TextAnchor.LowerLeft => 0f,
                TextAnchor.UpperCenter => -width / 2f,
                TextAnchor.MiddleCenter => -width / 2f,
                TextAnchor.LowerCenter => -width / 2f,
                TextAnchor.UpperRight => -width,
                TextAnchor.MiddleRight => -width,
                TextAnchor.LowerRight => -width,
                _ => 0f,
            };
        }

        /// <summary>
        /// Scale is 512 divided by the texture size on each axis, so a 1024 by 512 texture gives
        /// 0.5 by 1. A zero size or an infinite ratio leaves the previous scale in place, though
        /// the position is still updated.
        /// </summary>
        void FetchTransform(TextAnchor anchor, Vector2 textureSize)
        {
            transform.localPosition = _anchorPositions[anchor];
            if (textureSize.x == 0f || textureSize.y == 0f) return;
            var xRate = _fontTexSize * 2 / textureSize.x;
            var yRate = _fontTexSize * 2 / textureSize.y;
            if (float.IsInfinity(xRate) || float.IsInfinity(yRate)) return;
            transform.localScale = new Vector3(xRate, yRate, 1f);
        }

        /// <summary>
        /// Immutable input for a draw, compared by value so Draw can skip unchanged input. Floats
        /// are compared exactly, so any change triggers a rebuild.
        /// </summary>
        public readonly struct Data
        {
            public string    Text       { get; }
            public Color     Color      { get; }
            public float     FontSize   { get; }
            public float     CharaSpace { get; }
            public float     LineSpace  { get; }
            public bool      Wrap       { get; }
            public TextAnchor Anchor     { get; }
            public Vector2    TextureSize { get; }

            public Data(string text, Color color, float fontSize, float charaSpace, float lineSpace, bool wrap,
                TextAnchor anchor, Vector2 textureSize)
            {
                Text       = text;
                Color      = color;
                FontSize   = fontSize;
                CharaSpace = charaSpace;
                LineSpace  = lineSpace;
                Wrap       = wrap;
                Anchor     = anchor;
                TextureSize = textureSize;
            }

            public static bool operator ==(Data  left, Data  right) => left.Equals(right);
            public static bool operator !=(Data  left, Data  right) => !left.Equals(right);

            public override bool Equals(object obj)
            {
                if (obj is Data item)
                {
                    return Text == item.Text &&
                        Color.Equals(item.Color) &&
                        FontSize == item.FontSize &&
                        CharaSpace == item.CharaSpace &&
                        LineSpace == item.LineSpace &&
                        Wrap == item.Wrap &&
                        Anchor == item.Anchor &&
                        TextureSize.Equals(item.TextureSize);
                }
                return false;
            }

            /// <summary>
            /// Mixes every field that Equals compares, using 17 and 31. unchecked lets the products
            /// wrap on overflow, and a null Text contributes 0.
            /// </summary>
            public override int GetHashCode()
            {
                unchecked
                {
                    var hash = 17;
                    hash = hash * 31 + (Text != null ? Text.GetHashCode() : 0);
                    hash = hash * 31 + Color.GetHashCode();
                    hash = hash * 31 + FontSize.GetHashCode();
                    hash = hash * 31 + CharaSpace.GetHashCode();
                    hash = hash * 31 + LineSpace.GetHashCode();
                    hash = hash * 31 + Wrap.GetHashCode();
                    hash = hash * 31 + Anchor.GetHashCode();
                    hash = hash * 31 + TextureSize.GetHashCode();
                    return hash;
                }
            }
        }
    }
}
