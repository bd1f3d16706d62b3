using ALVERIX.SolvaZo.Builder.Components;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder
{
    /// <summary>
    /// Holds the world's own avatar ("my avatar") settings: its motions, emotions and objects.
    /// </summary>
    [AddComponentMenu("")]
    [DisallowMultipleComponent]
    public class MyAvatarsSetting : MonoBehaviour
    {
        [HideInInspector] [SerializeField] private MyAvatar _myavatar = new MyAvatar();

        public MyAvatar myavatar
        {
            get => _myavatar;
            set => _myavatar = value;
        }
    }
}
