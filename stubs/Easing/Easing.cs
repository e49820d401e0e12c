// Stand-in for the Easing library: the circular easing curves, t from 0 to 1.
using System;

public static class Easing
{
	public static class Circular
	{
		public static float easeIn(float t) { return 1f - MathF.Sqrt(1f - t * t); }
		public static float easeOut(float t) { t -= 1f; return MathF.Sqrt(1f - t * t); }
		public static float easeInOut(float t)
		{
			t *= 2f;
			if (t < 1f) return 0.5f * (1f - MathF.Sqrt(1f - t * t));
			t -= 2f;
			return 0.5f * (MathF.Sqrt(1f - t * t) + 1f);
		}
	}
}
