#if UNITY_EDITOR || UNITY_STANDALONE_WIN

using System.Collections;
using System.Collections.Generic;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;
using ALVERIX.SolvaZo.FileManagement;

namespace ALVERIX.SolvaZo.Builder.Components
{
    public class PreviewObjectManager : MonoBehaviour
    {
        private List<HEOObject> _heoObjects = new List<HEOObject>();
        private List<HEOActivity> _heoActivities = new List<HEOActivity>();
        private List<HEOPlane> _heoPlanes = new List<HEOPlane>();
        private List<HEOTextPlane> _heoTextPlanes = new List<HEOTextPlane>();
        private List<HEOParticle> _heoParticles = new List<HEOParticle>();


        public void Start()
        {
            _heoObjects = new List<HEOObject>(FindObjectsOfType<HEOObject>());
            _heoActivities = new List<HEOActivity>(FindObjectsOfType<HEOActivity>());
            _heoPlanes = new List<HEOPlane>(FindObjectsOfType<HEOPlane>());
            _heoTextPlanes = new List<HEOTextPlane>(FindObjectsOfType<HEOTextPlane>());
            _heoParticles = new List<HEOParticle>(FindObjectsOfType<HEOParticle>());
            
            StartCoroutine("StartPreview");
        }

        IEnumerator StartPreview()
        {
            foreach (var heo in _heoObjects)
            {
                SetHEOPreview(heo);
            }

            yield return null;
            foreach (var activity in _heoActivities)
            {
                SetActivityPreview(activity);
            }

            yield return null;
            foreach (var plane in _heoPlanes)
            {
                SetHEOPlanePreview(plane);
            }

            yield return null;
            foreach (var particle in _heoParticles)
            {
                SetParticlePreview(particle);
            }

            yield return null;
        }


        private void SetHEOPreview(HEOObject heo)
        {
            if (heo.AutoShowHEO) return;
            if (!heo.heoOrVrm) return;

#if UNITY_EDITOR
            var preview = new HEOPreview(true);

            var parent = preview.CreateParentObject(transform, heo.name, HideFlags.None);

            parent.transform.SetPositionAndRotation(heo.transform.position, heo.transform.rotation);

            string path = AssetDatabase.GetAssetPath(heo.heoOrVrm);

            preview.ReadHEOFile(parent, path);
#endif
        }

        private void SetActivityPreview(HEOActivity activity)
        {
            if (activity == null) return;
            if (activity.ScenePreview) return;


            activity.RePreview = true;
            activity.OnBuildShowPreviewObject();
        }

        private void SetHEOPlanePreview(HEOPlane plane)
        {
            if (plane == null) return;
            if (plane.PreviewFlag) return;
            
            plane.Reshow = true;
            plane.OnBuildShowPreviewObject();
        }

        private void SetParticlePreview(HEOParticle particle)
        {
            if (particle == null) return;
            //現在パーティクルのプレビューなし
        }
    }
}

#endif
