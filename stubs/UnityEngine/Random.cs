// Stand-in for the Unity engine: random numbers.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random sRandom = new System.Random();

		/// <summary>
		/// Never exactly 1 here, unlike Unity's, which can return 1.
		/// </summary>
		public static float value { get { return (float)sRandom.NextDouble(); } }
		public static float Range(float min, float max) { return min + (max - min) * value; }
		public static int Range(int min, int max) { return max <= min ? min : sRandom.Next(min, max); }
	}
}
