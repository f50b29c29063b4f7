/*
 * Returns copies of a Color or Vector3 with one component replaced. These are structs passed by
 * value, so the caller's original is unchanged. Also treats a null collection the same as an empty
 * one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rennelor.Tools.Extensions
{
	/// <summary>
	/// Copy-with-one-component helpers for colours and vectors, and collection checks.
	/// </summary>
	public static class CommonExtensions {
		public static Color WithA(this Color color, float a) {
			color.a = a;
			return color;
		}

		public static Vector3 WithX(this Vector3 v, float x) {
			v.x = x;
			return v;
		}

		public static Vector3 WithY(this Vector3 v, float y) {
			v.y = y;
			return v;
		}

		public static Vector3 WithZ(this Vector3 v, float z) {
			v.z = z;
			return v;
		}

		public static bool IsNullOrEmpty<T>(this ICollection<T> collection) {
			return collection == null || collection.Count == 0;
		}
	}
}
