/*
 * When Enable is set, Start turns selected HEOColliders into physics bodies. Each one that passes
 * the filters gets a Rigidbody with the collider's mass and a new bouncy physic material on its
 * Collider.
 */
using heliodor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Components
{
    public class PlayModePhysic : MonoBehaviour
    {
        public bool Enable = false;

        public void Start()
        {
            // Enable is read only here, so changing it after Start has no effect.
            if (!Enable) return;
            
            var collides = FindObjectsOfType<HEOCollider>();
            foreach (var heoCollider in collides)
            {
                // HEOColliderが衝突コライダーでなければ処理しない
                if (heoCollider.colliderType != HEOCollider.EHEOColliderType.Collider) continue;
                // ターゲットが All 以外の場合は処理しない
                if (heoCollider.colliderTarget != HEOCollider.EHEOColliderTarget.All) continue;
                // 物理が使われていない場合処理する必要がないので
                if (!heoCollider.usePhysics) continue;
                // ボディーが使われていない場合処理する必要がないので
                if (!heoCollider.EnableBody) continue;
                // 固定コライダーは物理を持たないので処理しない
                if (heoCollider.Fixed) continue;
                
                // Both additions go on the HEOCollider's own GameObject.
                AddRigibody(heoCollider);
                AddPhysicMaterial(heoCollider);
            }
        }
        
        
        private void AddPhysicMaterial(HEOCollider collider)
        {
            var physicMaterial = new PhysicMaterial();
            // Expects a Collider on the same object; without one, this is null and the assignment
            // below throws.
            var transformCollider = collider.GetComponent<Collider>();
            transformCollider.material = physicMaterial;

            // Bounciness 1 with Maximum combine makes every contact bounce fully, whatever the
            // other surface is set to. Friction is averaged, so 0.6 against 0.4 gives 0.5.
            physicMaterial.bounciness = 1;
            physicMaterial.dynamicFriction = 0.6f;
            physicMaterial.staticFriction = 0.6f;
            physicMaterial.frictionCombine = PhysicMaterialCombine.Average;
            physicMaterial.bounceCombine = PhysicMaterialCombine.Maximum;
        }

        private void AddRigibody(HEOCollider collider)
        {
            var rigidbody = collider.gameObject.AddComponent<Rigidbody>();
            rigidbody.mass = collider.mass;
            rigidbody.useGravity = true;
            rigidbody.isKinematic = false;
        }
    }
}
