/*
 * Plain data holder for a scene's top-level fields, with settable properties and no logic. Its
 * Player type is the same one PlayerSetting fills from the editor.
 */
using System.Collections.Generic;

using ALVERIX.SolvaZo.Core;
using ALVERIX.SolvaZo.FileManagement;

using Newtonsoft.Json;

using UnityEditor;

using UnityEngine;

using Object = UnityEngine.Object;



namespace ALVERIX.SolvaZo.Builder.Components
{
    public class SceneFile
    {
        public int version { get; set; }
        public bool debugmode { get; set; }
        public bool vrmdrop { get; set; }
        public List<string> scripts { get; set; }
        public Rendering rendering { get; set; }
        public Player player { get; set; }
        public List<UnityEngine.Avatar> avatars { get; set; }
        public List<Spawn> spawns { get; set; }
        /// <summary>
        /// Untyped list, so its elements can be of any type.
        /// </summary>
        public System.Collections.ArrayList items { get; set; }
    }
}
