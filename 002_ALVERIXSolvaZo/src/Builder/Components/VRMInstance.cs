/*
 * Builds and tracks a display copy of the assigned model file. ReloadData tears down any earlier
 * copy through OnDestroy, resolves ModeFile to an editor asset path, reads it into a new root
 * object through HEOPreview, and, when an Animator is found, parses the model's JSON chunk to set
 * up an AnimatorInstance bound to this object's CharacterController. Start calls ReloadData, so
 * ModeFile must be assigned before Start runs. Each Update then copies this object's pose onto the
 * root.
 */
using ALVERIX.SolvaZo.FileManagement;

using Newtonsoft.Json;
using UnityEditorInternal;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    public class VRMInstance : MonoBehaviour
    {
        public UnityEngine.Object ModeFile;
        private HEOPreview      _preview;
        private GameObject      _parentObject;
        public GameObject       PreviewObject => _parentObject;

        public void Start()
        {
            ReloadData();
        }

        public void ReloadData()
        {
            OnDestroy();
            _preview = new HEOPreview();

            // The root has no parent, so it does not follow this transform by itself, and Update
            // has to copy the pose every frame.
            _parentObject = _preview.CreateParentObject(null, "Root", HideFlags.None);
            
            var path = UnityEditor.AssetDatabase.GetAssetPath(ModeFile);
            
            _preview.ReadHEOFile(_parentObject, path);
            
            _preview.AllowUpdateWhenOffScreen();
            var anim = _parentObject.GetComponentInChildren<Animator>();
            if (anim != null)
            {
                var parser = _preview.VRMCore;
                var chunk = parser.GetJSONChunk();
                // The JSON chunk text is deserialized into VRMChunk so AnimatorInstance can build
                // its clips from it.
                var vrmChunk = JsonConvert.DeserializeObject<VRMChunk>(chunk.JSONText);

                var animatorInstance = anim.gameObject.AddComponent<AnimatorInstance>();
                // GetComponent returns null when this object has no CharacterController.
                animatorInstance.Controller = GetComponent<CharacterController>();

                animatorInstance.InitAllClip(vrmChunk);
                // Sets the animator layer at index 1 to full weight.
                anim.SetLayerWeight(1, 1);
            }
        }
        public void Update()
        {
            //apply
            if (!_parentObject) return;
            _parentObject.transform.SetPositionAndRotation(transform.position, transform.rotation);
        }
        


        private void DestroyObject()
        {
            if (_parentObject != null)
            {
                UnityEngine.Object.Destroy(_parentObject);
            }
        }

        /// <summary>
        /// Does nothing while no preview exists; otherwise it destroys the root object and disposes
        /// the preview, which also lets ReloadData call it before rebuilding.
        /// </summary>
        public void OnDestroy()
        {
            if (_preview != null)
            {
                DestroyObject();
                _preview.Dispose();
            }
        }
    }
}
