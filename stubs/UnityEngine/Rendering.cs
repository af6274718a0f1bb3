// Stand-in for the game engine's rendering types: Camera, Mesh, renderers, Material, Shader, textures, colliders.
// They keep what is set on them; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public static Camera[] allCameras => Player.objects.Where(g => g.activeInHierarchy)
			.SelectMany(g => g.components.OfType<Camera>()).Where(c => c.enabled).ToArray();
		/// <summary>
		/// Unity's Camera.main gives only the first enabled camera tagged MainCamera, and null when
		/// there is none; this stub falls back to the first enabled camera with any tag.
		/// </summary>
		public static Camera main => allCameras.FirstOrDefault(c => c.gameObject.tag == "MainCamera") ?? allCameras.FirstOrDefault();
	}

	public class Collider : Component { }

	public class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;
		public Vector3 center { get; set; }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Unity's Shader.Find gives null for a shader it does not know; this stub always returns a
		/// new shader with the name asked for.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
		public Shader shader { get; set; }
		public void SetTexture(string name, Texture t) => props[name] = t;
		public Texture GetTexture(string name) => props.TryGetValue(name, out var t) ? t as Texture : null;
		public void SetVector(string name, Vector4 v) => props[name] = v;
		public void SetFloat(string name, float v) => props[name] = v;
	}

	public enum TextureFormat { RGBA32 = 4 }

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		Color32[][] mips;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			int n = 1;
			if (mipmap) for (int m = Math.Max(width, height); m > 1; m /= 2) n++;
			mips = new Color32[n][];
			for (int i = 0; i < n; i++) mips[i] = new Color32[MipW(i) * MipH(i)];
		}

		int MipW(int level) => Math.Max(1, width >> level);
		int MipH(int level) => Math.Max(1, height >> level);

		public void SetPixels32(Color32[] colors, int miplevel = 0) => Array.Copy(colors, mips[miplevel], Math.Min(colors.Length, mips[miplevel].Length));
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel = 0)
		{
			int w = MipW(miplevel), h = MipH(miplevel);
			if (x < 0 || y < 0 || x + blockWidth > w || y + blockHeight > h) throw new ArgumentException("Texture rectangle is out of bounds");
			var r = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					r[j * blockWidth + i] = mips[miplevel][(y + j) * w + x + i];
			return r;
		}

		// updateMipmaps: each level below 0 becomes the 2x2 box average of the level above.
		public void Apply(bool updateMipmaps = true)
		{
			if (!updateMipmaps) return;
			for (int l = 1; l < mips.Length; l++)
			{
				int w = MipW(l), h = MipH(l), pw = MipW(l - 1), ph = MipH(l - 1);
				for (int y = 0; y < h; y++)
					for (int x = 0; x < w; x++)
					{
						int r = 0, g = 0, b = 0, a = 0, n = 0;
						for (int dy = 0; dy < 2; dy++)
							for (int dx = 0; dx < 2; dx++)
							{
								int sx = Math.Min(x * 2 + dx, pw - 1), sy = Math.Min(y * 2 + dy, ph - 1);
								var c = mips[l - 1][sy * pw + sx];
								r += c.r; g += c.g; b += c.b; a += c.a; n++;
							}
						mips[l][y * w + x] = new Color32((byte)(r / n), (byte)(g / n), (byte)(b / n), (byte)(a / n));
					}
			}
		}
	}

	public class Mesh : Object
	{
		readonly List<int[]> strips = new List<int[]>();
		Vector3[] verts = new Vector3[0];
		// Setting the vertices recalculates the bounds, as the engine does.
		public Vector3[] vertices
		{
			get => verts;
			set
			{
				verts = value;
				var b = new Bounds(value.Length > 0 ? value[0] : Vector3.zero, Vector3.zero);
				foreach (var v in value) b.Encapsulate(v);
				bounds = b;
			}
		}
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector4[] tangents { get; set; } = new Vector4[0];
		public Color32[] colors32 { get; set; } = new Color32[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Vector2[] uv2 { get; set; } = new Vector2[0];
		public BoneWeight[] boneWeights { get; set; } = new BoneWeight[0];
		public Matrix4x4[] bindposes { get; set; } = new Matrix4x4[0];
		public Bounds bounds { get; private set; }
		public int vertexCount => vertices.Length;
		public int subMeshCount
		{
			get => strips.Count;
			set { while (strips.Count < value) strips.Add(new int[0]); if (strips.Count > value) strips.RemoveRange(value, strips.Count - value); }
		}
		public void SetTriangleStrip(int[] triangles, int submesh) { subMeshCount = Math.Max(subMeshCount, submesh + 1); strips[submesh] = triangles; }
		public int[] GetIndices(int submesh) => strips[submesh];
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
	}

	public class Renderer : Component
	{
		public Material[] sharedMaterials { get; set; } = new Material[0];
		public Material sharedMaterial { get => sharedMaterials.FirstOrDefault(); set => sharedMaterials = new[] { value }; }
	}

	public enum SkinQuality { Auto = 0, Bone1 = 1, Bone2 = 2, Bone4 = 4 }

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
		public Transform[] bones { get; set; } = new Transform[0];
		public Transform rootBone { get; set; }
		public SkinQuality quality { get; set; }

		// The mesh's bounds in world space through this renderer's transform.
		public Bounds bounds
		{
			get
			{
				if (sharedMesh == null) return new Bounds(transform.position, Vector3.zero);
				var mb = sharedMesh.bounds;
				Vector3 mn = mb.min, mx = mb.max;
				var b = new Bounds(transform.TransformPoint(mn), Vector3.zero);
				for (int i = 1; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(new Vector3((i & 1) != 0 ? mx.x : mn.x, (i & 2) != 0 ? mx.y : mn.y, (i & 4) != 0 ? mx.z : mn.z)));
				return b;
			}
		}
	}
}
