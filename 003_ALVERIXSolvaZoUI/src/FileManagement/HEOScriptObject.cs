using UnityEngine;

namespace ALVERIX.SolvaZo.FileManagement
{
    /// <summary>
    /// Holds a script's source text on a scene object; its inspector shows only the Text field.
    /// </summary>
    public class HEOScriptObject : MonoBehaviour
    {
        public string Text;
    }
}
