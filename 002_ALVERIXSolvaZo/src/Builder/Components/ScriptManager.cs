/*
 * A component holding a script text asset, a list of script strings and a spatium code. The
 * IJsonable properties expose the list and the code under JSON names, and their setters write
 * straight into the same public fields used in the inspector.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Scripting.APIUpdating;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [MovedFrom(false, "ALVERIX.SolvaZo.Builder.Components", "ALVERIX.SolvaZo.Builder.Components")]
    public class ScriptManager : MonoBehaviour, IJsonable
    {
        public TextAsset       HeliScript;
        public List<string>    Scripts = new List<string>();

        public string spatiumCode;
        [JsonableProperty("spatiumcode")]
        public string SpatiumCode { get => spatiumCode; set => spatiumCode = value; }
        
        /// <summary>
        /// Getter and setter share the Scripts list, so assigning through either name replaces the
        /// same list.
        /// </summary>
        [JsonableProperty]
        public List<string> scripts { get => Scripts; set => Scripts = value; }
        
        public void SetLatestJsonableValue(bool isUpload)
        {
            
        }
    }
}
