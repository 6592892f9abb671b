// Stand-in for the Unity engine (not rebuilt): its value types and static helpers - Vector3, Color,
// Quaternion (kept as Euler angles), Mathf, Random (seeded), Screen, Time (simulated), PlayerPrefs
// (in memory) and Debug (prints to standard output).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return a * d; }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
		public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).magnitude < 1e-5f; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

		public float magnitude
		{
			get { return (float)Math.Sqrt(x * x + y * y + z * z); }
		}

		public static float Distance(Vector3 a, Vector3 b)
		{
			return (a - b).magnitude;
		}

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			t = Mathf.Clamp01(t);
			return a + (b - a) * t;
		}

		public override bool Equals(object o) { return o is Vector3 && this == (Vector3)o; }
		public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode(); }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public Color(float r, float g, float b) : this(r, g, b, 1f)
		{
		}

		public static Color white { get { return new Color(1, 1, 1, 1); } }
		public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1); } }

		public static Color Lerp(Color a, Color b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}

		public static bool operator ==(Color x, Color y)
		{
			return Math.Abs(x.r - y.r) < 1e-4f && Math.Abs(x.g - y.g) < 1e-4f && Math.Abs(x.b - y.b) < 1e-4f && Math.Abs(x.a - y.a) < 1e-4f;
		}

		public static bool operator !=(Color x, Color y) { return !(x == y); }
		public override bool Equals(object o) { return o is Color && this == (Color)o; }
		public override int GetHashCode() { return r.GetHashCode() ^ g.GetHashCode() ^ b.GetHashCode() ^ a.GetHashCode(); }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
		}
	}

	/// <summary>
	/// A rotation kept as its Euler angles: enough for the 2D scripts, which only turn about z.
	/// </summary>
	public struct Quaternion
	{
		public Vector3 eulerAngles;

		public static Quaternion identity { get { return new Quaternion(); } }

		public static Quaternion Euler(float x, float y, float z)
		{
			Quaternion q = new Quaternion();
			q.eulerAngles = new Vector3(x, y, z);
			return q;
		}

		public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
		{
			Quaternion q = new Quaternion();
			// Each Euler angle is lerped on its own, so Euler(0,0,350) to Euler(0,0,10) at t = 0.5
			// gives z = 180 here. Unity turns the short way, through 0.
			q.eulerAngles = Vector3.Lerp(a.eulerAngles, b.eulerAngles, t);
			return q;
		}

		public static bool operator ==(Quaternion a, Quaternion b) { return a.eulerAngles == b.eulerAngles; }
		public static bool operator !=(Quaternion a, Quaternion b) { return !(a == b); }
		public override bool Equals(object o) { return o is Quaternion && this == (Quaternion)o; }
		public override int GetHashCode() { return eulerAngles.GetHashCode(); }
	}

	public static class Mathf
	{
		public static float Abs(float f) { return Math.Abs(f); }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f, MidpointRounding.ToEven); }
		public static float Max(float a, float b) { return Math.Max(a, b); }
		public static float Clamp01(float f) { return f < 0 ? 0 : (f > 1 ? 1 : f); }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
	}

	public static class Random
	{
		private static System.Random _random = new System.Random(1);

		internal static void Reseed()
		{
			_random = new System.Random(1);
		}

		public static float Range(float min, float max)
		{
			// The result is never exactly max, because NextDouble is below 1. Unity's float Range
			// includes max.
			return min + (float)_random.NextDouble() * (max - min);
		}

		public static int Range(int min, int max)
		{
			return max <= min ? min : _random.Next(min, max);
		}
	}

	public static class Screen
	{
		/// <summary>
		/// The size is fixed here; Unity reports the real screen size.
		/// </summary>
		public static int width = 1024;
		public static int height = 768;
	}

	/// <summary>Simulated time: it moves only when Engine runs frames.</summary>
	public static class Time
	{
		public static float time;
		public static float deltaTime;
		public static int frameCount;

		public static float realtimeSinceStartup
		{
			// This is simulated time here, unlike Unity, where it is real time.
			get { return time; }
		}
	}

	public static class PlayerPrefs
	{
		internal static readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		public static bool HasKey(string key) { return _values.ContainsKey(key); }
		public static void SetInt(string key, int value) { _values[key] = value; }
		public static void SetFloat(string key, float value) { _values[key] = value; }
		public static void SetString(string key, string value) { _values[key] = value; }
		public static int GetInt(string key) { object v; return _values.TryGetValue(key, out v) && v is int ? (int)v : 0; }
		public static float GetFloat(string key) { object v; return _values.TryGetValue(key, out v) && v is float ? (float)v : 0f; }
		public static string GetString(string key) { object v; return _values.TryGetValue(key, out v) && v is string ? (string)v : string.Empty; }
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			System.Console.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			System.Console.WriteLine("[warning] " + message);
		}

		public static void LogError(object message)
		{
			System.Console.WriteLine("[error] " + message);
		}
	}
}
