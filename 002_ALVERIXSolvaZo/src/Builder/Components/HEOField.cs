/*
 * Describes a field (world) item for export: a serializable Field object on this component is
 * refreshed from the GameObject and its children before it is written out as JSON. SetFilePath
 * sets the field's file path and gathers video overrides from child HEOVideoTrigger components.
 * CollectClickables turns child IClickable components into clickable nodes, merging an action
 * trigger and a video trigger that share a GameObject name into one node, and CollectShowFlags
 * gathers child show flags. SetLatestInfo refreshes the name, script paths, properties and
 * clickable UI. The components list is shared state: SetLatestInfo keeps only its "LoadManager"
 * entries, while OnBuildProcessInit empties it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;
using UnityEngine.Scripting.APIUpdating;
using ALVERIX.SolvaZo.Core;

namespace ALVERIX.SolvaZo.Builder.Components
{
    /// <summary>
    /// フィールド設定読み取りのためのクラス
    /// </summary>
    [DisallowMultipleComponent]
    [MovedFrom(false, "ALVERIX.SolvaZo.Builder.Components", "ALVERIX.SolvaZo.Builder.Components", null)]
    [AddComponentMenu("VKC Item/VKC Item Field")]
    public class HEOField : MonoBehaviour, IItem, IHavingClickable, IHavingShowFlag, IExportable, IBuildProcessInitHandler
    {
        [HideInInspector][SerializeField] private bool _isAdvancedFoldout;

        /// <summary>
        /// Field initializers run before this body, so _field already holds a new Field when its
        /// name and default file path are set here.
        /// </summary>
        public HEOField()
        {
            _field.name = "World";
            _field.filename = "Field/World/World.heo";
        }

        /// <summary>
        /// Unity calls Reset when the component is added or reset in the editor. Without a login
        /// the component removes itself and the return skips the rest; otherwise field gets a fresh
        /// Field, so the name and path set in the constructor are not kept on this path.
        /// </summary>
        void Reset()
        {
            if (LoginManager.getLogin() == false)
            {
                DestroyImmediate(this);
                return;
            }

            field = new Field();
        }


        /// <summary>
        /// The getter and setter go straight to the serialized _field, so the exported value is
        /// whatever the collect and refresh methods last wrote there.
        /// </summary>
        [JsonableProperty]
        public Field field
        {
            get => _field;
            set => _field = value;
        }

        [HideInInspector] [SerializeField] public List<TextAsset> _heliodorScripts = new List<TextAsset>();

        public List<TextAsset> heliodorScripts
        {
            get => _heliodorScripts;
            set => _heliodorScripts = value;
        }


        [HideInInspector] [SerializeField] private Field _field = new Field();

        [HideInInspector]
        public bool isAdvancedFoldout
        {
            get => _isAdvancedFoldout;
            set => _isAdvancedFoldout = value;
        }

        public void SetFilePath(bool isUpload)
        {
            // The scene setting decides the layout: with isDirWorldName set, the world name is
            // passed so the generated path is separated by world; otherwise only this GameObject's
            // name is used.
            DalnevikCloudSetting setting = FindObjectOfType<DalnevikCloudSetting>();
            // Assumes a DalnevikCloudSetting exists in the scene; with none, setting is null and this
            // line throws.
            if(setting.isDirWorldName) field.filename = PathManager.GeneratePathForNotYetHEOed(name, setting.worldname);
            else field.filename = PathManager.GeneratePathForNotYetHEOed(name);
            //動画の情報をいれる
            HEOVideoTrigger[] videoTriggers = GetComponentsInChildren<HEOVideoTrigger>();
            // Cleared before the loop, so calling SetFilePath again rebuilds the overrides instead
            // of appending duplicates.
            field.overrides.Clear();

            for (int i = 0; i < videoTriggers.Length; i++)
            {
                // Every override of a trigger is tagged with that trigger's GameObject name and
                // sets its own path for the same upload mode before being copied into the field.
                for (int j = 0; j < videoTriggers[i].videoTrigger.overrides.Count; j++)
                {
                    VideoOverrides videoOverrides = videoTriggers[i].videoTrigger.overrides[j];
                    videoOverrides.nodename = videoTriggers[i].name;
                    videoOverrides.SetFilePath(isUpload);
                }

                // The trigger's list is added after its entries are updated, so field.overrides
                // ends up with all triggers' entries in child order.
                field.overrides.AddRange(videoTriggers[i].videoTrigger.overrides);
            }
        }

        /// <summary>
        /// Returns the Field's own components list rather than a copy, so additions made by a
        /// caller appear in the export.
        /// </summary>
        public List<string> GetComponentsInModel()
        {
            return _field.components;
        }

        #region Jsonable

        [HideInInspector] [SerializeField] public List<HEOAreacollider> LoadCollider = new List<HEOAreacollider>();
        [HideInInspector] [SerializeField] public List<HEOAreacollider> UnLoadCollider = new List<HEOAreacollider>();

        #region Nodes

        public void CollectClickables(bool isUpload)
        {
            // GetComponentsInChildren includes this GameObject itself; ToList gives a mutable list
            // so matched entries can be removed later.
            var clickables = GetComponentsInChildren<IClickable>().ToList();
            // A new list on each call, so nodes from an earlier collection never remain.
            field.clickablenodes = new ArrayList();

            foreach (IClickable clickable in clickables)
            {
                // Every clickable refreshes its data first, so the values copied into merged nodes
                // below are current.
                clickable.SetLatestInfo(isUpload);
            }

            #region Add Clickable Nodes

            //RemoveList クリッカブルに動画が適用されていない場合はアクションを追加
            List<IClickable> removeList = new List<IClickable>();

            // Pairs are found by GameObject name. Example: an action trigger and a video trigger
            // both on objects named "Door" become one VideoTriggerWithAction named "Door" holding
            // the action's actions and enable flag plus the video's autoplay, material, item name
            // and URL. When several video triggers share the name, only the first is merged; the
            // others stay in the list and are added later as ordinary nodes.
            foreach (var actionTrigger in clickables.OfType<HEOActionTrigger>())
            {
                //クリッカブルに動画を追加する
                var matchingVideoTriggers = clickables.OfType<HEOVideoTrigger>().Where(x => x.name == actionTrigger.name).Select(x => x);

                if (matchingVideoTriggers.Count() > 0 && actionTrigger.name == matchingVideoTriggers.ElementAt(0).name)
                {
                    field.clickablenodes.Add(new VideoTriggerWithAction()
                    {
                        name = actionTrigger.name, actions = actionTrigger.actionTrigger.actions,
                        enable = actionTrigger.actionTrigger.enable,
                        autoplay = matchingVideoTriggers.ElementAt(0).videoTrigger.autoplay,
                        videomaterial = matchingVideoTriggers.ElementAt(0).videoTrigger.videomaterial,
                        itemname = matchingVideoTriggers.ElementAt(0).videoTrigger.itemname,
                        videourl = matchingVideoTriggers.ElementAt(0).videoTrigger.videourl
                    });
                    //追加済みのものは消す
                    removeList.Add(actionTrigger);
                    removeList.Add(matchingVideoTriggers.ElementAt(0));
                }
            }

            // A video trigger matched by several action triggers of the same name appears more
            // than once in removeList; Distinct makes each entry leave clickables only once.
            IEnumerable<IClickable> removeListDistinct = removeList.Distinct();
            foreach (IClickable removeItem in removeListDistinct)
            {
                clickables.Remove(removeItem);
            }

            #endregion

            //動画とアクションを拾って適用したのでのこりのクリッカブルを追加
            foreach (IClickable node in clickables)
            {
                // Unmatched clickables add their own contents, so merged nodes come first in
                // clickablenodes and the rest follow in child order.
                field.clickablenodes.Add(node.GetContents());
            }
        }

        #endregion

        #region ShowFlags

        /// <summary>
        /// Replaces field.objects with the show flag of every HEOShowFlag on this object and its
        /// children, each refreshed before it is read.
        /// </summary>
        public void CollectShowFlags()
        {
            var flags = GetComponentsInChildren<HEOShowFlag>();
            field.objects = new ArrayList();

            foreach (var flag in flags)
            {
                flag.SetLatestInfo();
                field.objects.Add(flag.showFlag);
            }
        }

        #endregion

        /// <summary>
        /// this method will call automatically when exporting.
        /// Update jsonable field values before converts to json data.
        /// </summary>
        public void SetLatestInfo(bool isUpload)
        {
            // Example: components ["LoadManager", "A", "B"] becomes ["LoadManager"]; every other
            // name is dropped before the export is rebuilt.
            field.components.RemoveAll(component => component != "LoadManager");

            //配下のコンポネントをCollect
            foreach (var item in gameObject.GetComponents<HEOScript>())
            {
                // Only HEOScript components on this GameObject itself are visited, not children;
                // an entry that compares equal to null is skipped before SetFilePath is called.
                if (item == null)
                {
                    // Missing Script
                    continue;
                }

                item.SetFilePath();
            }

            //Fieldの名前を格納
            field.name = gameObject.name;

            //Property
            if (gameObject.TryGetComponent(out HEOProperty heoProperty))
            {
                // Properties are rebuilt only when an HEOProperty component is present; without
                // one, whatever field.properties already held is kept. Each pair becomes its own
                // one-entry dictionary, so {a:1, b:2} turns into [{a:1}, {b:2}].
                field.properties.Clear();
                foreach (var property in heoProperty.properties)
                {
                    field.properties.Add(new Dictionary<string, string> {{property.Key, property.Value}});
                }
            }

            //UIの情報の集約
            field.clickableui = new ClickableUI();
            field.clickableui.ClickableItems.Clear();
            // Disabled HEOClickableUI components add nothing. An animated one adds one Image per
            // texture, a static one a single Image from SingleTexture; each Image is named from
            // the texture name, an underscore and the texture asset's GUID, and its path is
            // separated by world name when the scene setting asks for it.
            foreach (var heoClickableUI in gameObject.GetComponentsInChildren<HEOClickableUI>())
            {
                if (heoClickableUI.Enable)
                {
                    if (heoClickableUI.ClickableItems.Animation)
                    {
                        foreach (AnimatedImage tex in heoClickableUI.Textures)
                        {
                            // Both branches need a DalnevikCloudSetting in the scene; a null setting
                            // throws here.
                            DalnevikCloudSetting setting = FindObjectOfType<DalnevikCloudSetting>();
                            string path = setting.isDirWorldName
                                ? PathManager.GeneratePathWithGUID(tex.texture, setting.worldname)
                                : PathManager.GeneratePathWithGUID(tex.texture);
                            Image image = new Image($"{tex.texture.name + "_" + AssetDatabase.AssetPathToGUID(AssetDatabase.GetAssetPath(tex.texture))}", tex.texture, path, "", "");
                            field.clickableui.Images.Add(image);
                        }
                    }
                    else
                    {
                        DalnevikCloudSetting setting = FindObjectOfType<DalnevikCloudSetting>();
                        string path = setting.isDirWorldName
                            ? PathManager.GeneratePathWithGUID(heoClickableUI.SingleTexture.texture, setting.worldname)
                            : PathManager.GeneratePathWithGUID(heoClickableUI.SingleTexture.texture);
                        Image image = new Image($"{heoClickableUI.SingleTexture.texture.name + "_" + AssetDatabase.AssetPathToGUID(AssetDatabase.GetAssetPath(heoClickableUI.SingleTexture.texture))}", heoClickableUI.SingleTexture.texture, path, "", "");
                        field.clickableui.Images.Add(image);
                    }

                    // SetClickableUI runs before the ClickableItems values are copied, so the
                    // ClickableItem built next reads them after that call.
                    heoClickableUI.SetClickableUI();
                    ClickableItem clickableItem = new ClickableItem(
                        heoClickableUI.ClickableItems.Name,
                        heoClickableUI.ClickableItems.Collider,
                        heoClickableUI.ClickableItems.Alphablending,
                        heoClickableUI.ClickableItems.Billboard,
                        heoClickableUI.ClickableItems.Doubleside,
                        heoClickableUI.ClickableItems.Foregroundrendering,
                        heoClickableUI.ClickableItems.Move,
                        heoClickableUI.ClickableItems.Autohide,
                        heoClickableUI.ClickableItems.Hiddentime,
                        heoClickableUI.ClickableItems.Animation,
                        heoClickableUI.ClickableItems.Animatespeed,
                        heoClickableUI.ClickableItems.ClickImages);

                    field.clickableui.ClickableItems.Add(clickableItem);
                }
            }
        }

        #endregion
        public int Priority
        {
            get => _Priority;
            // Negative values are clamped: setting -3 stores 0, while 5 stays 5.
            set => _Priority = value < 0 ? 0 : value;
        }

        [HideInInspector]
        [SerializeField]
        private int _Priority = 0;

        /// <summary>
        /// Draco compression level chosen for this field's HEO, in the order the inspector's popup
        /// lists them.
        /// </summary>
        public enum DracoSettingType
        {
            Unspecified,
            Low,
            Default,
            High
        }

        public DracoSettingType dracoSettingType
        {
            get => _dracoSettingType;
            set => _dracoSettingType = value;
        }

        [HideInInspector]
        [SerializeField]
        private DracoSettingType _dracoSettingType = DracoSettingType.Unspecified;


        public void OnBuildProcessInit()
        {
            // Empties the whole components list, LoadManager entries included, unlike
            // SetLatestInfo which keeps those.
            field.components.Clear();
        }

        public void OnDrawGizmos()
        {
            GizmosHelper.DrawGizmosIcon(this, Priority);
        }
    }
}
