// Stand-in for Unity's Mesh: vertex data, sub-meshes, skinning and blend shapes kept in plain serialized arrays; the built-in primitives are built for real.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering
{
    public enum IndexFormat { UInt16, UInt32 }
}

namespace UnityEngine
{
    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

    [Serializable]
    public struct BoneWeight : IEquatable<BoneWeight>
    {
        [SerializeField] float m_Weight0, m_Weight1, m_Weight2, m_Weight3;
        [SerializeField] int m_BoneIndex0, m_BoneIndex1, m_BoneIndex2, m_BoneIndex3;
        public float weight0 { get => m_Weight0; set => m_Weight0 = value; }
        public float weight1 { get => m_Weight1; set => m_Weight1 = value; }
        public float weight2 { get => m_Weight2; set => m_Weight2 = value; }
        public float weight3 { get => m_Weight3; set => m_Weight3 = value; }
        public int boneIndex0 { get => m_BoneIndex0; set => m_BoneIndex0 = value; }
        public int boneIndex1 { get => m_BoneIndex1; set => m_BoneIndex1 = value; }
        public int boneIndex2 { get => m_BoneIndex2; set => m_BoneIndex2 = value; }
        public int boneIndex3 { get => m_BoneIndex3; set => m_BoneIndex3 = value; }
        public bool Equals(BoneWeight o) => m_Weight0 == o.m_Weight0 && m_Weight1 == o.m_Weight1 && m_Weight2 == o.m_Weight2 && m_Weight3 == o.m_Weight3
            && m_BoneIndex0 == o.m_BoneIndex0 && m_BoneIndex1 == o.m_BoneIndex1 && m_BoneIndex2 == o.m_BoneIndex2 && m_BoneIndex3 == o.m_BoneIndex3;
        public override bool Equals(object other) => other is BoneWeight b && Equals(b);
        public override int GetHashCode() => HashCode.Combine(m_BoneIndex0, m_BoneIndex1, m_Weight0, m_Weight1);
        public static bool operator ==(BoneWeight a, BoneWeight b) => a.Equals(b);
        public static bool operator !=(BoneWeight a, BoneWeight b) => !a.Equals(b);
    }

    public sealed class Mesh : Object
    {
        [Serializable]
        internal class SubMesh { public int[] indices = new int[0]; public MeshTopology topology; }
        [Serializable]
        internal class UVSet { public Vector4[] data = new Vector4[0]; public int dimension = 2; }
        [Serializable]
        internal class BlendFrame { public float weight; public Vector3[] deltaVertices, deltaNormals, deltaTangents; }
        [Serializable]
        internal class BlendShape { public string name; public List<BlendFrame> frames = new List<BlendFrame>(); }

        [SerializeField] Vector3[] m_Vertices = new Vector3[0];
        [SerializeField] Vector3[] m_Normals = new Vector3[0];
        [SerializeField] Vector4[] m_Tangents = new Vector4[0];
        [SerializeField] Color[] m_Colors = new Color[0];
        [SerializeField] UVSet[] m_UVs = NewUVs();
        [SerializeField] List<SubMesh> m_SubMeshes = new List<SubMesh> { new SubMesh() };
        [SerializeField] BoneWeight[] m_BoneWeights = new BoneWeight[0];
        [SerializeField] Matrix4x4[] m_BindPoses = new Matrix4x4[0];
        [SerializeField] List<BlendShape> m_BlendShapes = new List<BlendShape>();
        [SerializeField] Bounds m_Bounds;
        /// <summary>
        /// The stub never checks the vertex count against this format. Unity logs an error and
        /// refuses a vertex array longer than 65535 entries while indexFormat is UInt16.
        /// </summary>
        [SerializeField] Rendering.IndexFormat m_IndexFormat = Rendering.IndexFormat.UInt16;
        [SerializeField] bool m_IsReadable = true;

        public Mesh() { }

        static UVSet[] NewUVs() { var a = new UVSet[8]; for (int i = 0; i < 8; i++) a[i] = new UVSet(); return a; }
        static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();

        public int vertexCount => m_Vertices.Length;
        public bool isReadable => m_IsReadable;
        public Rendering.IndexFormat indexFormat { get => m_IndexFormat; set => m_IndexFormat = value; }
        public Bounds bounds { get => m_Bounds; set => m_Bounds = value; }

        /// <summary>
        /// The getters here and below return data even after UploadMeshData(true) has cleared
        /// isReadable. Unity logs an error and gives an empty array for a mesh that is not
        /// readable.
        /// </summary>
        public Vector3[] vertices { get => Copy(m_Vertices); set => m_Vertices = Copy(value); }
        public Vector3[] normals { get => Copy(m_Normals); set => m_Normals = Copy(value); }
        public Vector4[] tangents { get => Copy(m_Tangents); set => m_Tangents = Copy(value); }
        public Color[] colors { get => Copy(m_Colors); set => m_Colors = Copy(value); }
        public Color32[] colors32 { get => m_Colors.Select(c => (Color32)c).ToArray(); set => m_Colors = (value ?? new Color32[0]).Select(c => (Color)c).ToArray(); }
        public BoneWeight[] boneWeights { get => Copy(m_BoneWeights); set => m_BoneWeights = Copy(value); }
        public Matrix4x4[] bindposes { get => Copy(m_BindPoses); set => m_BindPoses = Copy(value); }

        public void SetVertices(Vector3[] inVertices) => vertices = inVertices;
        public void SetVertices(List<Vector3> inVertices) => vertices = inVertices?.ToArray();
        public void GetVertices(List<Vector3> list) { list.Clear(); list.AddRange(m_Vertices); }
        public void SetNormals(Vector3[] inNormals) => normals = inNormals;
        public void SetNormals(List<Vector3> inNormals) => normals = inNormals?.ToArray();
        public void GetNormals(List<Vector3> list) { list.Clear(); list.AddRange(m_Normals); }
        public void SetTangents(Vector4[] inTangents) => tangents = inTangents;
        public void SetTangents(List<Vector4> inTangents) => tangents = inTangents?.ToArray();
        public void SetColors(Color[] inColors) => colors = inColors;
        public void SetColors(List<Color> inColors) => colors = inColors?.ToArray();
        public void SetColors(List<Color32> inColors) => colors32 = inColors?.ToArray();
        public void GetColors(List<Color> list) { list.Clear(); list.AddRange(m_Colors); }

        // ---- UV channels ----
        Vector2[] UVsAsVector2(int channel) => m_UVs[channel].data.Select(v => new Vector2(v.x, v.y)).ToArray();
        void SetUV(int ch, IEnumerable<Vector4> data, int dim) => m_UVs[ch] = new UVSet { data = data?.ToArray() ?? new Vector4[0], dimension = dim };
        public Vector2[] uv { get => UVsAsVector2(0); set => SetUVs(0, value); }
        public Vector2[] uv2 { get => UVsAsVector2(1); set => SetUVs(1, value); }
        public Vector2[] uv3 { get => UVsAsVector2(2); set => SetUVs(2, value); }
        public Vector2[] uv4 { get => UVsAsVector2(3); set => SetUVs(3, value); }
        public Vector2[] uv5 { get => UVsAsVector2(4); set => SetUVs(4, value); }
        public Vector2[] uv6 { get => UVsAsVector2(5); set => SetUVs(5, value); }
        public Vector2[] uv7 { get => UVsAsVector2(6); set => SetUVs(6, value); }
        public Vector2[] uv8 { get => UVsAsVector2(7); set => SetUVs(7, value); }
        public void SetUVs(int channel, Vector2[] uvs) => SetUV(channel, uvs?.Select(v => new Vector4(v.x, v.y, 0, 0)), 2);
        public void SetUVs(int channel, List<Vector2> uvs) => SetUVs(channel, uvs?.ToArray());
        public void SetUVs(int channel, Vector3[] uvs) => SetUV(channel, uvs?.Select(v => new Vector4(v.x, v.y, v.z, 0)), 3);
        public void SetUVs(int channel, List<Vector3> uvs) => SetUVs(channel, uvs?.ToArray());
        public void SetUVs(int channel, Vector4[] uvs) => SetUV(channel, uvs, 4);
        public void SetUVs(int channel, List<Vector4> uvs) => SetUV(channel, uvs, 4);
        public void GetUVs(int channel, List<Vector2> uvs) { uvs.Clear(); uvs.AddRange(UVsAsVector2(channel)); }
        public void GetUVs(int channel, List<Vector3> uvs) { uvs.Clear(); uvs.AddRange(m_UVs[channel].data.Select(v => new Vector3(v.x, v.y, v.z))); }
        public void GetUVs(int channel, List<Vector4> uvs) { uvs.Clear(); uvs.AddRange(m_UVs[channel].data); }

        // ---- indices and sub-meshes ----
        public int subMeshCount
        {
            get => m_SubMeshes.Count;
            set
            {
                while (m_SubMeshes.Count < value) m_SubMeshes.Add(new SubMesh());
                if (value >= 0 && m_SubMeshes.Count > value) m_SubMeshes.RemoveRange(value, m_SubMeshes.Count - value);
            }
        }
        public int[] triangles
        {
            get => m_SubMeshes.Where(s => s.topology == MeshTopology.Triangles).SelectMany(s => s.indices).ToArray();
            // Indices are stored unchecked. Unity logs an error and keeps the old triangles when
            // the length is not a multiple of three or an index lies outside vertexCount.
            set { m_SubMeshes = new List<SubMesh> { new SubMesh { indices = Copy(value) } }; RecalculateBounds(); }
        }
        SubMesh Sub(int i)
        {
            if (i < 0 || i >= m_SubMeshes.Count) throw new IndexOutOfRangeException("Specified submesh (" + i + ") is out of range. Must be less than subMeshCount (" + m_SubMeshes.Count + ").");
            return m_SubMeshes[i];
        }
        public int[] GetTriangles(int submesh) { var s = Sub(submesh); return s.topology == MeshTopology.Triangles ? Copy(s.indices) : new int[0]; }
        public void GetTriangles(List<int> list, int submesh) { list.Clear(); list.AddRange(GetTriangles(submesh)); }
        public int[] GetIndices(int submesh) => Copy(Sub(submesh).indices);
        public void GetIndices(List<int> list, int submesh) { list.Clear(); list.AddRange(Sub(submesh).indices); }
        public MeshTopology GetTopology(int submesh) => Sub(submesh).topology;
        public uint GetIndexCount(int submesh) => (uint)Sub(submesh).indices.Length;
        public void SetTriangles(int[] tris, int submesh) => SetTriangles(tris, submesh, true);
        public void SetTriangles(int[] tris, int submesh, bool calculateBounds)
        {
            // A submesh index at or past subMeshCount silently grows the list here. Unity logs an
            // out-of-bounds error and sets nothing, so callers must raise subMeshCount first.
            if (submesh >= m_SubMeshes.Count) subMeshCount = submesh + 1;
            m_SubMeshes[submesh] = new SubMesh { indices = Copy(tris) };
            if (calculateBounds) RecalculateBounds();
        }
        public void SetTriangles(List<int> tris, int submesh) => SetTriangles(tris?.ToArray(), submesh, true);
        public void SetIndices(int[] indices, MeshTopology topology, int submesh) => SetIndices(indices, topology, submesh, true);
        public void SetIndices(int[] indices, MeshTopology topology, int submesh, bool calculateBounds)
        {
            // This grows the submesh list just as SetTriangles does. Unity instead reports an
            // error for a submesh index at or past subMeshCount.
            if (submesh >= m_SubMeshes.Count) subMeshCount = submesh + 1;
            m_SubMeshes[submesh] = new SubMesh { indices = Copy(indices), topology = topology };
            if (calculateBounds) RecalculateBounds();
        }

        // ---- blend shapes ----
        public int blendShapeCount => m_BlendShapes.Count;
        public string GetBlendShapeName(int shapeIndex) => BlendAt(shapeIndex).name;
        public int GetBlendShapeIndex(string blendShapeName) => m_BlendShapes.FindIndex(b => b.name == blendShapeName);
        public int GetBlendShapeFrameCount(int shapeIndex) => BlendAt(shapeIndex).frames.Count;
        public float GetBlendShapeFrameWeight(int shapeIndex, int frameIndex) => BlendAt(shapeIndex).frames[frameIndex].weight;
        BlendShape BlendAt(int i)
        {
            if (i < 0 || i >= m_BlendShapes.Count) throw new ArgumentOutOfRangeException(nameof(i), "Blend shape index out of range.");
            return m_BlendShapes[i];
        }
        public void AddBlendShapeFrame(string shapeName, float frameWeight, Vector3[] deltaVertices, Vector3[] deltaNormals, Vector3[] deltaTangents)
        {
            if (deltaVertices == null || deltaVertices.Length != m_Vertices.Length) throw new ArgumentException("Mesh.AddBlendShapeFrame: wrong length of deltaVertices array!");
            var shape = m_BlendShapes.FirstOrDefault(b => b.name == shapeName);
            if (shape == null) m_BlendShapes.Add(shape = new BlendShape { name = shapeName });
            else if (shape.frames.Count > 0 && shape.frames[shape.frames.Count - 1].weight >= frameWeight)
                throw new ArgumentException("Mesh.AddBlendShapeFrame: frame weight must be greater than the previous frame's weight.");
            shape.frames.Add(new BlendFrame { weight = frameWeight, deltaVertices = Copy(deltaVertices), deltaNormals = deltaNormals == null ? null : Copy(deltaNormals), deltaTangents = deltaTangents == null ? null : Copy(deltaTangents) });
        }
        public void GetBlendShapeFrameVertices(int shapeIndex, int frameIndex, Vector3[] deltaVertices, Vector3[] deltaNormals, Vector3[] deltaTangents)
        {
            var f = BlendAt(shapeIndex).frames[frameIndex];
            void Fill(Vector3[] src, Vector3[] dst) { if (dst == null) return; for (int i = 0; i < dst.Length; i++) dst[i] = src != null && i < src.Length ? src[i] : Vector3.zero; }
            Fill(f.deltaVertices, deltaVertices); Fill(f.deltaNormals, deltaNormals); Fill(f.deltaTangents, deltaTangents);
        }
        public void ClearBlendShapes() => m_BlendShapes.Clear();

        // ---- maintenance ----
        public void Clear() => Clear(true);
        /// <summary>
        /// keepVertexLayout is ignored and everything except bind poses is emptied. In Unity,
        /// passing false also resets the vertex attribute layout, while true keeps it.
        /// </summary>
        public void Clear(bool keepVertexLayout)
        {
            m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_Tangents = new Vector4[0]; m_Colors = new Color[0];
            m_UVs = NewUVs(); m_SubMeshes = new List<SubMesh> { new SubMesh() }; m_BoneWeights = new BoneWeight[0];
            m_BlendShapes.Clear(); m_Bounds = default;
        }
        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { m_Bounds = default; return; }
            Vector3 min = m_Vertices[0], max = m_Vertices[0];
            foreach (var v in m_Vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            var b = new Bounds(); b.SetMinMax(min, max); m_Bounds = b;
        }
        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            foreach (var s in m_SubMeshes.Where(s => s.topology == MeshTopology.Triangles))
                for (int i = 0; i + 2 < s.indices.Length; i += 3)
                {
                    int a = s.indices[i], b = s.indices[i + 1], c = s.indices[i + 2];
                    var face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                    n[a] += face; n[b] += face; n[c] += face;
                }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }
        public void RecalculateTangents()
        {
            var uv = UVsAsVector2(0);
            var tan = new Vector3[m_Vertices.Length]; var bit = new Vector3[m_Vertices.Length];
            if (uv.Length == m_Vertices.Length)
                foreach (var s in m_SubMeshes.Where(s => s.topology == MeshTopology.Triangles))
                    for (int i = 0; i + 2 < s.indices.Length; i += 3)
                    {
                        int a = s.indices[i], b = s.indices[i + 1], c = s.indices[i + 2];
                        Vector3 e1 = m_Vertices[b] - m_Vertices[a], e2 = m_Vertices[c] - m_Vertices[a];
                        Vector2 d1 = uv[b] - uv[a], d2 = uv[c] - uv[a];
                        float det = d1.x * d2.y - d2.x * d1.y;
                        float r = Mathf.Abs(det) < 1e-12f ? 0f : 1f / det;
                        var t = (e1 * d2.y - e2 * d1.y) * r; var bt = (e2 * d1.x - e1 * d2.x) * r;
                        tan[a] += t; tan[b] += t; tan[c] += t; bit[a] += bt; bit[b] += bt; bit[c] += bt;
                    }
            var result = new Vector4[m_Vertices.Length];
            for (int i = 0; i < result.Length; i++)
            {
                var nrm = i < m_Normals.Length ? m_Normals[i] : Vector3.up;
                var t = (tan[i] - nrm * Vector3.Dot(nrm, tan[i])).normalized;
                if (t == Vector3.zero) t = Vector3.Cross(nrm, Mathf.Abs(nrm.y) < 0.99f ? Vector3.up : Vector3.right).normalized;
                float w = Vector3.Dot(Vector3.Cross(nrm, t), bit[i]) < 0f ? -1f : 1f;
                result[i] = new Vector4(t.x, t.y, t.z, w);
            }
            m_Tangents = result;
        }
        /// <summary>
        /// Empty here. Unity's Optimize reorders vertices and indices for rendering, so the order
        /// of data read back afterwards can change there but never here.
        /// </summary>
        public void Optimize() { }
        public void MarkDynamic() { }
        /// <summary>
        /// Only readability is changed, and nothing is freed. Unity uploads the data to the GPU
        /// and, when asked, releases the CPU copy.
        /// </summary>
        public void UploadMeshData(bool markNoLongerReadable) { if (markNoLongerReadable) m_IsReadable = false; }

        // ---- built-in primitives (the meshes GameObject.CreatePrimitive uses) ----
        internal static Mesh Primitive(PrimitiveType type)
        {
            var m = new Mesh();
            switch (type)
            {
                case PrimitiveType.Cube: BuildCube(m); m.name = "Cube"; break;
                case PrimitiveType.Quad: BuildQuad(m); m.name = "Quad"; break;
                case PrimitiveType.Plane: BuildPlane(m); m.name = "Plane"; break;
                case PrimitiveType.Sphere: BuildLathe(m, 24, 16, 0f, false); m.name = "Sphere"; break;
                case PrimitiveType.Capsule: BuildLathe(m, 24, 16, 1f, false); m.name = "Capsule"; break;
                default: BuildLathe(m, 24, 1, 1f, true); m.name = "Cylinder"; break;
            }
            m.RecalculateBounds();
            m.RecalculateTangents();
            return m;
        }

        /// <summary>A named built-in mesh ("Cube.fbx", "Quad.fbx", ...) for Resources.GetBuiltinResource.</summary>
        internal static Mesh Builtin(string fileName)
        {
            var n = System.IO.Path.GetFileNameWithoutExtension(fileName ?? "");
            return Enum.TryParse<PrimitiveType>(n, true, out var t) ? Primitive(t) : null;
        }

        static void BuildCube(Mesh m)
        {
            var v = new List<Vector3>(); var nr = new List<Vector3>(); var uv = new List<Vector2>(); var tri = new List<int>();
            Vector3[] dirs = { Vector3.forward, Vector3.back, Vector3.up, Vector3.down, Vector3.right, Vector3.left };
            foreach (var n in dirs)
            {
                var up = Mathf.Abs(n.y) > 0.5f ? Vector3.forward : Vector3.up;
                var right = Vector3.Cross(up, n);
                int b = v.Count;
                Vector3 c = n * 0.5f;
                v.Add(c - right * 0.5f - up * 0.5f); v.Add(c + right * 0.5f - up * 0.5f); v.Add(c + right * 0.5f + up * 0.5f); v.Add(c - right * 0.5f + up * 0.5f);
                uv.Add(new Vector2(0, 0)); uv.Add(new Vector2(1, 0)); uv.Add(new Vector2(1, 1)); uv.Add(new Vector2(0, 1));
                for (int i = 0; i < 4; i++) nr.Add(n);
                tri.AddRange(new[] { b, b + 2, b + 1, b, b + 3, b + 2 });
            }
            m.vertices = v.ToArray(); m.normals = nr.ToArray(); m.uv = uv.ToArray(); m.triangles = tri.ToArray();
        }

        static void BuildQuad(Mesh m)
        {
            m.vertices = new[] { new Vector3(-0.5f, -0.5f, 0), new Vector3(0.5f, -0.5f, 0), new Vector3(-0.5f, 0.5f, 0), new Vector3(0.5f, 0.5f, 0) };
            m.normals = Enumerable.Repeat(Vector3.back, 4).ToArray();
            m.uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
            m.triangles = new[] { 0, 3, 1, 3, 0, 2 };
        }

        static void BuildPlane(Mesh m)
        {
            const int n = 10;
            var v = new List<Vector3>(); var uv = new List<Vector2>(); var tri = new List<int>();
            for (int z = 0; z <= n; z++)
                for (int x = 0; x <= n; x++)
                {
                    v.Add(new Vector3(5f - x, 0, 5f - z));
                    uv.Add(new Vector2((float)x / n, (float)z / n));
                }
            for (int z = 0; z < n; z++)
                for (int x = 0; x < n; x++)
                {
                    int a = z * (n + 1) + x, b = a + 1, c = a + n + 1, d = c + 1;
                    tri.AddRange(new[] { a, b, c, b, d, c });
                }
            m.vertices = v.ToArray(); m.uv = uv.ToArray(); m.triangles = tri.ToArray();
            m.normals = Enumerable.Repeat(Vector3.up, v.Count).ToArray();
        }

        /// <summary>Sphere (halfHeight 0), capsule (halfHeight 0.5 between the caps) or cylinder (caps flat), radius 0.5.</summary>
        static void BuildLathe(Mesh m, int segments, int rings, float cylinderHeight, bool flatCaps)
        {
            var v = new List<Vector3>(); var nr = new List<Vector3>(); var uv = new List<Vector2>(); var tri = new List<int>();
            const float r = 0.5f;
            if (flatCaps)
            {
                // side
                for (int y = 0; y <= 1; y++)
                    for (int s = 0; s <= segments; s++)
                    {
                        float a = 2 * Mathf.PI * s / segments;
                        var dir = new Vector3(Mathf.Cos(a), 0, Mathf.Sin(a));
                        v.Add(dir * r + Vector3.up * (y == 0 ? -cylinderHeight : cylinderHeight)); nr.Add(dir); uv.Add(new Vector2((float)s / segments, y));
                    }
                for (int s = 0; s < segments; s++) { int a = s, b = s + 1, c = s + segments + 1, d = c + 1; tri.AddRange(new[] { a, c, b, b, c, d }); }
                // caps
                foreach (var sign in new[] { 1f, -1f })
                {
                    int centre = v.Count;
                    v.Add(Vector3.up * cylinderHeight * sign); nr.Add(Vector3.up * sign); uv.Add(new Vector2(0.5f, 0.5f));
                    for (int s = 0; s <= segments; s++)
                    {
                        float a = 2 * Mathf.PI * s / segments;
                        v.Add(new Vector3(Mathf.Cos(a) * r, cylinderHeight * sign, Mathf.Sin(a) * r)); nr.Add(Vector3.up * sign);
                        uv.Add(new Vector2(0.5f + Mathf.Cos(a) * 0.5f, 0.5f + Mathf.Sin(a) * 0.5f));
                    }
                    for (int s = 0; s < segments; s++)
                        if (sign > 0) tri.AddRange(new[] { centre, centre + s + 2, centre + s + 1 });
                        else tri.AddRange(new[] { centre, centre + s + 1, centre + s + 2 });
                }
            }
            else
            {
                float half = cylinderHeight * 0.5f;
                var rows = new List<(int ring, float offset)>();
                if (half <= 0) for (int ring = 0; ring <= rings; ring++) rows.Add((ring, 0f));
                else
                {
                    for (int ring = 0; ring <= rings / 2; ring++) rows.Add((ring, half));
                    for (int ring = rings / 2; ring <= rings; ring++) rows.Add((ring, -half));
                }
                for (int row = 0; row < rows.Count; row++)
                {
                    float phi = Mathf.PI * rows[row].ring / rings; // 0 at the top
                    float y = Mathf.Cos(phi), rad = Mathf.Sin(phi);
                    for (int s = 0; s <= segments; s++)
                    {
                        float a = 2 * Mathf.PI * s / segments;
                        var dir = new Vector3(Mathf.Cos(a) * rad, y, Mathf.Sin(a) * rad);
                        v.Add(dir * r + Vector3.up * rows[row].offset); nr.Add(dir); uv.Add(new Vector2((float)s / segments, 1f - (float)row / (rows.Count - 1)));
                    }
                }
                for (int row = 0; row + 1 < rows.Count; row++)
                    for (int s = 0; s < segments; s++)
                    {
                        int a = row * (segments + 1) + s, b = a + 1, c = a + segments + 1, d = c + 1;
                        tri.AddRange(new[] { a, b, c, b, d, c });
                    }
            }
            m.vertices = v.ToArray(); m.normals = nr.ToArray(); m.uv = uv.ToArray(); m.triangles = tri.ToArray();
        }
    }
}
