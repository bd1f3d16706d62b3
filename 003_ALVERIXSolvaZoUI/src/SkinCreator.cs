/*
 * For each SkinnedMeshRenderer under the source object, ReadSkin writes the mesh's bind poses as
 * 4x4 float matrices into a buffer view and adds a MAT4 accessor for them. It then records a
 * SkinChunk whose joints and skeleton are positions in the object's descendant transform list.
 * Chunks are kept in list order and also keyed by renderer, so SkinChunkIndex works only after
 * ReadSkin.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ALVERIX.SolvaZo.AssetGenerator;

namespace ALVERIX.SolvaZo.UI
{
	public class SkinCreator
	{
		private readonly GameObject _srcGo;
		public List<SkinChunk> SkinChunks => _skinChunks;
		/// <summary>
		/// Throws KeyNotFoundException for a renderer that ReadSkin did not see.
		/// </summary>
		public int SkinChunkIndex(SkinnedMeshRenderer skin)
		{
			return _skinChunks.IndexOf(_skinToChunks[skin]);
		}

		private readonly List<SkinChunk> _skinChunks = new List<SkinChunk>();
		private readonly Dictionary<SkinnedMeshRenderer, SkinChunk> _skinToChunks = new Dictionary<SkinnedMeshRenderer, SkinChunk>();

		public SkinCreator(GameObject srcGo)
		{
			_srcGo = srcGo;
		}

		public void ReadSkin(AccessorsManager accessorsManager, BufferViewManager bufferViewManager, Vector3 rotateEuler)
		{
			SkinnedMeshRenderer[] ren = _srcGo.GetComponentsInChildren<SkinnedMeshRenderer>();
			List<Transform> transforms = new List<Transform>(_srcGo.GetComponentsInChildren<Transform>());
			// With the root removed, index n is the n-th descendant in GetComponentsInChildren
			// order.
			transforms.Remove(_srcGo.transform);

			foreach (SkinnedMeshRenderer skin in ren)
			{
				Transform rootBone = skin.rootBone;
				// A missing root bone, or one outside the hierarchy, gives -1.
				int skeletonIndex = rootBone != null ? transforms.IndexOf(rootBone) : -1;

				Mesh mesh = skin.sharedMesh;

				byte[] matrices = GetMatrixBytes(skin.sharedMesh.bindposes, rotateEuler);
				BufferView matrixBufferView = bufferViewManager.AddBuffer(matrices, BufferViewManager.Target.None);
				AccessorsGroup matrixAccessorsGroup = accessorsManager.CreateAccessors(AccessorsChunk.ComponentType.FLOAT, AccessorsChunk.Type.MAT4,
					bufferViewManager.IndexOf(matrixBufferView), mesh.bindposes.Length);

				SkinChunk chunk = new SkinChunk()
				{
					inverseBindMatrices = matrixAccessorsGroup.AccessorsIndex,
					joints = GetBonesIndex(skin.bones, transforms),
					skeleton = skeletonIndex,
				};
				_skinChunks.Add(chunk);
				_skinToChunks.Add(skin, chunk);
			}
		}

		private int[] GetBonesIndex(Transform[] bones, List<Transform> srcBones)
		{
			int[] indices = new int[bones.Length];
			for (int i = 0; i < bones.Length; i++)
			{
				// A bone not under the source object gets -1.
				indices[i] = srcBones.IndexOf(bones[i]);
			}
			return indices;
		}
		
		/// <summary>
		/// Builds the correction as rotation × diag(1, 1, -1, 1), so the z mirror applies first and
		/// the rotation second, and left-multiplies each bind pose by it. Each matrix takes 64
		/// bytes and is written in the Matrix4x4 indexer's order, which runs down columns: indices
		/// 0 to 3 are the first column.
		/// </summary>
		private byte[] GetMatrixBytes(Matrix4x4[] bindposes, Vector3 rotateEuler)
		{
			Matrix4x4 correctionMatrix = Matrix4x4.identity;
			Matrix4x4 rotationMatrix = Matrix4x4.Rotate(Quaternion.Euler(rotateEuler));
			
			correctionMatrix.m22 = -1;
			correctionMatrix = rotationMatrix * correctionMatrix;

			byte[] list = new byte[bindposes.Length * 16 * 4];
			for (int i = 0; i < bindposes.Length; i++)
			{
				Matrix4x4 matrix = correctionMatrix * bindposes[i];
				
				int src = i * 16 * 4;

				for (int j = 0; j < 4 * 4; j++)
				{
					Array.Copy(System.BitConverter.GetBytes(matrix[j]), 0, list, src + j * 4, 4);
				}
			}

			return list;
		}
	}
}
