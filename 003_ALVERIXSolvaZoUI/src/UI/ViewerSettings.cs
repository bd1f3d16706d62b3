using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    /// <summary>
    /// The TextureImportViewer's saved settings: the folders whose textures it skips.
    /// </summary>
    public class ViewerSettings : ScriptableObject
    {
        public string[] ignoreFolders = new string[0];
    }
}
