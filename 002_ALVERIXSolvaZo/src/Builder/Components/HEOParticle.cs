/*
 * Attaches particle item data to a GameObject and fills it before output. SetFilePath stores a
 * path generated from the hep asset. SetLatestInfo copies the object's name, world position, Euler
 * rotation and any HEOProperty key/value pairs into the Particle object. Reset keeps the component
 * only while a login is active, and then starts it with an empty Particle. GetComponentsInModel
 * hands out the particle's own components list, so callers that add to it change the Particle
 * itself, and the Scene view icon is drawn with the clamped Priority.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Scripting.APIUpdating;

namespace ALVERIX.SolvaZo.Builder.Components
{
    // VKC Item
    [AddComponentMenu("VKC Item/VKC Item Particle")]
    [MovedFrom(false, "ALVERIX.SolvaZo.Builder.Components", "ALVERIX.SolvaZo.Builder.Components", null)]
    public class HEOParticle : MonoBehaviour, IExportable, IItem
    {

        [HideInInspector]
        [SerializeField]
        private Particle _particle;

        [SerializeField]
        [JsonableProperty]
        public Particle particle
        {
            get => _particle;
            set
            {
                _particle = value;
            }
        }
        
        [HideInInspector]
        [SerializeField]
        [JsonIgnore]
        [ExportableField]
        public TextAsset hep;
        
        [HideInInspector]
        [SerializeField]
        private int _Priority = 0;
        public int Priority {
            get => _Priority;
            set {
                // Negative values clamp to zero, so setting -3 stores 0 while 5 stays 5.
                _Priority = value < 0 ? 0 : value;
            }
        }
        [HideInInspector]
        [SerializeField]
        private bool _isAdvancedFoldout;
        [HideInInspector]
        public bool isAdvancedFoldout
        {
            get => _isAdvancedFoldout;
            set { _isAdvancedFoldout = value; }
        }

        /* Build */
        void Reset()
        {
            // Unity calls Reset when the component is added or reset in the Inspector; without a
            // login the component removes itself at once.
            var isLogin = ALVERIX.SolvaZo.Core.LoginManager.getLogin();
            if (!isLogin)
            {
                DestroyImmediate(this);
            }
            else
            {
                particle = new Particle();
            }
        }
        public void SetFilePath(bool isUpload)
        {
            // Throws a NullReferenceException if the scene holds no DalnevikCloudSetting.
            DalnevikCloudSetting vkcSetting = FindObjectOfType<DalnevikCloudSetting>();
            // With isDirWorldName set, the scene's worldname is passed to GeneratePath as well as
            // the asset.
            if (vkcSetting.isDirWorldName)
            {
                particle.filename = ALVERIX.SolvaZo.Core.PathManager.GeneratePath(hep, vkcSetting.worldname);
            }
            else
            {
                particle.filename = ALVERIX.SolvaZo.Core.PathManager.GeneratePath(hep);
            }

            if (string.IsNullOrEmpty(particle.filename))
            {
                throw new System.Exception("Null Object Exception");
            }
        }
        public void SetLatestInfo(bool isUpload)
        {
            particle.name = gameObject.name;
            particle.pos[0] = transform.position.x;
            particle.pos[1] = transform.position.y;
            particle.pos[2] = transform.position.z;
            particle.rotate[0] = transform.eulerAngles.x;
            particle.rotate[1] = transform.eulerAngles.y;
            particle.rotate[2] = transform.eulerAngles.z;

            HEOProperty heoProperty;
            // --- 属性データ --- //
            if (gameObject.TryGetComponent<HEOProperty>(out heoProperty))
            {
                // The list is cleared only when an HEOProperty exists; without one, earlier
                // properties stay. Each pair becomes its own one-entry dictionary, so two
                // properties with the same Key both survive.
                particle.properties.Clear();
                foreach (var property in heoProperty.properties)
                {
                    particle.properties.Add(new Dictionary<string, string> { { property.Key, property.Value } });
                }
            }
        }
        public List<string> GetComponentsInModel()
        {
            return _particle.components;
        }

        // ============================ GUI部分 ============================
        public void OnDrawGizmos()
        {
            GizmosHelper.DrawGizmosIcon(this, Priority);
        }
    }

}
