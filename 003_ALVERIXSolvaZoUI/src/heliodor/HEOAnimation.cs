using UnityEngine;

namespace heliodor
{
    /// <summary>
    /// Marks a node whose animation goes out with the HEO export; a selection holding it can be
    /// exported as an activity.
    /// </summary>
    [DisallowMultipleComponent]
    public class HEOAnimation : MonoBehaviour
    {
    }
}
