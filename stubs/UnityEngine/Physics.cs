// Stand-in for Unity's Collider, BoxCollider and Camera: boxes in world space, rays, and the orthographic screen mapping.
namespace UnityEngine {
	/// <summary>A shape rays can hit; a disabled collider is never hit.</summary>
	public class Collider : Component {
		public bool enabled { get; set; } = true;
		public Bounds bounds => Renderer.WorldBounds(transform, LocalBox);
		internal virtual Bounds LocalBox => new Bounds();

		/// <summary>Casts the ray against the box in the object's own space, so rotation and scale are honoured.</summary>
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) {
			hitInfo = default;
			if (!enabled || !gameObject.activeInHierarchy) return false;
			Vector3 o = transform.InverseTransformPoint(ray.origin), d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
			Bounds box = LocalBox;
			float near = 0, far = maxDistance;
			for (int axis = 0; axis < 3; axis++) {
				float oa = axis == 0 ? o.x : axis == 1 ? o.y : o.z, da = axis == 0 ? d.x : axis == 1 ? d.y : d.z;
				float lo = axis == 0 ? box.min.x : axis == 1 ? box.min.y : box.min.z, hi = axis == 0 ? box.max.x : axis == 1 ? box.max.y : box.max.z;
				if (Mathf.Abs(da) < 1e-7f) {
					if (oa < lo || oa > hi) return false;
					continue;
				}
				float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
				near = Mathf.Max(near, Mathf.Min(t1, t2));
				far = Mathf.Min(far, Mathf.Max(t1, t2));
				if (near > far) return false;
			}
			return true;
		}

		/// <summary>Whether a screen point falls inside the box seen straight along the camera's view (used for presses).</summary>
		internal bool ContainsScreenPoint(Vector2 screenPx) => Raycast(Camera.ScreenRay(screenPx), out _, float.MaxValue);
	}

	/// <summary>An axis-aligned box of the given size, centred on the object, in the object's space.</summary>
	public class BoxCollider : Collider {
		public Vector3 size = Vector3.one;
		internal override Bounds LocalBox => new Bounds(Vector3.zero, size);
	}

	/// <summary>An orthographic camera: 100 pixels a world unit, the screen centre on the camera's axis.</summary>
	public class Camera : Behaviour {
		internal const float kPixelsPerUnit = 100f;
		const float kNearClipPlane = 0.3f;

		public Vector3 ScreenToWorldPoint(Vector3 p) => transform.position + transform.rotation *
			new Vector3((p.x - Screen.width / 2f) / kPixelsPerUnit, (p.y - Screen.height / 2f) / kPixelsPerUnit, p.z);
		/// <summary>Starts on the near plane and looks along the camera's forward axis.</summary>
		public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, kNearClipPlane)), transform.forward);

		/// <summary>A ray through a screen point that sees every depth (a press is taken as a 2D hit test).</summary>
		internal static Ray ScreenRay(Vector2 p) => new Ray(new Vector3((p.x - Screen.width / 2f) / kPixelsPerUnit, (p.y - Screen.height / 2f) / kPixelsPerUnit, -1e6f), Vector3.forward);

		/// <summary>The screen pixel a world point is seen at (the inverse of ScreenRay).</summary>
		internal static Vector2 WorldToScreen(Vector3 world) => new Vector2(Screen.width / 2f + world.x * kPixelsPerUnit, Screen.height / 2f + world.y * kPixelsPerUnit);
	}
}
