// Stand-in for NGUI: tweens the local rotation.
using UnityEngine;

/// <summary>
/// Turns the local rotation by spherical interpolation from from to to.
/// </summary>
public class TweenRotation : UITweener
{
	public Quaternion from = Quaternion.identity;
	public Quaternion to = Quaternion.identity;

	protected override void OnUpdate(float factor) { transform.localRotation = Quaternion.Slerp(from, to, factor); }

	public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
	{
		TweenRotation tw = Prepare<TweenRotation>(go, duration);
		tw.from = go.transform.localRotation;
		tw.to = rot;
		return tw;
	}
}
