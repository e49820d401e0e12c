// Stand-in for NGUI: math helpers.
using UnityEngine;

public static class NGUIMath
{
	// Decays velocity exponentially at 'strength' per second; returns the part of it used up,
	// so the steps sum to the starting velocity.
	public static Vector3 SpringDampen(ref Vector3 velocity, float strength, float deltaTime)
	{
		float keep = Mathf.Exp(-strength * deltaTime);
		Vector3 step = velocity * (1f - keep);
		velocity = velocity * keep;
		return step;
	}
}
