using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace ALVERIX.SolvaZo.FileManagement
{
    /// <summary>
    /// Turns an HEM motion file into animation clips. The file is read in the plain JSON form the
    /// exporter writes:
    /// { "clips": [ { "name", "curves": [ { "path", "type", "property", "keys": [[time, value], ...] } ] } ] },
    /// where path is the bone's path below the animator, type the animated component
    /// ("Transform") and property the animated value ("localPosition.x").
    /// An instance decodes a file for one model: CreateAnimator puts an Animator on the model and
    /// keeps the file's clips in Clips until Dispose.
    /// </summary>
    public class DecodeHEM : IDisposable
    {
        private readonly GameObject _root;

        public List<AnimationClip> Clips { get; private set; } = new List<AnimationClip>();

        public DecodeHEM(GameObject root)
        {
            _root = root;
        }

        public void CreateAnimator(GameObject target, string path)
        {
            var animator = target.GetComponent<Animator>();
            if (animator == null) animator = target.AddComponent<Animator>();
            Clips = GetAnimationClips(path, animator) ?? new List<AnimationClip>();
        }

        public void Dispose()
        {
            foreach (var clip in Clips)
                UnityEngine.Object.DestroyImmediate(clip);
            Clips.Clear();
        }

        /// <summary>
        /// The file's clips; null when the file is missing or no HEM.
        /// </summary>
        public static List<AnimationClip> GetAnimationClips(string path, Animator animator)
        {
            if (!File.Exists(path)) return null;
            JObject root;
            try
            {
                root = JObject.Parse(File.ReadAllText(path));
            }
            catch (Exception)
            {
                return null;
            }

            var clips = new List<AnimationClip>();
            foreach (var clipJson in (JArray)root["clips"] ?? new JArray())
            {
                var clip = new AnimationClip { name = (string)clipJson["name"] ?? Path.GetFileNameWithoutExtension(path) };
                foreach (var curveJson in (JArray)clipJson["curves"] ?? new JArray())
                {
                    var curve = new AnimationCurve();
                    foreach (var key in (JArray)curveJson["keys"] ?? new JArray())
                        curve.AddKey((float)key[0], (float)key[1]);
                    var type = typeof(Transform).Assembly.GetType("UnityEngine." + ((string)curveJson["type"] ?? "Transform")) ?? typeof(Transform);
                    clip.SetCurve((string)curveJson["path"] ?? "", type, (string)curveJson["property"], curve);
                }
                clips.Add(clip);
            }
            return clips;
        }
    }
}
