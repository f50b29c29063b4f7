// Stand-in for Unity's rendering classes (Renderer, MeshRenderer, SpriteRenderer, MeshFilter, Mesh, Material, Shader,
// Texture, Texture2D, ParticleSystem): nothing is drawn, but materials keep their values and renderers their bounds.
using System.Collections.Immutable;

namespace UnityEngine {
	/// <summary>Draws its object with a material; reading material hands out a copy of the shared one once, as Unity does.</summary>
	public class Renderer : Component {
		Material _sharedMaterial;
		// A copy of the object shares the material until it reads material itself.
		[System.NonSerialized] bool _ownsMaterial;

		public Material sharedMaterial { get => _sharedMaterial; set { _sharedMaterial = value; _ownsMaterial = false; } }
		public Material material {
			get {
				if (!_ownsMaterial && _sharedMaterial != null) {
					_sharedMaterial = new Material(_sharedMaterial) { name = _sharedMaterial.name + " (Instance)" };
					_ownsMaterial = true;
				}
				return _sharedMaterial;
			}
			set { _sharedMaterial = value; _ownsMaterial = value != null; }
		}
		/// <summary>World-space box of what is drawn.</summary>
		public Bounds bounds => WorldBounds(transform, LocalBounds);
		/// <summary>Without art a renderer draws a unit placeholder quad.</summary>
		internal virtual Bounds LocalBounds => new Bounds(Vector3.zero, new Vector3(1, 1, 0));

		internal static Bounds WorldBounds(Transform t, Bounds local) {
			var e = local.extents;
			var corners = new Vector3[8];
			for (int i = 0; i < 8; i++)
				corners[i] = t.TransformPoint(local.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z));
			return Around(corners);
		}

		/// <summary>The smallest box holding the points (an empty box for none).</summary>
		internal static Bounds Around(Vector3[] points) {
			if (points.Length == 0) return new Bounds();
			Vector3 min = points[0], max = points[0];
			foreach (var p in points) {
				min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
				max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
			}
			return new Bounds((min + max) * 0.5f, max - min);
		}
	}

	/// <summary>Draws the mesh of the object's MeshFilter (a unit quad when there is none).</summary>
	public class MeshRenderer : Renderer {
		internal override Bounds LocalBounds {
			get {
				var mesh = GetComponent<MeshFilter>()?.mesh;
				return mesh != null ? mesh.bounds : base.LocalBounds;
			}
		}
	}

	/// <summary>Draws a sprite tinted by color; no sprite art is loaded, so it is a unit placeholder quad.</summary>
	public class SpriteRenderer : Renderer {
		public Color color { get; set; } = Color.white;
	}

	/// <summary>Holds the mesh a MeshRenderer draws.</summary>
	public class MeshFilter : Component {
		public Mesh mesh { get; set; }
	}

	/// <summary>Vertices, triangles and uvs; setting the vertices recalculates the bounds.</summary>
	public class Mesh : Object {
		public Vector3[] vertices { set { vertexCount = value.Length; bounds = Renderer.Around(value); } }
		internal int vertexCount { get; private set; }
		public int[] triangles { get; set; }
		public Vector2[] uv { get; set; }
		public Bounds bounds { get; private set; }
	}

	/// <summary>A shader by name; it draws nothing here.</summary>
	public class Shader : Object {
		internal Shader() { }
		public static Shader Find(string name) => new Shader { name = name };
	}

	/// <summary>Shader values by property name. A property exists once a value has been set on it (copies keep them).</summary>
	public class Material : Object {
		// Immutable, so a copy (this ctor or Instantiate) never shares later changes with its original.
		ImmutableDictionary<string, object> _values = ImmutableDictionary<string, object>.Empty;

		internal Material() { }
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source) {
			shader = source.shader;
			name = source.name;
			_values = source._values;
		}

		public Shader shader { get; set; }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

		public bool HasProperty(string name) => _values.ContainsKey(name);
		public void SetFloat(string name, float value) => _values = _values.SetItem(name, value);
		public float GetFloat(string name) => Get<float>(name);
		public void SetColor(string name, Color value) => _values = _values.SetItem(name, value);
		public Color GetColor(string name) => Get<Color>(name);
		public void SetVector(string name, Vector4 value) => _values = _values.SetItem(name, value);
		public void SetMatrix(string name, Matrix4x4 value) => _values = _values.SetItem(name, value);
		internal Matrix4x4 GetMatrix(string name) => Get<Matrix4x4>(name);
		public void SetTexture(string name, Texture value) => _values = _values.SetItem(name, value);
		public Texture GetTexture(string name) => Get<Texture>(name);

		T Get<T>(string name) => _values.TryGetValue(name, out var v) && v is T t ? t : default;
	}

	/// <summary>An image's size; no pixels are kept.</summary>
	public class Texture : Object {
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	/// <summary>A texture made from code or loaded from a file.</summary>
	public class Texture2D : Texture {
		internal const int kPlaceholderSize = 64;
		internal Texture2D() : this(kPlaceholderSize, kPlaceholderSize) { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	/// <summary>Emits nothing, but knows whether it plays.</summary>
	public class ParticleSystem : Component {
		public bool isPlaying { get; private set; }
		bool _hasParticles;

		public void Play() => isPlaying = _hasParticles = true;
		/// <summary>Stops emitting; the particles already out stay until cleared (none die of age here).</summary>
		public void Stop() => isPlaying = false;
		public void Clear() => _hasParticles = false;
		/// <summary>Whether particles are out, or more are coming.</summary>
		internal bool IsAlive() => isPlaying || _hasParticles;
	}
}
