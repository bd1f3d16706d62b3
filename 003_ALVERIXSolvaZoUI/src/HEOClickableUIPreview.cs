/*
 * Keeps a textured preview quad in the Scene view in step with the Inspector settings of each
 * selected object. The constructor builds one Drawer and one Wrapper per target, at the same
 * index. OnChanged walks each pair: it refreshes the serialized state, then either destroys the
 * quad and clears its reference, or creates a quad if none exists and pushes blending, culling,
 * depth, billboard, texture and transform settings into it. Wrapper reads and writes the
 * serialized fields; Drawer owns the quad's material and a cancellable loop that cycles through
 * texture frames. The earlier loop is cancelled before FetchPreview can start another.
 */
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Utilities;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ALVERIX.SolvaZo.UI
{
    public class HEOClickableUIPreview
    {
        /// <summary>
        /// Inspectorで変更が行われたときに更新を行う
        /// </summary>
        public void OnChanged()
        {
            // The loop bound comes from _drawers but also indexes _wrappers; both arrays are built
            // from the same targetObjects sequence, so their lengths match.
            for (var i = 0; i < _drawers.Length; i++)
            {
                var wrapper = _wrappers[i];
                var drawer = _drawers[i];
                
                // Pulls the current values from the component, so the ShouldRemove and
                // ShouldCreate checks below see what the Inspector just wrote.
                wrapper.Update();

                // True when the ScenePreview toggle is off while a preview object is still
                // referenced.
                if (wrapper.ShouldRemove)
                {
                    // The reference is read before wrapper.RemovePreview nulls it; reading it
                    // afterwards would hand the drawer null and leave the quad in place.
                    var preview = wrapper.Preview;
                    drawer.RemovePreview(preview);
                    wrapper.RemovePreview();
                    // Writes the cleared PreviewRoot reference back to the component.
                    wrapper.Apply();
                }
                else
                {
                    // Toggle on with no preview yet. Storing the new quad in PreviewRoot makes
                    // ShouldCreate false on later passes, so a second quad is not made.
                    if (wrapper.ShouldCreate)
                    {
                        var preview = drawer.CreatePreview();
                        wrapper.FetchPreview(preview);
                    }

                    // Cancels any running frame loop before FetchPreview may start a new one, so
                    // two loops do not drive the same quad.
                    drawer.StopAnimation();
                    drawer.FetchPreview(wrapper);

                    // Persists the PreviewRoot set by FetchPreview(preview) above, together with
                    // any other pending changes.
                    wrapper.Apply();
                }
            }
        }

        private HEOClickableUIPreview() { }
        
        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="serializedObject"></param>
        public HEOClickableUIPreview(SerializedObject serializedObject)
        {
            // Order matters: _drawers[i] and _wrappers[i] must refer to the same target. Drawer
            // also needs each target to be a MonoBehaviour so that it can reach its transform.
            _drawers = serializedObject.targetObjects.Select(x => new Drawer(x)).ToArray();
            _wrappers = serializedObject.targetObjects.Select(x => new Wrapper(x)).ToArray();
        }

        /// <summary>
        /// スイッチを切り替えずに更新する
        /// </summary>
        public void ForceShow() => OnChanged();
        
        /// <summary>
        /// Wraps one target in its own SerializedObject and gives name-keyed access to the
        /// properties the preview reads.
        /// </summary>
        private class Wrapper
        {
            /// <summary>
            /// Root-level property paths looked up once in the constructor. The texture, pos,
            /// rotate and scale paths are left out here because they exist only inside
            /// singleTexture and inside the textures elements.
            /// </summary>
            private readonly string[] Keys = new []{
                ScenePreview,
                PreviewRoot,
                Animation,
                Textures,
                AnimationSpeed,
                AlphaBlending,
                DoubleSide,
                ForegroundRendering,
                LookAtCamera
            };
            
            private const string ScenePreview = "ScenePreview";
            private const string PreviewRoot = "PreviewRoot";
            private const string Animation = "clickableItems._animation";
            private const string Textures = "textures";
            private const string Texture = "texture";
            private const string SingleTexture = "singleTexture";
            private const string Pos = "pos";
            private const string Rotate = "rotate";
            private const string Scale = "scale";
            private const string AnimationSpeed = "clickableItems._animatespeed";
            private const string AlphaBlending = "clickableItems._alphablending";
            private const string DoubleSide = "clickableItems._doubleside";
            private const string ForegroundRendering = "clickableItems._foregroundrendering";
            private const string LookAtCamera = "clickableItems._billboard";

            public Transform Parent { get; }

            /// <summary>
            /// For example, ScenePreview = true and PreviewRoot = null gives true, so OnChanged
            /// creates a quad.
            /// </summary>
            public bool ShouldCreate => _map[ScenePreview].boolValue && _map[PreviewRoot].objectReferenceValue == null;

            public bool ShouldRemove => !_map[ScenePreview].boolValue && _map[PreviewRoot].objectReferenceValue != null;

            /// <summary>
            /// Also true while animating. FetchPreview tests AnimatePreview first, so the single
            /// frame is used only when animation is off.
            /// </summary>
            public bool SinglePreview =>
                _map[ScenePreview].boolValue && _map[PreviewRoot].objectReferenceValue != null;

            public bool AnimatePreview =>
                _map[Animation].boolValue && _map[PreviewRoot].objectReferenceValue != null;

            public float Speed => _map[AnimationSpeed].floatValue;
            /// <summary>
            /// The as cast yields null if the reference is not a GameObject, and FetchPreview then
            /// skips the update.
            /// </summary>
            public GameObject Preview => _map[PreviewRoot].objectReferenceValue as GameObject;
            public bool EnableAlphaBlending => _map[AlphaBlending].boolValue;

            public bool EnableDoubleSide => _map[DoubleSide].boolValue;

            public bool EnableForegroundRendering => _map[ForegroundRendering].boolValue;

            public bool EnableLookAtCamera => _map[LookAtCamera].boolValue;

            private SerializedObject _serializedObject;
            private Dictionary<string, SerializedProperty> _map;

            private Wrapper() { }

            public Wrapper(Object target)
            {
                _serializedObject = new SerializedObject(target);
                // FindProperty serves as the value selector, so each key maps to the property at
                // that path. A repeated entry in Keys would make ToDictionary throw.
                _map = Keys.ToDictionary(key => key, _serializedObject.FindProperty);

                // The SingleTexture key maps to the "texture" child, not to the struct. Pos,
                // Rotate and Scale map to children of singleTexture, which is what GetSingleData
                // reads.
                var prop = _serializedObject.FindProperty(SingleTexture);
                _map.Add(SingleTexture, prop.FindPropertyRelative(Texture));
                _map.Add(Pos, prop.FindPropertyRelative(Pos));
                _map.Add(Rotate, prop.FindPropertyRelative(Rotate));
                _map.Add(Scale, prop.FindPropertyRelative(Scale));
            }

            /// <summary>
            /// 構築したPropertyのUpdateを行う
            /// </summary>
            public void Update() => _serializedObject.Update();

            /// <summary>
            /// 構築したPropertyのApplyを行う
            /// </summary>
            public void Apply() => _serializedObject.ApplyModifiedProperties();

            /// <summary>
            /// 与えられたGameObjectをシリアライズに登録を行う
            /// </summary>
            /// <param name="gameObject"></param>
            public void FetchPreview(GameObject gameObject) => _map[PreviewRoot].objectReferenceValue = gameObject;

            /// <summary>
            /// シリアライズから削除を行う
            /// </summary>
            public void RemovePreview() => _map[PreviewRoot].objectReferenceValue = null;

            /// <summary>
            /// Copies every textures element into an immutable Data snapshot. An empty array gives
            /// an empty result, which StartAnimationAsync treats as nothing to play.
            /// </summary>
            public Data[] GetAnimationData()
            {
                var length = _map[Textures].arraySize;
                return Enumerable.Range(0, length).ToList().Select(index =>
                {
                    var element = _map[Textures].GetArrayElementAtIndex(index);
                    var texture = element.FindPropertyRelative(Texture).objectReferenceValue as Texture2D;
                    var pos = element.FindPropertyRelative(Pos).vector3Value;
                    var rotate = element.FindPropertyRelative(Rotate).vector3Value;
                    var scale = element.FindPropertyRelative(Scale).vector3Value;
                    return new Data(texture, pos, rotate, scale);
                }).ToArray();
            }

            /// <summary>
            /// Reads the singleTexture child properties cached in _map by the constructor.
            /// </summary>
            public Data GetSingleData()
            {
                var texture = _map[SingleTexture].objectReferenceValue as Texture2D;
                var pos = _map[Pos].vector3Value;
                var rotate = _map[Rotate].vector3Value;
                var scale = _map[Scale].vector3Value;
                return new Data(texture, pos, rotate, scale);
            }
        }

        /// <summary>
        /// Because the values are copied, a running loop keeps the frames it read at its start.
        /// Edits take effect only when the next OnChanged restarts it.
        /// </summary>
        private class Data
        {
            public Texture2D Texture { get; }
            public Vector3 Position { get; }
            public Vector3 EulerAngles { get; }
            public Vector3 Scale { get; }

            private Data() { }

            public Data(Texture2D texture, Vector3 position, Vector3 eulerAngles, Vector3 scale)
            {
                Texture = texture;
                Position = position;
                EulerAngles = eulerAngles;
                Scale = scale;
            }
        }

        /// <summary>
        /// Works on one target's transform and holds the cancellation source of that target's frame
        /// loop, if one is running.
        /// </summary>
        private class Drawer
        {
            private System.Threading.CancellationTokenSource _source;
            private Transform _parent;

            private Drawer() { }

            public Drawer(Object target)
            {
                var comp = target as MonoBehaviour;
                // New preview quads are parented to this transform, so the local positions set
                // later are relative to the component's object.
                _parent = comp.transform;
            }

            /// <summary>
            /// プレビュー用のGameObjectを作成します
            /// </summary>
            /// <returns>生成されたGameObject</returns>
            public GameObject CreatePreview()
            {
                // HideAndDontSave keeps the quad out of the hierarchy and out of saved scenes. For
                // that reason it is tracked through PreviewRoot and destroyed explicitly. Each
                // quad gets its own new material, so the settings applied in FetchPreview do not
                // leak to other previews.
                var primitive = GameObject.CreatePrimitive(PrimitiveType.Quad);
                primitive.transform.SetParent(_parent);
                primitive.hideFlags = HideFlags.HideAndDontSave;
                
                if (primitive.TryGetComponent<Renderer>(out var render))
                {
                    var mat = new Material(Shader.Find("Hidden/DalnevikCloudBillboard"));
                    render.sharedMaterial = mat;
                }

                return primitive;
            }

            /// <summary>
            /// プレビュー用のGameObjectを修正を行います
            /// </summary>
            /// <param name="wrapper"></param>
            public void FetchPreview(Wrapper wrapper)
            {
                // Nothing to update when no preview exists (for example, the toggle is off) or the
                // object lacks a Renderer.
                var preview = wrapper.Preview;
                if (preview == null)
                {
                    return;
                }

                if (!wrapper.Preview.TryGetComponent<Renderer>(out var render))
                {
                    return;
                }
                
                // This is the per-quad material from CreatePreview, so the settings below are
                // written straight into it.
                var mat = render.sharedMaterial;
                
                // 透過設定
                if (wrapper.EnableAlphaBlending)
                {
                    // SrcAlpha/OneMinusSrcAlpha is standard alpha blending, drawn in the
                    // Transparent queue.
                    const float src = (float)UnityEngine.Rendering.BlendMode.SrcAlpha;
                    const float dst = (float)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha;
                    mat.SetFloat("_SrcBlend", src);
                    mat.SetFloat("_DstBlend", dst);
                    mat.renderQueue = (int) UnityEngine.Rendering.RenderQueue.Transparent;
                }
                else
                {
                    // One/Zero replaces the destination colour, which is opaque drawing in the
                    // Geometry queue.
                    const float src = (float)UnityEngine.Rendering.BlendMode.One;
                    const float dst = (float)UnityEngine.Rendering.BlendMode.Zero;
                    mat.SetFloat("_SrcBlend", src);
                    mat.SetFloat("_DstBlend", dst);
                    mat.renderQueue = (int) UnityEngine.Rendering.RenderQueue.Geometry;
                }

                if (wrapper.EnableDoubleSide)
                {
                    // 0 equals CullMode.Off, so both faces of the quad are drawn.
                    mat.SetFloat("_CullMode", 0);
                }
                else
                {
                    mat.SetFloat("_CullMode", (float) UnityEngine.Rendering.CullMode.Back);
                }

                // Runs after the blending block, so its Overlay queue overrides the queue set
                // there. With depth test Always and no depth writes, the quad draws over scene
                // geometry.
                if (wrapper.EnableForegroundRendering)
                {
                    mat.SetFloat("_TestMode", (float) UnityEngine.Rendering.CompareFunction.Always);
                    mat.SetFloat("_ZWrite", 0);
                    mat.renderQueue = (int) UnityEngine.Rendering.RenderQueue.Overlay;
                }
                else
                {
                    // Normal depth testing. The render queue stays as the blending block left it.
                    mat.SetFloat("_TestMode", (float) UnityEngine.Rendering.CompareFunction.LessEqual);
                    mat.SetFloat("_ZWrite", 1);
                }

                if (wrapper.EnableLookAtCamera)
                {
                    mat.SetInt("_LookAtCamera", 1);
                }else
                {
                    mat.SetInt("_LookAtCamera", 0);
                }

                // Animation takes precedence. Otherwise one frame from singleTexture is applied
                // once.
                if (wrapper.AnimatePreview)
                {
                    // Not awaited. StartAnimationAsync assigns _source before its first await, so
                    // the StopAnimation call in the next OnChanged can cancel it.
                    StartAnimationAsync(wrapper).Forget();
                }else if (wrapper.SinglePreview)
                {
                    var data = wrapper.GetSingleData();
                    render.sharedMaterial.SetTexture("_MainTex", data.Texture);
                    preview.transform.localPosition = data.Position;
                    preview.transform.localEulerAngles = data.EulerAngles;
                    preview.transform.localScale = data.Scale;
                }
            }

            /// <summary>
            /// アニメーション中のプレビュインスタンスを削除します
            /// </summary>
            /// <param name="preview"></param>
            public void RemovePreview(GameObject preview) => Object.DestroyImmediate(preview);

            /// <summary>
            /// アニメーションを開始する
            /// </summary>
            /// <param name="wrapper">Inspectorの設定</param>
            public async System.Threading.Tasks.Task StartAnimationAsync(Wrapper wrapper)
            {
                // Replaces _source. OnChanged calls StopAnimation first, so the previous source
                // has already been cancelled and disposed.
                _source = new System.Threading.CancellationTokenSource();
                var token = _source.Token;
                
                var index = 0;
                var preview = wrapper.Preview;
                var data = wrapper.GetAnimationData();
                var speed = wrapper.Speed;

                // With no frames the method returns early. _source stays set, and StopAnimation
                // still disposes it later.
                if (data.Length == 0)
                {
                    return;
                }

                try
                {
                    // Cycles through the frames, for example with 3 frames: 0, 1, 2, 0, 1, and so
                    // on, until cancelled.
                    while (!token.IsCancellationRequested)
                    {
                        // Wraps back to the first frame after the last one.
                        if (index == data.Length)
                        {
                            index = 0;
                        }
                        
                        // Ends the loop once the quad is destroyed, for example by RemovePreview,
                        // since a destroyed object compares equal to null.
                        if (preview == null || !preview.TryGetComponent<Renderer>(out var render))
                        {
                            break;
                        }
                        
                        var elm = data[index];
                        render.sharedMaterial.SetTexture("_MainTex", elm.Texture);
                        preview.transform.localPosition = elm.Position;
                        preview.transform.localEulerAngles = elm.EulerAngles;
                        preview.transform.localScale = elm.Scale;
                        // Speed is in seconds per frame. For example, 0.5 gives a 500 ms delay; 0
                        // waits for the next editor update instead, and below 0 Task.Delay throws, except for -1.
                        var delay = (int) (speed * 1000);
                        if (delay == 0)
                        {
                            await System.Threading.Tasks.Task.Yield();
                        }
                        else
                        {
                            // Passing the token makes Cancel end the wait with a
                            // TaskCanceledException, which the catch below absorbs.
                            await System.Threading.Tasks.Task.Delay(delay, token);
                        }
                        index++;
                    }
                }
                catch (System.Threading.Tasks.TaskCanceledException)
                {
                    //Task Cancel 
                }
            }

            /// <summary>
            /// アニメーションを停止する
            /// </summary>
            public void StopAnimation()
            {
                // No-op when no loop was started or it was already stopped. Clearing the field
                // afterwards keeps a second call from touching a disposed source.
                if (_source == null)
                {
                    return;
                }
                _source.Cancel();
                _source.Dispose();
                _source = null;
            }
        }
        
        /// <summary>
        /// Parallel arrays indexed together: the drawer and the wrapper at the same index serve the
        /// same target object.
        /// </summary>
        private Drawer[] _drawers;
        private Wrapper[] _wrappers;
    }
}
