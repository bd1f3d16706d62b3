/*
 * Keeps user-edited key/value pairs for a GameObject and hands them to whichever item components
 * sit on the same object. The Inspector list properties is ignored by JSON. SetProperty rebuilds
 * propertiesDic, which is exposed to JSON under the name "properties", with one single-entry
 * dictionary per pair. It then assigns that list to the properties field of each item component it
 * finds.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;
using UnityEngine.Scripting.APIUpdating;

namespace ALVERIX.SolvaZo.Builder.Components
{
    /// <summary>
    /// One key/value pair as edited in the Inspector; the list holding these allows repeated keys.
    /// </summary>
    [System.Serializable]
    public class Property
    {
        public string Key;
        public string Value;
    }

    [AddComponentMenu("VKC Attribute/VKC Attribute Property")]
    [DisallowMultipleComponent]
    [MovedFrom(false, "ALVERIX.SolvaZo.Builder.Components", "ALVERIX.SolvaZo.Builder.Components", null)]
    public class HEOProperty : MonoBehaviour
    {
        [JsonIgnore] [HideInInspector] [SerializeField]
        public List<Property> properties = new List<Property>();

        [HideInInspector]
        [SerializeField]
        private List<Dictionary<string, string>> _propertiesDic = new List<Dictionary<string, string>>();
        [JsonableProperty("properties")] [HideInInspector] [SerializeField]
        public List<Dictionary<string, string>> propertiesDic { 
            get => _propertiesDic; 
            set => _propertiesDic = value; 
        }
        
        public void SetProperty()
        {
            // A fresh list replaces the old one on each call, so components given the previous
            // list keep it. For example, pairs (a,1) and (a,2) become [{a:1},{a:2}], and both are
            // kept.
            propertiesDic = new List<Dictionary<string, string>>();
            foreach (Property property in properties)
            {
                propertiesDic.Add(new Dictionary<string, string> { { property.Key, property.Value } });
            }

            HEOAreacollider element;
            // Every matched component receives this same list instance, not a copy, so a Clear or
            // Add made through one of them shows in propertiesDic and in the others until
            // SetProperty runs again.
            if(gameObject.TryGetComponent(out element))
                element.areacollider.properties = propertiesDic;
            
            HEOAudio element_1;
            if (gameObject.TryGetComponent(out element_1))
                element_1.Audio.properties = propertiesDic;
            
            HEOBackgroundTexture element_2;
            if (gameObject.TryGetComponent(out element_2))
                element_2.backgroundTexture.properties = propertiesDic;
            
            HEOCamera element_3;
            if (gameObject.TryGetComponent(out element_3))
                element_3.Camera.properties = propertiesDic;

            HEOField element_4;
            if (gameObject.TryGetComponent(out element_4))
                element_4.field.properties = propertiesDic;
            
            HEOObject element_5;
            if (gameObject.TryGetComponent(out element_5))
                element_5.@object.properties = propertiesDic;
            
            HEOParticle element_6;
            if (gameObject.TryGetComponent(out element_6))
                element_6.particle.properties = propertiesDic;
            
            HEOPlane element_7;
            if (gameObject.TryGetComponent(out element_7))
                element_7.plane.properties = propertiesDic;

            HEOSpot element_8;
            if (gameObject.TryGetComponent(out element_8))
                element_8.spot.properties = propertiesDic;
            
            HEOTextPlane element_9;
            if (gameObject.TryGetComponent(out element_9))
                element_9.textPlane.properties = propertiesDic;
            
            HEOActivity element_10;
            if (gameObject.TryGetComponent(out element_10))
                element_10.activity.properties = propertiesDic;
        }
    }
}
