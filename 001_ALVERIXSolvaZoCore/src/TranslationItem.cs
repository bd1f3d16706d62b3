/*
 * Serializable item and text pair; Delayed defers inspector updates of Text until editing ends.
 */
using UnityEditor;
using Newtonsoft.Json;
using Needle.Deeplink;

namespace ALVERIX.SolvaZo.Core
{
    [System.Serializable]
    public struct TranslationItem
    {
        public string Item;

        [UnityEngine.DelayedAttribute]
        public string Text;
    }

}
