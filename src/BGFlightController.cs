/*
 * Spawns a pooled background flyer at a position and sends it toward a target: the target goes
 * into the AIMover's first move entry, and UpdateMove runs on each Tick.
 */
using UnityEngine;

public class BGFlightController : NController {
	AIMover mAIMover;
	
	public virtual void Spawn(uint inParentNID, Vector3 inPos, Vector3 inTargetLocation) {
		base.Spawn(inParentNID);
		
		transform.position = inPos;
		mAIMover = CachedGameObject.GetComponent<AIMover>();
		if (mAIMover != null) {
			mAIMover.ResetState();
			mAIMover.SpawnZ = inPos.z;
			// Requires at least one move entry. Entry 0 is overwritten with the target on each
			// spawn.
			mAIMover.mMoveInfos[0].mVector = inTargetLocation;
			mAIMover.GoToMove(0);
		}
	}
	
	public override void Destroy() {
		if (mAIMover != null) {
			mAIMover.ResetState();
			mAIMover = null;
		}
		
		base.Destroy();
	}
	
	public override bool Tick() {
		if (mAIMover != null) {
			mAIMover.UpdateMove();
		}
		// Always returns true, whatever the mover does.
		return true;
	}
}
