/*
 * Binds HEOSelectingObject to an inspector that keeps the base Editor's default drawing.
 */
using ALVERIX.SolvaZo.FileManagement;
using UnityEditor;

namespace ALVERIX.SolvaZo.UI
{
    [CustomEditor(typeof(HEOSelectingObject))]
    public class HEOSelectingObjectEditor : UnityEditor.Editor
    {
    }
}
