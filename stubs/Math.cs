// Stand-in for the Unity engine's math types, written for this game: only what its scripts and host use.
using System;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }

		public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
		public static float Magnitude(Vector3 v) { return (float)Math.Sqrt(Dot(v, v)); }
		public static float Distance(Vector3 a, Vector3 b) { return Magnitude(a - b); }

		public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
		{
			float distance = Distance(current, target);
			return distance <= maxDistanceDelta ? target : current + (target - current) * (maxDistanceDelta / distance);
		}
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public float sqrMagnitude { get { return x * x + y * y; } }

		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
	}

	// Holds a rotation as Euler angles in degrees, turned about z, then x, then y.
	public struct Quaternion
	{
		private Vector3 angles;

		public static Quaternion identity { get { return new Quaternion(); } }
		public Vector3 eulerAngles { get { return angles; } }

		public static Quaternion Euler(float x, float y, float z) { return new Quaternion { angles = new Vector3(x, y, z) }; }

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Turn(ref v.x, ref v.y, q.angles.z);
			Turn(ref v.y, ref v.z, q.angles.x);
			Turn(ref v.z, ref v.x, q.angles.y);
			return v;
		}

		static void Turn(ref float a, ref float b, float degrees)
		{
			double r = degrees * Math.PI / 180, sin = Math.Sin(r), cos = Math.Cos(r);
			float a0 = a;
			a = (float)(a0 * cos - b * sin);
			b = (float)(a0 * sin + b * cos);
		}
	}

	public static class Mathf
	{
		public static float Abs(float f) { return Math.Abs(f); }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Math.Clamp(t, 0f, 1f); }

		public static float LerpAngle(float a, float b, float t)
		{
			float delta = ((b - a) % 360 + 540) % 360 - 180; // the shorter way round, -180 to 180
			return Lerp(a, a + delta, t);
		}
	}

	public static class Random
	{
		static readonly System.Random generator = new System.Random();

		// The top is left out, as in the engine.
		public static int Range(int min, int max) { return max > min ? generator.Next(min, max) : min; }
		/// <summary>
		/// Three independent random Euler angles are used here, which do not spread evenly over all
		/// orientations. Unity's Random.rotation is uniformly distributed.
		/// </summary>
		public static Quaternion rotation { get { return Quaternion.Euler(Angle(), Angle(), Angle()); } }

		static float Angle() { return (float)generator.NextDouble() * 360; }
	}
}
