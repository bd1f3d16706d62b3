/*
 * Obsolete despawn area at this object's height, driven by build and export events. At build start
 * it creates a temporary area collider under the HEOField, sized from areaSize, with actions to
 * disable it, fade out, warp to the PlayerSetting pose, fade in and re-enable it. Build failure,
 * export end and export failure each destroy that temporary object. A translucent red slab shows
 * the area in the scene.
 */
using System;
using ALVERIX.SolvaZo.Core;
using UnityEngine;
using UnityEngine.Scripting.APIUpdating;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [System.Obsolete]
    [AddComponentMenu("VKC Legacy/HEO Despawn Height (Legacy)")]
    [MovedFromAttribute(false, "ALVERIX.SolvaZo.Builder.Components", "ALVERIX.SolvaZo.Builder.Components")]
    public class HEODespawnHeight : MonoBehaviour, IExportProcessEndHandler, IExportProcessFailHandler, IBuildProcessBeginHandler, IBuildProcessFailHandler
    {

        [HideInInspector, SerializeField]
        private Vector2 _areaSize;

        [HideInInspector, SerializeField]
        private GameObject tempAreaCollider;

        /// <summary>
        /// x and z are zero, so the gizmo is centred over the world origin at this object's height,
        /// while the collider uses the object's full position.
        /// </summary>
        private Vector3 drawPos => new Vector3(0, transform.position.y, 0);
        public Vector2 areaSize
        {
            get => _areaSize;
            set => _areaSize = value;
        }

        void Reset()
        {
            //コンポーネントがついた瞬間にログインしてなかったら除去 
            if (!LoginManager.getLogin())
            {
                DestroyImmediate(this);
            }
            else
            {
                // A new component starts with a 100 by 100 area.
                areaSize = new Vector2(100.0f, 100.0f);
            }
        }

        public void OnBuildProcessBegin()
        {
            //エリアコライダーオブジェクトの生成
            tempAreaCollider = new GameObject("AreaColliderForDespawn");
            // Expects a HEOField and a PlayerSetting in the scene.
            tempAreaCollider.transform.parent = FindObjectOfType<HEOField>().transform;
            // areaSize.x scales x and areaSize.y scales z, with a height of 1, so a 100 by 100
            // area gives a 100 × 1 × 100 box.
            tempAreaCollider.transform.localScale = new Vector3(areaSize.x, 1.0f, areaSize.y);
            tempAreaCollider.transform.position = this.transform.position;
            HEOAreacollider areaCollider = tempAreaCollider.AddComponent<HEOAreacollider>();
            areaCollider.areacollider.actions = new System.Collections.Generic.List<IAction>
            {
                new DisableCollider()
                {
                    // The name matches the created GameObject, so the disable and enable steps
                    // refer to this collider.
                    name = "AreaColliderForDespawn",
                    nodename = "AreaColliderForDespawn"
                },
                new FadeOut()
                {
                    time =0.2f
                },
                new Warp()
                {
                    posInEditor = FindObjectOfType<PlayerSetting>().transform.position,
                    rotateInEditor = FindObjectOfType<PlayerSetting>().transform.eulerAngles
                },
                new FadeIn()
                {
                    time = 0.2f
                },
                new EnableCollider()
                {
                    name = "AreaColliderForDespawn",
                    nodename = "AreaColliderForDespawn"
                }
            };
        }

        public void OnBuildProcessFail()
        {
            DestroyImmediate(tempAreaCollider);
        }
        public void OnExportProcessEnd()
        {
            DestroyImmediate(tempAreaCollider);
        }

        public void OnExportProcessFail()
        {
            DestroyImmediate(tempAreaCollider);
        }

        void OnDrawGizmos()
        {
            Gizmos.color = new Color(1, 0, 0, 0.3f);
            // The slab is 0.01 thick and drawn at 30% opacity.
            Gizmos.DrawCube(drawPos, new Vector3(areaSize.x, 0.01f, areaSize.y));
        }
    }
}
