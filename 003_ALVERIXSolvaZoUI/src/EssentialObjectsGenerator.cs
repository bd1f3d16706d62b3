/*
 * Adds the set of objects a scene needs in one menu command: a root settings object with its child
 * settings objects, plus a separate World object at the scene root. Most children are made by
 * CreateAddEssentialSceneObject, which hides them in the hierarchy unless told not to. The basic,
 * player and despawn-height settings stay visible. Once every child exists, Reset is called on the
 * root component, each created object is registered with Undo, and the validation method enables
 * its menu entry only while logged in.
 */
using ALVERIX.SolvaZo.Builder;
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    public class EssentialObjectsGenerator
    {
        [LocalizedMenuItem("GameObject/", "AddEssentialScene_Title", "", false, 20)]
        public static void Execution()
        {
            var gameObject = new GameObject("DalnevikCloudSettings");
            var component = gameObject.AddComponent<DalnevikCloudSetting>();
            // Passing false keeps this child visible in the hierarchy.
            GameObject baseSetting = CreateAddEssentialSceneObject<BaseSetting>("BasicSettings", gameObject, false);

            GameObject world = new GameObject("World");
            world.AddComponent<HEOField>();

            GameObject pSetting = new GameObject("PlayerSettings");
            pSetting.AddComponent<PlayerSetting>();
            pSetting.transform.SetParent(gameObject.transform);

            GameObject dhSetting = new GameObject("DespawnHeightSettings");
            dhSetting.AddComponent<DespawnHeightSetting>();
            dhSetting.transform.SetParent(gameObject.transform);

            // A new root sits at the world origin, so setting this world position puts the despawn
            // settings object at height -10.
            var pos = dhSetting.transform.position;
            pos.y = -10;
            dhSetting.transform.position = pos;
            GameObject rendering = CreateAddEssentialSceneObject<RenderingSetting>("RenderingSettings", gameObject);
            GameObject camera = CreateAddEssentialSceneObject<WorldCameraSetting>("CameraSettings", gameObject);
            GameObject avatar = CreateAddEssentialSceneObject<AvatarSetting>("AvatarSettings", gameObject);
            GameObject myAvatar = CreateAddEssentialSceneObject<MyAvatarsSetting>("MyAvatarsSettings", gameObject);
            GameObject scriptManager = CreateAddEssentialSceneObject<ScriptManager>("DalnevikCloudScriptSettings", gameObject);
            // Called only after every child has been created and parented under the root.
            component.Reset();
            // Registering all ten objects lets Undo remove them, including the hidden children.
            Undo.RegisterCreatedObjectUndo(gameObject, "Create New GameObject");
            Undo.RegisterCreatedObjectUndo(world, "Create New GameObject");
            Undo.RegisterCreatedObjectUndo(pSetting, "Create New GameObject");
            Undo.RegisterCreatedObjectUndo(dhSetting, "Create New GameObject");
            Undo.RegisterCreatedObjectUndo(baseSetting, "Create New GameObject");
            Undo.RegisterCreatedObjectUndo(myAvatar, "Create New GameObject");
            Undo.RegisterCreatedObjectUndo(camera, "Create New GameObject");
            Undo.RegisterCreatedObjectUndo(avatar, "Create New GameObject");
            Undo.RegisterCreatedObjectUndo(rendering, "Create New GameObject");
            Undo.RegisterCreatedObjectUndo(scriptManager, "Create New GameObject");
        }

        /// <summary>
        /// The component is added when the object is constructed. With the default hide=true the
        /// object gets HideInHierarchy, so it stays in the scene but is not listed in the
        /// hierarchy.
        /// </summary>
        private static GameObject CreateAddEssentialSceneObject<T>(string name, GameObject parent, bool hide = true)
            where T : Component
        {
            GameObject gameObject = new GameObject(name, new System.Type[] { typeof(T) });
            gameObject.transform.SetParent(parent.transform);
            gameObject.hideFlags = hide ? HideFlags.HideInHierarchy : HideFlags.None;
            return gameObject;
        }
        [MenuItem("GameObject/Add essential objects for DalnevikCloud", true)]
        private static bool ValidateMenu()
        {
            if (!LoginManager.getLogin())
                return false;

            return true;
        }
    }
}
