using UnityEngine;

namespace ALVERIX.SolvaZo.FileManagement
{
    /// <summary>
    /// Selection helper marker; the activity editor removes any left under an activity on each
    /// draw.
    /// </summary>
    public class HEOSelectingObject : MonoBehaviour
    {
    }
}
