// Stands in for UnityEngine's rendering types (Renderer, Mesh, Material, Texture2D, particles, lines, trails, GL, QualitySettings): state held, nothing drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

	public class Shader : Object
	{
		/// <summary>
		/// A new shader is returned for any name, even one that exists nowhere, unlike Unity, which
		/// returns null when no shader by that name is found.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture
	{
		Color[] pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width; this.height = height;
			pixels = new Color[width * height];
		}

		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color; }
		public Color[] GetPixels() => (Color[])pixels.Clone();
		public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }
		public void Apply() { }
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();

		public Shader shader { get; set; }
		public Vector2 mainTextureScale { get; set; } = Vector2.one;
		public Vector2 mainTextureOffset { get; set; }

		public Material(Shader shader) { this.shader = shader; }

		public Material(Material source)
		{
			name = source.name; shader = source.shader;
			mainTextureScale = source.mainTextureScale; mainTextureOffset = source.mainTextureOffset;
			foreach (var kv in source.props) props[kv.Key] = kv.Value;
		}

		T Get<T>(string name, T fallback) => props.TryGetValue(name, out var v) && v is T t ? t : fallback;

		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

		/// <summary>
		/// _Color and _MainTex count as present on every material, whatever the shader, unlike
		/// Unity, where the answer depends on the shader's properties.
		/// </summary>
		public bool HasProperty(string name) => name == "_Color" || name == "_MainTex" || props.ContainsKey(name);
		public void SetColor(string name, Color value) => props[name] = value;
		public Color GetColor(string name) => Get(name, Color.white);
		public void SetFloat(string name, float value) => props[name] = value;
		public void SetTexture(string name, Texture value) => props[name] = value;
		public Texture GetTexture(string name) => Get<Texture>(name, null);
		public void SetVector(string name, Vector4 value) => props[name] = value;
	}

	public class Mesh : Object
	{
		Vector3[] verts = new Vector3[0];
		readonly List<int[]> subMeshes = new List<int[]> { new int[0] };

		public Vector3[] vertices { get => verts; set { verts = value ?? new Vector3[0]; RecalculateBounds(); } }
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Bounds bounds { get; set; }

		/// <summary>
		/// The setter checks no index against the vertex count, unlike Unity, which rejects
		/// triangle indices that point past the vertices.
		/// </summary>
		public int[] triangles
		{
			get => subMeshes.SelectMany(t => t).ToArray();
			set { subMeshes.Clear(); subMeshes.Add(value ?? new int[0]); }
		}

		public int subMeshCount
		{
			get => subMeshes.Count;
			set { while (subMeshes.Count < value) subMeshes.Add(new int[0]); if (value >= 1 && subMeshes.Count > value) subMeshes.RemoveRange(value, subMeshes.Count - value); }
		}

		public void SetTriangles(int[] tris, int submesh) => subMeshes[submesh] = tris ?? new int[0];

		public void RecalculateBounds()
		{
			if (verts.Length == 0) { bounds = new Bounds(); return; }
			var b = new Bounds(verts[0], Vector3.zero);
			foreach (var v in verts) b.Encapsulate(v);
			bounds = b;
		}

		public void Clear() { verts = new Vector3[0]; uv = new Vector2[0]; normals = new Vector3[0]; triangles = null; bounds = new Bounds(); }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
		/// <summary>
		/// The getter hands back the shared mesh itself, creating an empty one if none is set,
		/// unlike Unity, which gives each filter its own copy on first use.
		/// </summary>
		public Mesh mesh { get => sharedMesh ??= new Mesh(); set => sharedMesh = value; }
	}

	public class Renderer : Component
	{
		Material[] shared = new Material[0];
		[NonSerialized] bool instanced;

		public bool enabled { get; set; } = true;
		/// <summary>
		/// Visibility here means only enabled and active, unlike Unity, where it means seen by some
		/// camera.
		/// </summary>
		public bool isVisible => enabled && gameObject.activeInHierarchy;

		public Material[] sharedMaterials { get => (Material[])shared.Clone(); set => shared = (Material[])(value ?? new Material[0]).Clone(); }

		public Material sharedMaterial
		{
			get => shared.Length > 0 ? shared[0] : null;
			set { if (shared.Length == 0) shared = new Material[1]; shared[0] = value; }
		}

		// The first use of material(s) gives this renderer its own copies, as Unity does.
		public Material[] materials
		{
			get
			{
				if (!instanced)
				{
					shared = shared.Length == 0 ? new[] { new Material((Shader)null) } : shared.Select(m => m == null ? null : new Material(m)).ToArray();
					instanced = true;
				}
				return (Material[])shared.Clone();
			}
			set { sharedMaterials = value; instanced = true; }
		}

		public Material material { get => materials[0]; set { sharedMaterial = value; instanced = true; } }

		internal virtual Mesh BoundsMesh => GetComponent<MeshFilter>()?.sharedMesh;

		public Bounds bounds
		{
			get
			{
				var mesh = BoundsMesh;
				if (mesh == null) return new Bounds(transform.position, Vector3.zero);
				var lb = mesh.bounds;
				var b = new Bounds(transform.TransformPoint(lb.center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(lb.center + Vector3.Scale(lb.extents, new Vector3((i & 1) * 2 - 1, (i >> 1 & 1) * 2 - 1, (i >> 2) * 2 - 1))));
				return b;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
		internal override Mesh BoundsMesh => sharedMesh;
	}

	public class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[2];

		/// <summary>
		/// An index past the end grows the array, unlike Unity, which requires positionCount to be
		/// set first and rejects an index outside it.
		/// </summary>
		public void SetPosition(int index, Vector3 position) { if (index >= positions.Length) Array.Resize(ref positions, index + 1); positions[index] = position; }
	}

	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
	}

	public class ParticleSystem : Component
	{
		public float playbackSpeed { get; set; } = 1f;

		/// <summary>
		/// Play, Stop and Clear do nothing here, so no particle is ever emitted or removed.
		/// </summary>
		public void Play() { }
		public void Stop() { }
		public void Clear() { }
	}

	public class ParticleEmitter : Component
	{
		public void Emit() { }
	}

	public static class GL
	{
		public static bool invertCulling { get; set; }
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
	}

	public static class QualitySettings
	{
		public static int antiAliasing { get; set; }
	}
}
