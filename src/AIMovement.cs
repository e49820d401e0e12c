/*
 * Moves a 2D object through an ordered list of AIMInfo steps. Each step follows a named iTween
 * path, heads to a fixed location, or chases a transform. Spawn picks the first step, and Tick
 * runs once per frame: a one-frame PRESTART, then INPROGRESS while moving, then
 * CompletedAIM_InProgress applies the step's end behaviour. GoToNextAIM advances the index and
 * clears the per-step fields that Tick shares. GoToDeathFall replaces the list with a built-in
 * drop step that ends in PENDING_DESTROY, and Tick reports that state by returning true.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIMovement : MonoBehaviour {
	public enum AIMPattern {
		AIM_PATH = 0,
		AIM_TARGET,
		AIM_LOCATION
	};
	
	public enum AIMState {
		AIM_PRESTART = 0,
		AIM_INPROGRESS,
		AIM_ENDDURATION,
		AIM_PENDING_DESTROY,
		AIM_DEATHFALL
	};
	
	public enum AIMMovement {
		AIM_DIRECT = 0,
		AIM_SINE
	};
	
	public enum AIMEnd {
		AIM_STAY_FOREVER = 0,
		AIM_STAY_TIME,
		AIM_DESTROY,
		AIM_REPEAT_CURRENT_PATH
	};

	[System.Serializable]
    public class AIMInfo {
        public AIMPattern pattern;
        public AIMMovement movement;
        public AIMEnd endBehaviour;
        public int pathID;
        public Transform targetTransform;
        public Vector3 location;
        public float endWaitTime;
        public float pathSpeed;
        public float rotSpeed;
        public bool moveToStartPath;
    }

    public List<AIMInfo> mAIMinfos = new List<AIMInfo>();

    /// <summary>
    /// Distance in the XY plane at which a location or target step counts as reached.
    /// </summary>
    const float WITHIN_DISTANCE = 5.0f;
    public bool mLoopAIM;
    public float mRotationSpeed;

    /// <summary>
    /// Index into mAIMinfos. Without mLoopAIM it may run past the end, and then GetCurrentAim
    /// returns null and Tick does nothing. It is -1 during a death fall.
    /// </summary>
    private int mCurrentAIM;
    private float mEndWaitDuration;

    private bool mReachedLocation;
    private AIMState mAIMState;

    // PATH
    private float mPathMark;
    /// <summary>
    /// Loaded on the step's PRESTART frame. Only GoToNextAIM clears it, so a repeated path reuses
    /// it.
    /// </summary>
    private Vector3[] mPath;
    private bool mMoveToPathStart;

    /// <summary>
    /// Built on the first death fall and reused afterwards, so pathSpeed keeps the first call's
    /// speed while location is recomputed each call.
    /// </summary>
    private AIMInfo mDeathAim;

    // Info for multiplying with speed of movement
    private float mMoveSpeedScale;

    private Transform mTransform;
    public Transform transform {
        get {
            if(mTransform == null) {
                mTransform = GetComponent<Transform>();
            }
            return mTransform;
        }
    }

    /// <summary>
    /// An in-range override is stored one below its value because GoToNextAIM increments first. For
    /// example, 2 becomes 1 and then step 2, while -1 or a value past the end starts at step 0.
    /// </summary>
    public void Spawn(int iOverrideAIM, float moveSpeedScale) {
        mMoveSpeedScale = moveSpeedScale;
        if (iOverrideAIM >= 0 && iOverrideAIM < mAIMinfos.Count) {
            mCurrentAIM = iOverrideAIM - 1;
        }
        else {
            mCurrentAIM = -1;
        }
        GoToNextAIM();
        // Cleared after GoToNextAIM sets it, so the first step after a spawn starts on its path
        // directly.
        mMoveToPathStart = false;
		transform.rotation = Quaternion.identity;       // start fresh!
    }

    void GoToNextAIM() {
        // Outside a death fall the index wraps to 0 only when mLoopAIM is set. During one, the
        // state stays DEATHFALL so GetCurrentAim keeps returning mDeathAim.
        if (mAIMState != AIMState.AIM_DEATHFALL) {
            mCurrentAIM++;
            if (mCurrentAIM >= mAIMinfos.Count && mLoopAIM) {
                mCurrentAIM = 0;
            }
            mAIMState = AIMState.AIM_PRESTART;
        }
        else {
            // Death Fall
            mCurrentAIM = -1;
        }
        mEndWaitDuration = 0.0f;
        mReachedLocation = false;

        mPathMark = 0.0f;
        mPath = null;

        mMoveToPathStart = true;
    }

    public void GoToPendingDestroy(){
    }

    /// <summary>
    /// Only the first call acts while the state is DEATHFALL. The drop target is at the world's
    /// minimum Y and 10 to 50 units to the right, reached by direct movement and followed by
    /// destruction.
    /// </summary>
    public void GoToDeathFall(float deathFallSpeed) {
        if (mAIMState != AIMState.AIM_DEATHFALL) {
            mAIMState = AIMState.AIM_DEATHFALL;

            if (mDeathAim == null) {
                mDeathAim = new AIMInfo();
                mDeathAim.pattern = AIMPattern.AIM_LOCATION;
                mDeathAim.movement = AIMMovement.AIM_DIRECT;
                mDeathAim.endBehaviour = AIMEnd.AIM_DESTROY;
                mDeathAim.pathID = 0;
                mDeathAim.endWaitTime = 0.0f;
                mDeathAim.pathSpeed = deathFallSpeed;
                mDeathAim.rotSpeed = UnityEngine.Random.Range(-15.0f, 15.0f);
                mDeathAim.moveToStartPath = false;
            }

            // location 
            Vector3 deathFallLocation = transform.position;
            deathFallLocation.y = GameDirector.GetInstance().WorldMinY;
            deathFallLocation.x += UnityEngine.Random.Range(10.0f, 50.0f);          // move rightwards
            mDeathAim.location = deathFallLocation;

            GoToNextAIM();
        }
    }

    /// <summary>
    /// Returns true only once the mover is pending destroy, and false on every other frame.
    /// </summary>
    public bool Tick() {
        if (mAIMState == AIMState.AIM_PENDING_DESTROY) {
            return true;
        }

        AIMInfo aim = GetCurrentAim();
        if(aim != null) {
            // STAY_TIME counts down and moves on at zero. STAY_FOREVER and a non-path repeat stay
            // here without moving.
            if(mAIMState == AIMState.AIM_ENDDURATION) {
                if (aim.endBehaviour == AIMEnd.AIM_STAY_TIME) {
                    mEndWaitDuration -= Time.deltaTime;
                    if (mEndWaitDuration <= 0.0f) {
                        GoToNextAIM();
                        return false;
                    }
                }
            }
            else if (aim.pattern == AIMPattern.AIM_PATH) {
                if (mAIMState == AIMState.AIM_PRESTART) {
                    mAIMState = AIMState.AIM_INPROGRESS;
                    if (mPath == null) {
                        mPath = iTweenPath.GetPath("Path" + aim.pathID);
                    }
                }
                else {
                    Vector3 lookAtPos = iTween.PointOnPath(mPath, mPathMark);
                    Vector3 pos = lookAtPos;

                    // Once cleared, the flag stays off for the rest of the step. It is also forced
                    // off when the step does not ask to glide to the start.
                    mMoveToPathStart = mMoveToPathStart && aim.moveToStartPath;
                    if (mPathMark == 0.0f && mMoveToPathStart) {
                        // Move to start of path
                        Vector3 dist = lookAtPos - transform.position;
                        // Glide step in units. For example, a 0.02 frame, pathSpeed 5 and scale 1
                        // give 1 unit, and the glide ends once the start is within 1 unit or
                        // within one step.
                        float moveAmt = Time.deltaTime * aim.pathSpeed * 10.0f * mMoveSpeedScale;
                        float distAmt = dist.magnitude;
                        // When the glide ends the flag is false, so the block below also advances
                        // along the path in this same frame.
                        if (distAmt <= 1.0f || distAmt <= moveAmt) {
							mMoveToPathStart = false;
						}
						else {
							dist.Normalize();
							pos = transform.position + dist * moveAmt;
						}
                    }

                    if (mPathMark > 0.0f || mMoveToPathStart == false) {
                        // Move normally on path
                        float pathMarkInc = (Time.deltaTime / aim.pathSpeed) * mMoveSpeedScale;
                        mPathMark += pathMarkInc;
                        pos = iTween.PointOnPath(mPath, mPathMark);
                        // Faces the point one increment further along.
                        lookAtPos = iTween.PointOnPath(mPath, mPathMark + pathMarkInc);
                    }
                    transform.position = pos;

                    RotateToLookAtTarget(lookAtPos, aim.rotSpeed);

                    if (mPathMark >= 1.0f) {
                        CompletedAIM_InProgress();
                    }
                }
            }
            else if (aim.pattern == AIMPattern.AIM_LOCATION || aim.pattern == AIMPattern.AIM_TARGET) {
                if (mAIMState == AIMState.AIM_PRESTART) {
                    mAIMState = AIMState.AIM_INPROGRESS;
                }
                if (aim.pattern == AIMPattern.AIM_TARGET) {
                    // Writes the target's position into the shared AIMInfo each frame, so the step
                    // chases it.
                    aim.location = aim.targetTransform.position;
                }
                if (!mReachedLocation) {
                    Vector3 adjusted_location = aim.location;
                    // Copies the mover's own z so distance and heading use the XY plane only.
                    adjusted_location.z = transform.position.z;
                    Vector3 dist = adjusted_location - transform.position;
                    float distAmt = dist.magnitude;
                    if (distAmt <= WITHIN_DISTANCE) {
                        mReachedLocation = true;
                        CompletedAIM_InProgress();
                    }
                    else {
                        dist.Normalize();
                        transform.position += dist * aim.pathSpeed * Time.deltaTime * mMoveSpeedScale;
                        RotateToLookAtTarget(adjusted_location, aim.rotSpeed);
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// A path repeat returns to PRESTART with the mark at 0 and gliding re-enabled, reusing the
    /// loaded mPath.
    /// </summary>
    public void CompletedAIM_InProgress() {
        AIMInfo aim = GetCurrentAim();
        if(aim != null) {
            if (aim.endBehaviour == AIMEnd.AIM_DESTROY) {
                mAIMState = AIMState.AIM_PENDING_DESTROY;
                GoToPendingDestroy();
            }
            else if (aim.endBehaviour == AIMEnd.AIM_STAY_FOREVER) {
                mAIMState = AIMState.AIM_ENDDURATION;
            }
            else if (aim.endBehaviour == AIMEnd.AIM_STAY_TIME) {
                mAIMState = AIMState.AIM_ENDDURATION;
                mEndWaitDuration = aim.endWaitTime;
            }
            else if (aim.endBehaviour == AIMEnd.AIM_REPEAT_CURRENT_PATH) {
                if (aim.pattern == AIMPattern.AIM_PATH) {
                    mEndWaitDuration = 0.0f;
                    mReachedLocation = false;
                    mAIMState = AIMState.AIM_PRESTART;
                    mMoveToPathStart = true;
                    
                    mPathMark = 0.0f;
                }
                else {
                    Debug.Log("No path to repeat.");
                    mAIMState = AIMState.AIM_ENDDURATION;
                }
            }
        }
    }

    AIMInfo GetCurrentAim() {
        if (mAIMState == AIMState.AIM_DEATHFALL) {
            return mDeathAim;
        }
        else if (mCurrentAIM < mAIMinfos.Count) {
            return mAIMinfos[mCurrentAIM];
		}
		return null;
    }

    public bool IsPendingDestroy() {
        return mAIMState == AIMState.AIM_PENDING_DESTROY;
    }

    /// <summary>
    /// The angle is measured from the -X axis. A target to the left gives 0 degrees, one straight
    /// above gives -90, and one below gives 90. Acos covers only 0 to 180, so the sign of
    /// forwardDir.y picks the side.
    /// </summary>
    void RotateToLookAtTarget(Vector3 targetPos, float rotSpeed) {
        // rotSpeed could be negative to imply rotation in a different manner...
        if (rotSpeed == 0.0f) {
            return;
        }

        Vector3 forwardDir = targetPos - transform.position;
        forwardDir.z = 0.0f;
        forwardDir.Normalize();

        float dotProd = Vector3.Dot((Vector3.right*-1.0f), forwardDir);
        float angle = Mathf.Acos(dotProd) * Mathf.Rad2Deg;
        if (forwardDir.y >= 0.0f) {        // if target position is above us, then we need to rotation clockwise around 0,0,1
            angle *= -1.0f;
        }

        Quaternion newRotation = Quaternion.Euler(0.0f, 0.0f, angle);
        // Quaternion.Slerp clamps its factor to 0..1, so rotSpeed times frame time of 1 or more
        // snaps straight to the heading.
        transform.rotation = Quaternion.Slerp(transform.rotation, newRotation, (rotSpeed * Time.deltaTime));
    }
	
}
