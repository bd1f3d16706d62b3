using UnityEngine;

namespace ALVERIX.SolvaZo.FileManagement
{
    /// <summary>
    /// Stands in the scene for another object (RedireObject): when this one is moved, rotated or
    /// scaled in its inspector, the other is aligned to it through its ITransformAdjust.
    /// </summary>
    public class HEORedire : MonoBehaviour
    {
        public GameObject RedireObject;
    }
}
