/*
 * Wraps one SkinnedMeshRenderer passed in at construction; GetMeshes looks up that renderer's
 * shared mesh and returns a MeshChunk list.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine.Rendering;
using ALVERIX.SolvaZo.AssetGenerator;
using ALVERIX.SolvaZo.Utilities;
using Newtonsoft.Json;

namespace ALVERIX.SolvaZo.UI
{
    /// <summary>
    /// このクラスはSkinnedMeshRendererコンポーネントを含むゲームオブジェクトのメッシュ情報を解析するためのものです。
    /// </summary>
    public class VRMMeshCreator
    {
        /// <summary>
        /// Fixed for the object's lifetime; a null renderer fails when GetMeshes reads its shared
        /// mesh.
        /// </summary>
        private readonly SkinnedMeshRenderer _renderer;


        public VRMMeshCreator(SkinnedMeshRenderer renderer)
        {
            _renderer = renderer;
        }

        public List<MeshChunk> GetMeshes()
        {
            List<MeshChunk> meshList = new();
            Mesh mesh = _renderer.sharedMesh;

            return meshList;
        }

        
    }
}
