/*
 * Migrates old world setup objects in an open editor scene into the newer settings hierarchy. On
 * editor load it subscribes to login-status changes and scene opens, and each scene open, or each
 * login reported as logged in, runs the check. If the scene has no HEOWorldSetting, only a loose
 * HEOPlayer or HEODespawnHeight is swapped in place for a PlayerSetting or DespawnHeightSetting
 * copy. Otherwise it finds or builds the DalnevikCloudSettings hierarchy, copies the world
 * setting's values into it (some private members through reflection), destroys the old object with
 * undo and drops the login subscription.
 */
using HEOExporter;
using ALVERIX.SolvaZo.Core;
using ALVERIX.SolvaZo.Builder.Model;
using UnityEditor;
using UnityEditor.SceneManagement;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityScene = UnityEngine.SceneManagement.Scene;
using System;
using UnityEngine.Scripting.APIUpdating;
using System.Reflection;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [MovedFrom(false, "ALVERIX.SolvaZo.Builder", "ALVERIX.SolvaZo.Builder.Components")]
    public static class WorldSettingVersionHelper
    {
        /// <summary>
        /// Undo name passed to every RegisterCreatedObjectUndo call here, so the objects created in
        /// one migration appear under this single label in the editor's undo history.
        /// </summary>
        public const string CREATE_DALNEVIK_CLOUD_SETTING = "Create DalnevikCloudSetting";

        /// <summary>
        /// FindObjectOfType returns the first active loaded instance or null; a null result makes
        /// the login handler take the lighter in-place upgrade path instead of the full migration.
        /// </summary>
        [Obsolete]
        private static HEOWorldSetting GetWorldSetting()
        {
            return UnityEngine.Object.FindObjectOfType<HEOWorldSetting>();
        }

        /// <summary>
        /// Returns the root named DalnevikCloudSettings. Its children are built only when the root
        /// is missing or lacks a DalnevikCloudSetting; a root that already has the component is
        /// returned as is, with no check of its children.
        /// </summary>
        [Obsolete]
        private static GameObject GetOrCreateDalnevikCloudSetting()
        {
            var dalnevikCloudSetting = GameObject.Find("DalnevikCloudSettings");
            // Runs the build-out when the root is missing or lacks the component, so a bare object
            // named DalnevikCloudSettings is reused rather than duplicated.
            if (dalnevikCloudSetting == null || !dalnevikCloudSetting.GetComponent<DalnevikCloudSetting>())
            {
                if (dalnevikCloudSetting == null)
                {
                    // A missing root is created visible and without a parent, so it sits at the
                    // top level of the scene.
                    dalnevikCloudSetting = CreateAddEssentialSceneObject<DalnevikCloudSetting>("DalnevikCloudSettings", null, false);
                }
                else
                {
                    dalnevikCloudSetting.AddComponent<DalnevikCloudSetting>();
                }
                // Reuses any existing object named World; only a newly created World object is
                // registered for undo along with the created objects.
                var worldExisted = GameObject.Find("World") != null;
                var world = GetOrCreate<HEOField>("World");
                var realSetting = dalnevikCloudSetting.GetComponent<DalnevikCloudSetting>();
                // BasicSettings is created visible by passing false; the next four children take
                // the default hide argument and get HideInHierarchy.
                var baseSetting = CreateAddEssentialSceneObject<BaseSetting>("BasicSettings", dalnevikCloudSetting, false);
                var avatarsSetting = CreateAddEssentialSceneObject<MyAvatarsSetting>("MyAvatarsSettings", dalnevikCloudSetting);
                var cameraSetting = CreateAddEssentialSceneObject<WorldCameraSetting>("CameraSettings", dalnevikCloudSetting);
                var avatarSetting = CreateAddEssentialSceneObject<AvatarSetting>("AvatarSettings", dalnevikCloudSetting);
                var renderingSetting = CreateAddEssentialSceneObject<RenderingSetting>("RenderingSettings", dalnevikCloudSetting);
                var scriptManager = CreateAddEssentialSceneObject<ScriptManager>("DalnevikCloudScriptSettings", dalnevikCloudSetting);
                scriptManager.hideFlags = HideFlags.HideInHierarchy;
                // Each Override call reuses a direct child of that name or creates a visible one,
                // then moves values from an old component found in the scene into it and removes
                // the old component with undo.
                var heoPlayer = OverrideHEOPlayer(dalnevikCloudSetting);
                Undo.RegisterCreatedObjectUndo(heoPlayer, CREATE_DALNEVIK_CLOUD_SETTING);
                var heoDespawn = OverrideHEODespawnHeight(dalnevikCloudSetting);
                Undo.RegisterCreatedObjectUndo(heoDespawn, CREATE_DALNEVIK_CLOUD_SETTING);
                
                Undo.RegisterCreatedObjectUndo(dalnevikCloudSetting, CREATE_DALNEVIK_CLOUD_SETTING);
                if (!worldExisted) Undo.RegisterCreatedObjectUndo(world, CREATE_DALNEVIK_CLOUD_SETTING);

                Undo.RegisterCreatedObjectUndo(dalnevikCloudSetting, CREATE_DALNEVIK_CLOUD_SETTING);
                Undo.RegisterCreatedObjectUndo(baseSetting, CREATE_DALNEVIK_CLOUD_SETTING);
                Undo.RegisterCreatedObjectUndo(avatarsSetting, CREATE_DALNEVIK_CLOUD_SETTING);
                Undo.RegisterCreatedObjectUndo(cameraSetting, CREATE_DALNEVIK_CLOUD_SETTING);
                Undo.RegisterCreatedObjectUndo(avatarSetting, CREATE_DALNEVIK_CLOUD_SETTING);
                Undo.RegisterCreatedObjectUndo(renderingSetting, CREATE_DALNEVIK_CLOUD_SETTING);

                // Called only after every child object has been created and registered for undo.
                realSetting.Reset();
            }
            return dalnevikCloudSetting;
        }

        /// <summary>
        /// In-place upgrade used when no HEOWorldSetting exists: adds a DespawnHeightSetting to the
        /// same GameObject, copies the values, then destroys only the old component, with no undo
        /// entry. Each call handles just the single instance that FindObjectOfType returns.
        /// </summary>
        [Obsolete]
        private static void TryUpgradeHEODespawnHeight()
        {
            HEODespawnHeight heoObj = UnityEngine.Object.FindObjectOfType<HEODespawnHeight>();
            if (heoObj == null) return;
            DespawnHeightSetting despawnHeightSetting = heoObj.gameObject.AddComponent<DespawnHeightSetting>();
            despawnHeightSetting.CopyFromHEODespawnHeight(heoObj);
            UnityEngine.Object.DestroyImmediate(heoObj);
        }

        /// <summary>
        /// Transform.Find with a plain name searches only the direct children of setting, so a
        /// DespawnHeightSettings object elsewhere in the scene is not reused and a visible one is
        /// created here instead.
        /// </summary>
        [Obsolete]
        private static GameObject OverrideHEODespawnHeight(GameObject setting)
        {
            var despawnHeightSettings = setting.transform.Find("DespawnHeightSettings");
            if (despawnHeightSettings == null)
            {
                despawnHeightSettings =
                    CreateAddEssentialSceneObject<DespawnHeightSetting>("DespawnHeightSettings", setting, false).transform;
            }

            var heoObj = UnityEngine.Object.FindObjectOfType<HEODespawnHeight>();
            if (heoObj != null)
            {
                var despawnHeightSetting = despawnHeightSettings.GetComponent<DespawnHeightSetting>();
                despawnHeightSetting.CopyFromHEODespawnHeight(heoObj);

                // When the old component sits on its own GameObject that whole object is removed;
                // when it shares the settings object only the component is removed, so the new
                // DespawnHeightSetting survives.
                if (heoObj.gameObject != despawnHeightSetting.gameObject)
                {
                    Undo.DestroyObjectImmediate(heoObj.gameObject);
                }
                else
                {
                    Undo.DestroyObjectImmediate(heoObj);
                }
            }

            return despawnHeightSettings.gameObject;
        }

        /// <summary>
        /// Same in-place swap as TryUpgradeHEODespawnHeight, for HEOPlayer into PlayerSetting.
        /// </summary>
        [Obsolete]
        private static void TryUpgradeHEOPlayer()
        {
            HEOPlayer heoObj = UnityEngine.Object.FindObjectOfType<HEOPlayer>();
            if (heoObj == null) return;
            PlayerSetting playerSetting = heoObj.gameObject.AddComponent<PlayerSetting>();
            playerSetting.CopyFromHEOPlayer(heoObj);
            UnityEngine.Object.DestroyImmediate(heoObj);
        }

        /// <summary>
        /// Same lookup, copy and removal as OverrideHEODespawnHeight, for a PlayerSettings child,
        /// PlayerSetting and HEOPlayer.
        /// </summary>
        [Obsolete]
        private static GameObject OverrideHEOPlayer(GameObject setting)
        {
            var playerSettings = setting.transform.Find("PlayerSettings");
            if (playerSettings == null)
            {
                playerSettings = CreateAddEssentialSceneObject<PlayerSetting>("PlayerSettings", setting, false).transform;
            }

            var heoObj = UnityEngine.Object.FindObjectOfType<HEOPlayer>();
            if (heoObj != null)
            {
                var playerSetting = playerSettings.GetComponent<PlayerSetting>();
                playerSetting.CopyFromHEOPlayer(heoObj);

                if (heoObj.gameObject != playerSetting.gameObject)
                {
                    Undo.DestroyObjectImmediate(heoObj.gameObject);
                }
                else
                {
                    Undo.DestroyObjectImmediate(heoObj);
                }
            }
            
            return playerSettings.gameObject;
        }

        /// <summary>
        /// GameObject.Find matches only active objects by name anywhere in the loaded scenes; T is
        /// attached only to a newly created object, so an existing match is returned even if it has
        /// no T.
        /// </summary>
        private static GameObject GetOrCreate<T>(string name) where T : Component
        {
            var obj = GameObject.Find(name);
            if (obj == null)
            {
                obj = new GameObject(name, typeof(T));
            }

            return obj;
        }

        /// <summary>
        /// Always creates a new GameObject carrying T, even when one with the same name already
        /// exists; hide defaults to true, so callers pass false for objects that must stay visible
        /// in the Hierarchy.
        /// </summary>
        private static GameObject CreateAddEssentialSceneObject<T>(string name, GameObject parent, bool hide = true)
            where T : Component
        {
            var result = new GameObject(name, typeof(T));
            if (parent != null)
            {
                result.transform.SetParent(parent.transform);
            }

            result.hideFlags = hide ? HideFlags.HideInHierarchy : HideFlags.None;

            return result;
        }

        /// <summary>
        /// InitializeOnLoadMethod makes Unity run this when the editor loads and after each script
        /// recompile, so both handlers are attached without any explicit setup call.
        /// </summary>
        [Obsolete]
        [InitializeOnLoadMethod]
        public static void HEOWorldSettingVersionUpdate()
        {
            LoginManager.OnLoginStatusChanged += LoginManager_OnLoginStatusChanged;
            EditorSceneManager.sceneOpened += EditorSceneManager_sceneOpened;
        }

        [Obsolete]
        private static void EditorSceneManager_sceneOpened(UnityScene scene, OpenSceneMode mode)
        {
            // A scene open is handled exactly like a successful login, so the migration check runs
            // on every opened scene whatever the real login state is.
            LoginManager_OnLoginStatusChanged(true);
        }

        [Obsolete]
        private static void LoginManager_OnLoginStatusChanged(bool isLoggedIn)
        {
            // A logout (false) does nothing; the subscription stays in place for the next change.
            if (isLoggedIn)
            {
                HEOWorldSetting worldSetting = GetWorldSetting();
                // With no old world setting there is nothing to merge, so only the loose player
                // and despawn components are upgraded and the login subscription is kept.
                if (worldSetting == null)
                {
                    TryUpgradeHEOPlayer();
                    TryUpgradeHEODespawnHeight();
                    return;
                }

                var tmpObj = GetOrCreateDalnevikCloudSetting();
                var setting = tmpObj.GetComponent<DalnevikCloudSetting>();
                
                setting.version = worldSetting.version;
                setting.debugmode = worldSetting.debugmode;
                setting.useavatarclick = worldSetting.useavatarclick;
                setting.useavatarclick = worldSetting.useavatarclick;
                setting.vrmdrop = worldSetting.vrmdrop;
                setting.occlusionculling = worldSetting.occlusionculling;
                setting.isDirWorldName = worldSetting.isDirWorldName;
                setting.usegamepad = worldSetting.usegamepad;

                setting.physics.use = worldSetting.physics.use;
                setting.voiceAttenuation.use = worldSetting.voiceAttenuation.use;
                setting.voiceAttenuation.maxdistance = worldSetting.voiceAttenuation.maxdistance;
                setting.voiceAttenuation.mindistance = worldSetting.voiceAttenuation.mindistance;

                // _iconFieldPath is private on both types, so it is copied by name through
                // reflection; if either type lacks the field nothing is copied.
                PreviewFieldSet("_iconFieldPath", setting, worldSetting);
                setting.cameraSetting.smoothing = worldSetting.cameraSetting.smoothing;
                setting.cameraSetting.photoradius = worldSetting.cameraSetting.photoradius;
                setting.cameraSetting.tpsnearoffsety = worldSetting.cameraSetting.tpsnearoffsety;
                setting.cameraSetting.tpsfaroffsety = worldSetting.cameraSetting.tpsfaroffsety;
                setting.cameraSetting.DefaultCameraType = worldSetting.cameraSetting.DefaultCameraType;
                setting.cameraSetting.tpspitchmaxangle = worldSetting.cameraSetting.tpspitchmaxangle;
                setting.cameraSetting.tpsmaxdistance = worldSetting.cameraSetting.tpsmaxdistance;
                setting.raycastmaxdistance = worldSetting.raycastmaxdistance;
                // The rendering value is cloned and the two lists below are new List instances
                // holding the same elements, so the new setting does not share these containers
                // with the world setting that is destroyed afterwards.
                setting.rendering = worldSetting.rendering.Clone();
                setting.dummyavatars = new System.Collections.Generic.List<Model.DummyAvatar>(worldSetting.dummyavatars);
                setting.icoFilePath = worldSetting.icoFilePath;
                setting.avatars = new System.Collections.Generic.List<AvatarFile>(worldSetting.avatars);
                setting.worldname = worldSetting.worldname;
                setting.myavatar = worldSetting.myavatar;

                setting.pagetitle = worldSetting.pagetitle;
                setting.LightInEditor = worldSetting.LightInEditor;
                setting.lightcolorInEditor = worldSetting.lightcolorInEditor;
                setting.lightdirInEditor = worldSetting.lightdirInEditor;

                // _heliScript is read directly from worldSetting but written through a non-public
                // instance property of the setting by reflection.
                setting.GetType().GetProperty("_heliScript", BindingFlags.NonPublic | BindingFlags.Instance)
                    .SetValue(setting, worldSetting._heliScript);
                // The private _heoScripts field is read by reflection; the as-cast gives null if
                // the value is not a List<TextAsset>, and the list object is assigned as is, not
                // copied.
                var heoScripts = worldSetting.GetType().GetField("_heoScripts", BindingFlags.NonPublic | BindingFlags.Instance)
                    .GetValue(worldSetting) as System.Collections.Generic.List<TextAsset>;
                setting.BaseSetting.heoScripts = heoScripts;
                
                // Runs only after every value has been read from worldSetting; destroying its
                // whole GameObject through Undo lets the user restore it.
                Undo.DestroyObjectImmediate(worldSetting.gameObject);
                                                
                // Only the login handler is removed after a migration; the scene-open handler
                // stays attached, so opening another scene runs the check again.
                LoginManager.OnLoginStatusChanged -= LoginManager_OnLoginStatusChanged;
            }
        }

        /// <summary>
        /// Copies one private instance field, looked up by name, from the world setting to the new
        /// setting. A list value is rebuilt as a new instance of its own runtime type holding the
        /// same elements, so a List&lt;string&gt; of 3 paths becomes a separate List&lt;string&gt;
        /// with those same 3 strings; a non-list value is assigned directly.
        /// </summary>
        [Obsolete]
        private static void PreviewFieldSet(string fieldName, DalnevikCloudSetting setting, HEOWorldSetting world)
        {
            FieldInfo worldField = world.GetType().GetField(fieldName, BindingFlags.NonPublic | BindingFlags.Instance);
            FieldInfo settingField = setting.GetType().GetField(fieldName, BindingFlags.NonPublic | BindingFlags.Instance);

            if (worldField == null || settingField == null) return;

            object worldValue = worldField.GetValue(world);
            if (worldValue is Array)
            {
                worldValue = (worldValue as Array).Clone();
            }
            if (worldValue is System.Collections.IList)
            {
                System.Collections.IList worldList = worldValue as System.Collections.IList;
                System.Collections.IList newWorldList = (System.Collections.IList)Activator.CreateInstance(worldList.GetType());
                foreach (var temp in worldList)
                {
                    newWorldList.Add(temp);
                }
                worldValue = newWorldList;
            }

            settingField.SetValue(setting, worldValue);
        }
    }
}
