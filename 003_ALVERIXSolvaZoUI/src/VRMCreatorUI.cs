/*
 * Bakes a humanoid model's current pose into a rest pose on a temporary copy, then exports that
 * copy as a binary glTF-style VRM file at a path picked in a save dialog. The button in OnGUI runs
 * CloneFBX, then CreateVRM, then destroys everything collected in _deleteList. CloneFBX moves the
 * copy to the origin, skins its meshes into new vertices, clears bone rotations and scales while
 * keeping world positions, and rebuilds bind poses to match. CreateVRM gathers all chunks through
 * the generator classes, and CreateVRMFile packs the JSON and the binary data into one file.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ALVERIX.SolvaZo.AssetGenerator;
using ALVERIX.SolvaZo.Core;
using ALVERIX.SolvaZo.UI;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    public class VRMCreatorUI : EditorWindow
    {
        public Vector3 RotateEuler = Vector3.zero;
        public GameObject HumanoidFBX;
        /// <summary>
        /// Objects made for one export, the model copy and every mesh copy, which are destroyed
        /// together after the file is written.
        /// </summary>
        private readonly List<UnityEngine.Object> _deleteList = new();
        private GameObject _cloneFBXObj;

        public void Awake()
        {
            string title = TranslationDatabase.GetTranslation("VRMCreator_Title");
            this.titleContent = new GUIContent(title);
        }

        public void OnGUI()
        {
            string sceneLabel = TranslationDatabase.GetTranslation("VRMCreator_Object");
            string createButtonLabel = TranslationDatabase.GetTranslation("VRMCreator_Create");

            HumanoidFBX = (GameObject)EditorGUILayout.ObjectField(sceneLabel, HumanoidFBX, typeof(GameObject), true);

            if (GUILayout.Button(createButtonLabel))
            {
                if (HumanoidFBX == null)
                {
                    return;
                }
                string path = EditorUtility.SaveFilePanel(
                    "Save VRM",
                    "",
                    HumanoidFBX.name + ".vrm",
                    "vrm");
                // An empty path means the dialog was cancelled, so nothing is copied or written.
                if (string.IsNullOrEmpty(path))
                {
                    return;
                }

                CloneFBX();
                CreateVRM(path);
                // The list is cleared after destroying its objects so the next export starts with
                // an empty list.
                if (_cloneFBXObj != null)
                {
                    foreach (UnityEngine.Object removeObj in _deleteList)
                    {
                        DestroyImmediate(removeObj);
                    }
                    _deleteList.Clear();
                }
            }
        }

        /// <summary>
        /// FBXオブジェクトのクローンを作成
        /// Humanoidのボーン構造を保持したまま、UnityのボーンとメッシュのBindPoseを再計算
        /// </summary>
        private void CloneFBX()
        {
            // The copy is registered for deletion before the try block, so it is still destroyed
            // when a later step throws and the error is only logged.
            _cloneFBXObj = Instantiate(HumanoidFBX);
            _deleteList.Add(_cloneFBXObj);
            try
            {
                // With the root at the origin, unrotated and unscaled, world space equals the
                // copy's own space, and both the vertex baking and the bind pose rebuild depend on
                // that.
                _cloneFBXObj.transform.SetPositionAndRotation(Vector3.zero, Quaternion.identity);
                _cloneFBXObj.transform.localScale = Vector3.one;
                // Runs before any bone changes, so the vertices take the pose the model shows now.
                RecalculateMesh();

                List<Vector3> tposeBones = new();
                foreach (Transform bone in _cloneFBXObj.GetComponentsInChildren<Transform>())
                {
                    tposeBones.Add(bone.position);
                }
                int count = 0;
                // GetComponentsInChildren lists parents before children, so resetting a bone's
                // rotation and scale can move its descendants, but each descendant is visited
                // later and put back at its recorded world position. Example: a bent elbow loses
                // its rotation, the hand shifts, and the hand is then restored to where it was.
                foreach (Transform bone in _cloneFBXObj.GetComponentsInChildren<Transform>())
                {
                    // Resetting a bone's own rotation and scale does not move its own position,
                    // only the positions of its children.
                    bone.position = tposeBones[count];
                    count++;
                    ResetBone(bone);
                }

                foreach (SkinnedMeshRenderer skinnedMeshRenderer in _cloneFBXObj.GetComponentsInChildren<SkinnedMeshRenderer>())
                {
                    UpdateBindPose(skinnedMeshRenderer);
                }
            }
            catch (Exception e)
            {
                // The error is logged and not rethrown, so OnGUI still goes on to CreateVRM and
                // cleanup.
                Debug.LogError(e);
            }
        }

        /// <summary>
        /// Applies linear blend skinning: each vertex becomes the weighted sum of each bone's
        /// localToWorld times its bind pose, applied to the original position, which gives
        /// positions in the copy's space.
        /// </summary>
        private void RecalculateMesh()
        {
            // 各SkinnedMeshRendererに対して処理を行う
            foreach (SkinnedMeshRenderer skinnedMeshRenderer in _cloneFBXObj.GetComponentsInChildren<SkinnedMeshRenderer>())
            {
                // Edits a copy so the shared mesh asset stays as it was.
                Mesh mesh = Instantiate(skinnedMeshRenderer.sharedMesh);
                _deleteList.Add(mesh);

                Vector3[] originalVertices = mesh.vertices;
                List<Vector3> newVertices = new();

                Matrix4x4[] bindPoses = mesh.bindposes;

                // 各頂点に対して、それに影響を与えるボーンの重みに基づいて新しい頂点位置を計算
                for (int i = 0; i < originalVertices.Length; i++)
                {
                    BoneWeight boneWeight = mesh.boneWeights[i];
                    // ボーンの影響を受けた新しい頂点位置を計算
                    Vector3 originalVertex = originalVertices[i];
                    Vector3 newVertex = Vector3.zero;

                    // 各ボーンの変換を適用
                    Matrix4x4 bm0 = skinnedMeshRenderer.bones[boneWeight.boneIndex0].localToWorldMatrix * bindPoses[boneWeight.boneIndex0];
                    Matrix4x4 bm1 = skinnedMeshRenderer.bones[boneWeight.boneIndex1].localToWorldMatrix * bindPoses[boneWeight.boneIndex1];
                    Matrix4x4 bm2 = skinnedMeshRenderer.bones[boneWeight.boneIndex2].localToWorldMatrix * bindPoses[boneWeight.boneIndex2];
                    Matrix4x4 bm3 = skinnedMeshRenderer.bones[boneWeight.boneIndex3].localToWorldMatrix * bindPoses[boneWeight.boneIndex3];

                    // Example: a vertex at (0, 1, 0) with weight 0.75 on a bone that moves it to
                    // (0, 2, 0) and 0.25 on a bone that leaves it in place ends at (0, 1.75, 0);
                    // zero-weight slots add nothing.
                    newVertex += bm0.MultiplyPoint3x4(originalVertex) * boneWeight.weight0;
                    newVertex += bm1.MultiplyPoint3x4(originalVertex) * boneWeight.weight1;
                    newVertex += bm2.MultiplyPoint3x4(originalVertex) * boneWeight.weight2;
                    newVertex += bm3.MultiplyPoint3x4(originalVertex) * boneWeight.weight3;

                    // 新しい頂点位置をリストに追加
                    newVertices.Add(newVertex);
                }

                // 頂点位置を更新
                mesh.SetVertices(newVertices);
                // 新しいメッシュをSkinnedMeshRendererに割り当てる
                skinnedMeshRenderer.sharedMesh = mesh;
                // 新しいメッシュの境界を再計算
                mesh.RecalculateBounds();
            }
        }

        /// <summary>
        /// Indexes bindposes by bone index, so it expects one bind pose per bone. The Unity boolean
        /// check skips a null or destroyed renderer.
        /// </summary>
        private void UpdateBindPose(SkinnedMeshRenderer smr)
        {
            // SkinnedMeshRendererが存在するか確認
            if (smr)
            {
                try
                {
                    // メッシュインスタンスを取得
                    Mesh mesh = smr.sharedMesh;

                    // バインドポーズの配列を取得
                    Matrix4x4[] bindPoses = mesh.bindposes;

                    // ボーン（Transform）の配列を取得
                    Transform[] bones = smr.bones;

                    // 各ボーンに対してバインドポーズマトリックスを計算
                    // レストポーズを想定したbindposeの再計算
                    for (int i = 0; i < bones.Length; i++)
                    {
                        Transform bone = bones[i];
                        // RecalculateMesh baked the vertices into world space with the clone at
                        // the origin, so the new bind pose is the bone's world-to-local alone.
                        bindPoses[i] = bone.worldToLocalMatrix;
                    }

                    // 新しいバインドポーズをメッシュに適用
                    mesh.bindposes = bindPoses;
                    // メッシュを更新してレンダリングに適用
                    smr.sharedMesh = mesh;
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
        }

        private void ResetBone(Transform transform)
        {
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Textures are read before ReadMaterial, which takes the texture creator, and
        /// NodeCreator.Create runs after the mesh and skin creators it takes have been filled. One
        /// BufferViewManager is passed to the texture, skin and mesh steps, and its Bytes become
        /// the file's only binary chunk.
        /// </summary>
        private void CreateVRM(string path)
        {
            BufferViewManager bufferViewManager = new();
            AccessorsManager accessorsManager = new();

            TextureCreator textureCreator = new(_cloneFBXObj.GetComponentsInChildren<SkinnedMeshRenderer>());
            textureCreator.ReadTexture(bufferViewManager);

            MeshCreator meshCreator = new(_cloneFBXObj.GetComponentsInChildren<SkinnedMeshRenderer>());

            MaterialCreator materialCreator =
                new(_cloneFBXObj.GetComponentsInChildren<SkinnedMeshRenderer>());

            ExtensionChunkCreator extensionChunkCreator = new(_cloneFBXObj.GetComponentsInChildren<SkinnedMeshRenderer>());
            SkinCreator skinCreator = new(_cloneFBXObj);
            NodeCreator nodeCreator = new(_cloneFBXObj);

            materialCreator.ReadMaterial(textureCreator);

            skinCreator.ReadSkin(accessorsManager, bufferViewManager, RotateEuler);

            meshCreator.Create(accessorsManager, bufferViewManager, materialCreator, RotateEuler);

            // nodesからScene情報まで設定
            nodeCreator.Create(meshCreator, skinCreator);

            // VRMチャンク作成
            VRMChunk vrmChunk = new()
            {
                //Materials情報を取得
                images = textureCreator.Images,
                textures = textureCreator.Textures,
                samplers = textureCreator.Sampleres,

                materials = materialCreator.Materials,

                extensionsUsed = CreateExtensionUsed(),
                extensions = extensionChunkCreator.Create(
                    materialCreator,
                    _cloneFBXObj.GetComponent<Animator>(),
                    nodeCreator,
                    _cloneFBXObj.name
                ),


                meshes = meshCreator.MeshChunks,
                nodes = nodeCreator.NodeChunks,
                skins = skinCreator.SkinChunks,
                accessors = accessorsManager.ToAccessorChunks(),

                bufferViews = bufferViewManager.BufferViews,
                buffers = bufferViewManager.Buffers,

                asset = SetAsset()
            };

            string json = JsonConvert.SerializeObject(vrmChunk, Newtonsoft.Json.Formatting.Indented);
            CreateVRMFile(json, bufferViewManager, path);
            AssetDatabase.Refresh();
        }

        private string[] CreateExtensionUsed()
        {
            return new string[] { "KHR_materials_unlit", "KHR_texture_transform", "VRM" };
        }

        /// <summary>
        /// Writes the binary glTF layout: a 12-byte header of magic, version and total length, then
        /// a JSON chunk and a BIN chunk, each led by an 8-byte length and type header. BinaryWriter
        /// writes the integers little-endian.
        /// </summary>
        private void CreateVRMFile(string json, BufferViewManager bufferViewManager, string path)
        {
            using MemoryStream stream = new();
            using BinaryWriter writeBinary = new(stream);
            writeBinary.Write(0x46546C67); // "glTF"
            writeBinary.Write(2); //バージョン
            // Pads the JSON with spaces, one UTF-8 byte each, to a multiple of four bytes.
            // Example: 1001 bytes gets (4 - 1) % 4 = 3 spaces, while 1000 bytes gets (4 - 0) % 4 =
            // 0.
            byte[] jsonBytes = Encoding.UTF8.GetBytes(json + new string(' ', (4 - Encoding.UTF8.GetByteCount(json) % 4) % 4));
            byte[] dataBytes = bufferViewManager.Bytes;
            // Example: 1004 JSON bytes and 2000 BIN bytes give 12 + 8 + 1004 + 8 + 2000 = 3032.
            writeBinary.Write((uint)(12 + 8 + jsonBytes.Length + 8 + dataBytes.Length)); // ファイルサイズ

            writeBinary.Write((uint)jsonBytes.Length); // ファイルサイズ
            writeBinary.Write(0x4E4F534A); // "JSON"
            writeBinary.Write(jsonBytes);

            writeBinary.Write((uint)dataBytes.Length); // ファイルサイズ
            writeBinary.Write(0x004E4942); // "BIN"
            writeBinary.Write(dataBytes);

            byte[] binaryBytes = stream.ToArray();
            File.WriteAllBytes(path, binaryBytes);

            AssetDatabase.Refresh();
        }

        private Asset SetAsset()
        {
            return new Asset()
            {
                generator = "VRMCreator",
                version = "2.0",
            };
        }

        [LocalizedMenuItem("SolvaZo/", "VRMCreator_MenuTool", "", false, 20)]
        public static void ShowWindow()
        {
            // Opens the window, or focuses it if one is already open.
            GetWindow<VRMCreatorUI>();
        }

    }
}
