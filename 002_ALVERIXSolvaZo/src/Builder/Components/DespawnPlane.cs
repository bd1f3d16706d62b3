/*
 * Turns this object into a thin trigger box placed from the scene's DespawnHeightSetting. Any
 * CharacterController that enters it is moved back to the PlayerSetting position.
 */
using ALVERIX.SolvaZo.Components;
using ALVERIX.SolvaZo.Core;

using UnityEditor;

using UnityEngine;



namespace ALVERIX.SolvaZo.Builder.Components
{
    public class DespawnPlane : MonoBehaviour
    {
        public Vector3 Size;
        public Vector3 Center;
        
        public void Start()
        {
            var setting = FindObjectOfType<DespawnHeightSetting>();
            if( setting != null )
            {
                // The setting's 2D area maps to X and Z with a fixed 0.1 thickness; without a
                // setting, the inspector Size and Center are used.
                Size = new Vector3( setting.areaSize.x , 0.1f , setting.areaSize.y );
                Center = setting.transform.position;
            }

            var collider = gameObject.AddComponent<BoxCollider>();
            collider.size = Size;
            collider.center = Vector3.zero;
            collider.isTrigger = true;
            
            transform.position = Center;
        }

        public void OnTriggerEnter( UnityEngine.Collider other )
        {
            var controller = other.gameObject.GetComponent<CharacterController>();
            if( controller == null ) return;
            // A CharacterController overwrites direct position changes while enabled, so it is
            // switched off around the move.
            controller.enabled = false;
            {
            var setting = FindObjectOfType<PlayerSetting>();
            other.transform.position = setting.transform.position;
            }
            controller.enabled = true;
        }
    }
}
