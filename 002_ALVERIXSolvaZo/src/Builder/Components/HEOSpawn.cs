/*
 * Keeps spawn data in step with the GameObject's transform. Because of ExecuteInEditMode, Update
 * copies world position and Euler rotation into spawn on every editor update as well as in play
 * mode, and SetLatestInfo does the same copy on demand. DisallowMultipleComponent allows one spawn
 * per object. Reset keeps the component only while logged in, and then starts from a new Spawn.
 */
using UnityEngine;
using UnityEngine.Scripting.APIUpdating;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [DisallowMultipleComponent]
    [AddComponentMenu("VKC Setting/VKC Setting Spawn")]
    [ExecuteInEditMode]
    [MovedFrom(false, "ALVERIX.SolvaZo.Builder.Components", "ALVERIX.SolvaZo.Builder.Components", null)]
    public class HEOSpawn : MonoBehaviour, ISpawn
    {
        [HideInInspector]
        [SerializeField]
        private Spawn _spawn = new Spawn();

        [JsonableProperty]
        public Spawn spawn
        {
            get => _spawn;
            set
            {
                _spawn = value;
            }
        }

        void Update()
        {
            spawn.pos[0] = transform.position.x;
            spawn.pos[1] = transform.position.y;
            spawn.pos[2] = transform.position.z;
            // eulerAngles values fall in the range 0 to 360, so a rotation of -90 degrees is
            // stored as 270.
            spawn.rotate[0] = transform.eulerAngles.x;
            spawn.rotate[1] = transform.eulerAngles.y;
            spawn.rotate[2] = transform.eulerAngles.z;
        }
        public void SetLatestInfo()
        {
            spawn.pos[0] = transform.position.x;
            spawn.pos[1] = transform.position.y;
            spawn.pos[2] = transform.position.z;
            spawn.rotate[0] = transform.eulerAngles.x;
            spawn.rotate[1] = transform.eulerAngles.y;
            spawn.rotate[2] = transform.eulerAngles.z;
        }
        void Reset()
        {
            var isLogin = ALVERIX.SolvaZo.Core.LoginManager.getLogin();
            if (!isLogin)
            {
                DestroyImmediate(this);
            }
            else
            {
                spawn = new Spawn();
            }
        }
    }
}
