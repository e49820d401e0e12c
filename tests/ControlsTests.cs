/*
 * Tests for the jet's controls on a real stage. Each test first calls JetStage, which builds the
 * stage, sets the steering type on the shared app profile, equips seeker missiles and flies the
 * jet in. The test then feeds input through simulated touches, tilt, the mouse, or NGUI press and
 * click messages. It steps frames and checks the jet's position, its active weapon, the HUD pads'
 * looks and any live missiles or shots. Input must be set before Frames runs, because each frame
 * reads whatever input is current.
 */
using UnityEngine;
using Xunit;
using static SurvivalScene;
using Steering = NAppProfile.STEERING_INPUT_TYPE;

public class ControlsTests : GameTest
{
	/// <summary>
	/// This one prefab path is both the wave enemy JetStage registers and the pooled object
	/// SpawnAlien takes, so the aliens the tests spawn come from that prefab.
	/// </summary>
	const string Alien = "Prefab/Aliens/PFTarget";

	public ControlsTests()
	{
		// The tilt reading sits on a static field of GameDirector, so each test clears it here and
		// does not inherit a value left by another test.
		GameDirector.mInputAccelerationZ = 0f;
	}

	/// <summary>
	/// A campaign stage with an idle event director, played with the given steering; the jet
	/// carries seeker missiles in its second slot. Returns once the jet has flown in.
	/// </summary>
	static GameDirector JetStage(Steering steering)
	{
		// The ScanBeam child's trigger box is centred 100 units ahead and is 200 long, so it
		// covers from the jet out to 200 in front; an alien at 80 ahead is inside it.
		GameDirector gd = BuildStage(NStageProfile.NStageIndex.NSTAGE1, 2, () =>
		{
			Enemy(Alien, 40, 10, 0);
			Prefab("Prefab/Weapons/PFMissile", go => { Add<MeshRenderer>(Obj("Mesh", go)); Add<BoxCollider>(go, b => b.isTrigger = true); Add<MissileAI>(go); });
			Prefab("Prefab/Vehicles/Jet/Weapons/PFJetWeaponAutoMissile", go =>
			{
				GameObject beam = Obj("ScanBeam", go);
				Add<BoxCollider>(beam, b => { b.isTrigger = true; b.center = new Vector3(100, 0, 0); b.size = new Vector3(200, 20, 60); });
				WeaponMissileScanBeam scan = Add<WeaponMissileScanBeam>(beam);
				// The weapon and its scan beam point at each other: the beam feeds the weapon, and
				// the weapon reads the beam.
				scan.mMissileSystem = Add<WeaponMissile>(go, w => { w.mScanBeam = scan; w.mPendingFireRate = 0.1f; w.mSpeed = 100; w.mLifeTime = 3; });
			});
			Add<EventDirector>(Obj("EventDirector"));
		});
		NAppProfile app = NAppProfile.GetInstance();
		app.InputType = steering;
		// The missile item goes into the inventory first and is then equipped at index 2, which
		// the secondary weapon button selects later.
		NInventoryWeaponProfile missiles = (NInventoryWeaponProfile)NInventoryManager.GetInstance().CreateInventoryItemProfile(NInventoryManager.NITEM_WEAPON_JET_MISSILE);
		app.ActivePlayerProfile.AddItemToInventory(missiles);
		app.ActivePlayerProfile.ActiveVehicleProfile.EquipWeaponAt(2, missiles);
		// Waits at most 300 frames of 1/30 s, ten seconds in all, until the player exists and is
		// within 3 units of its spawn point.
		for (int i = 0; i < 300 && (gd.Player == null || (gd.Player.transform.position - gd.mPlayerSpawnPoint.position).magnitude > 3); i++) StandInPlayer.Frame(1 / 30f);
		StandInPlayer.Frame(1 / 30f);
		return gd;
	}

	static Touch Finger(int id, Vector2 at, Vector2 drag, TouchPhase phase)
	{
		// deltaTime matches the 1/30 s frame step, so a 64 pixel deltaPosition reads as one
		// frame's drag.
		return new Touch { fingerId = id, position = at, deltaPosition = drag, deltaTime = 1 / 30f, phase = phase };
	}

	/// <summary>Where the main camera shows a point of the world, in screen pixels.</summary>
	static Vector2 OnScreen(Vector3 world) { return Camera.main.WorldToScreenPoint(world); }

	/// <summary>Presses (or releases) a HUD pad at a screen point, as NGUI's camera tells it.</summary>
	static void Press(MonoBehaviour pad, Vector2 at, bool down)
	{
		// NGUI's pads read where they are pressed from currentTouch, so the position has to be set
		// before OnPress is sent.
		UICamera.currentTouch = new MouseOrTouch { pos = at };
		UICamera.currentTouchID = 1;
		pad.gameObject.SendMessage("OnPress", down);
	}

	static AIController SpawnAlien(Vector3 at)
	{
		AIController ai = NPool.GetInstance().GetFreeObject(Alien, true).CachedGameObject.GetComponent<AIController>();
		ai.Spawn(0, -1, at, 0, 1, 0, 1);
		return ai;
	}

	static T Live<T>() where T : NGameObject
	{
		// Pooled objects can exist without being in play; IsSpawned skips those. Null means no
		// live one, which the missile tests assert before launching.
		foreach (T o in Object.FindObjectsOfType(typeof(T))) if (o.IsSpawned) return o;
		return null;
	}

	[Fact]
	public void ATouchBehindTheJetDragsItAndATouchAheadFiresTheGun()
	{
		GameDirector gd = JetStage(Steering.INPUT_TOUCH);
		PlayerController jet = gd.Player;
		Vector3 start = jet.transform.position;
		// Finger 0 lies 20 units behind the jet and drags up 64 pixels; finger 1 begins 60 units
		// ahead of it.
		Input.SetTouches(Finger(0, OnScreen(start - new Vector3(20, 0, 0)), new Vector2(0, 64), TouchPhase.Moved),
			Finger(1, OnScreen(start + new Vector3(60, 0, 0)), Vector2.zero, TouchPhase.Began));
		Frames(3);

		// A tenth of the screen's height, at the default sensitivity 0.6 and Android's 700: 42 up.
		Assert.Equal(start.y + 42f, jet.transform.position.y, 3);
		// The drag is vertical only, so x must not change.
		Assert.Equal(start.x, jet.transform.position.x, 3);
		Assert.Equal(NInventoryManager.NITEM_WEAPON_JET_MACHINEGUN, jet.ActiveWeapon.WeaponName);
		// A touch ahead fires the machine gun, so a live PulseAI shot must have appeared in front
		// of where the jet started.
		Assert.True(Live<PulseAI>().transform.position.x > start.x);
	}

	/// <summary>
	/// Each row turns on one steering type while all three inputs are given at once. Tilt with
	/// calibration 0.4 matches the 0.4 reading and does not move the jet. The touch drag down gives
	/// -42, the mirror of the first test's 42.
	/// </summary>
	[Theory]
	[InlineData(Steering.INPUT_TOUCH, 0f, 0f, -42f)]
	[InlineData(Steering.INPUT_TILT, 0f, 0f, 14.338f)]
	[InlineData(Steering.INPUT_TILT, 0.4f, 0f, 0f)]
	[InlineData(Steering.INPUT_DPAD, 0f, 16.667f, 0f)]
	public void OnlyTheSteeringTheOptionsSelectMovesTheJet(Steering steering, float calibrateZ, float dx, float dy)
	{
		GameDirector gd = JetStage(steering);
		// The calibration is set after JetStage but before any frame reads the tilt.
		NAppProfile.GetInstance().InputTiltCalibrateZ = calibrateZ;
		PlayerController jet = gd.Player;
		Vector3 start = jet.transform.position;

		// The finger drags down, the device tilts forward and the pad is held half right, all at once.
		Input.SetTouches(Finger(0, OnScreen(start - new Vector3(20, 0, 0)), new Vector2(0, -64), TouchPhase.Moved));
		Input.SetAcceleration(new Vector3(0, 0, 0.4f));
		HUDManager hud = gd.NHUD;
		// The d-pad is pressed 30 pixels right of its centre, as the UI camera sees it.
		Press(hud.mDPad, (Vector2)hud.UICam.WorldToScreenPoint(hud.mDPad.transform.position) + new Vector2(30, 0), true);
		Frames(10);

		Assert.Equal(start.x + dx, jet.transform.position.x, 2);
		Assert.Equal(start.y + dy, jet.transform.position.y, 2);
	}

	[Fact]
	public void ThePadsSteerWhileHeldAndRecentreWhenLetGo()
	{
		GameDirector gd = JetStage(Steering.INPUT_DPAD);
		HUDManager hud = gd.NHUD;
		PlayerController jet = gd.Player;
		Vector3 start = jet.transform.position;
		Vector2 pad = hud.UICam.WorldToScreenPoint(hud.mDPad.transform.position);

		// Held past its rim, the knob stops at the rim and the jet goes full speed down-left.
		Press(hud.mDPad, pad + new Vector2(-90, -120), true);
		// The press lies (-90, -120) from the centre, 150 pixels out, so its direction is (-0.6,
		// -0.8). At a rim of 60 the knob stops at (-36, -48).
		Assert.Equal(new Vector3(-36, -48, 0), hud.mDPad.mInner.transform.localPosition);
		Frames(12);
		// Both axes follow the knob's direction, 0.6 across and 0.8 down, but over the twelve
		// frames x scales by 40 and y by 60.
		Assert.Equal(start.x - 0.6f * 40f, jet.transform.position.x, 2);
		Assert.Equal(start.y - 0.8f * 60f, jet.transform.position.y, 2);
		Press(hud.mDPad, pad, false);
		// Letting go puts the knob back at the centre.
		Assert.Equal(Vector3.zero, hud.mDPad.mInner.transform.localPosition);

		// The up/down pad reads only the height of the finger: three quarters up lights the upper half.
		Vector3 before = jet.transform.position;
		Vector2 buttons = hud.UICam.WorldToScreenPoint(hud.mButtonInput.transform.position);
		// The 25 pixel x offset is ignored; only the 45 pixels up count.
		Press(hud.mButtonInput, buttons + new Vector2(25, 45), true);
		// A lit half has blue 0 and alpha 0.69411767; an unlit half has blue back at 1, as checked
		// below.
		Assert.Equal(new Color(1f, 1f, 0f, 0.69411767f), hud.mButtonInput.mInnerUp.color);
		Frames(10);
		Press(hud.mButtonInput, buttons, false);
		Frames(5);
		Assert.Equal(before.x, jet.transform.position.x, 2);
		// The five frames after release add nothing, so the jet stops as soon as the pad is let
		// go.
		Assert.Equal(before.y + 0.75f * 50f, jet.transform.position.y, 2);
		Assert.Equal(1f, hud.mButtonInput.mInnerUp.color.b);
	}

	[Fact]
	public void AFingerJustAboveTheUpDownPadsCentreLightsNeitherHalf()
	{
		HUDManager hud = JetStage(Steering.INPUT_DPAD).NHUD;
		// A point 6 pixels above centre falls inside a band where neither half lights.
		Press(hud.mButtonInput, (Vector2)hud.UICam.WorldToScreenPoint(hud.mButtonInput.transform.position) + new Vector2(0, 6), true);
		Assert.Equal(1f, hud.mButtonInput.mInnerUp.color.b);
		Assert.Equal(1f, hud.mButtonInput.mInnerDown.color.b);
	}

	[Fact]
	public void WeaponButtonsSwitchWeaponsAndTheFireButtonScansAndLaunches()
	{
		GameDirector gd = JetStage(Steering.INPUT_TOUCH);
		PlayerController jet = gd.Player;
		// The secondary button selects the missiles equipped at index 2 in JetStage.
		GameObject.Find("WeaponButtonSecondary").SendMessage("OnClick");
		Assert.Equal(NInventoryManager.NITEM_WEAPON_JET_MISSILE, jet.ActiveWeapon.WeaponName);

		AIController alien = SpawnAlien(jet.transform.position + new Vector3(80, 0, 0));
		GameObject fire = GameObject.Find("Fire");
		// While fire is held the beam only scans, so no missile is live yet.
		fire.SendMessage("OnPress", true);
		Frames(5);
		Assert.Null(Live<MissileAI>());
		fire.SendMessage("OnPress", false);
		Frames(1);
		MissileAI missile = Live<MissileAI>();
		Assert.NotNull(missile);
		// The missile homes on the damageable part inside the alien that the beam found.
		Assert.Same(alien.GetComponentInChildren<DamagebleTarget>(), missile.HomingTarget);

		GameObject.Find("WeaponButtonPrimary").SendMessage("OnClick");
		Assert.Equal(NInventoryManager.NITEM_WEAPON_JET_MACHINEGUN, jet.ActiveWeapon.WeaponName);
	}

	[Fact]
	public void ATouchOnAnAlienLocksTheTouchTargetAndLettingGoLaunches()
	{
		GameDirector gd = JetStage(Steering.INPUT_TOUCH);
		PlayerController jet = gd.Player;
		HUDManager hud = gd.NHUD;
		jet.SwitchToWeaponType(WeaponSystem.WeaponType.WEAPON_TYPE_SECONDARY);
		AIController alien = SpawnAlien(jet.transform.position + new Vector3(80, 20, 0));
		// behind is where the steering finger rests; onAlien is the alien's screen point, where
		// the second finger and the mouse both go.
		Vector2 behind = OnScreen(jet.transform.position - new Vector3(20, 0, 0)), onAlien = OnScreen(alien.transform.position);

		// The device holds its mouse button down with the touch, as touches do on the phone.
		Input.SetTouches(Finger(0, behind, Vector2.zero, TouchPhase.Stationary), Finger(1, onAlien, Vector2.zero, TouchPhase.Began));
		Input.SetMousePosition(onAlien);
		Input.SetMouseButton(0, true);
		Frames(5);
		HUDTouchTarget target = hud.mHUDTouchTarget;
		Assert.True(target.Active);
		// The touch target sits at the UI camera's world point for the touch.
		Assert.Equal((Vector2)hud.UICam.ScreenToWorldPoint(onAlien), (Vector2)target.transform.position);
		Assert.Equal(Color.red, target.mUISpriteCircle.color);
		// A red circle and arrows at scale 50 mark the lock. No missile flies until the finger
		// lifts.
		Assert.Equal(50f, target.mUISpriteArrows.transform.localScale.x);
		Assert.Null(Live<MissileAI>());

		Input.SetTouches(Finger(0, behind, Vector2.zero, TouchPhase.Stationary), Finger(1, onAlien, Vector2.zero, TouchPhase.Ended));
		Input.SetMouseButton(0, false);
		Frames(1);
		Assert.Same(alien.GetComponentInChildren<DamagebleTarget>(), Live<MissileAI>().HomingTarget);
		// With no touches left the touch target hides on the next frame.
		Input.SetTouches();
		Frames(1);
		Assert.False(target.Active);
	}
}
