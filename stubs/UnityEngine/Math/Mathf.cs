// Stand-in for Unity's Mathf and Random (Random is seeded with a fixed seed so runs repeat).
using System;

namespace UnityEngine
{
	/// <summary>
	/// Helpers over System.Math.
	/// </summary>
	public static class Mathf
	{
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int i) { return Math.Abs(i); }
		public static float Round(float f) { return (float)Math.Round(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static float Clamp(float v, float min, float max) { return v < min ? min : (v > max ? max : v); }
		public static int Clamp(int v, int min, int max) { return v < min ? min : (v > max ? max : v); }
		public static bool Approximately(float a, float b) { return Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), 1.1E-44f); }
	}

	public static class Random
	{
		internal static System.Random generator = new System.Random(12345);

		// min 以上 max 未満
		public static int Range(int min, int max) { return max <= min ? min : generator.Next(min, max); }

		// min 以上 max 以下
		public static float Range(float min, float max) { return min + (float)generator.NextDouble() * (max - min); }
	}
}
