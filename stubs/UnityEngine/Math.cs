// Stand-in for the Unity engine: the math types (vectors, quaternions, matrices, colours, rects, Mathf),
// with Unity's conventions, handing on to System.Numerics where it does the work.
using System;
using N = System.Numerics;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public float magnitude => (float)Math.Sqrt(x * x + y * y);

		public static Vector2 zero => new Vector2(0, 0);

		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
		public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
		public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
		public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
		// Unity compares vectors within a small tolerance.
		public static bool operator ==(Vector2 a, Vector2 b) => (a - b).magnitude < 1e-5f;
		public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
		public override bool Equals(object o) => o is Vector2 v && x == v.x && y == v.y;
		public override int GetHashCode() => HashCode.Combine(x, y);
		public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
		public override string ToString() => $"({x:0.##}, {y:0.##})";
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 forward => new Vector3(0, 0, 1);

		public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
		public Vector3 normalized {
			get {
				float m = magnitude;
				return m > 1e-5f ? this / m : zero;
			}
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator *(float d, Vector3 a) => a * d;
		public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
		public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
		public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
		public override bool Equals(object o) => o is Vector3 v && x == v.x && y == v.y && z == v.z;
		public override int GetHashCode() => HashCode.Combine(x, y, z);
		public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
		public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";

		internal N.Vector3 N => new N.Vector3(x, y, z);
		internal static Vector3 From(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);
	}

	public struct Quaternion {
		internal N.Quaternion q;

		internal Quaternion(N.Quaternion q) { this.q = q; }

		public static Quaternion identity => new Quaternion(N.Quaternion.Identity);

		static N.Quaternion Axis(N.Vector3 axis, float degrees) => N.Quaternion.CreateFromAxisAngle(axis, degrees * Mathf.Deg2Rad);

		/// <summary>Unity's order: z, then x, then y.</summary>
		public static Quaternion Euler(float x, float y, float z) =>
			new Quaternion(Axis(N.Vector3.UnitY, y) * Axis(N.Vector3.UnitX, x) * Axis(N.Vector3.UnitZ, z));
		public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);
		public static Quaternion AngleAxis(float degrees, Vector3 axis) => new Quaternion(Axis(N.Vector3.Normalize(axis.N), degrees));
		public static Quaternion Inverse(Quaternion r) => new Quaternion(N.Quaternion.Inverse(r.q));
		public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => new Quaternion(N.Quaternion.Slerp(a.q, b.q, Mathf.Clamp01(t)));

		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.q * b.q);
		public static Vector3 operator *(Quaternion r, Vector3 v) => Vector3.From(N.Vector3.Transform(v.N, r.q));

		public Vector3 eulerAngles {
			get {
				N.Matrix4x4 m = N.Matrix4x4.CreateFromQuaternion(q);
				// System.Numerics keeps row vectors: its M(ij) is Unity's m(ji).
				float m12 = m.M32, m02 = m.M31, m22 = m.M33, m10 = m.M12, m11 = m.M22, m20 = m.M13, m00 = m.M11;
				float x, y, z;
				if (Math.Abs(m12) < 0.99999f) {
					x = (float)Math.Asin(-m12);
					y = (float)Math.Atan2(m02, m22);
					z = (float)Math.Atan2(m10, m11);
				} else {
					x = m12 < 0 ? Mathf.PI / 2 : -Mathf.PI / 2;
					y = (float)Math.Atan2(-m20, m00);
					z = 0;
				}
				return new Vector3(Wrap(x * Mathf.Rad2Deg), Wrap(y * Mathf.Rad2Deg), Wrap(z * Mathf.Rad2Deg));
			}
		}

		static float Wrap(float angle) {
			angle %= 360;
			if (angle < 0) angle += 360;
			return angle >= 359.9999f ? 0 : angle;
		}
	}

	public struct Matrix4x4 {
		// Unity's index: row + column * 4.
		private float[] m;

		public float this[int index] {
			get => m == null ? 0 : m[index];
			set {
				// Once this array exists, copies of the struct share it, so writing through one
				// copy changes every copy. Unity's Matrix4x4 copies its sixteen floats with the
				// struct.
				if (m == null) m = new float[16];
				m[index] = value;
			}
		}

		public float this[int row, int column] {
			get => this[row + column * 4];
			set => this[row + column * 4] = value;
		}

		public static Matrix4x4 Perspective(float fov, float aspect, float zNear, float zFar) {
			Matrix4x4 r = new Matrix4x4();
			float f = 1f / (float)Math.Tan(fov * Mathf.Deg2Rad / 2);
			r[0, 0] = f / aspect;
			r[1, 1] = f;
			r[2, 2] = -(zFar + zNear) / (zFar - zNear);
			r[2, 3] = -2 * zFar * zNear / (zFar - zNear);
			r[3, 2] = -1;
			return r;
		}

		public static Matrix4x4 Ortho(float left, float right, float bottom, float top, float zNear, float zFar) {
			Matrix4x4 r = new Matrix4x4();
			r[0, 0] = 2 / (right - left);
			r[1, 1] = 2 / (top - bottom);
			r[2, 2] = -2 / (zFar - zNear);
			r[0, 3] = -(right + left) / (right - left);
			r[1, 3] = -(top + bottom) / (top - bottom);
			r[2, 3] = -(zFar + zNear) / (zFar - zNear);
			r[3, 3] = 1;
			return r;
		}
	}

	public struct Color {
		public float r, g, b, a;

		public Color(float r, float g, float b) : this(r, g, b, 1) {}
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

		public static Color white => new Color(1, 1, 1, 1);
		public static Color black => new Color(0, 0, 0, 1);
		public static Color clear => new Color(0, 0, 0, 0);
	}

	public struct Rect {
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) {}

		public Vector2 position => new Vector2(x, y);
		public Vector2 size => new Vector2(width, height);

		/// <summary>The minimum edges are inside, the maximum ones are not.</summary>
		public bool Contains(Vector2 point) => point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
	}

	public static class Mathf {
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;

		public static float Abs(float f) => Math.Abs(f);
		public static float Max(float a, float b) => Math.Max(a, b);
		public static float Min(float a, float b) => Math.Min(a, b);
		public static float Round(float f) => (float)Math.Round(f);
		public static float Cos(float f) => (float)Math.Cos(f);
		public static float Sin(float f) => (float)Math.Sin(f);
		public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
		public static float Sign(float f) => f >= 0 ? 1 : -1;
		public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
		public static float Clamp01(float value) => Clamp(value, 0, 1);
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

		public static float DeltaAngle(float current, float target) {
			float delta = (target - current) % 360;
			if (delta < 0) delta += 360;
			return delta > 180 ? delta - 360 : delta;
		}
	}
}
