// Stand-in for the Unity engine: meshes, renderers, materials, textures and sprites (plain, nothing drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private int[] m_Triangles = new int[0];
        private Vector3[] m_Normals = new Vector3[0];
        private Vector2[] m_Uv = new Vector2[0];
        private Bounds m_Bounds;

        public Mesh()
        {
        }

        // Resizing the vertices resizes the other vertex attributes with them.
        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set
            {
                bool wasEmpty = m_Vertices.Length == 0;
                m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
                if (m_Normals.Length > 0 && m_Normals.Length != m_Vertices.Length)
                {
                    Array.Resize(ref m_Normals, m_Vertices.Length);
                }
                if (m_Uv.Length > 0 && m_Uv.Length != m_Vertices.Length)
                {
                    Array.Resize(ref m_Uv, m_Vertices.Length);
                }
                if (wasEmpty)
                {
                    RecalculateBounds();
                }
            }
        }

        public int[] triangles
        {
            get { return (int[])m_Triangles.Clone(); }
            set
            {
                int[] tris = value ?? new int[0];
                if (tris.Length % 3 != 0)
                {
                    Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
                    return;
                }
                foreach (int index in tris)
                {
                    if (index < 0 || index >= m_Vertices.Length)
                    {
                        Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                        return;
                    }
                }
                m_Triangles = (int[])tris.Clone();
                RecalculateBounds();
            }
        }

        public Vector3[] normals
        {
            get { return (Vector3[])m_Normals.Clone(); }
            set { m_Normals = Attribute(value, "normals") ?? m_Normals; }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])m_Uv.Clone(); }
            set { m_Uv = Attribute(value, "uv") ?? m_Uv; }
        }

        internal Bounds bounds
        {
            get { return m_Bounds; }
        }

        private T[] Attribute<T>(T[] value, string what)
        {
            if (value == null || value.Length == 0)
            {
                return new T[0];
            }
            if (value.Length != m_Vertices.Length)
            {
                Debug.LogError("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
                return null;
            }
            return (T[])value.Clone();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                m_Bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Vector3 lo = m_Vertices[0];
            Vector3 hi = m_Vertices[0];
            foreach (Vector3 v in m_Vertices)
            {
                lo = new Vector3(Math.Min(lo.x, v.x), Math.Min(lo.y, v.y), Math.Min(lo.z, v.z));
                hi = new Vector3(Math.Max(hi.x, v.x), Math.Max(hi.y, v.y), Math.Max(hi.z, v.z));
            }
            m_Bounds = new Bounds((lo + hi) * 0.5f, hi - lo);
        }

        // Each vertex gets the area-weighted average of the normals of the triangles using it.
        // Vertices are not merged, so split edges stay hard.
        public void RecalculateNormals()
        {
            Vector3[] sums = new Vector3[m_Vertices.Length];
            for (int t = 0; t + 2 < m_Triangles.Length; t += 3)
            {
                int a = m_Triangles[t], b = m_Triangles[t + 1], c = m_Triangles[t + 2];
                Vector3 n = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                sums[a] += n;
                sums[b] += n;
                sums[c] += n;
            }
            for (int i = 0; i < sums.Length; i++)
            {
                sums[i] = sums[i].sqrMagnitude > 0f ? sums[i].normalized : Vector3.zero;
            }
            m_Normals = sums;
        }

        internal override Object InternalClone()
        {
            Mesh copy = (Mesh)base.InternalClone();
            copy.m_Vertices = (Vector3[])m_Vertices.Clone();
            copy.m_Triangles = (int[])m_Triangles.Clone();
            copy.m_Normals = (Vector3[])m_Normals.Clone();
            copy.m_Uv = (Vector2[])m_Uv.Clone();
            return copy;
        }

        // Unity-sized primitives; triangles wind clockwise seen from outside, as Unity's do.
        internal static Mesh CreatePrimitiveMesh(PrimitiveType type)
        {
            Builder b = new Builder();
            switch (type)
            {
                case PrimitiveType.Cube:
                    Vector3[] axes = { Vector3.right, Vector3.left, Vector3.up, Vector3.down, Vector3.forward, Vector3.back };
                    foreach (Vector3 n in axes)
                    {
                        Vector3 u = Math.Abs(n.y) > 0.5f ? Vector3.right : Vector3.up;
                        Vector3 v = Vector3.Cross(n, u);
                        b.Quad(n * 0.5f, u * 0.5f, v * 0.5f, n);
                    }
                    break;
                case PrimitiveType.Quad:
                    b.Quad(Vector3.zero, Vector3.right * 0.5f, Vector3.up * 0.5f, Vector3.back);
                    break;
                case PrimitiveType.Plane:
                    b.Grid(10, 10f);
                    break;
                case PrimitiveType.Sphere:
                    b.Lathe(Arc(0.5f, 0f, 16, 90f, -90f), 24);
                    break;
                case PrimitiveType.Capsule:
                    List<Vector3> profile = Arc(0.5f, 0.5f, 8, 90f, 0f);
                    profile.AddRange(Arc(0.5f, -0.5f, 8, 0f, -90f));
                    b.Lathe(profile, 24);
                    break;
                default:
                    b.Lathe(new List<Vector3> { new Vector3(0f, 1f, 90f), new Vector3(0.5f, 1f, 90f) }, 24);
                    b.Lathe(new List<Vector3> { new Vector3(0.5f, 1f, 0f), new Vector3(0.5f, -1f, 0f) }, 24);
                    b.Lathe(new List<Vector3> { new Vector3(0.5f, -1f, -90f), new Vector3(0f, -1f, -90f) }, 24);
                    break;
            }
            Mesh mesh = new Mesh();
            mesh.name = type.ToString();
            mesh.vertices = b.vertices.ToArray();
            mesh.normals = b.normals.ToArray();
            mesh.uv = b.uv.ToArray();
            mesh.triangles = b.triangles.ToArray();
            return mesh;
        }

        // Profile points (radius, height, normal angle in degrees packed as x, y, z) along a circle arc
        // of the given radius centred at height y, from latitude a0 to a1.
        private static List<Vector3> Arc(float radius, float y, int steps, float a0, float a1)
        {
            List<Vector3> points = new List<Vector3>();
            for (int i = 0; i <= steps; i++)
            {
                float a = (a0 + (a1 - a0) * i / steps) * Mathf.Deg2Rad;
                float r = (float)Math.Cos(a) * radius;
                points.Add(new Vector3(Math.Abs(r) < 1e-6f ? 0f : r, y + (float)Math.Sin(a) * radius, a * Mathf.Rad2Deg));
            }
            return points;
        }

        private sealed class Builder
        {
            public readonly List<Vector3> vertices = new List<Vector3>();
            public readonly List<Vector3> normals = new List<Vector3>();
            public readonly List<Vector2> uv = new List<Vector2>();
            public readonly List<int> triangles = new List<int>();

            private void Triangle(int a, int b, int c, Vector3 outward)
            {
                Vector3 n = Vector3.Cross(vertices[b] - vertices[a], vertices[c] - vertices[a]);
                if (n.sqrMagnitude < 1e-12f)
                {
                    return;
                }
                if (Vector3.Dot(n, outward) < 0f)
                {
                    int t = b;
                    b = c;
                    c = t;
                }
                triangles.Add(a);
                triangles.Add(b);
                triangles.Add(c);
            }

            private int Vertex(Vector3 p, Vector3 n, Vector2 t)
            {
                vertices.Add(p);
                normals.Add(n);
                uv.Add(t);
                return vertices.Count - 1;
            }

            public void Quad(Vector3 centre, Vector3 halfU, Vector3 halfV, Vector3 normal)
            {
                int i0 = Vertex(centre - halfU - halfV, normal, new Vector2(0f, 0f));
                int i1 = Vertex(centre + halfU - halfV, normal, new Vector2(1f, 0f));
                int i2 = Vertex(centre - halfU + halfV, normal, new Vector2(0f, 1f));
                int i3 = Vertex(centre + halfU + halfV, normal, new Vector2(1f, 1f));
                Triangle(i0, i3, i1, normal);
                Triangle(i3, i0, i2, normal);
            }

            public void Grid(int cells, float size)
            {
                int start = vertices.Count;
                for (int z = 0; z <= cells; z++)
                {
                    for (int x = 0; x <= cells; x++)
                    {
                        Vertex(new Vector3(size * 0.5f - size * x / cells, 0f, size * 0.5f - size * z / cells), Vector3.up,
                            new Vector2((float)x / cells, (float)z / cells));
                    }
                }
                for (int z = 0; z < cells; z++)
                {
                    for (int x = 0; x < cells; x++)
                    {
                        int a = start + z * (cells + 1) + x;
                        Triangle(a, a + 1, a + cells + 2, Vector3.up);
                        Triangle(a, a + cells + 2, a + cells + 1, Vector3.up);
                    }
                }
            }

            // A surface of revolution about the y axis; each profile point is (radius, height, latitude
            // of its normal in degrees).
            public void Lathe(List<Vector3> profile, int segments)
            {
                int start = vertices.Count;
                for (int i = 0; i < profile.Count; i++)
                {
                    float lat = profile[i].z * Mathf.Deg2Rad;
                    for (int j = 0; j <= segments; j++)
                    {
                        float a = 2f * Mathf.PI * j / segments;
                        float c = (float)Math.Cos(a), s = (float)Math.Sin(a);
                        Vector3 n = new Vector3((float)Math.Cos(lat) * c, (float)Math.Sin(lat), (float)Math.Cos(lat) * s);
                        Vertex(new Vector3(profile[i].x * c, profile[i].y, profile[i].x * s), n.normalized,
                            new Vector2((float)j / segments, 1f - (float)i / (profile.Count - 1)));
                    }
                }
                for (int i = 0; i + 1 < profile.Count; i++)
                {
                    for (int j = 0; j < segments; j++)
                    {
                        int a = start + i * (segments + 1) + j;
                        int b = a + 1;
                        int c = a + segments + 1;
                        int d = c + 1;
                        Vector3 outward = normals[a] + normals[b] + normals[c] + normals[d];
                        Triangle(a, b, d, outward);
                        Triangle(a, d, c, outward);
                    }
                }
            }
        }
    }

    public class MeshFilter : Component
    {
        private Mesh m_Mesh;

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set { m_Mesh = value; }
        }
    }

    public class Renderer : Component
    {
        private Material m_Material;

        public Material sharedMaterial
        {
            get { return m_Material; }
            set { m_Material = value; }
        }

        // The first read makes a copy of the shared material that belongs to this renderer alone.
        public Material material
        {
            get
            {
                if (Alive(m_Material) && !ReferenceEquals(m_Material.m_Owner, this))
                {
                    Material copy = new Material(m_Material);
                    copy.name = m_Material.name + " (Instance)";
                    copy.m_Owner = this;
                    m_Material = copy;
                }
                return m_Material;
            }
            set { m_Material = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        private Sprite m_Sprite;

        public Sprite sprite
        {
            set { m_Sprite = value; }
        }
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] m_Positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            m_Positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            if (index < 0 || index >= m_Positions.Length)
            {
                Debug.LogError("LineRenderer.GetPosition index out of bounds!");
                return Vector3.zero;
            }
            return m_Positions[index];
        }
    }

    public class Material : Object
    {
        private Color m_Color = Color.white;
        private Texture m_MainTexture;
        // The renderer this material is the instance copy of (Renderer.material), if any.
        internal Renderer m_Owner;

        /// <summary>
        /// The shader argument is ignored and no shader is kept, unlike Unity, where a material
        /// built this way holds that shader and reports it through Material.shader.
        /// </summary>
        public Material(Shader shader)
        {
        }

        internal Material(Material source)
        {
            name = source.name;
            m_Color = source.m_Color;
            m_MainTexture = source.m_MainTexture;
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public Texture mainTexture
        {
            get { return m_MainTexture; }
            set { m_MainTexture = value; }
        }

        internal override Object InternalClone()
        {
            Material copy = (Material)base.InternalClone();
            copy.m_Owner = null;
            return copy;
        }
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        private Shader()
        {
        }

        // Every name gives a shader here: the stand-in has no shader list to miss.
        public static Shader Find(string name)
        {
            Shader shader;
            // A name with no cached live shader gets a new one instead of the null that Unity
            // returns for an unknown shader. A null name gets a fresh, uncached shader with an
            // empty name on every call.
            if (name == null || !s_Shaders.TryGetValue(name, out shader) || !Alive(shader))
            {
                shader = new Shader();
                shader.name = name ?? "";
                if (name != null)
                {
                    s_Shaders[name] = shader;
                }
            }
            return shader;
        }
    }

    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;

        internal Texture()
        {
        }

        public virtual int width
        {
            get { return m_Width; }
        }

        public virtual int height
        {
            get { return m_Height; }
        }
    }

    public sealed class Texture2D : Texture
    {
        /// <summary>
        /// Only the two sizes are stored and no pixel memory exists, unlike Unity, where this
        /// constructor allocates an RGBA32 texture with mipmaps whose pixels can be read and
        /// written.
        /// </summary>
        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }
    }

    public sealed class Sprite : Object
    {
        private Sprite()
        {
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The texture, rect and pivot are all ignored, so the returned sprite carries none of
            // them, unlike Unity, whose Sprite.Create builds the sprite from that part of the
            // texture around that pivot.
            return new Sprite();
        }
    }

    public class TextMesh : Component
    {
        private string m_Text = "";
        private Color m_Color = Color.white;

        public string text
        {
            set { m_Text = value; }
        }

        public Color color
        {
            set { m_Color = value; }
        }
    }

    // Editor drawing: nothing is drawn in the stand-in.
    public static class Gizmos
    {
        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }
}
