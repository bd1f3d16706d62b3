/*
 * Builds animation clips from a model's VRM blend shape data. The public CreateFaceClip first
 * makes a "Default" clip that keys every blend shape of every child SkinnedMeshRenderer to zero.
 * It then adds one clip per blend shape group that has binds. Every curve is bound by a path that
 * GetRelativePath computes relative to the Animator's transform, so the clips only drive the
 * hierarchy they were built from.
 */
using System.Collections.Generic;
using ALVERIX.SolvaZo.FileManagement.Extensions.BlendShapeMaster;
using UnityEditor;
using UnityEditor.Animations;
using UnityEngine;

namespace ALVERIX.SolvaZo.Components
{
    public static class BlendShapeAnimationHelper
    {
        private const string DefaultClipName = "Default";
        private static readonly Dictionary<string, AnimatorState> s_keyValuePairs = new();
        
        public static List<AnimationClip> CreateFaceClip(FileManagement.VRMChunk vrm, GameObject target)
        {
            var list = new List<AnimationClip>();
            // Without an Animator there is no root for the curve paths, so the result is empty and
            // holds no Default clip either.
            if (!target.TryGetComponent(out Animator animator)) return list;

            var renderers = target.GetComponentsInChildren<SkinnedMeshRenderer>();
            
            // create default motion
            list.Add(CreateEmptyClip(renderers, animator, DefaultClipName));
            list.AddRange(CreateFaceClip(vrm, animator, renderers));
            return list;
        }
        
        
        private static List<AnimationClip> CreateFaceClip(FileManagement.VRMChunk vrm, Animator animator, SkinnedMeshRenderer[] renderers)
        {
            var list = new List<AnimationClip>();
            // A null at any level of the extension chain gives an empty list instead of throwing.
            var blendShapeGroups = vrm?.extensions?.VRM?.blendShapeMaster?.blendShapeGroups;
            if(blendShapeGroups == null) return list;
            
            // create facial animation clip
            foreach (var blendShapeGroup in blendShapeGroups)
            {
                var blendShapeGroupBinds = blendShapeGroup.binds;
                // Groups without binds make no clip, so the list can be shorter than the group
                // count and its positions need not match group order.
                if(blendShapeGroupBinds == null) continue;
                
                var clip = new AnimationClip
                {
                    name = blendShapeGroup.presetName
                };

                foreach (var bind in blendShapeGroupBinds)
                {
                    // bind.mesh is an index into the array from GetComponentsInChildren, so that
                    // array's order has to line up with the mesh numbering in the VRM data; an
                    // index past its end throws.
                    var renderer = renderers[bind.mesh];
                    var relativePath = GetRelativePath(animator.transform, renderer.transform);
                    var curve = new AnimationCurve();
                    // Two keys make the clip half a second long: weight 0 at time 0, and the
                    // bind's weight at 0.5 seconds, held from then on.
                    curve.AddKey(0, 0);
                    // We can not play with animation speed.
                    // 0.5 is adjustment value.
                    curve.AddKey(0.5f, bind.weight);
                    var blendShapeName = renderer.sharedMesh.GetBlendShapeName(bind.index);
                    // "blendShape.<name>" is the property path a SkinnedMeshRenderer exposes for
                    // animating one blend shape weight.
                    clip.SetCurve(relativePath, typeof(SkinnedMeshRenderer), "blendShape." + blendShapeName, curve);
                }
                list.Add(clip);
            }
            return list;
        }

        private static AnimationClip CreateEmptyClip(SkinnedMeshRenderer[] renderers, Animator animator, string clipName)
        {
            var clip = new AnimationClip
            {
                name = clipName
            };
            foreach (var renderer in renderers)
            {
                var relativePath = GetRelativePath(animator.transform, renderer.transform);
                var blendShapeCount = renderer.sharedMesh.blendShapeCount;
                for (var i = 0; i < blendShapeCount; i++)
                {
                    var curve = new AnimationCurve();
                    // A single key at zero holds that blend shape at weight 0 for the whole clip,
                    // which resets whatever a face clip set.
                    curve.AddKey(0, 0);
                    var blendShapeName = renderer.sharedMesh.GetBlendShapeName(i);
                    clip.SetCurve(relativePath, typeof(SkinnedMeshRenderer), "blendShape." + blendShapeName, curve);
                }
            }
            return clip;
        }
        
        // https://docs.unity3d.com/ja/2020.3/ScriptReference/AnimationUtility.GetAnimatableBindings.html
        private static string GetRelativePath(Transform root, Transform target)
        {
            // Walks up from target and puts each parent's name in front, stopping just below root.
            // For root "Avatar" and target Avatar/Body/Face, it returns "Body/Face". A target that
            // is not under root gets a path that runs up to its topmost ancestor.
            var path = target.name;
            while (target.parent != null && target.parent != root)
            {
                target = target.parent;
                path = target.name + "/" + path;
            }
            return path;
        }
    }
}
