/*
 * Holds a list of nameplate entries and prepares image nameplates before export:
 * SetLatestJsonableValue sends isUpload true to UploadExport and false to BuildExport, and each of
 * those calls its matching preparation method on NameplateImage entries only. Reset removes the
 * component when no login exists.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEditor;
using UnityEngine.Scripting.APIUpdating;
using ALVERIX.SolvaZo.Core;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [Serializable]

    [DisallowMultipleComponent]
    [MovedFrom(false, "ALVERIX.SolvaZo.Builder.Components", "ALVERIX.SolvaZo.Builder.Components", null)]
    [AddComponentMenu("VKC Setting/VKC Setting Nameplate")]
    public class HEONameplate : MonoBehaviour, IJsonable
    {
        /// <summary>
        /// SerializeReference lets one list keep entries of different INameplate implementations.
        /// </summary>
        [HideInInspector][SerializeReference]
        private List<INameplate> _nameplate;

        [JsonableProperty]
        public List<INameplate> nameplate
        {
            get => _nameplate;
            set => _nameplate = value;
        }

        private HEONameplate()
        {
            // The list starts empty rather than null.
            nameplate = new List<INameplate>();
        }

        public void SetLatestJsonableValue(bool isUpload)
        {
            if(isUpload) UploadExport();
            else BuildExport();
        }
        
        public void BuildExport()
        {
            foreach (INameplate nameplateItem in nameplate)
            {
                // Entries of other INameplate types get no preparation and are left unchanged.
                if (nameplateItem is NameplateImage)
                {
                    (nameplateItem as NameplateImage).SetDataBeforeBuild();
                }
            }
        }
        
        public void UploadExport()
        {
            foreach (INameplate nameplateItem in nameplate)
            {
                if (nameplateItem is NameplateImage)
                {
                    (nameplateItem as NameplateImage).SetDataBeforeUpload();
                }
            }
        }


        void Reset()
        {
            if (LoginManager.getLogin() == false)
            {
                DestroyImmediate(this);
            }
        }
    }
}
