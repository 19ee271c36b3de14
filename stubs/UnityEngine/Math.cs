// A stand-in for the Unity engine: the vectors, colours and maths that the game calls.
using System;

namespace UnityEngine {

	/// <summary>
	/// As record structs, these vectors and colours compare exactly, component by component,
	/// whereas Unity's == on Vector2, Vector3 and Color allows a small tolerance.
	/// </summary>
	public record struct Vector2 (float x, float y) {

		public static readonly Vector2 zero = new Vector2 (0, 0);
		public static readonly Vector2 up = new Vector2 (0, 1);
		public static readonly Vector2 right = new Vector2 (1, 0);

		public static Vector2 operator + (Vector2 a, Vector2 b) => new Vector2 (a.x + b.x, a.y + b.y);
		public static Vector2 operator - (Vector2 a) => new Vector2 (-a.x, -a.y);
		public static implicit operator Vector3 (Vector2 v) => new Vector3 (v.x, v.y, 0);
		public static implicit operator Vector2 (Vector3 v) => new Vector2 (v.x, v.y);
	}

	public record struct Vector3 (float x, float y, float z) {

		public static readonly Vector3 one = new Vector3 (1, 1, 1);

		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator * (Vector3 a, float d) => new Vector3 (a.x * d, a.y * d, a.z * d);
		public static Vector3 operator / (Vector3 a, float d) => new Vector3 (a.x / d, a.y / d, a.z / d);

		public static Vector3 Lerp (Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01 (t);
		public static Vector3 Scale (Vector3 a, Vector3 b) => new Vector3 (a.x * b.x, a.y * b.y, a.z * b.z);
		internal static Vector3 Inverse (Vector3 a) => new Vector3 (1 / a.x, 1 / a.y, 1 / a.z);
	}

	public struct Quaternion {

		public static readonly Quaternion identity = new Quaternion ();
	}

	public record struct Color (float r, float g, float b, float a) {

		public static readonly Color white = new Color (1, 1, 1, 1);
		public static readonly Color green = new Color (0, 1, 0, 1);
		public static readonly Color red = new Color (1, 0, 0, 1);

		public static Color Lerp (Color a, Color b, float t) {
			t = Mathf.Clamp01 (t);
			return new Color (a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}
	}

	public static class Mathf {

		public static int RoundToInt (float f) => (int)Math.Round (f);

		public static float Clamp01 (float t) => Math.Clamp (t, 0f, 1f);
	}
}
