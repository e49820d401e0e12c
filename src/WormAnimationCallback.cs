/*
 * Animation event receiver whose scream-finish handler does nothing.
 */
using UnityEngine;

public class WormAnimationCallback : MonoBehaviour {
	public WormBoss mWormBoss = null;
	
	public void OnScreamFinish() {
	}

}
