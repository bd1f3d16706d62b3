/*
 * Builds one NodeChunk per transform below the object's Animator, leaving out the Animator's own
 * transform, in GetComponentsInChildren order. A transform's position in that list becomes its
 * node index, so child links, _tran2Index and FindIndexByName all agree on it. Mesh and skin
 * indices come from MeshCreator and SkinCreator, so both must be filled before Create runs, and
 * the object needs an Animator.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ALVERIX.SolvaZo.AssetGenerator;

namespace ALVERIX.SolvaZo.UI
{
    public class NodeCreator
	{
		public GameObject FBXObject;
		private readonly List<NodeChunk> _nodeChunks = new List<NodeChunk>();
		private readonly Dictionary<Transform, int> _tran2Index = new Dictionary<Transform, int>();

		public NodeCreator(GameObject fbxObj)
		{
			FBXObject = fbxObj;
		}

		public List<NodeChunk> NodeChunks => _nodeChunks;

		public void Create(MeshCreator meshCreator, SkinCreator skinCreator)
		{
			Animator animator = FBXObject.GetComponent<Animator>();
			var transforms = animator.GetComponentsInChildren<Transform>().ToList();
			transforms.Remove(animator.transform);
			
			foreach (Transform transform in transforms)
			{
				SkinnedMeshRenderer renderer = transform.GetComponent<SkinnedMeshRenderer>();

				Vector3 position = transform.localPosition;
				// Only the translation's z is negated here; rotation and scale are passed through
				// ToArray unchanged.
				position.z *= -1;
				
				NodeChunk chunk = new NodeChunk()
				{
					mesh = TryGetMesh(renderer, meshCreator),
					name = transform.name,
					rotation = transform.localRotation.ToArray(),
					scale = transform.localScale.ToArray(),
					translation = position.ToArray(),
					skin = TryGetSkin(renderer, skinCreator),
					children = GetChildrenIndies(transform, transforms)
				};

				// 繋ぎはchildrenで、トップの親は読んだ順で解決されるのでSkinやメッシュとの繋ぎの為のDictionary
				_tran2Index.Add(transform, _nodeChunks.Count);
				// Nodes are appended in the order transforms is walked, so node n is
				// transforms[n].
				_nodeChunks.Add(chunk);
			}
		}

		public int FindIndexByName(string boneName)
		{
			// Returns the first node with that name, or -1 if there is none.
			return _nodeChunks.FindIndex(x => x.name == boneName);
		}

		// 子供の添字を返す
		private int[] GetChildrenIndies(Transform transform, List<Transform> tranList)
		{
			// Each child is looked up by its list position; a child not in the list, such as an
			// inactive one that GetComponentsInChildren skipped, gets -1.
			int childCount = transform.childCount;
			List<int> indies = new List<int>();
			for (int i = 0; i < childCount; i++)
			{
				Transform tran = transform.GetChild(i);
				int index = tranList.IndexOf(tran);
				indies.Add(index);
			}

			return indies.ToArray();
		}

		private int TryGetMesh(SkinnedMeshRenderer renderer, MeshCreator meshCreator)
		{
			if (renderer == null)
			{
				return -1;
			}
			return meshCreator.GetMeshIndex(renderer.sharedMesh);
		}

		private int TryGetSkin(SkinnedMeshRenderer renderer, SkinCreator skinCreator)
		{
			if (renderer == null)
			{
				return -1;
			}
			else
			{
				// SkinChunkIndex uses a dictionary indexer, so a renderer that SkinCreator never
				// read throws instead of returning -1.
				return skinCreator.SkinChunkIndex(renderer);
			}
		}
	}
}
