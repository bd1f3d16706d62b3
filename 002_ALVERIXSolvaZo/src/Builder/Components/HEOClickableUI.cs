/*
 * Clickable UI component, one per object, that requires a HEOAreacollider and turns its settings
 * into ClickableItem data. SetClickableUI copies the BoxCollider centre and size and the object
 * name, then rebuilds ClickImages from the frame list or from the single image.
 * OnBuildingHidePreviewObject and OnBuildShowPreviewObject form a pair around a build. The first
 * destroys the preview object and records it, and the second shows the preview again through the
 * component's editor.
 */
using System.Collections.Generic;
using System.Reflection;
using ALVERIX.SolvaZo.Core;
using Newtonsoft.Json;
using UnityEditor;
using UnityEngine;
using UnityEngine.Scripting.APIUpdating;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [MovedFromAttribute(false, "ALVERIX.SolvaZo.Builder.Components", "ALVERIX.SolvaZo.Builder.Components")]
    [DisallowMultipleComponent]
    [AddComponentMenu("VKC Attribute/VKC Attribute Clickable UI")]
    [RequireComponent(typeof(HEOAreacollider))]
    public class HEOClickableUI : MonoBehaviour, IPreview
    {
        [HideInInspector, SerializeField]
        private ClickableItem clickableItems;

        public ClickableItem ClickableItems
        {
            get => clickableItems;
            set => clickableItems = value;
        }

        [HideInInspector, SerializeField]
        private bool enable = true;
        public bool Enable
        {
            get => enable;
            set => enable = value;
        }

        [ExportableField, HideInInspector, SerializeField]
        private List<AnimatedImage> textures = new List<AnimatedImage>();
        [HideInInspector, SerializeField]
        private AnimatedImage singleTexture;

        public List<AnimatedImage> Textures
        {
            get => textures;
            set => textures = value;
        }

        public AnimatedImage SingleTexture
        {
            get => singleTexture;
            set => singleTexture = value;
        }

        void Reset()
        {
            //コンポーネントがついた瞬間にログインしてなかったら除去 
            if (!LoginManager.getLogin())
            {
                DestroyImmediate(this);
            }
            // Loads guideframe.png from the image folder. The same AnimatedImage instance becomes
            // the single image and the first list entry, so edits through one show in the other.
            Texture2D tempTexture = AssetDatabase.LoadAssetAtPath<Texture2D>(PathManager.GetImageFolderPath + "guideframe.png");
            singleTexture = new AnimatedImage(tempTexture);
            textures.Add(singleTexture);
        }

        public void SetFilePath(bool isUpload)
        {

        }

        public void SetClickableUI()
        {
            // Both the center and size assignments depend on the TryGetComponent check.
            if (TryGetComponent<BoxCollider>(out BoxCollider coll))
            {
                clickableItems.Collider.Center = new float[] { coll.center.x, coll.center.y, coll.center.z };
                clickableItems.Collider.Size = new float[] { coll.size.x, coll.size.y, coll.size.z };
            }
            clickableItems.Name = gameObject.name;
            // Cleared on every call so that repeated calls do not pile up images.
            clickableItems.ClickImages.Clear();

            // With Animation set, each list entry becomes one ClickImage in list order; otherwise
            // only singleTexture is exported.
            if (clickableItems.Animation)
            {
                foreach (var item in textures)
                {
                    var pos = item.pos;
                    var rot = item.rotate;
                    var posArr = new float[] { pos.x, pos.y, pos.z };
                    var rotArr = new float[] { rot.x, rot.y, rot.z };
                    var sclArr = new float[] { item.scale.x, item.scale.y, item.scale.z };
                    // Each image id is the texture name, "_" and the asset's GUID; a texture named
                    // frame gives "frame_" followed by its GUID.
                    clickableItems.ClickImages.Add(new ClickImage(item.texture.name + "_" + AssetDatabase.AssetPathToGUID(AssetDatabase.GetAssetPath(item.texture)), posArr, rotArr, sclArr));
                }
            }
            else
            {
                var pos = singleTexture.pos;
                var rot = singleTexture.rotate;
                var posArr = new float[] { pos.x, pos.y, pos.z };
                var rotArr = new float[] { rot.x, rot.y, rot.z };
                var sclArr = new float[] { singleTexture.scale.x, singleTexture.scale.y, singleTexture.scale.z };
                clickableItems.ClickImages.Add(new ClickImage(singleTexture.texture.name + "_" + AssetDatabase.AssetPathToGUID(AssetDatabase.GetAssetPath(singleTexture.texture)), posArr, rotArr, sclArr));
            }
        }

        #region JsonIgnore
        [JsonIgnore, SerializeField]
        private bool ScenePreview;
        [JsonIgnore, HideInInspector]
        private bool Reshow = false;
        [JsonIgnore, SerializeField]
        private GameObject PreviewRoot;
        /// <summary>
        /// The preview object is removed before building, and Reshow records that it existed.
        /// </summary>
        public void OnBuildingHidePreviewObject()
        {
            if (PreviewRoot != null)
            {
                DestroyImmediate(PreviewRoot);
                Reshow = true;
            }
        }
        public void OnBuildShowPreviewObject()
        {
            // Runs only when the hide step removed a preview. It looks up the public instance
            // method ForceShowPreview on the editor created for this component and calls it with
            // no arguments.
            if (Reshow)
            {
                Reshow = false;
                var editor = UnityEditor.Editor.CreateEditor(this);
                var type = editor.GetType();
                var method = type.GetMethod("ForceShowPreview", BindingFlags.Instance | BindingFlags.Public);
                method.Invoke(editor, null);
            }
        }
        #endregion
    }
}
