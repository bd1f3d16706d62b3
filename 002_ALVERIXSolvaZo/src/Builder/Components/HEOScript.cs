/*
 * Ties script component names to an item on the same GameObject. SetFilePath appends the chosen
 * names to the list returned by the item's GetComponentsInModel. Reset seeds the choice from the
 * first script listed in the scene's BaseSetting.
 */
using System.Collections.Generic;
using System.IO;
using UnityEditor;
using UnityEngine;
using UnityEngine.Scripting.APIUpdating;

namespace ALVERIX.SolvaZo.Builder.Components {
    /// <summary>
    /// A chosen component name together with the index of its selection.
    /// </summary>
    [System.Serializable]
    public class HsComponentData {
        public string componentName;
        public int selectedIndex;
        public HsComponentData(string name, int index) {
            componentName = name;
            selectedIndex = index;
        }
    }

    [AddComponentMenu("VKC Attribute/VKC Attribute Script")]
    [MovedFrom(false, "ALVERIX.SolvaZo.Builder.Components", "ALVERIX.SolvaZo.Builder.Components", null)]
    public class HEOScript : MonoBehaviour {
        [HideInInspector] public int selectedIndex;
        [HideInInspector] public string ScriptName;
        [HideInInspector] [SerializeField] public List<int> selectedIndexes = new List<int>() { 0 };
        [HideInInspector] [ExportableField] public TextAsset _heliScript;
        [HideInInspector] [SerializeField] public string hsComponent;
        
        [HideInInspector] [SerializeField] public List<HsComponentData> hsComponents = new List<HsComponentData>();
        [HideInInspector] [SerializeField]
        public TextAsset heliScript {
            get => _heliScript;
            set {
                _heliScript = value;
            } 
        }
        
        public void SetFilePath()
        {
            // Returns early when the object has no IItem or its list is null; otherwise the list
            // is the item's own, so additions land in its model. For example, the list [A] with
            // hsComponents A, B and an empty name becomes [A, B].
            List<string> components = GetComponent<IItem>()?.GetComponentsInModel();
            if (components == null) return;

            if (hsComponents != null)
            {
                foreach (HsComponentData componentData in hsComponents) 
                {
                    if (!components.Contains(componentData.componentName) && !string.IsNullOrEmpty(componentData.componentName))
                    {
                        components.Add(componentData.componentName);
                    }
                }
            }
            else
            {
                // The single hsComponent string is used only when hsComponents is null; an empty
                // hsComponents list adds nothing.
                if (!components.Contains(hsComponent) && !string.IsNullOrEmpty(hsComponent)) 
                {
                    components.Add(hsComponent);
                }
            }
            
            
        }

        void Reset() {
            var isLogin = ALVERIX.SolvaZo.Core.LoginManager.getLogin();
            if (!isLogin)
            {
                DestroyImmediate(this);
            }

            BaseSetting bs = FindObjectOfType<BaseSetting>();
            if (bs != null && bs.heoScripts.Count > 0) 
            {
                // Only the first entry is used, stripped of its extension and paired with index 0;
                // without a BaseSetting, or with an empty list, hsComponents stays as it was.
                string name = Path.GetFileNameWithoutExtension(bs.heoScripts[0].name);
                hsComponents = new List<HsComponentData> { new HsComponentData(name, 0) };
            }
        }
    }
}
