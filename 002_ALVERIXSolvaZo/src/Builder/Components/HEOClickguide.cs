/*
 * Obsolete click-guide marker holding a guide-frame object, an area-collider object and a flag.
 * Its only behaviour is Reset, which removes the component when no one is logged in.
 */
using System;
using ALVERIX.SolvaZo.Core;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Scripting.APIUpdating;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [MovedFrom(true, "ALVERIX.SolvaZo.Builder.Components", "ALVERIX.SolvaZo.Builder.Components")]
    [Obsolete("HEOClickguide is deprecated. Use HEOClickableUI instead.")]
    [AddComponentMenu("VKC Attribute/VKC Attribute Click Guide (Legacy)")]
    //コライダーコンポーネント持ちのオブジェクトにつけると表示枠と判定が出る
    public class HEOClickguide : MonoBehaviour
    {
        [HideInInspector, SerializeField]
        public GameObject Guideframe;
        [HideInInspector, SerializeField]
        public GameObject Areacollider;

        [HideInInspector, SerializeField]
        public bool IsClickGuid = false;


        void Reset()
        {
            //コンポーネントがついた瞬間にログインしてなかったら除去 
            if (!LoginManager.getLogin())
            {
                DestroyImmediate(this);
            }
        }
    }
}
