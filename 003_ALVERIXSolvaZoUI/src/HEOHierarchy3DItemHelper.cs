/*
 * Adds menu entries that each create a scene object with a ready component, parent it under the
 * current selection if there is one, and select it. The four 3D item commands share
 * CreateHEOObject, which derives the object name and asset file from an enum value and gives a
 * loaded text asset to an HEOObject; the avatar case loads a VRM file instead. The skybox command
 * instead instantiates a mesh asset from the same tools folder. All asset paths are built from
 * PathManager folder paths, so the named files must exist there for the loads to return anything.
 */
using System.IO;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using ALVERIX.SolvaZo.Builder.Components;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ALVERIX.SolvaZo.UI
{
    public static class HEOHierarchy3DItemHelper
    {
        /// <summary>
        /// Member names become part of both the object name and the asset file name. For example,
        /// Cube gives "VKC Cube" and "Cube.heo", so renaming a member changes which file is loaded.
        /// </summary>
        private enum HEO3DItemType
        {
            Cube,
            Sphere,
            Avatar,
            Platform
        }

        /// <summary>
        /// Subfolder under the tools folder that holds the .heo files and the sky mesh.
        /// </summary>
        public const string ITEM_FOLDER_NAME = "HierarchyHelper";
        [LocalizedMenuItem("GameObject/", "HierarchyHEOSphereTitle", "", false, 23)]
        public static void SphereCreate() => CreateHEOObject(HEO3DItemType.Sphere);

        [LocalizedMenuItem("GameObject/", "HierarchyHEOCubeTitle", "", false, 23)]
        public static void CubeCreate() => CreateHEOObject(HEO3DItemType.Cube);

        [LocalizedMenuItem("GameObject/", "HierarchyHEOAvatarTitle", "", false, 23)]
        public static void AvatarCreate() => CreateHEOObject(HEO3DItemType.Avatar);

        [LocalizedMenuItem("GameObject/", "HierarchyHEOPlatformTitle", "", false, 23)]
        public static void PlatformCreate() => CreateHEOObject(HEO3DItemType.Platform);

        [LocalizedMenuItem("GameObject/", "HierarchyHEOPlaneTitle", "", false, 23)]
        public static void HEOPlaneCreate()
        {
            // The selection is read before the object is created. SetParent keeps world position,
            // so the new object stays at the world origin rather than moving to the parent, and it
            // then becomes the selection.
            var activeObj = Selection.activeGameObject;
            var plane = new GameObject("VKC Plane", new System.Type[] { typeof(HEOPlane) });
            if (activeObj != null)
            {
                plane.transform.SetParent(activeObj.transform);
            }
            plane.GetComponent<HEOPlane>();
            Selection.activeGameObject = plane;
        }

        [LocalizedMenuItem("GameObject/", "HierarchyHEOTextPlaneTitle", "", false, 23)]
        public static void HEOTextPlaneCreate()
        {
            var activeObj = Selection.activeGameObject;
            var plane = new GameObject("VKC TextPlane", new System.Type[] { typeof(HEOTextPlane) });
            if (activeObj != null)
            {
                plane.transform.SetParent(activeObj.transform);
            }
            Selection.activeGameObject = plane;
        }

        [LocalizedMenuItem("GameObject/", "HierarchyHEOAudioPlayerTitle", "", false, 23)]
        public static void AudioPlayerCreate()
        {
            var activeObj = Selection.activeGameObject;
            var audioPlayer = new GameObject("VKC AudioPlayer", new System.Type[] { typeof(HEOAudio) });
            if (activeObj != null)
            {
                audioPlayer.transform.SetParent(activeObj.transform);
            }
            Selection.activeGameObject = audioPlayer;
        }

        [LocalizedMenuItem("GameObject/", "HierarchyHEOVideoPlayerTitle", "", false, 23)]
        public static void VideoPlayerCreate()
        {
            var activeObj = Selection.activeGameObject;
            var videoPlayer = new GameObject("VKC VideoPlayer", new System.Type[] { typeof(HEOVideoTrigger) });
            if (activeObj != null)
            {
                videoPlayer.transform.SetParent(activeObj.transform);
            }
            Selection.activeGameObject = videoPlayer;
        }

        [LocalizedMenuItem("GameObject/", "HierarchyHEOParticleTitle", "", false, 23)]
        public static void ParticleCreate()
        {
            var activeObj = Selection.activeGameObject;
            var particle = new GameObject("VKC Particle", new System.Type[] { typeof(HEOParticle) });
            if (activeObj != null)
            {
                particle.transform.SetParent(activeObj.transform);
            }
            Selection.activeGameObject = particle;
        }

        [LocalizedMenuItem("GameObject/", "HierarchySkyboxTitle", "", false, 23)]
        public static void SkyboxCreate()
        {
            var activeObj = Selection.activeGameObject;

            const string heoGameObjectName = "VKC Skybox";
            const string skyMesh = "Sky_Sphere.fbx";
            // Instantiate clones the mesh asset into the scene. The name is then overwritten,
            // which drops the "(Clone)" suffix.
            GameObject heoObject = Object.Instantiate(AssetDatabase.LoadAssetAtPath<GameObject>(Path.Combine(PathManager.GetToolsFolderPath, ITEM_FOLDER_NAME, skyMesh)));
            heoObject.name = heoGameObjectName;
            if (activeObj != null)
            {
                heoObject.transform.SetParent(activeObj.transform);
            }
            // Unlike the other commands, the position is reset in local space after parenting, so
            // the sky is centred on the parent, or on the world origin when there is none. It is
            // then scaled up uniformly by 256.
            heoObject.transform.localPosition = Vector3.zero;
            heoObject.transform.localScale = Vector3.one * 256f;

            Selection.activeGameObject = heoObject;
        }

        [LocalizedMenuItem("GameObject/", "HierarchyBackgroudTextureTitle", "", false, 23)]
        public static void BackgroundTextureCreate()
        {
            var activeObj = Selection.activeGameObject;
            var backgroundTexture = new GameObject("VKC Background Texture", new System.Type[] { typeof(HEOBackgroundTexture) });
            if (activeObj != null)
            {
                backgroundTexture.transform.SetParent(activeObj.transform);
            }
            Selection.activeGameObject = backgroundTexture;
        }

        [LocalizedMenuItem("GameObject/", "HierarchyCameraTitle", "", false, 23)]
        public static void CameraCreate()
        {
            var activeObj = Selection.activeGameObject;
            var camera = new GameObject("VKC Camera", new System.Type[] { typeof(HEOCamera) });
            if (activeObj != null)
            {
                camera.transform.SetParent(activeObj.transform);
            }
            Selection.activeGameObject = camera;
        }

        [LocalizedMenuItem("GameObject/", "HierarchyActionTriggerTitle", "", false, 23)]
        public static void ActionTriggerCreate()
        {
            var activeObj = Selection.activeGameObject;
            var actionTrigger = new GameObject("VKC Action Trigger", new System.Type[] { typeof(HEOActionTrigger) });
            if (activeObj != null)
            {
                actionTrigger.transform.SetParent(activeObj.transform);
            }
            Selection.activeGameObject = actionTrigger;
        }

        [LocalizedMenuItem("GameObject/", "HierarchyAreaColliderTitle", "", false, 23)]
        public static void AreaColliderCreate()
        {
            var activeObj = Selection.activeGameObject;
            var areaCollider = new GameObject("VKC Area Collider", new System.Type[] { typeof(HEOAreacollider) });
            if (activeObj != null)
            {
                areaCollider.transform.SetParent(activeObj.transform);
            }
            Selection.activeGameObject = areaCollider;
        }

        [LocalizedMenuItem("GameObject/", "HierarchySpotTitle", "", false, 23)]
        public static void SpotCreate()
        {
            var activeObj = Selection.activeGameObject;
            var spot = new GameObject("VKC Spot", new System.Type[] { typeof(HEOSpot) });
            if (activeObj != null)
            {
                spot.transform.SetParent(activeObj.transform);
            }
            Selection.activeGameObject = spot;
        }

        private static void CreateHEOObject(HEO3DItemType type)
        {
            var activeObj = Selection.activeGameObject;

            string heoGameObjectName = $"VKC {type}";
            string heoToolObjPath = $"{type}.heo";
            // Avatar takes the VRM asset; every other type loads "<type>.heo" from the helper
            // folder.
            TextAsset heoObj = type switch
            {
                HEO3DItemType.Avatar => GetDalnevikChan(),
                _ => GetHEOObject(heoToolObjPath)
            };

            GameObject heoObject = new GameObject(heoGameObjectName, new System.Type[] { typeof(HEOObject) });
            heoObject.name = heoGameObjectName;

            var heoRenderer = heoObject.GetComponent<HEOObject>();
            // Each case fills a different field and records the matching file mode as its integer
            // value.
            switch (type)
            {
                case HEO3DItemType.Avatar:
                    heoRenderer.vrm = heoObj;
                    heoRenderer.fileMode = (int)FileModeType.vrm;
                    break;
                default:
                    heoRenderer.heoOrVrm = heoObj;
                    heoRenderer.fileMode = (int)FileModeType.heo;
                    break;
            }

            heoRenderer.AutoShowHEO = true;
            if (activeObj != null)
            {
                heoObject.transform.SetParent(activeObj.transform);
            }
            Selection.activeGameObject = heoObject;
            // Platform gets a box collider 10 by 10 wide and 0.01 thick. Its centre at -0.005 puts
            // the top face at local y 0, flush with the object's origin.
            if (type == HEO3DItemType.Platform)
            {
                var boxCollider = heoObject.AddComponent<BoxCollider>();
                boxCollider.size = new Vector3(10f, 0.01f, 10f);
                boxCollider.center = new Vector3(0f, -0.005f, 0f);
            }
        }

        /// <summary>
        /// Loads the avatar VRM as a TextAsset from the folder PathManager reports; the result is
        /// null if the file is absent.
        /// </summary>
        private static TextAsset GetDalnevikChan()
        {
            return AssetDatabase.LoadAssetAtPath<TextAsset>(Path.Combine(PathManager.GetDalnevikChanVRMFolderPath, "Vketchan_MToon_blendshape.vrm"));
        }

        /// <summary>
        /// Loads a .heo file from the helper folder as a TextAsset; the result is null if the file
        /// is absent.
        /// </summary>
        private static TextAsset GetHEOObject(string objPath)
        {
            return AssetDatabase.LoadAssetAtPath<TextAsset>(Path.Combine(PathManager.GetToolsFolderPath, ITEM_FOLDER_NAME, objPath));
        }
    }
}
