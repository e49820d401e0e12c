/*
 * Runs one AIMoveInfo entry at a time: travel along a vector, travel to a location, step along a
 * spline's point list, or a diagonal fall. Owners call UpdateMove each frame. StartMove loads the
 * entry at mCurrentMoveIndex and resets or carries over path and speed state, while GoToMove,
 * GoToNextMove and GoToDeathFall choose that index first. A finished move waits in FINISH for
 * endWaitTime, then stops, kills or destroys its owner, or starts another move. Every position
 * this class writes has its z replaced by SpawnZ.
 */
using UnityEngine;

public enum AIMoverState {
	AIM_MOVING = 0,
	AIM_STOPPED,
	AIM_RESTART,
	AIM_END_OF_PATH
}

public class AIMover : MonoBehaviour {
	public static float WITHIN_DISTANCE = 2.0f;			// To ensure we finish the path.
	
	public enum MoveType {
		MOVE_DIRECTION = 0,
		MOVE_ON_PATH = 1,
		MOVE_TO_LOCATION = 2,
		MOVE_GRAVITY_FALL = 3,
		MOVE_USING_ANIMATIONS = 4
	}
	
	public enum MoveState {
		MOVE_NONE = 0,
		MOVE_START,
		MOVE_INPROGRESS,
		MOVE_FINISH
	}
	
	public enum MoveEnd {
		MOVE_STAY_FOREVER = 0,
		MOVE_NEXT,
		MOVE_DESTROY,
		MOVE_KILL,
		MOVE_RESTART_CURRENT,
		MOVE_RESTART_START
	}
	
	[System.Serializable]
	public class AIMoveInfo {
		public MoveType moveType;
		public int pathID;
		public Vector3 mVector;	// Direction or Location
		public MoveEnd endBehaviour;
		public float endWaitTime;
		public float moveMaxSpeed;
		public float moveAcceleration;
		public float rotateSpeed;
		public bool mVFlip;
		/// <summary>
		/// -1 follows list order through GoToNextMove. Any other value goes to GoToMove, which uses
		/// 0 when it is out of range.
		/// </summary>
		public int mNextMoveID = -1;
	}
	
	public bool IsMoveNone() { return mMoveState == AIMover.MoveState.MOVE_NONE; }
	
	AIMover.MoveState mMoveState;
	public System.Collections.Generic.List<AIMover.AIMoveInfo> mMoveInfos = new System.Collections.Generic.List<AIMover.AIMoveInfo>();
	
	/// <summary>
	/// Multiplies every move's maximum speed together with the wave scale. ResetState restores the
	/// wave scale to 1 but leaves this value alone.
	/// </summary>
	public float mSpeedScale = 1.0f;
	float mWaveSpeedScale = 1.0f;
	AIMover.AIMoveInfo mCurrentMoveInfo;
	int mCurrentMoveIndex;
	int mPrevMoveIndex;
	bool mPauseMove;
	
	float mCurrentSpeed = 0.0f;
	/// <summary>
	/// Seconds still to wait in FINISH before the end behaviour runs.
	/// </summary>
	float mEndWaitCountdown;
	
	// Specific vars for moving on path
	CRSplineConstantDistance mSpline;
	/// <summary>
	/// mPathIndex is the spline point last passed, and mPathLerp is the 0..1 progress toward the
	/// next one.
	/// </summary>
	int mPathIndex = 0;
	float mPathLerp = 0.0f;
	
	// My mover uses Z position for sprite displacement! So don't put it at zero!
	protected float mSpawnZ = 0.0f;
	
	/*
	 * Get/Sets a bunch of stuffs used for bosses because they're all slightly different!
	 * There's no cleaner way to do this.
	 * [START]
	 */
	public bool PauseMove {
		get { return mPauseMove; }
		set { mPauseMove = value; }
	}
	
	public float WaveSpeedScale {
		set { mWaveSpeedScale = value; }
	}
	
	public AIMover.AIMoveInfo CurrentMoveInfo {
		get { return mCurrentMoveInfo; }
	}
	
	public tk2dSprite mSprite;
	/*
	 * [END]
	 */
	
	Transform mTransform;
	public Transform transform {
		get {
			if(mTransform == null) {
				mTransform = GetComponent<Transform>();
			}
			return mTransform;
		}
	}

	GameObject mCachedGameObject;
	public GameObject CachedGameObject {
	    get {
	        if (mCachedGameObject == null) {
	            mCachedGameObject = gameObject;
	        }
	        return mCachedGameObject;
	    }
	}
	
	public float SpawnZ {
		get { return mSpawnZ; }
		set { mSpawnZ = value; }
	}
	
	void Awake() {
		ResetState();
	}
	
	/// <summary>
	/// mCurrentSpeed, mSpeedScale and mSpawnZ keep their values here.
	/// </summary>
	public void ResetState() {
		mMoveState = AIMover.MoveState.MOVE_NONE;
		mCurrentMoveInfo = null;
		mCurrentMoveIndex = -1;
		mPrevMoveIndex = -1;
		mPauseMove = false;
		mEndWaitCountdown = 0.0f;
		mWaveSpeedScale = 1.0f;
		mSpline = null;
		mPathIndex = 0;
		mPathLerp = 0.0f;
	}
	
	/// <summary>
	/// Requires mCurrentMoveIndex to index mMoveInfos.
	/// </summary>
	public void StartMove() {
		mCurrentMoveInfo = mMoveInfos[mCurrentMoveIndex];
		mPauseMove = false;
		mEndWaitCountdown = mCurrentMoveInfo.endWaitTime;
		mMoveState = AIMover.MoveState.MOVE_INPROGRESS;
		
		// Toggles FlipY only when the sign of the sprite's Y scale disagrees with mVFlip, so
		// restarting the same move leaves the sprite as it is.
		if(mSprite != null && mCurrentMoveInfo.moveType == AIMover.MoveType.MOVE_ON_PATH) {
            Vector3 currentScale = mSprite.scale;
            if((mCurrentMoveInfo.mVFlip == true && currentScale.y >= 0.0f) ||
               (mCurrentMoveInfo.mVFlip == false && currentScale.y < 0.0f)) {
                mSprite.FlipY = !mSprite.FlipY;
            }
		}

		// Don't change y and x speed just yet, use the previous y and speed
		bool bUsePreviousCoordinates = false;
		// After a path move, position and speed carry over. A path handed on to with no end wait is
		// already at index 0 and keeps its lerp; after a wait the index is still the old path's
		// end, so the new path starts from its first point.
		if (mPrevMoveIndex >= 0 && mPrevMoveIndex < mMoveInfos.Count && mMoveInfos[mPrevMoveIndex].moveType == AIMover.MoveType.MOVE_ON_PATH) {
			bUsePreviousCoordinates = true;
		}

		// Reset move specific variables
		if (mCurrentMoveInfo.moveType == AIMover.MoveType.MOVE_ON_PATH) {
			mSpline = iTweenPath.GetCRSpline("Path" + mCurrentMoveInfo.pathID);
			// A path not carried over jumps to its first point and turns toward the second.
			if (bUsePreviousCoordinates == false || mPathIndex > 0) {
				mPathIndex = 0;
				mPathLerp = 0;
				SetPositionWithZ(mSpline.mPts[mPathIndex]);
				RotateToLookAtTarget(mSpline.mPts[(mPathIndex + 1)], mCurrentMoveInfo.rotateSpeed);
			}
		}
		else {
			mSpline = null;
			mPathIndex = 0;
			mPathLerp = 0;

			if (bUsePreviousCoordinates == false) {
				// A path move also ramps mCurrentSpeed in UpdateMove, so a move after a path
				// starts at that ramped speed.
				mCurrentSpeed = 0.0f;	// Start acceleration again from 0
			}
		}
	}
	
	public void GoToMove(int moveIndex) {
		// Any out-of-range index, including -1, becomes 0.
		if (moveIndex < 0 || moveIndex >= mMoveInfos.Count) {
			moveIndex = 0;
		}
		mPrevMoveIndex = mCurrentMoveIndex;
		mCurrentMoveIndex = moveIndex;
		StartMove();
	}
	
	public void GoToNextMove() {
		mPrevMoveIndex = mCurrentMoveIndex;
		mCurrentMoveIndex++;
		if (mCurrentMoveIndex >= mMoveInfos.Count) {
			mCurrentMoveIndex = 0;
		}
		StartMove();
	}
	
	public void GoToDeathFall() {
		int deathFallMoveIndex = -1;
		// Starts the first gravity-fall entry. With none, the current move carries on unchanged.
		for (int i = 0, count = mMoveInfos.Count; i < count; i++) {
			if (mMoveInfos[i].moveType == AIMover.MoveType.MOVE_GRAVITY_FALL) {
				deathFallMoveIndex = i;
				break;
			}
		}
		if (deathFallMoveIndex >= 0) {
			GoToMove(deathFallMoveIndex);
		}
	}
	
	public int GetRandomValidMove() {
		int random = 0;
		int moveCount = mMoveInfos.Count;
		if (moveCount > 0) {
			// The int overload of Random.Range excludes its upper bound, so draws come from 0 to
			// count-2, and a single move gives 0. A drawn gravity-fall entry becomes 0.
			random = Random.Range(0, moveCount - 1);
			if (mMoveInfos[random].moveType == AIMover.MoveType.MOVE_GRAVITY_FALL) {
				random = 0;
			}
		}
		return random;
	}
	
	public void UpdateMove() {
		if (mPauseMove || mCurrentMoveInfo == null) { 
			return;
		}
		
		float timeElapsed = GameDirector.GameDeltaTime;
		if (mMoveState == AIMover.MoveState.MOVE_NONE) {
			return;
		}
		
		if (mMoveState == AIMover.MoveState.MOVE_FINISH) {
			// MOVE_NONE leaves the mover where it finished until another move starts.
			if (mCurrentMoveInfo.endBehaviour == AIMover.MoveEnd.MOVE_STAY_FOREVER) {
				mMoveState = AIMover.MoveState.MOVE_NONE;
			}
			else if (mEndWaitCountdown > 0.0f) {
                mEndWaitCountdown -= Time.deltaTime;        // don't uses GameDeltaTime, since we don't to pause timers.
			}
			else {
				if (mCurrentMoveInfo.endBehaviour == AIMover.MoveEnd.MOVE_KILL) {
					var controller = CachedGameObject.GetComponent<NController>();
					if (controller != null) {
						controller.Kill(true);
					}
					else {
						Debug.LogWarning("NController not found for killing!");
					}
					mMoveState = AIMover.MoveState.MOVE_NONE;
				}
				else if (mCurrentMoveInfo.endBehaviour == AIMover.MoveEnd.MOVE_DESTROY) {
					SetPendingDestroy();
					mMoveState = AIMover.MoveState.MOVE_NONE;
				}
				else if (mCurrentMoveInfo.endBehaviour == AIMover.MoveEnd.MOVE_RESTART_CURRENT) {
					// Stepping back one lets GoToNextMove land on the same move. mPrevMoveIndex
					// then holds the decremented value, so for move 0 it is -1 and nothing carries
					// over.
					mCurrentMoveIndex--;
					GoToNextMove();
				}
				else if (mCurrentMoveInfo.endBehaviour == AIMover.MoveEnd.MOVE_RESTART_START) {
					// -1 makes GoToNextMove start entry 0 with mPrevMoveIndex -1, so nothing
					// carries over from the move that ended.
					mCurrentMoveIndex = -1;
					GoToNextMove();
				}
				else if (mCurrentMoveInfo.mNextMoveID == -1) {
					GoToNextMove();
				}
				else {
					GoToMove(mCurrentMoveInfo.mNextMoveID);
				}
			}
		}
		else if (mMoveState == AIMover.MoveState.MOVE_INPROGRESS) {
			// Speed ramps toward the scaled maximum. For example, a maximum of 10, acceleration 20
			// and 0.1 s frames gain 2 per frame and reach 10 after 5 frames. A speed already above
			// the maximum is not reduced.
			float actualMaxSpeed = mCurrentMoveInfo.moveMaxSpeed * mWaveSpeedScale * mSpeedScale;
			if (mCurrentSpeed < actualMaxSpeed) {
				mCurrentSpeed = Mathf.Min(mCurrentSpeed + mCurrentMoveInfo.moveAcceleration * timeElapsed, actualMaxSpeed);
			}
			float distanceToTravel = mCurrentSpeed * timeElapsed;
			bool bCompleteMove = false;
			bool bSetPos = true;
			
			Vector3 newPos = transform.position;

			switch (mCurrentMoveInfo.moveType) {
			case AIMover.MoveType.MOVE_DIRECTION:
				// mVector is not normalised, so its length multiplies the travel speed.
				newPos += mCurrentMoveInfo.mVector * distanceToTravel;
				RotateToLookAtTarget((newPos + mCurrentMoveInfo.mVector * distanceToTravel), mCurrentMoveInfo.rotateSpeed);
				break;
			case AIMover.MoveType.MOVE_USING_ANIMATIONS:
				// AnimationController handles this case
				break;
			case AIMover.MoveType.MOVE_TO_LOCATION:
				Vector3 distance = mCurrentMoveInfo.mVector - newPos;
				distance.z = 0.0f;
				float distanceMagnitude = distance.magnitude;
				// Snaps onto the location once under 1 unit would remain after this step, and
				// clears speed.
				if (distanceMagnitude - distanceToTravel > 1.0f) {
					distance.Normalize();
					newPos += distance * distanceToTravel;
				}
				else {
					newPos = mCurrentMoveInfo.mVector;
					mCurrentSpeed = 0.0f;
					bCompleteMove = true;
				}
				RotateToLookAtTarget(mCurrentMoveInfo.mVector, mCurrentMoveInfo.rotateSpeed);
				break;
			case AIMover.MoveType.MOVE_ON_PATH:
				bool bRecalculatePath = true;
				// Path moves use the scaled maximum without acceleration. The step is divided by
				// the fixed point spacing, so a step of half that spacing adds 0.5 to mPathLerp,
				// and at most one point is passed per frame.
				float maxSpeed = mCurrentMoveInfo.moveMaxSpeed * mWaveSpeedScale * mSpeedScale * timeElapsed;
				float lerpIncrement = maxSpeed / CRSplineConstantDistance.POINT_DISTANCE;
				mPathLerp += lerpIncrement;
				if (mPathLerp >= 1.0f) {
					mPathLerp -= 1.0f;
					mPathIndex++;
					
					// Reached once the index lands on the final point.
					if (mPathIndex >= mSpline.mPts.Length-1) {
						if (mCurrentMoveInfo.endBehaviour == AIMover.MoveEnd.MOVE_RESTART_CURRENT && mCurrentMoveInfo.endWaitTime == 0.0f) {
							// Special Case:
							// When no wait time is applied, then we simply restart this particular path in place, 
							// otherwise we have to restart like other endBehaviours...
							mPathIndex = 0;
						}
						else if (mCurrentMoveInfo.endBehaviour == AIMover.MoveEnd.MOVE_NEXT || mCurrentMoveInfo.endBehaviour == AIMover.MoveEnd.MOVE_RESTART_START) {
							if (mCurrentMoveInfo.endWaitTime == 0.0f) {
								// We're going direct to start/next so there's going to be a zero wait time. Since there's no wait time,
								// we need to calculate the next movement immediately to prevent a hole. Fucking hole.
								int nextMoveMarker = mCurrentMoveInfo.mNextMoveID != -1 ? mCurrentMoveInfo.mNextMoveID : mCurrentMoveIndex + 1;
								if (mCurrentMoveInfo.endBehaviour == AIMover.MoveEnd.MOVE_RESTART_START) {
									nextMoveMarker = 0;
								}

								if (nextMoveMarker < mMoveInfos.Count) {
									if (mMoveInfos[nextMoveMarker].moveType == AIMover.MoveType.MOVE_ON_PATH) {
										mPathIndex = 0;
										// mPathLerp keeps its remainder, so the recalculation
										// below places the mover on the new spline this frame, and
										// StartMove keeps that place because mPathIndex is 0.
										mSpline = iTweenPath.GetCRSpline("Path" + mMoveInfos[nextMoveMarker].pathID);
									}
									else if (mMoveInfos[nextMoveMarker].moveType == AIMover.MoveType.MOVE_DIRECTION) {
										// A direction move that follows starts at full speed, and
										// this frame's extra step goes along its vector.
										mCurrentSpeed = mCurrentMoveInfo.moveMaxSpeed;
										newPos += mMoveInfos[nextMoveMarker].mVector * mCurrentSpeed * timeElapsed;
										RotateToLookAtTarget((newPos + mMoveInfos[nextMoveMarker].mVector * distanceToTravel), mCurrentMoveInfo.rotateSpeed);
										bRecalculatePath = false;
									}
									else {
										// Defaulting...
										newPos = mSpline.mPts[mPathIndex];
										bRecalculatePath = false;
									}
								}
								else {
									// Defaulting...
									newPos = mSpline.mPts[mPathIndex];
									bRecalculatePath = false;
								}

							}
							else {
								// Defaulting...
								newPos = mSpline.mPts[mPathIndex];
								bRecalculatePath = false;
							}
						}
						else {
							// Defaulting...
							newPos = mSpline.mPts[mPathIndex];
							bRecalculatePath = false;
						}

						// Every branch that reaches the spline's end completes the move, including
						// the in-place restart, which still passes through FINISH.
						bCompleteMove = true;
					}
				}
				if (bRecalculatePath) {
					newPos = Vector3.Slerp(mSpline.mPts[mPathIndex], mSpline.mPts[(mPathIndex + 1)], mPathLerp);
					
					// Facing looks two increments ahead and rolls into the next segment past 1. No
					// rotation is applied when that segment would be the spline's last.
					float rotationLerp = mPathLerp + (lerpIncrement * 2.0f);
					int startIndex = mPathIndex;
					if (rotationLerp >= 1.0f) {
						rotationLerp--;
						startIndex++;
					}
					if (startIndex < mSpline.mPts.Length-2) {
						Vector3 rotateTo = Vector3.Slerp(mSpline.mPts[startIndex], mSpline.mPts[(startIndex + 1)], rotationLerp);
						RotateToLookAtTarget(rotateTo, mCurrentMoveInfo.rotateSpeed);
					}
				}
				break;
			case AIMover.MoveType.MOVE_GRAVITY_FALL:
				// Falls 0.75 units left per unit down at the ramping speed, spinning at
				// rotateSpeed degrees per second of game time.
				newPos.x -= distanceToTravel * 0.75f;
				newPos.y -= distanceToTravel;
				if (mCurrentMoveInfo.rotateSpeed != 0.0f) {
					transform.Rotate(0.0f, 0.0f, mCurrentMoveInfo.rotateSpeed * timeElapsed);
				}
				break;
			default:
				Debug.LogWarning("Unknown move type: " + mCurrentMoveInfo.moveType);
				break;
			}
			
			if (bSetPos) { 
				SetPositionWithZ(newPos);
			}
			
			if (bCompleteMove) {
				// The wait restarts from endWaitTime here, so the countdown set in StartMove has
				// no effect during movement.
				mEndWaitCountdown = mCurrentMoveInfo.endWaitTime;
				mMoveState = AIMover.MoveState.MOVE_FINISH;
			}
		}
	}

	private void SetPendingDestroy() {
		// Not removing self-destroy... as a failsafe.
		NGameObject ngameObj = GetComponent<NGameObject>();
		if (ngameObj != null) {
			ngameObj.SetDestroySelf();
		}
	}
	
	/// <summary>
	/// The angle is measured from -X, so a target to the left gives 0 and one above gives -90. A
	/// zero direction normalises to zero and also yields -90.
	/// </summary>
	void RotateToLookAtTarget(Vector3 targetPos, float rotSpeed) {
		// rotSpeed could be negative to imply rotation in a different manner...
		if (rotSpeed == 0.0f) {
			return;
		}

		float timeElapsed = GameDirector.GameDeltaTime;
		Vector3 forwardDir = targetPos - transform.position;
		forwardDir.z = 0.0f;
		forwardDir.Normalize();
		float dotProd = Vector3.Dot((Vector3.right*-1.0f), forwardDir);
		float angle = Mathf.Acos(dotProd) * Mathf.Rad2Deg;
		if (forwardDir.y >= 0.0f) {		// if target position is above us, then we need to rotation clockwise around 0,0,1
			angle *= -1.0f;
		}
		
		Quaternion newRotation = Quaternion.Euler(0.0f, 0.0f, angle);
		transform.rotation = Quaternion.Slerp(transform.rotation, newRotation, (rotSpeed * timeElapsed));
	}
	
	/// <summary>
	/// Advances a lerp and index pair by one frame at the unscaled maximum speed, carrying overflow
	/// past 1 into the next index, without touching the mover's fields.
	/// </summary>
	void CalculatePath(float inLerp, int inIndex, out float outLerp, out int outIndex) {
		float timeElapsed = GameDirector.GameDeltaTime;
		float maxSpeed = mCurrentMoveInfo.moveMaxSpeed * timeElapsed;
		float lerpIncrement = maxSpeed / CRSplineConstantDistance.POINT_DISTANCE;
		outLerp = inLerp + lerpIncrement;
		if (outLerp >= 1.0f) {
			outLerp -= 1.0f;
			outIndex = inIndex + 1;
		}
		else {
			outIndex = inIndex;
		}
	}
	
	/// <summary>
	/// Discards the incoming z in favour of mSpawnZ.
	/// </summary>
	public void SetPositionWithZ(Vector3 vPos) {
		vPos.z = mSpawnZ;
		transform.position = vPos;
	}
	
	/// <summary>
	/// Measures full 3D distance including z, unlike the XY-only check in UpdateMove. Any other
	/// move type, or no move, gives 0.
	/// </summary>
	public float DistanceLeftToTarget() {
		if (mCurrentMoveInfo != null && mCurrentMoveInfo.moveType == AIMover.MoveType.MOVE_TO_LOCATION) {
			Vector3 distance = mCurrentMoveInfo.mVector - transform.position;
			return distance.magnitude;
		}
		return 0.0f;
	}
}
