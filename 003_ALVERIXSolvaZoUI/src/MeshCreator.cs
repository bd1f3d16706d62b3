/*
 * Converts the sharedMesh of each given SkinnedMeshRenderer into binary vertex data, plus a
 * MeshChunk that refers to that data by index. Create packs positions, normals, bone weights,
 * joint indices and any non-empty UV sets into byte arrays. Each array is registered as a buffer
 * view with the BufferViewManager, and the AccessorsManager then creates an accessor over that
 * view. Every submesh becomes a primitive with its own index buffer but shares the renderer's
 * attribute accessors. Positions and normals are rotated by the caller's Euler angles and mirrored
 * on z, and triangle winding is reversed to match. Meshes are recorded in renderer order so that
 * GetMeshIndex can map a mesh to its chunk afterwards.
 */
using System.Collections.Generic;
using UnityEngine;
using ALVERIX.SolvaZo.AssetGenerator;

namespace ALVERIX.SolvaZo.UI
{
	public class MeshCreator
	{
		public const string TEXCOORD_ = "TEXCOORD_";

		/// <summary>
		/// Renderers in the order their chunks are produced; Create walks each of them once.
		/// </summary>
		private readonly SkinnedMeshRenderer[] _renderers;

		public List<MeshChunk> MeshChunks
		{
			get { return _meshChunks; }
		}

		/// <summary>
		/// One chunk per renderer, appended in the same order as _sharedMeshs, so an index into one
		/// list is an index into the other.
		/// </summary>
		private readonly List<MeshChunk> _meshChunks = new List<MeshChunk>();
		/// <summary>
		/// Source meshes in chunk order; a mesh shared by two renderers appears twice, and
		/// GetMeshIndex returns the first.
		/// </summary>
		private readonly List<Mesh> _sharedMeshs = new List<Mesh>();

		public MeshCreator(SkinnedMeshRenderer[] renderers)
		{
			_renderers = renderers;
		}

		/// <summary>
		/// Appends one MeshChunk per renderer; a second call appends a second set of chunks and
		/// buffers instead of replacing the first.
		/// </summary>
		public void Create(AccessorsManager accessorsManager, BufferViewManager bufferViewManager, MaterialCreator creator, Vector3 rotateEuler)
		{
			foreach (SkinnedMeshRenderer renderer in _renderers)
			{
				MeshChunk chunk = new MeshChunk();

				Mesh mesh = renderer.sharedMesh;
				int sub = mesh.subMeshCount;
				
				// Paired with the _meshChunks.Add at the end of this iteration, which keeps the
				// two lists index-aligned.
				_sharedMeshs.Add(mesh);

				// MeshInstanceIDはExportするたびに変わるらしいので使用しない

				byte[] vertices = GetVertices(mesh.vertices, rotateEuler);
				// Normals get the same rotation and z mirror as positions, so they stay consistent
				// with the transformed surfaces.
				byte[] normals = GetVertices(mesh.normals, rotateEuler);
				byte[] boneWeights = GetBoneWeightBytes(mesh.boneWeights);
				// Weights and joints come from the same BoneWeight array, so vertex n's four
				// joints and four weights sit at element n of their accessors.
				byte[] joints = GetJointBytes(mesh.boneWeights);

				// These four attribute buffers are created once per renderer and referenced by
				// every submesh primitive below.
				BufferView vertexBufferView = bufferViewManager.AddBuffer(vertices, BufferViewManager.Target.ArrayBuffer);
				BufferView normalBufferView = bufferViewManager.AddBuffer(normals, BufferViewManager.Target.ArrayBuffer);
				BufferView boneWeightsBufferView = bufferViewManager.AddBuffer(boneWeights, BufferViewManager.Target.ArrayBuffer);
				BufferView jointBufferView = bufferViewManager.AddBuffer(joints, BufferViewManager.Target.ArrayBuffer);

				// Counts are elements, not bytes: a 100-vertex mesh gives a FLOAT VEC3 accessor of
				// count 100 over 1200 bytes.
				AccessorsGroup vertexAccessorsGroup = accessorsManager.CreateAccessors(AccessorsChunk.ComponentType.FLOAT, AccessorsChunk.Type.VEC3, bufferViewManager.IndexOf(vertexBufferView), mesh.vertices.Length);
				AccessorsGroup normalAccessorsGroup = accessorsManager.CreateAccessors(AccessorsChunk.ComponentType.FLOAT, AccessorsChunk.Type.VEC3, bufferViewManager.IndexOf(normalBufferView), mesh.normals.Length);
				AccessorsGroup boneWeightsAccessorsGroup = accessorsManager.CreateAccessors(AccessorsChunk.ComponentType.FLOAT, AccessorsChunk.Type.VEC4, bufferViewManager.IndexOf(boneWeightsBufferView), mesh.boneWeights.Length);
				// UNSIGNED_SHORT matches the 2 bytes per component that GetVector4UShortBytes
				// writes, which is 8 bytes per vertex.
				AccessorsGroup jointAccessorsGroup = accessorsManager.CreateAccessors(
					AccessorsChunk.ComponentType.UNSIGNED_SHORT, AccessorsChunk.Type.VEC4, bufferViewManager.IndexOf(jointBufferView),
					mesh.boneWeights.Length);
				// Returns groups only for channels that have data, in channel order; a mesh with
				// uv and uv3 but no uv2 puts uv in slot 0 and uv3 in slot 1.
				List<AccessorsGroup> uvAccessorsGroups = CreateUVAccessors(mesh, accessorsManager, bufferViewManager);

				chunk.name = mesh.name;
				chunk.primitives = new List<MeshChunk.Primitives>();
				
				// Submesh i is paired with sharedMaterials[i]; a submesh past the last material gets
				// no material (-1).
				for (int i = 0; i < sub; i++)
				{
					// Each submesh gets its own UNSIGNED_INT index buffer, and its indices point
					// into the shared vertex arrays without rebasing.
					int[] triangles = mesh.GetIndices(i);
					byte[] triangleList = GetTriangleList(triangles);
					BufferView indices = bufferViewManager.AddBuffer(triangleList, BufferViewManager.Target.ElementArrayBuffer);
					AccessorsGroup indicesAccessorsGroup =
						accessorsManager.CreateAccessors(AccessorsChunk.ComponentType.UNSIGNED_INT, AccessorsChunk.Type.SCALAR, bufferViewManager.IndexOf(indices), triangles.Length);

					// Only the first two UV groups become TEXCOORD_0 and TEXCOORD_1, and an absent
					// one is written as -1; any further groups still get buffers and accessors.
					chunk.primitives.Add(new MeshChunk.Primitives
					{
						attributes = new MeshChunk.Primitives.Attributes
						{
							POSITION = accessorsManager.IndexOf(vertexAccessorsGroup.AccessorsChunk),
							NORMAL = accessorsManager.IndexOf(normalAccessorsGroup.AccessorsChunk),
							TEXCOORD_0 = uvAccessorsGroups.Count > 0 ? accessorsManager.IndexOf(uvAccessorsGroups[0].AccessorsChunk) : -1,
							TEXCOORD_1 = uvAccessorsGroups.Count > 1 ? accessorsManager.IndexOf(uvAccessorsGroups[1].AccessorsChunk) : -1,
							JOINTS_0 = accessorsManager.IndexOf(jointAccessorsGroup.AccessorsChunk),
							WEIGHTS_0 = accessorsManager.IndexOf(boneWeightsAccessorsGroup.AccessorsChunk),
						},
						indices = indicesAccessorsGroup.AccessorsIndex,
						material = creator.FindMaterial(i < renderer.sharedMaterials.Length ? renderer.sharedMaterials[i] : null),
						mode = 4,
					});
				}

				// Added last in the iteration, so chunk n matches _sharedMeshs[n].
				_meshChunks.Add(chunk);
			}
		}

		/// <summary>
		/// Each non-empty channel, from uv through uv8, is packed by GetUVBytes and gets its own
		/// buffer view and FLOAT VEC2 accessor; an empty channel is skipped and leaves no gap.
		/// </summary>
		private List<AccessorsGroup> CreateUVAccessors(Mesh mesh, AccessorsManager accessorsManager, BufferViewManager bufferViewManager)
		{
			List<AccessorsGroup> uvAccessorsGroups = new List<AccessorsGroup>();

			if (mesh.uv.Length > 0)
			{
				byte[] uv = GetUVBytes(mesh.uv);
				var uvBufferView = bufferViewManager.AddBuffer(uv, BufferViewManager.Target.ArrayBuffer);
				var uvAccessorsGroup = accessorsManager.CreateAccessors(AccessorsChunk.ComponentType.FLOAT, AccessorsChunk.Type.VEC2, bufferViewManager.IndexOf(uvBufferView), mesh.uv.Length);
				uvAccessorsGroups.Add(uvAccessorsGroup);
			}

			if (mesh.uv2.Length > 0)
			{
				byte[] uv = GetUVBytes(mesh.uv2);
				var uvBufferView = bufferViewManager.AddBuffer(uv, BufferViewManager.Target.ArrayBuffer);
				var uvAccessorsGroup = accessorsManager.CreateAccessors(AccessorsChunk.ComponentType.FLOAT, AccessorsChunk.Type.VEC2, bufferViewManager.IndexOf(uvBufferView), mesh.uv2.Length);
				uvAccessorsGroups.Add(uvAccessorsGroup);
			}

			if (mesh.uv3.Length > 0)
			{
				byte[] uv = GetUVBytes(mesh.uv3);
				var uvBufferView = bufferViewManager.AddBuffer(uv, BufferViewManager.Target.ArrayBuffer);
				var uvAccessorsGroup = accessorsManager.CreateAccessors(AccessorsChunk.ComponentType.FLOAT, AccessorsChunk.Type.VEC2, bufferViewManager.IndexOf(uvBufferView), mesh.uv3.Length);
				uvAccessorsGroups.Add(uvAccessorsGroup);
			}

			if (mesh.uv4.Length > 0)
			{
				byte[] uv = GetUVBytes(mesh.uv4);
				var uvBufferView = bufferViewManager.AddBuffer(uv, BufferViewManager.Target.ArrayBuffer);
				var uvAccessorsGroup = accessorsManager.CreateAccessors(AccessorsChunk.ComponentType.FLOAT, AccessorsChunk.Type.VEC2, bufferViewManager.IndexOf(uvBufferView), mesh.uv4.Length);
				uvAccessorsGroups.Add(uvAccessorsGroup);
			}

			if (mesh.uv5.Length > 0)
			{
				byte[] uv = GetUVBytes(mesh.uv5);
				var uvBufferView = bufferViewManager.AddBuffer(uv, BufferViewManager.Target.ArrayBuffer);
				var uvAccessorsGroup = accessorsManager.CreateAccessors(AccessorsChunk.ComponentType.FLOAT, AccessorsChunk.Type.VEC2, bufferViewManager.IndexOf(uvBufferView), mesh.uv5.Length);
				uvAccessorsGroups.Add(uvAccessorsGroup);
			}

			if (mesh.uv6.Length > 0)
			{
				byte[] uv = GetUVBytes(mesh.uv6);
				var uvBufferView = bufferViewManager.AddBuffer(uv, BufferViewManager.Target.ArrayBuffer);
				var uvAccessorsGroup = accessorsManager.CreateAccessors(AccessorsChunk.ComponentType.FLOAT, AccessorsChunk.Type.VEC2, bufferViewManager.IndexOf(uvBufferView), mesh.uv6.Length);
				uvAccessorsGroups.Add(uvAccessorsGroup);
			}

			if (mesh.uv7.Length > 0)
			{
				byte[] uv = GetUVBytes(mesh.uv7);
				var uvBufferView = bufferViewManager.AddBuffer(uv, BufferViewManager.Target.ArrayBuffer);
				var uvAccessorsGroup = accessorsManager.CreateAccessors(AccessorsChunk.ComponentType.FLOAT, AccessorsChunk.Type.VEC2, bufferViewManager.IndexOf(uvBufferView), mesh.uv7.Length);
				uvAccessorsGroups.Add(uvAccessorsGroup);
			}

			if (mesh.uv8.Length > 0)
			{
				byte[] uv = GetUVBytes(mesh.uv8);
				var uvBufferView = bufferViewManager.AddBuffer(uv, BufferViewManager.Target.ArrayBuffer);
				var uvAccessorsGroup = accessorsManager.CreateAccessors(AccessorsChunk.ComponentType.FLOAT, AccessorsChunk.Type.VEC2, bufferViewManager.IndexOf(uvBufferView), mesh.uv8.Length);
				uvAccessorsGroups.Add(uvAccessorsGroup);
			}

			// Every UV accessor gets the fixed bounds 0..1 on both components, rather than bounds
			// computed from the values.
			foreach (AccessorsGroup group in uvAccessorsGroups)
			{
				AccessorsChunk chunk = group.AccessorsChunk;
				chunk.max = new float[]{1,1};
				chunk.min = new float[]{0,0};
			}

			return uvAccessorsGroups;
		}

		/// <summary>
		/// Writes each triangle's indices as 4-byte ints in reverse, so (a, b, c) becomes (c, b,
		/// a), which keeps facing intact after the z negation in GetVertices. The index count must
		/// be a multiple of three, or indices[i + 2] goes out of range. BitConverter here and below
		/// uses the machine's byte order.
		/// </summary>
		private byte[] GetTriangleList(int[] indices)
		{
			byte[] t = new byte[indices.Length * 4];

			for (int i = 0; i < indices.Length; i += 3)
			{
				// i counts indices, so i * 4 is already the triangle's byte offset; the triangle
				// at i = 3 starts at byte 12.
				int src = i * 4;

				var c = System.BitConverter.GetBytes(indices[i + 2]);
				var b = System.BitConverter.GetBytes(indices[i + 1]);
				var a = System.BitConverter.GetBytes(indices[i]);

				System.Array.Copy(c, 0, t, src, 4);
				System.Array.Copy(b, 0, t, src + 4, 4);
				System.Array.Copy(a, 0, t, src + 8, 4);
			}

			return t;
		}

		/// <summary>
		/// Casts each of the four bone indices to ushort, which keeps only the low 16 bits, and
		/// packs them at 8 bytes per vertex.
		/// </summary>
		private byte[] GetJointBytes(BoneWeight[] boneWeights)
		{
			List<Vector4UShort> joints = new List<Vector4UShort>();

			foreach (BoneWeight boneWeight in boneWeights)
			{
				var joint = new Vector4UShort()
				{
					x = (ushort)boneWeight.boneIndex0,
					y = (ushort)boneWeight.boneIndex1,
					z = (ushort)boneWeight.boneIndex2,
					w = (ushort)boneWeight.boneIndex3,
				};

				joints.Add(joint);
			}

			return GetVector4UShortBytes(joints.ToArray());
		}

		/// <summary>
		/// Packs each vertex's four weights in the same slot order as GetJointBytes, at 16 bytes
		/// per vertex, through GetVector4Bytes.
		/// </summary>
		private byte[] GetBoneWeightBytes(BoneWeight[] boneWeights)
		{
			List<Vector4> weights = new List<Vector4>();

			foreach (BoneWeight boneWeight in boneWeights)
			{
				var weight = new Vector4()
				{
					x = boneWeight.weight0,
					y = boneWeight.weight1,
					z = boneWeight.weight2,
					w = boneWeight.weight3,
				};

				weights.Add(weight);
			}

			return GetVector4Bytes(weights.ToArray());
		}

		/// <summary>
		/// Stores each UV as two 4-byte floats with the second component flipped to 1 - y, so (0.3,
		/// 0.25) is written as (0.3, 0.75).
		/// </summary>
		private byte[] GetUVBytes(Vector2[] uv)
		{
			// 2要素各float
			var uvBytes = new byte[uv.Length * 2 * 4];
			for (var i = 0; i < uv.Length; i++)
			{
				var byteIndex = i * 2 * 4;

				var bytesX = System.BitConverter.GetBytes(uv[i].x);
				var bytesY = System.BitConverter.GetBytes(1-uv[i].y);

				System.Array.Copy(bytesX, 0, uvBytes, byteIndex + 0 * 4, 4);
				System.Array.Copy(bytesY, 0, uvBytes, byteIndex + 1 * 4, 4);
			}

			return uvBytes;
		}

		/// <summary>
		/// Two-float packing like GetUVBytes, but without the flip.
		/// </summary>
		private byte[] GetVector2Bytes(Vector2[] vertices)
		{
			// 2要素各float
			var vectorBytes = new byte[vertices.Length * 2 * 4];
			for (var i = 0; i < vertices.Length; i++)
			{
				var byteIndex = i * 2 * 4;

				var bytesX = System.BitConverter.GetBytes(vertices[i].x);
				var bytesY = System.BitConverter.GetBytes(vertices[i].y);

				System.Array.Copy(bytesX, 0, vectorBytes, byteIndex + 0 * 4, 4);
				System.Array.Copy(bytesY, 0, vectorBytes, byteIndex + 1 * 4, 4);
			}

			return vectorBytes;
		}

		/// <summary>
		/// Rotates each vector by the Euler angles, then negates z, at 12 bytes per element; with
		/// zero rotation, (1, 2, 3) is stored as (1, 2, -3).
		/// </summary>
		private byte[] GetVertices(Vector3[] vertices, Vector3 rotateEuler)
		{
			// 3要素各float
			var vectorBytes = new byte[vertices.Length * 3 * 4];
			for (var i = 0; i < vertices.Length; i++)
			{
				var byteIndex = i * 3 * 4;
				
				var vec = vertices[i];
				var correctVec = Quaternion.Euler(rotateEuler) * vec;

				var bytesX = System.BitConverter.GetBytes(correctVec.x);
				var bytesY = System.BitConverter.GetBytes(correctVec.y);
				var bytesZ = System.BitConverter.GetBytes(correctVec.z * -1);

				System.Array.Copy(bytesX, 0, vectorBytes, byteIndex + 0 * 4, 4);
				System.Array.Copy(bytesY, 0, vectorBytes, byteIndex + 1 * 4, 4);
				System.Array.Copy(bytesZ, 0, vectorBytes, byteIndex + 2 * 4, 4);
			}

			return vectorBytes;
		}

		/// <summary>
		/// Same 12-byte layout as GetVertices, with no rotation or mirroring.
		/// </summary>
		private byte[] GetVector3Bytes(Vector3[] vertices)
		{
			// 3要素各float
			var vectorBytes = new byte[vertices.Length * 3 * 4];
			for (var i = 0; i < vertices.Length; i++)
			{
				var byteIndex = i * 3 * 4;

				var bytesX = System.BitConverter.GetBytes(vertices[i].x);
				var bytesY = System.BitConverter.GetBytes(vertices[i].y);
				var bytesZ = System.BitConverter.GetBytes(vertices[i].z);

				System.Array.Copy(bytesX, 0, vectorBytes, byteIndex + 0 * 4, 4);
				System.Array.Copy(bytesY, 0, vectorBytes, byteIndex + 1 * 4, 4);
				System.Array.Copy(bytesZ, 0, vectorBytes, byteIndex + 2 * 4, 4);
			}

			return vectorBytes;
		}

		/// <summary>
		/// Writes x, y, z, w at 16 bytes per element, so element n starts at byte n * 16.
		/// </summary>
		private byte[] GetVector4Bytes(Vector4[] vertices)
		{
			// 4要素各float
			var vectorBytes = new byte[vertices.Length * 4 * 4];
			for (var i = 0; i < vertices.Length; i++)
			{
				var byteIndex = i * 4 * 4;

				var bytesX = System.BitConverter.GetBytes(vertices[i].x);
				var bytesY = System.BitConverter.GetBytes(vertices[i].y);
				var bytesZ = System.BitConverter.GetBytes(vertices[i].z);
				var bytesW = System.BitConverter.GetBytes(vertices[i].w);

				System.Array.Copy(bytesX, 0, vectorBytes, byteIndex + 0 * 4, 4);
				System.Array.Copy(bytesY, 0, vectorBytes, byteIndex + 1 * 4, 4);
				System.Array.Copy(bytesZ, 0, vectorBytes, byteIndex + 2 * 4, 4);
				System.Array.Copy(bytesW, 0, vectorBytes, byteIndex + 3 * 4, 4);
			}

			return vectorBytes;
		}

		/// <summary>
		/// Same component order as GetVector4Bytes at 2 bytes per component, so element n starts at
		/// byte n * 8.
		/// </summary>
		private byte[] GetVector4UShortBytes(Vector4UShort[] list)
		{
			// 4要素ushort
			var vectorBytes = new byte[list.Length * 4 * 2];
			for (var i = 0; i < list.Length; i++)
			{
				var byteIndex = i * 4 * 2;

				var bytesX = System.BitConverter.GetBytes(list[i].x);
				var bytesY = System.BitConverter.GetBytes(list[i].y);
				var bytesZ = System.BitConverter.GetBytes(list[i].z);
				var bytesW = System.BitConverter.GetBytes(list[i].w);

				System.Array.Copy(bytesX, 0, vectorBytes, byteIndex + 0 * 2, 2);
				System.Array.Copy(bytesY, 0, vectorBytes, byteIndex + 1 * 2, 2);
				System.Array.Copy(bytesZ, 0, vectorBytes, byteIndex + 2 * 2, 2);
				System.Array.Copy(bytesW, 0, vectorBytes, byteIndex + 3 * 2, 2);
			}

			return vectorBytes;
		}

		/// <summary>
		/// Returns the chunk index of the mesh, or -1 if no renderer given to the constructor used
		/// it; this is meaningful only after Create.
		/// </summary>
		public int GetMeshIndex(Mesh mesh)
		{
			return _sharedMeshs.IndexOf(mesh);
		}
	}
}
