/*
 * Rotates a menu vehicle by touch dragging. OnPress records the hit point and a plane through it,
 * OnDrag raycasts the touch onto that plane, rotates the vehicle by the horizontal movement and
 * builds momentum, and LateUpdate keeps rotating from the decaying momentum after release.
 */
using UnityEngine;

public class NMenuVehicleTouchRotator : MonoBehaviour
{
	private Transform mTrans;

	private Plane mPlane;

	private Vector3 mLastPos;

	private bool mPressed;

	private Vector3 mMomentum = Vector3.zero;

	public NVehicleManager mActiveVehicleManager;

	public float momentumAmount = 35f;

	private void Awake()
	{
		this.mTrans = base.transform;
	}

	private void LateUpdate()
	{
		if (!Application.isPlaying)
		{
			return;
		}
		float deltaTime = Time.deltaTime;
		// While released, each frame takes a spring-dampened step of momentum and rotates by it
		// until the magnitude falls to 0.0001.
		if (!this.mPressed && this.mMomentum.magnitude > 0.0001f)
		{
			Vector3 vector = NGUIMath.SpringDampen(ref this.mMomentum, 9f, deltaTime);
			if (this.mActiveVehicleManager != null)
			{
				// Same -20000 scale on the horizontal component as in OnDrag.
				this.mActiveVehicleManager.RotateVehicle(vector.x * -20000f);
			}
		}
		// Momentum also decays every frame, pressed or not.
		NGUIMath.SpringDampen(ref this.mMomentum, 0.99f, deltaTime);
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (base.enabled && base.gameObject.activeSelf)
		{
			this.mPressed = isPressed;
			if (isPressed)
			{
				// A new press clears momentum, so a spinning vehicle stops at once.
				this.mMomentum = Vector3.zero;
				this.mLastPos = UICamera.lastHit.point;
				// The plane's normal is this transform's back direction, so drags are measured on
				// a plane facing along it.
				this.mPlane = new Plane(this.mTrans.rotation * Vector3.back, this.mLastPos);
			}
		}
	}

	private void OnDrag(Vector2 delta)
	{
		if (base.enabled && base.gameObject.activeSelf)
		{
			Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);
			float distance = 0f;
			if (this.mPlane.Raycast(ray, out distance))
			{
				Vector3 point = ray.GetPoint(distance);
				Vector3 lhs = point - this.mLastPos;
				this.mLastPos = point;
				if (lhs.x != 0f || lhs.y != 0f)
				{
					lhs = this.mTrans.InverseTransformDirection(lhs);
					lhs = this.mTrans.TransformDirection(lhs);
				}
				// Moves momentum 67% of the way toward momentum plus delta × 0.35 with the default
				// momentumAmount of 35 (0.01 × 35).
				this.mMomentum = Vector3.Lerp(this.mMomentum, this.mMomentum + lhs * (0.01f * this.momentumAmount), 0.67f);
				if (this.mActiveVehicleManager != null)
				{
					this.mActiveVehicleManager.RotateVehicle(lhs.x * -20000f);
				}
			}
		}
	}
}
