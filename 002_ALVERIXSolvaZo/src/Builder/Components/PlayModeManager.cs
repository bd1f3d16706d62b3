/*
 * Sets up play mode. On Start it creates the runtime helper objects (container, input, despawn
 * plane, preview manager, physics) and loads the UI. It takes the culling and physics switches
 * from the scene's BaseSetting. A static Instance points to the active manager between Awake and
 * OnDestroy.
 */
using ALVERIX.SolvaZo.Components;

using UnityEditor;

using UnityEngine;
using UnityEngine.Scripting.APIUpdating;



namespace ALVERIX.SolvaZo.Builder.Components
{
    [MovedFrom(false, "ALVERIX.SolvaZo.PlayMode", "ALVERIX.SolvaZo.Common" )]
    public class PlayModeManager : MonoBehaviour
    {
        public static PlayModeManager Instance
        {
            get;
            private set;
        }


        public const string PLAY_MODE_DATA_PATH = "Assets/PlayModeData";

        public void Awake()
        {
            // Assigned in Awake so other components can reach it from their own Start.
            Instance = this;
        }
        
        public void Start()
        {
            CreateContainer();
        }

        /// <typeparam name="T"></typeparam>
        /// <param name="name"></param>
        /// <returns></returns>
        public static T LoadAssetAtData<T>(string name) where T : UnityEngine.Object
        {
            // Example: name "Stage" resolves to Assets/PlayModeData/Stage.asset; LoadAssetAtPath
            // returns null when no asset of type T is there.
            var path = PLAY_MODE_DATA_PATH + @"/" + name + ".asset";
            return AssetDatabase.LoadAssetAtPath<T>(path);
        }

        public void OnDestroy()
        {
            // Cleared so the static no longer points at a destroyed manager.
            Instance = null;
        }

        void CreateContainer()
        {
            BaseSetting baseSetting = FindObjectOfType<BaseSetting>();
            
            var container = new GameObject("PlayObjectContainer");
            container.AddComponent<PlayObjectContainer>();
            
            var inputManager = new GameObject("InputManager");
            inputManager.AddComponent<InputComponent>();
            
            var despawnPlane = new GameObject("DespawnPlane");
            despawnPlane.AddComponent<DespawnPlane>();
            
            var previewManager = new GameObject("PreviewObjectManager");
            previewManager.AddComponent<PreviewObjectManager>();
            
            // Culling is added only when a main camera exists; the physics object is created
            // either way.
            UnityEngine.Camera mainCamera = UnityEngine.Camera.main;
            if (mainCamera != null)
            {
                var runtimeOcclusionCulling = mainCamera.gameObject.AddComponent<PlayModeRuntingCulling>();
                runtimeOcclusionCulling.Enable = baseSetting.occlusionCulling;
            }
            
            var physicObject = new GameObject("Physic");
            var physicController = physicObject.AddComponent<PlayModePhysic>();
            physicController.Enable = baseSetting.physicEngine.use;
            
            PlayModeUIHelper.LoadUI();

        }
    }
}
