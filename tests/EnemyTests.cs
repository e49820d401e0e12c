/*
 * Stage tests for enemies and bosses. Each test builds a StageScene whose wave names a prefab,
 * then registers that prefab from parts: movers, damageable targets, weapons and animation clips.
 * The clips' events drive the AI. Shots registers the projectile prefabs, and Enemy builds the
 * enemy for one kind; both must run before Frames, which spawns the wave. Watch objects are polled
 * each frame to see whether enemies and shots move and go back to the pool. Tests then damage
 * every target until the enemy is destroyed and check that one kill was counted.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static StageScene;

/// <summary>
/// Every enemy and boss, with its weapon and projectile, spawns in a stage wave, moves, and dies
/// through the frame loop. Prefabs hold the parts each class reads, and the animation clips whose
/// events drive it.
/// </summary>
public class EnemyTests : GameTest
{
	/// <summary>
	/// Parses with the invariant culture, so "1.5" reads as one and a half whatever the machine's
	/// locale.
	/// </summary>
	static float Num(string s) { return float.Parse(s, System.Globalization.CultureInfo.InvariantCulture); }

	/// <summary>An Animation holding clips "name[:length][>event[@time]]...", events at the clip's end unless timed.</summary>
	static Animation Clips(GameObject go, params string[] specs)
	{
		// Clips do not play on their own; the AI starts them by name.
		Animation a = Add<Animation>(go, x => x.playAutomatically = false);
		foreach (string spec in specs)
		{
			string[] parts = spec.Split('>');
			string[] head = parts[0].Split(':');
			AnimationClip clip = new AnimationClip { name = head[0], length = head.Length > 1 ? Num(head[1]) : 0.5f };
			for (int i = 1; i < parts.Length; i++)
			{
				string[] e = parts[i].Split('@');
				clip.AddEvent(new AnimationEvent { functionName = e[0], time = e.Length > 1 ? Num(e[1]) : clip.length });
			}
			a.AddClip(clip, head[0]);
		}
		return a;
	}

	static T Part<T>(GameObject parent, string name, Action<T> set = null) where T : Component { return Add<T>(Go(name, parent), set); }
	static ParticleSystem Fx(GameObject parent) { return Part<ParticleSystem>(parent, "Particles"); }

	/// <summary>A projectile prefab whose own damageable part can be shot down.</summary>
	static void Shootable<T>(string path, Action<GameObject, T> set) where T : ProjectileAI
	{
		Prefab(path, go =>
		{
			Box(go, 6f);
			CollisionTarget ct = Part<CollisionTarget>(go, "Collision");
			DamagebleTarget dt = Target(ct.gameObject, "EnemyTarget", 5);
			T p = Add<T>(go);
			// T is generic, so these fields are looked up by name at run time. Any T passed needs
			// public fields called exactly mCollisionTarget and mDamageTarget, or SetValue on the
			// null field throws.
			typeof(T).GetField("mCollisionTarget").SetValue(p, ct);
			typeof(T).GetField("mDamageTarget").SetValue(p, dt);
			set(go, p);
		});
	}

	/// <summary>The enemies' and events' projectiles.</summary>
	static void Shots()
	{
		// The stage's prefab registry is filled with every shot the enemies and random events use,
		// whatever the test's enemy kind.
		Shootable<GiantRocket>("Prefab/Weapons/PFGiantRocket", (go, r) =>
		{
			r.mTrailParticleSystem = Fx(go); r.mExplodeParticleSystem = Part<ParticleSystem>(go, "Explode");
			r.mTKSprite = Part<tk2dSprite>(go, "Sprite"); r.mAfterBirthWaitTime = 0.3f; r.mWobbleTimer = 0.5f; r.mSinFactor = 0.2f;
		});
		Prefab("Prefab/Weapons/PFSpikeBomb", go =>
		{
			GameObject col = Go("Collision", go);
			Add<SpikeBomb>(go, b => { b.mParticle = Fx(go); b.mCollisionTarget = Add<CollisionTarget>(col); b.mDamageTarget = Target(col, "EnemyTarget", 5); b.mRotationRate = 90; });
		});
		Shootable<DireSpike>("Prefab/Weapons/PFDireSpike", (go, d) =>
		{
			d.mParticleSystem = Fx(go); d.mMesh = Part<MeshRenderer>(go, "Mesh"); d.mExplosionAnimation = "Prefab/FX/PFExplosion"; d.mWobbleTimer = 0.5f; d.mRotationSpeed = 5;
		});
		Prefab("Prefab/Weapons/PFWormFireball", go => { Box(go, 8f); Add<WormFireball>(go, f => { f.mParticleSystem = Fx(go); f.mScaleStart = 1; f.mScaleMax = 2; f.mScaleGrowRate = 1; }); });
		Prefab("Prefab/Weapons/PFCheggSpore", go => { Box(go, 4f); Add<CheggSpore>(go, c => c.mParticleSystem = Fx(go)); });
		Prefab("Prefab/Events/PFMeteor", go => { Box(go, 8f); Add<Meteor>(go, m => { m.mParticleSystem = Fx(go); m.mBallTransform = go.transform; }); });
	}

	/// <summary>
	/// kind forms the prefab path the wave asks for. A kind not in the switch registers nothing.
	/// </summary>
	static void Enemy(string kind)
	{
		string path = "Prefab/Aliens/PF" + kind;
		switch (kind)
		{
			case "Giant":
				Prefab(path, go =>
				{
					Anim(Go("Body", go), "SA_Idle", "SA_DeathBody");
					// The first move flies to (60, 0, 0); the second is a gravity fall with top
					// speed 40.
					AIMover m = Mover(go, AIMover.MoveType.MOVE_TO_LOCATION, new Vector3(60, 0, 0), 40);
					m.mMoveInfos.Add(new AIMover.AIMoveInfo { moveType = AIMover.MoveType.MOVE_GRAVITY_FALL, moveMaxSpeed = 40, moveAcceleration = 100 });
					Target(go, "EnemyTarget", 20, 300);
					GameObject gun = Go("Gun", go);
					tk2dAnimatedSprite anim = Anim(gun, "SA_Idle", "SA_Attack");
					// The gun auto-targets and fires the GiantRocket prefab that Shots registered.
					Add<GiantWeapon>(gun, w => { w.mAttackAnim = anim; w.mAutoTarget = true; w.mDamage = 1; w.mLifeTime = 4; w.mProjectilePrefab = "Prefab/Weapons/PFGiantRocket"; });
					Add<GiantController>(go, a => { a.mAIMover = m; a.mDeathTimer = 1f; });
				});
				break;
			case "Warper":
				Prefab(path, go =>
				{
					// The Warper steps through its idle and warp clips in a sprite animator
					// library and fires nothing, so its test row passes no shot type.
					tk2dSpriteAnimator anim = Add<tk2dSpriteAnimator>(go, x => x.Library = Lib("SA_Idle", "SA_Warp_In", "SA_Warp_Out"));
					Target(go, "EnemyTarget", 20, 300);
					Add<WarperController>(go, a => { a.mSpriteAnimator = anim; a.mDeathTimer = 0.5f; });
				});
				break;
			case "Spikey":
				Prefab(path, go =>
				{
					// The birth clip calls GoToIdleState on the root as it ends.
					Animation root = Clips(go, "Spikey_Birth>GoToIdleState");
					Animation mesh = Clips(Go("Mesh", go), "idle", "open", "close");
					Target(go, "EnemyTarget", 200, 5000, 20f);
					Add<Spikey>(go, a => { a.mRootAnimation = root; a.mMeshAnimation = mesh; a.mParticleSystemDeathExplosion = Fx(go); a.mAttackTimer = 1f; a.mSpikeBallSpawnTimer = 0.5f; a.mDeathTimer = 1f; });
				});
				break;
			case "Dire":
				Prefab(path, go =>
				{
					AIMover m = Mover(go, AIMover.MoveType.MOVE_TO_LOCATION, new Vector3(40, 0, 0), 40);
					// The second move gives no top speed, only an acceleration.
					m.mMoveInfos.Add(new AIMover.AIMoveInfo { moveType = AIMover.MoveType.MOVE_TO_LOCATION, mVector = new Vector3(40, 0, 0), moveAcceleration = 100 });
					GameObject sac = Go("Sac", go);
					SpecialDamageableTarget sacTarget = Add<SpecialDamageableTarget>(sac, t => { t.mInitialHitpoints = 40; t.mKillPoints = 500; t.mAssociatedGameObject = sac; t.mExplosionParticleSystem = Fx(sac); t.mHighlightDuration = 0.2f; t.mDamageMeshRenderers.Add(Add<MeshRenderer>(sac)); });
					sac.tag = "EnemyTarget";
					DamagebleTarget tentacle = Target(go, "EnemyTarget", 10);
					// The tentacle takes no damage, so the sac and the back armour are the targets
					// that can be hurt.
					tentacle.mInvulnerable = true;
					Add<Dire>(go, a =>
					{
						a.mAIMover = m; a.mParentAnimation = Clips(Go("Parent", go));
						a.mBodyAnimation = Clips(Go("Body", go), "idle", "fireball:1.5", "whip:2", "headbutt:1.5", "DireDeathAnim");
						// One pulsing clip goes in each slot of the sac animation array the Dire
						// component already holds; the loop follows that array's length.
						for (int i = 0; i < a.mSacAnimation.Length; i++) a.mSacAnimation[i] = Clips(Go("Sac" + i, go), "sac_pulse");
						a.mTentacleColliders.Add(tentacle);
						a.mBackArmor = Target(go, "EnemyTarget", 40);
						a.mBloodExplosionParticles.Add(Fx(go));
						a.mDireSpikeWeapon = Part<DireSpikeWeapon>(go, "Spikes", w => { w.mProjectilePrefab = "Prefab/Weapons/PFDireSpike"; w.mDamage = 1; w.mSpeed = 120; w.mLifeTime = 4; w.mFireTimer = 0.2f; });
						a.mDeathTimer = 1f;
					});
				});
				break;
			case "Dragonus":
				Prefab(path, go =>
				{
					string[] moves = { "WormBossA_LungeAttack", "WormBossB_FireAttack", "WormBossC_LungeAttack", "WormBossB_FireAttackHigh", "WormBossC_LungeAttackLow",
						"WormBossA_FireAttackMiddle", "WormBossA_LungeAttackMiddle", "WormBossA_FireAttackLow", "WormBossB_LungeAttackMiddle", "WormBossC_FireAttackMiddle" };
					Animation root = Clips(go, Array.ConvertAll(moves, n => n + ":1" + (n.Contains("Fire") ? ">DoFireAttack@0.2" : ">DoLungeAttack@0.2") + ">AnimCallback_FinishAt" + n[8]));
					AnimationClip intro = new AnimationClip { name = "Intro", length = 1f };
					intro.AddEvent(new AnimationEvent { functionName = "AnimCallback_FinishedIntro", time = 1f });
					// The intro is the default clip and plays automatically, overriding Clips'
					// setting. Its event at one second ends the intro.
					root.clip = intro;
					root.playAutomatically = true;
					AIMover m = Mover(go, AIMover.MoveType.MOVE_TO_LOCATION, new Vector3(50, 20, 0), 40);
					Target(go, "EnemyTarget", 200, 5000, 20f);
					Part<DragonusFlameWeapon>(go, "Flame", w => { w.mParticleSystem = Fx(w.gameObject); w.mDamage = 1; Box(w.gameObject, 10f); });
					Add<Dragonus>(go, a => { a.mAIMover = m; a.mMeshAnimation = Clips(Go("Mesh", go), "idle", "lunge:0.8", "fire:0.8", "death:1"); });
				});
				break;
			case "WormBoss":
				Prefab(path, go =>
				{
					Target(go, "EnemyTarget", 200, 5000, 20f);
					Part<WormFireballWeapon>(go, "FireballWeapon");
					GameObject second = Go("SecondRoot", go);
					Add<WormBoss>(go, a =>
					{
						// Unity sends animation events to components on the clip's own object, so
						// the callback on the second root passes that root's events, such as
						// OnScreamFinish, on to the boss.
						a.mRootAnimation = Clips(go, "Worm_Birth:1>PlayBirthSound");
						a.mSecondRootAnimation = Clips(second, "fireball:1", "birth:1", "idle", "scream>OnScreamFinish", "lunge", "whip", "death");
						Add<WormAnimationCallback>(second, c => c.mWormBoss = a);
						a.mMeshAnimation = Clips(Go("Mesh", go), "Worm_Mesh_Lunge", "Worm_Mesh_Fireball_High:1", "Worm_Mesh_Death", "Worm_Scream", "Worm_Mesh_Whip");
						a.mSpine3Animation = Clips(Go("Spine3", go), "Worm_Mesh_Spine3_Down");
						// Six claws, each with a normal and a broken look at the same index.
						for (int i = 0; i < 6; i++) { a.mNormalClaws[i] = Go("Claw" + i, go); a.mDamagedClaws[i] = Go("Broken" + i, go); }
						a.mFireballSpawnTransform = Go("Mouth", go).transform;
						a.mFireballSpeed = 60; a.mFireballDamage = 1; a.mFireballLifetime = 3; a.mAttackRate = 0.5f; a.mFireballSpawnTimer = 0.3f;
						a.mHeightMoveSpeed = 60; a.mMoveTimer = 0.5f; a.mDeathTimer = 1f;
					});
				});
				break;
			case "Chegg":
				Prefab(path, go =>
				{
					AIMover m = Mover(go, AIMover.MoveType.MOVE_TO_LOCATION, new Vector3(70, -20, 0), 40);
					GameObject shell = Go("Shell", go);
					SpecialDamageableTarget shellTarget = Add<SpecialDamageableTarget>(shell, t => { t.mInitialHitpoints = 40; t.mKillPoints = 500; t.mAssociatedGameObject = shell; });
					shell.tag = "EnemyTarget";
					Chegg chegg = Add<Chegg>(go, a => { a.mAIMover = m; a.mHurtDefenseReactionTimer = 1f; a.mDeathTimer = 1f; });
					Clips(go, "Chegg_Birth:1>CallbackBirthFinished", "Chegg_Death:1");
					chegg.mEggBodyAnimation = Clips(Go("Egg", go), "idle");
					// The shield guards the shell's special target.
					chegg.mCheggShield = Part<CheggShield>(go, "Shield", sh => { sh.mShieldObject = Go("Bubble", sh.gameObject); sh.mSpecialDamageTargets.Add(shellTarget); sh.mMaxScale = Vector3.one; sh.mScaleDuration = 0.2f; });
					CheggArm[] arms = new CheggArm[3];
					for (int i = 0; i < 3; i++)
					{
						GameObject armGo = Go("Arm" + i, go), mesh = Go("Mesh", armGo);
						Animation armAnim = Clips(mesh, "idle", "arm_up", "arm_down", "defend_in>FinishedDefendingIn", "defend_out>FinishedDefendingOut", "attack>DoSporeLaunch@0.2");
						GameObject tip = Go("Tip", armGo);
						CollisionTarget tipTarget = Part<CollisionTarget>(armGo, "TipTarget");
						Target(tipTarget.gameObject, "EnemyTarget", 40, 100).mAssociatedGameObject = armGo;
						// The arms get stacked height bands: arm 0 covers 40 to 100, arm 1 -20 to
						// 40, and arm 2 -80 to -20.
						float low = 40 - 60 * i;
						arms[i] = Add<CheggArm>(armGo, w =>
						{
							w.mChegg = chegg; w.mArmAnimation = armAnim; w.mAnimDefendIn = "defend_in"; w.mAnimDefendOut = "defend_out"; w.mAnimAttack = "attack";
							w.mNormalTip = Go("Normal", tip); w.mBrokenTip = Go("Broken", tip); w.mArmTipTransform = tip.transform; w.mTipCollisionTarget = tipTarget; w.mSporeLaunchTransform = tip.transform;
							w.mAttackMinHeight = low; w.mAttackMaxHeight = low + 60; w.mIdleTimer = 1f; w.mDefendTimer = 0.5f; w.mProjectilePrefab = "Prefab/Weapons/PFCheggSpore"; w.mDamage = 1; w.mLifeTime = 3;
						});
						// The callback sits on the mesh that plays the attack clip, so
						// DoSporeLaunch at 0.2 reaches the arm.
						Add<CheggAttackCallback>(mesh, c => c.mCheggArm = arms[i]);
					}
					// Index 0 has the highest band, so it is the high arm and index 2 the low one.
					chegg.mCheggArmHigh = arms[0]; chegg.mCheggArmMiddle = arms[1]; chegg.mCheggArmLow = arms[2];
				});
				break;
		}
	}

	/// <summary>Whether a live object of the type moved since first seen, and whether one went back to the pool.</summary>
	class Watch
	{
		readonly Type mType;
		readonly Dictionary<Component, Vector3> mFirst = new Dictionary<Component, Vector3>();
		public bool Moved, Died;
		public Watch(Type type) { mType = type; }
		/// <summary>
		/// Look stores each object's position the first time it sees it. Moved turns true once any
		/// of them is more than 1 unit from that spot. Died turns true once any seen object's
		/// GameObject is inactive, as happens when it goes back to the pool. Neither flag is ever
		/// reset. With a null type nothing is watched and both stay false.
		/// </summary>
		public void Look()
		{
			if (mType == null) return;
			foreach (Component c in UnityEngine.Object.FindObjectsOfType(mType))
				if (!mFirst.ContainsKey(c)) mFirst[c] = c.transform.position;
				else Moved |= (c.transform.position - mFirst[c]).magnitude > 1f;
			foreach (Component c in mFirst.Keys) Died |= !c.gameObject.activeSelf;
		}
	}

	[Theory]
	[InlineData("Giant", typeof(GiantRocket))]
	[InlineData("Warper", null)]
	[InlineData("Spikey", typeof(SpikeBomb))]
	[InlineData("Dire", typeof(DireSpike))]
	[InlineData("Dragonus", typeof(DragonusFlameWeapon))]
	[InlineData("WormBoss", typeof(WormFireball))]
	[InlineData("Chegg", typeof(CheggSpore))]
	public void EnemySpawnsMovesFiresAndDies(string kind, Type shot)
	{
		StageScene s = new StageScene(("Prefab/Aliens/PF" + kind, 1));
		Shots();
		Enemy(kind);
		// The wave gets 100 frames to spawn before the player is reached through the director.
		Frames(100);
		s.Director.Player.MakePermanentInvulnerability();
		Watch enemies = new Watch(typeof(AIController)), shots = new Watch(shot);
		// Runs up to 1200 frames. The vertical axis changes every 90 frames: down for frames 0 to
		// 89, up for 90 to 179, and so on. The loop stops once the enemy has moved and, if it has
		// a shot type, a shot has moved too.
		for (int i = 0; i < 1200 && !(enemies.Moved && (shot == null || shots.Moved)); i++) { Input.SetAxis("Vertical", i / 90 % 2 == 0 ? -1f : 1f); Frames(1); enemies.Look(); shots.Look(); }
		Assert.True(enemies.Moved && (shot == null || shots.Moved));
		AIController enemy = (AIController)UnityEngine.Object.FindObjectsOfType(typeof(AIController))[0];
		// The class name less "Controller" must match kind: GiantController gives Giant, and
		// Spikey stays Spikey.
		Assert.Equal(kind, enemy.GetType().Name.Replace("Controller", ""));
		for (int i = 0; i < 900 && !enemy.IsAIStateDestroyed(); i++)
		{
			// Every damageable part of the enemy is hit each frame, for up to 900 frames or until
			// it is destroyed.
			foreach (DamagebleTarget t in enemy.GetComponentsInChildren<DamagebleTarget>()) t.TakeDamage(0, 10, true, 1);
			Frames(1);
			shots.Look();
		}
		// Up to 300 more frames are given for a watched shot to go back to the pool.
		for (int i = 0; i < 300 && shot != null && !shots.Died; i++) { Frames(1); shots.Look(); }
		Assert.True(enemy.IsAIStateDestroyed() && (shot == null || shots.Died));
		// Only the enemy was destroyed, so exactly one kill is counted.
		Assert.Equal(1, s.Director.mGameInstance.Kills);
	}

	/// <summary>A stage whose one wave is an enemy flying the given moves; Path1 runs from x 100 to 20, rising to the given height half-way.</summary>
	static void PathFlier(float rise, params AIMover.AIMoveInfo[] moves)
	{
		new StageScene(("Prefab/Aliens/PFFlier", 1));
		Prefab("Prefab/Aliens/PFFlier", go =>
		{
			AIMover m = Add<AIMover>(go, x => x.mMoveInfos.AddRange(moves));
			Target(go, "EnemyTarget", 10, 100);
			Add<AIController>(go, a => { a.mAIMover = m; a.mDeathTimer = 0.5f; });
		});
		// Path1 starts at x 100, passes x 60 at the given rise and ends at x 20.
		Add<iTweenPath>(Go("Path1"), p => { p.pathName = "Path1"; p.nodes.AddRange(new[] { new Vector3(100, 0, 0), new Vector3(60, rise, 0), new Vector3(20, 0, 0) }); });
	}

	[Fact]
	public void APathFlownAgainAfterAWaitAtItsEndStartsFromItsFirstPoint()
	{
		// The same move is given twice, so after the half-second wait at the end the path is flown
		// a second time.
		AIMover.AIMoveInfo path = new AIMover.AIMoveInfo { moveType = AIMover.MoveType.MOVE_ON_PATH, pathID = 1, moveMaxSpeed = 60, endWaitTime = 0.5f, endBehaviour = AIMover.MoveEnd.MOVE_NEXT };
		PathFlier(20, path, path);
		bool atEnd = false, backAtStart = false;
		for (int i = 0; i < 600 && !backAtStart; i++)
		{
			Frames(1);
			foreach (Component c in UnityEngine.Object.FindObjectsOfType(typeof(AIController)))
			{
				// Passing x 30 means the end at 20 was reached; a later x above 90 means the
				// second run began near the start at 100.
				atEnd |= c.transform.position.x < 30;
				backAtStart |= atEnd && c.transform.position.x > 90;
			}
		}
		Assert.True(backAtStart);
	}

	[Fact]
	public void AnEnemyGoingFromAPathStraightOnKeepsMovingAndFacingItsWay()
	{
		PathFlier(10, new AIMover.AIMoveInfo { moveType = AIMover.MoveType.MOVE_ON_PATH, pathID = 1, moveMaxSpeed = 60, rotateSpeed = 30, endBehaviour = AIMover.MoveEnd.MOVE_NEXT },
			new AIMover.AIMoveInfo { moveType = AIMover.MoveType.MOVE_DIRECTION, mVector = Vector3.left, moveMaxSpeed = 60, rotateSpeed = 30, endBehaviour = AIMover.MoveEnd.MOVE_STAY_FOREVER });
		float lastX = float.MaxValue;
		int still = 0;
		for (int i = 0; i < 600 && lastX > -20; i++)
		{
			Frames(1);
			foreach (Component c in UnityEngine.Object.FindObjectsOfType(typeof(AIController)))
			{
				float x = c.transform.position.x;
				// The frame after the path's end, where the next move starts, stands still, as any
				// move's end does; the hand-off frame before it steps on.
				still = x == lastX ? still + 1 : 0;
				Assert.True(still < 2, "stalled at " + x);
				// Facing left, as a rotation of zero has it, within 45 degrees.
				if (x < 90) Assert.True((c.transform.rotation * Vector3.left).x < -0.7f, "turned at " + x);
				lastX = x;
			}
		}
		Assert.True(lastX <= -20);
	}

	[Fact]
	public void ARocketThatBouncesOffArmourFliesBackTheWayItCame()
	{
		new StageScene((Alien, 1));
		Prefab("Prefab/Weapons/PFBouncer", go => { Box(go, 4f); Add<RocketAI>(go, r => r.mArmorBounce = true); });
		DamagebleTarget armour = Target(Go("Wall"), "EnemyTarget", 10);
		armour.mArmor = true;
		// The armoured wall stands at x 40, at the player's depth, right in the rocket's path.
		armour.transform.position = new Vector3(40, 0, GameDirector.PLAYER_Z);
		Frames(30);
		RocketAI rocket = (RocketAI)NPool.GetInstance().GetFreeObject("Prefab/Weapons/PFBouncer", true);
		rocket.Spawn(0, new Vector3(0, 0, GameDirector.PLAYER_Z), 1, 60, 5, ProjectileAI.DAMAGE_AFFECTS.DA_ALIENS, true, Vector3.right);
		float furthest = 0;
		for (int i = 0; i < 60; i++)
		{
			Frames(1);
			furthest = Mathf.Max(furthest, rocket.transform.position.x);
		}
		Assert.True(rocket.IsSpawned);
		// The furthest point between 25 and 40 shows the rocket turned at or before the wall.
		// Ending under x 10 while still spawned shows it flew back.
		Assert.InRange(furthest, 25, 40);
		Assert.True(rocket.transform.position.x < 10);
	}

	[Fact]
	public void RandomEventsDropMeteorsSpikeBombsSporesAndFreighters()
	{
		StageScene s = new StageScene((Alien, 1));
		Shots();
		Prefab("Prefab/Events/PFFreighter", go =>
		{
			AIMover m = Mover(go, AIMover.MoveType.MOVE_DIRECTION, Vector3.left, 20);
			m.mMoveInfos.Add(new AIMover.AIMoveInfo { moveType = AIMover.MoveType.MOVE_GRAVITY_FALL, moveMaxSpeed = 40, moveAcceleration = 100 });
			Target(go, "EnemyTarget", 20, 300);
			Add<NeutralController>(go, n => { n.mAIMover = m; n.mDeathTimer = 1f; n.mDeathExplosionTimer = 0.2f; n.mDeathExplosionPrefab = "Prefab/FX/PFExplosion"; n.mDeadParticleSystem = Fx(go); });
		});
		var events = new (EventDirector.RandomEventType type, string prefab)[] {
			(EventDirector.RandomEventType.RET_METEOR, "Prefab/Events/PFMeteor"), (EventDirector.RandomEventType.RET_SPIKEBOMB, "Prefab/Weapons/PFSpikeBomb"),
			(EventDirector.RandomEventType.RET_POISON_CLOUD, "Prefab/Weapons/PFCheggSpore"), (EventDirector.RandomEventType.RET_FREIGHTER, "Prefab/Events/PFFreighter") };
		// Each event fires after one second and spawns at most once.
		foreach (var e in events) s.Events.mRandomEvents.Add(new EventDirector.RandomEventInfo { mEventType = e.type, mPrefab = e.prefab, mTimer = 1f, mMaxSpawns = 1 });
		Frames(100);
		s.Director.Player.MakePermanentInvulnerability();
		Watch meteors = new Watch(typeof(Meteor)), bombs = new Watch(typeof(SpikeBomb)), spores = new Watch(typeof(CheggSpore)), freighters = new Watch(typeof(NeutralController));
		// The loop stops early once meteors and bombs have gone back to the pool and spores and
		// freighters have moved. The assert below also asks that meteors and bombs moved.
		for (int i = 0; i < 600 && !(meteors.Died && bombs.Died && spores.Moved && freighters.Moved); i++) { Frames(1); meteors.Look(); bombs.Look(); spores.Look(); freighters.Look(); }
		Assert.True(meteors.Moved && meteors.Died && bombs.Moved && bombs.Died && spores.Moved && freighters.Moved);
		NeutralController freighter = (NeutralController)UnityEngine.Object.FindObjectsOfType(typeof(NeutralController))[0];
		Assert.Equal(EventDirector.RandomEventType.RET_FREIGHTER, freighter.mEventType);
		for (int i = 0; i < 300 && !freighter.IsAIStateDestroyed(); i++) { freighter.GetComponentInChildren<DamagebleTarget>().TakeDamage(0, 10, true, 1); Frames(1); }
		Assert.True(freighter.IsAIStateDestroyed());
		// The wave's alien is never hurt here, so the one kill is the freighter.
		Assert.Equal(1, s.Director.mGameInstance.Kills);
	}
}
