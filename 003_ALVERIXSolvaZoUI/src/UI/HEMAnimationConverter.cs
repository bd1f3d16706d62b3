using System.Collections;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    /// <summary>
    /// Bakes humanoid clips into legacy clips on the model's own bones: each clip is sampled on
    /// HumanoidObj once a frame and every bone's local rotation (and the root's position) is
    /// written as curves under its path from HumanoidObj. The last value yielded is the list of
    /// baked clips, one per target clip (null where a clip could not be sampled).
    /// </summary>
    internal class HEMAnimationConverter
    {
        public HEMAnimationConverterEditor Window;
        public GameObject HumanoidObj;
        public AnimationClip[] TargetAnimations;
        public Transform Root;
        public string AssetPath;
        /// <summary>Hand and foot IK per clip, in TargetAnimations order.</summary>
        public List<bool[]> EnableIKs;

        public IEnumerator ConvertAnimation()
        {
            var result = new List<AnimationClip>();
            var root = Root != null ? Root : HumanoidObj.transform;
            var bones = root.GetComponentsInChildren<Transform>(true);
            for (var i = 0; i < TargetAnimations.Length; i++)
            {
                var source = TargetAnimations[i];
                EditorUtility.DisplayProgressBar("HEM", source == null ? "" : source.name, (float)i / TargetAnimations.Length);
                result.Add(source == null ? null : Bake(source, root, bones));
                yield return null;
            }
            EditorUtility.ClearProgressBar();
            yield return result;
        }

        private AnimationClip Bake(AnimationClip source, Transform root, Transform[] bones)
        {
            var frameRate = source.frameRate > 0 ? source.frameRate : 30f;
            var frames = Mathf.Max(1, Mathf.CeilToInt(source.length * frameRate));
            var curves = new Dictionary<string, AnimationCurve>();
            for (var frame = 0; frame <= frames; frame++)
            {
                var time = Mathf.Min(frame / frameRate, source.length);
                source.SampleAnimation(HumanoidObj, time);
                foreach (var bone in bones)
                {
                    var path = Window.GetHierarchyPath(bone);
                    var rotation = bone.localRotation;
                    AddKey(curves, path, "localRotation.x", time, rotation.x);
                    AddKey(curves, path, "localRotation.y", time, rotation.y);
                    AddKey(curves, path, "localRotation.z", time, rotation.z);
                    AddKey(curves, path, "localRotation.w", time, rotation.w);
                    if (bone == root)
                    {
                        AddKey(curves, path, "localPosition.x", time, bone.localPosition.x);
                        AddKey(curves, path, "localPosition.y", time, bone.localPosition.y);
                        AddKey(curves, path, "localPosition.z", time, bone.localPosition.z);
                    }
                }
            }
            var clip = new AnimationClip { name = source.name, legacy = true, frameRate = frameRate };
            foreach (var curve in curves)
            {
                var split = curve.Key.IndexOf('|');
                clip.SetCurve(curve.Key.Substring(0, split), typeof(Transform), curve.Key.Substring(split + 1), curve.Value);
            }
            return clip;
        }

        private static void AddKey(Dictionary<string, AnimationCurve> curves, string path, string property, float time, float value)
        {
            var key = path + "|" + property;
            if (!curves.TryGetValue(key, out var curve))
            {
                curves[key] = curve = new AnimationCurve();
            }
            curve.AddKey(time, value);
        }
    }
}
