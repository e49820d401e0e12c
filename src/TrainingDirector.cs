/*
 * Runs a scripted training sequence. On spawn it builds an ordered list of text steps, chosen by
 * the active vehicle and the equipped weapon, and plays them one at a time through the text
 * animator. Each step hands the animator the name of a method of this class. Waiting steps use
 * FinishedWait, which starts a countdown that Tick turns into the next step. Action steps spawn
 * pickups or targets, enable input and set a required count that kill and pickup notifications
 * fill before AddNotificationCount advances. After the last step the panel slides out and the
 * level is asked to end.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TrainingDirector : NGameObject {
	
	/// <summary>
	/// One training step holds the text to type, the seconds FinishedWait will count down, and the
	/// name of a method of this class handed to the animator with the text.
	/// </summary>
	[Serializable]
	public class TrainingInfo
	{
		public int mIndex;
		public string mText;
		public float mWaitTime;
		public string mFinishedFunction;
		
		public TrainingInfo(int index, string text, float waitTime, string finishedFunction)
		{
			mIndex = index;
			mText = text;
			mWaitTime = waitTime;
			mFinishedFunction = finishedFunction;
		}
	}
	
	/// <summary>
	/// Selects which intro and weapon steps CreateTrainingInfos adds. Jet is the default when the
	/// profile names neither vehicle or has no active vehicle.
	/// </summary>
	enum VEHICLE_TYPE
	{
		VEHICLE_JET = 0,
		VEHICLE_HELI
	};
	
	private VEHICLE_TYPE mVehicleType;
		
	public NTextAnimator mTextAnimator;
	public float mTextAnimationDelay = 0.015f;
	
	public GameObject mTrainingUIGO;
	public GameObject mTrainingLine;
	public GameObject mNextButtonGO;
	
	// Training Items
	public int mTrainingIndex = -1;
	/// <summary>
	/// Seconds that FinishedWait loads into mWaitCountdown. It starts as the delay before the first
	/// step. NextTrainingItem then replaces it with each step's wait, which is 10 s for every step
	/// built here, and OnNextButton drops it to 0.1 s.
	/// </summary>
	public float mWaitTime = 1f;
	/// <summary>
	/// Steps in play order; mTrainingIndex points at the one on screen and is -1 before the first.
	/// </summary>
	List<TrainingInfo> mTrainingList = new List<TrainingInfo>();
	/// <summary>
	/// Notifications the current action step needs before it advances; 0 means kills and pickups
	/// are ignored.
	/// </summary>
	int mRequiredCount = 0;
	int mNotificationCounts = 0;
	bool mWaitingForNext = false;
	
	/// <summary>
	/// Positive only while a wait is running; Tick advances to the next step on the frame it
	/// reaches zero.
	/// </summary>
	float mWaitCountdown = 0f;
	/// <summary>
	/// Delay before the Next button appears. It only ticks down while mWaitCountdown is running, so
	/// action steps that wait on kills or pickups never show the button.
	/// </summary>
	float mNextButtonShowTime = 0f;
	
	/// <summary>
	/// While true, destroyed targets respawn in their own row and only Enerjule pickups count
	/// toward mRequiredCount.
	/// </summary>
	bool mEnerjuleTraining = false;
	
	/// <summary>
	/// Expects a fresh instance: neither mTrainingIndex, which must start at -1, nor mTrainingList
	/// is reset here, and CreateTrainingInfos appends to the list.
	/// </summary>
	public override void Spawn(uint inParentNID)
	{
		base.Spawn(inParentNID);
		
		Debug.Log("TrainingDirector:: Spawn");
		
		// Panel in
		NGUITools.SetActive(mTrainingUIGO, true);
		
		mTrainingUIGO.animation.Play("NMenuTrainingPanelIn");
		
		NGUITools.SetActive(mTrainingLine, false);
		NGUITools.SetActive(mNextButtonGO, false);
				
		mRequiredCount = 0;
		mNotificationCounts = 0;
		mEnerjuleTraining = false;

		mTextAnimator.SetupAnimation(string.Empty, 0f, null, string.Empty);
		
		// Create a list to train
		CreateTrainingInfos();
		
		// Input stays off until MoveShipIntro or WeaponsIntro turns it back on.
		GameDirector.GetInstance().SetAllowPlayerInput(false);
		
		Messenger<uint, int>.AddListener("AI Destroyed", OnAIDestroyed);
		Messenger.AddListener("Pause Level", OnLevelPaused);
		Messenger<float>.AddListener("Unpause Level", OnLevelUnpaused);
		
		// The first step comes up after mWaitTime seconds (1 s by default), when Tick calls
		// NextTrainingItem and moves the index from -1 to 0.
		mWaitCountdown = mWaitTime;
	}
	
	/// <summary>
	/// Returns early unless spawned and not yet destroyed. OnDestroy routes Unity's destruction
	/// through here, so the listeners added in Spawn are removed even if Destroy is never called
	/// directly.
	/// </summary>
	public override void Destroy()
	{
		if (IsDestroyed || !IsSpawned)
		{
			return;
		}
		
		Debug.Log("TrainingDirector:: Destroy");
		
		Messenger<uint, int>.RemoveListener("AI Destroyed", OnAIDestroyed);
		Messenger.RemoveListener("Pause Level", OnLevelPaused);
		Messenger<float>.RemoveListener("Unpause Level", OnLevelUnpaused);
		
		base.Destroy();
	}	
	
	void OnDestroy()
	{
		Destroy();	
	}
	
	/// <summary>
	/// Drives only the timed side of the sequence and always returns true. It does nothing while
	/// mWaitCountdown is zero or below, which is the state during action steps and right after a
	/// step is started.
	/// </summary>
	public override bool Tick()
	{
		if (mWaitCountdown > 0f)
		{
			mWaitCountdown -= Time.deltaTime;
			if (mWaitCountdown <= 0f)
			{
				NextTrainingItem();
			}
			else
			{
				if (mNextButtonShowTime > 0f)
				{
					mNextButtonShowTime -= Time.deltaTime;
					if (mNextButtonShowTime <= 0f)
					{
						NGUITools.SetActive(mNextButtonGO, true);
					}
				}
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Clearing the counts stops leftover kills or pickups from advancing the following step. While
	/// text is still typing, the tap only completes it; otherwise it moves straight on. The 0.1 s
	/// wait matters only if FinishedWait runs before NextTrainingItem loads the next step's wait;
	/// the countdown then lasts 0.1 s instead of 10 s.
	/// </summary>
	void OnNextButton()
	{
		GameDirector.GetInstance().NAudioManager.PlayMenuButtonConfirm();
		
		mRequiredCount = 0;
		mNotificationCounts = 0;
		mWaitCountdown = 0f;
		mWaitTime = 0.1f;
		
		if (mTextAnimator.IsPlaying())
		{
			mTextAnimator.SkipToFinish();
		}
		else
		{
			mTextAnimator.ResetAnimation();
			NextTrainingItem();
		}
	}
	
	/// <summary>
	/// Leaving any step ends Enerjule mode, so targets stop respawning. Each new step hides the
	/// Next button and arms its one-second delay. Stepping past the end, for example to index 4 in
	/// a four-step list, slides the panel out and requests the level end instead.
	/// </summary>
	void NextTrainingItem()
	{
		if (mEnerjuleTraining)
		{
			mEnerjuleTraining = false;
		}
		
		mTrainingIndex++;
		if (mTrainingIndex < mTrainingList.Count)
		{
			NGUITools.SetActive(mNextButtonGO, false);
			mNextButtonShowTime = 1f;
				
			TrainingInfo info = mTrainingList[mTrainingIndex];
			mWaitTime = info.mWaitTime;
			// Passes this game object and the step's method name along with the text; each name
			// put in the list matches a parameterless method of this class.
			mTextAnimator.SetupAnimation(info.mText, mTextAnimationDelay, gameObject, info.mFinishedFunction);
			mTextAnimator.StartAnimation();
		}
		else
		{
			// Training is complete
			NGUITools.SetActive(mNextButtonGO, false);
			mNextButtonShowTime = 0f;
			
			mTrainingUIGO.animation.Play("NMenuTrainingPanelOut");
			
			GameDirector.GetInstance().RequestToEndLevel(true);
		}
	}
	
	/// <summary>
	/// Starts the countdown for the current step, and Tick advances when it runs out. For example,
	/// it lasts 10 s for every step built in CreateTrainingInfos unless Next has lowered mWaitTime
	/// to 0.1 s.
	/// </summary>
	void FinishedWait()
	{
		mWaitCountdown = mWaitTime;
	}
	
	/// <summary>
	/// Action step: places two training pickups at x -73, y 50 and y -30. The step advances once
	/// AddNotificationCount has been called twice.
	/// </summary>
	void MoveShipIntro()
	{
		GameDirector gd = GameDirector.GetInstance();
		ItemManager nim = gd.NItemManager;
		
		nim.CreatePickup(Pickup.PICKUP_TYPES.PICKUP_TRAINING, new Vector3(-73.0f, 50.0f, GameDirector.ITEM_Z), 0.0f);
		nim.CreatePickup(Pickup.PICKUP_TYPES.PICKUP_TRAINING, new Vector3(-73.0f, -30.0f, GameDirector.ITEM_Z), 0.0f);
		
		mRequiredCount = 2;
		mNotificationCounts = 0;
		
		gd.SetAllowPlayerInput(true);
	}
	
	/// <summary>
	/// Arms the player before the weapon steps, which were chosen from the weapon active when the
	/// list was built. It then goes back to timed waiting instead of waiting on notifications.
	/// </summary>
	void WeaponsIntro()
	{
		GameDirector gd = GameDirector.GetInstance();
		PlayerController pc = gd.Player;
		
		pc.SetupWeapons();
		
		// always start with the right weapon
		pc.SwitchToNextWeapon();
		
		// update skin
		pc.UpdateSkin();
		
		GameDirector.GetInstance().SetAllowPlayerInput(true);
		
		FinishedWait();
	}
	
	/// <summary>
	/// Two targets enter at x 135 on rows y -30 and y 30, each with its move vector set to x 78 on
	/// the same row. Wave ID 0 and no item drops keep them out of Enerjule handling. Each kill
	/// reaching OnAIDestroyed counts once toward the required two.
	/// </summary>
	void EnemyTargetOne()
	{
		GameDirector gd = GameDirector.GetInstance();

		AIController ai;
		ai = SpawnEnemyTarget(new Vector3(135.0f, -30.0f, GameDirector.ENEMY_Z), 0);
		ai.mAIMover.CurrentMoveInfo.mVector = new Vector3(78.0f, -30.0f, GameDirector.ENEMY_Z);
		ai.SetItemDrop(false);
		
		ai = SpawnEnemyTarget(new Vector3(135.0f, 30.0f, GameDirector.ENEMY_Z), 0);
		ai.mAIMover.CurrentMoveInfo.mVector = new Vector3(78.0f, 30.0f, GameDirector.ENEMY_Z);
		ai.SetItemDrop(false);
		
		mRequiredCount = 2;
		mNotificationCounts = 0;
		
		gd.SetAllowPlayerInput(true);
	}
	
	/// <summary>
	/// Subtracting the negative ENEMY_INCR moves each target 20 up, giving rows -30, -10, 10 and
	/// 30; four kills are required.
	/// </summary>
	void EnemyTargetMultiple()
	{
		GameDirector gd = GameDirector.GetInstance();
		
		float startX = 135.0f;
		float startY = -30.0f;
		float partnerX = 78.0f;
		
		const float ENEMY_INCR = -20.0f;
		
		AIController ai;
		ai = SpawnEnemyTarget(new Vector3(startX, startY, GameDirector.ENEMY_Z), 0);
		ai.mAIMover.CurrentMoveInfo.mVector = new Vector3(partnerX, startY, GameDirector.ENEMY_Z);
		ai.SetItemDrop(false);
		
		startY -= ENEMY_INCR;
		
		ai = SpawnEnemyTarget(new Vector3(startX, startY, GameDirector.ENEMY_Z), 0);
		ai.mAIMover.CurrentMoveInfo.mVector = new Vector3(partnerX, startY, GameDirector.ENEMY_Z);
		ai.SetItemDrop(false);
		
		startY -= ENEMY_INCR;
		
		ai = SpawnEnemyTarget(new Vector3(startX, startY, GameDirector.ENEMY_Z), 0);
		ai.mAIMover.CurrentMoveInfo.mVector = new Vector3(partnerX, startY, GameDirector.ENEMY_Z);
		ai.SetItemDrop(false);
		
		startY -= ENEMY_INCR;
		
		ai = SpawnEnemyTarget(new Vector3(startX, startY, GameDirector.ENEMY_Z), 0);
		ai.mAIMover.CurrentMoveInfo.mVector = new Vector3(partnerX, startY, GameDirector.ENEMY_Z);
		ai.SetItemDrop(false);
		
		mRequiredCount = 4;
		mNotificationCounts = 0;
		
		gd.SetAllowPlayerInput(true);
	}
	
	/// <summary>
	/// The Fire-button step uses the same four-target setup; only its text differs.
	/// </summary>
	void EnemyTargetMultipleFireButton()
	{
		EnemyTargetMultiple();
	}
	
	/// <summary>
	/// The Rocket Launcher's first step names FinishedWait directly, which has the same effect as
	/// this method.
	/// </summary>
	void ShowWeaponEnergy()
	{
		FinishedWait();
	}
	
	void GeneralWaitForNotifications()
	{
	}
	
	/// <summary>
	/// Shows the credit icon and a label reset to "0". It then spawns four item-dropping targets on
	/// the rows used by EnemyTargetMultiple, with wave IDs 1 to 4, and OnAIDestroyed uses the wave
	/// ID to respawn each one in its own row. Kills do not count here, so the step needs four calls
	/// to OnEJPickedUp.
	/// </summary>
	void EnerjulesIntro()
	{
		mEnerjuleTraining = true;
		
		HUDManager hud = GameDirector.GetInstance().NHUD;
		NGUITools.SetActive(hud.mUIEJIcon, true);
		hud.mUILabelCredits.text = "0";
		NGUITools.SetActive(hud.mUILabelCredits.gameObject, true);
		
		const float ENEMY_INCR = -20.0f;
		
		float startX = 135.0f;
		float startY = -30.0f;
		float partnerX = 78.0f;
		
		AIController ai;
		ai = SpawnEnemyTarget(new Vector3(startX, startY, GameDirector.ENEMY_Z), 1);
		ai.mAIMover.CurrentMoveInfo.mVector = new Vector3(partnerX, startY, GameDirector.ENEMY_Z);
		ai.SetItemDrop(true);
		
		startY -= ENEMY_INCR;
		
		ai = SpawnEnemyTarget(new Vector3(startX, startY, GameDirector.ENEMY_Z), 2);
		ai.mAIMover.CurrentMoveInfo.mVector = new Vector3(partnerX, startY, GameDirector.ENEMY_Z);
		ai.SetItemDrop(true);
		
		startY -= ENEMY_INCR;
		
		ai = SpawnEnemyTarget(new Vector3(startX, startY, GameDirector.ENEMY_Z), 3);
		ai.mAIMover.CurrentMoveInfo.mVector = new Vector3(partnerX, startY, GameDirector.ENEMY_Z);
		ai.SetItemDrop(true);
		
		startY -= ENEMY_INCR;
		
		ai = SpawnEnemyTarget(new Vector3(startX, startY, GameDirector.ENEMY_Z), 4);
		ai.mAIMover.CurrentMoveInfo.mVector = new Vector3(partnerX, startY, GameDirector.ENEMY_Z);
		ai.SetItemDrop(true);
		
		mRequiredCount = 4;
		mNotificationCounts = 0;
		
		GameDirector.GetInstance().SetAllowPlayerInput(true);
	}
	
	/// <summary>
	/// Returns to timed waiting with respawning and counting both switched off.
	/// </summary>
	void EnerjulesFinished()
	{
		mEnerjuleTraining = false;
		mRequiredCount = 0;
		mNotificationCounts = 0;
		
		FinishedWait();
	}
	
	/// <summary>
	/// Public so other code can report progress. Calls made while mRequiredCount is 0 are dropped
	/// rather than saved for later steps.
	/// </summary>
	public void AddNotificationCount()
	{
		if (mRequiredCount > 0)
		{
			mNotificationCounts++;
			if (mNotificationCounts >= mRequiredCount)
			{
				// The next step asks for nothing until its text is done, so stray kills cannot
				// skip it.
				mRequiredCount = 0;
				NextTrainingItem();
			}
		}
	}
	
	/// <summary>
	/// Takes a pooled PFScreemer and spawns it under this object's NID with the given wave ID;
	/// returns null when the pool hands back nothing.
	/// </summary>
	AIController SpawnEnemyTarget(Vector3 spawnPos, int waveID)
	{
		NPool pool = NPool.GetInstance();
        NPoolGameObj ai = pool.GetFreeObject("Prefab/Aliens/PFScreemer", true);
		
		AIController controller = null;
		if (ai != null)
		{
			controller = ai.CachedGameObject.GetComponent<AIController>();
			controller.Spawn(NID,  waveID, spawnPos, -1f, 1, 10, 1f);
		}
		
		return controller;
	}
	
	/// <summary>
	/// Handles every "AI Destroyed" broadcast without checking inNID: in Enerjule mode it respawns
	/// the target, otherwise it counts the kill.
	/// </summary>
	public void OnAIDestroyed(uint inNID, int inWaveID)
	{
		if (mEnerjuleTraining)
		{
			AIController ai;
			
			float startX = 135.0f;
			// Rebuilds the row from the wave ID. Wave 1 gives -30, and wave 3 gives -30 - 2 * -20
			// = 10, matching the spawn rows in EnerjulesIntro.
			float startY = -30.0f - (float)(inWaveID - 1) * -20.0f;
			float partnerX = 78.0f;
			
			ai = SpawnEnemyTarget(new Vector3(startX, startY, GameDirector.ENEMY_Z), inWaveID);
			ai.mAIMover.CurrentMoveInfo.mVector = new Vector3(partnerX, startY, GameDirector.ENEMY_Z);
			ai.SetItemDrop(true);
		}
		else
		{
			AddNotificationCount();
		}
	}
	
	/// <summary>
	/// Pickups count only during the Enerjule step; at any other time this call has no effect.
	/// </summary>
	public void OnEJPickedUp()
	{
		if (mEnerjuleTraining)
		{
			AddNotificationCount();
		}
	}
	
	/// <summary>
	/// Steps play in insertion order; mIndex is stored as 0, and the index argument has no effect
	/// on ordering.
	/// </summary>
	void AddTrainingInfo(int index, string text, float waitTime, string functionName)
	{
		mTrainingList.Add(new TrainingInfo(0, text, waitTime, functionName));
	}
	
	/// <summary>
	/// Every step waits 10 s, and most use FinishedWait. The vehicle picks the intro and the active
	/// weapon picks the weapon block. If the player or weapon is missing, or the weapon matches
	/// none of the names, the list goes from the weapons intro straight to the four closing
	/// Enerjule steps, which are always added.
	/// </summary>
	void CreateTrainingInfos()
	{
		int trainingIndex = 0;
		float waitTime = 10.0f;
		string finishedFunction = "FinishedWait";
		
		mVehicleType = VEHICLE_TYPE.VEHICLE_JET;
		
		NAppProfile ap = NAppProfile.GetInstance();
		NPlayerProfile pp = ap.ActivePlayerProfile;
		NInventoryVehicleProfile nivp = pp.ActiveVehicleProfile;
		if (nivp != null)
		{
			if (nivp.VehicleInfo.UniqueName == NInventoryManager.NITEM_VEHICLE_JET)
			{
				mVehicleType = VEHICLE_TYPE.VEHICLE_JET;
			}
			else if (nivp.VehicleInfo.UniqueName == NInventoryManager.NITEM_VEHICLE_HELI)
			{
				mVehicleType = VEHICLE_TYPE.VEHICLE_HELI;
			}
		}
		
		// JET TRAINING LIST
		if (mVehicleType == VEHICLE_TYPE.VEHICLE_JET)
		{
			AddTrainingInfo(trainingIndex++, 
				"Welcome to the J.A.M. Training Simulation. Let's begin by learning how to control your Jet.", 
				waitTime, finishedFunction);
			
			AddTrainingInfo(trainingIndex++,
				"The Merc-450 will always move horizontally on it's own.",
				waitTime, finishedFunction);
			
			AddTrainingInfo(trainingIndex++,
				"You can move it vertically by sliding your finger up or down behind the Jet. Try it now.",
				waitTime, "MoveShipIntro");
			
			AddTrainingInfo(trainingIndex++,
				"Good. You can tweak the steering sensitivity through the Options menu. Now let's talk about the Weapon System.",
				waitTime, "WeaponsIntro");
			
			// get current weapon
			GameDirector gd = GameDirector.GetInstance();
			PlayerController pc = gd.Player;
			if (pc != null && pc.ActiveWeapon != null)
			{
				NInventoryItemInfo item = pc.ActiveWeapon.WeaponProfile.WeaponInfo;
				string uniqueName = item.UniqueName;
				
				if (uniqueName == NInventoryManager.NITEM_WEAPON_JET_MISSILE)
				{
					AddTrainingInfo(trainingIndex++, 
						"You have Seeker Missiles currently equipped. These require targets to launch them.", 
						waitTime, "ShowWeaponEnergy");
					
					AddTrainingInfo(trainingIndex++, 
						"Here are 2 enemy targets. Launch the missiles by tapping on the enemies.", 
						waitTime, "EnemyTargetOne");
			
					AddTrainingInfo(trainingIndex++, 
						"Very good. You can target multiple enemies by dragging your finger across them and releasing. Try it now.", 
						waitTime, "EnemyTargetMultiple");
					
					AddTrainingInfo(trainingIndex++, 
						"The Fire button on the bottom-right corner of your HUD can be used to auto-target enemies in front of the Jet. Try it out.", 
						waitTime, "EnemyTargetMultipleFireButton");
					
					AddTrainingInfo(trainingIndex++, 
						"Great. Upgrading your Seeker Missiles will allow you to target multiple enemies at once.", 
						waitTime, finishedFunction);
				}
				else if (uniqueName == NInventoryManager.NITEM_WEAPON_JET_LASER)
				{
					AddTrainingInfo(trainingIndex++, 
						"You have the Laser equipped. Touch where you want the laser beam to appear in front of the Jet.", 
						waitTime, "ShowWeaponEnergy");
					
					AddTrainingInfo(trainingIndex++, 
						"Take out these targets by touching and holding until they are destroyed.", 
						waitTime,"EnemyTargetOne");
			
					AddTrainingInfo(trainingIndex++, 
						"Very good. You can target multiple enemies by dragging your finger across them. Try it now.", 
						waitTime, "EnemyTargetMultiple");
					
					AddTrainingInfo(trainingIndex++, 
						"Great. Upgrading your Laser improves it's duration and power.", 
						waitTime, finishedFunction);
				}
				else if (uniqueName == NInventoryManager.NITEM_WEAPON_JET_MACHINEGUN)
				{
					AddTrainingInfo(trainingIndex++, 
						"You have the Machine Gun currently equipped. Touch anywhere in front of the Jet to fire.", 
						waitTime, "ShowWeaponEnergy");
	
					AddTrainingInfo(trainingIndex++,
						"Take out all the enemies on screen.",
						waitTime, "EnemyTargetMultiple");
					
					AddTrainingInfo(trainingIndex++, 
						"Great. Upgrading your Machine Gun improves it's damage.", 
						waitTime, finishedFunction);
				}
			}
		}
		// HELI TRAINING LIST
		else if (mVehicleType == VEHICLE_TYPE.VEHICLE_HELI)
		{
			AddTrainingInfo(trainingIndex++, 
				"Welcome to the J.A.M. Training Simulation. Let's begin by learning how to control your Helicopter.", 
				waitTime, finishedFunction);

			AddTrainingInfo(trainingIndex++,
				"You can move it around by dragging your finger behind the Helicopter. Try it now and collect the blue orbs.",
				waitTime, "MoveShipIntro");
			
			AddTrainingInfo(trainingIndex++,
				"Good. You can tweak the steering sensitivity through the Options menu. Now let's talk about the Weapon System.",
				waitTime, "WeaponsIntro");
			
			// get current weapon
			GameDirector gd = GameDirector.GetInstance();
			PlayerController pc = gd.Player;
			if (pc != null && pc.ActiveWeapon != null)
			{
				NInventoryItemInfo item = pc.ActiveWeapon.WeaponProfile.WeaponInfo;
				string uniqueName = item.UniqueName;
				
				if (uniqueName == NInventoryManager.NITEM_WEAPON_HELI_MINIGUN)
				{
					AddTrainingInfo(trainingIndex++, 
						"You have the Minigun currently equipped. Touch anywhere in front of the Helicopter to fire.", 
						waitTime, "ShowWeaponEnergy");
	
					AddTrainingInfo(trainingIndex++,
						"Take out all the enemies on screen.",
						waitTime, "EnemyTargetMultiple");
					
					AddTrainingInfo(trainingIndex++, 
						"Great. Upgrading your Minigun improves it's damage.", 
						waitTime, finishedFunction);
				}
				else if (uniqueName == NInventoryManager.NITEM_WEAPON_HELI_ROCKET_LAUNCHER)
				{
					AddTrainingInfo(trainingIndex++, 
						"You have the Rocket Launcher currently equipped. Rockets initially travel straight but will home in any nearby targets.", 
						waitTime, finishedFunction);
					
					AddTrainingInfo(trainingIndex++, 
						"Here are 2 enemy targets. Touch anywhere in front of the Helicopter to launch the rockets and destroy them.", 
						waitTime, "EnemyTargetOne");
			
					AddTrainingInfo(trainingIndex++, 
						"Very good. Take out all the enemies on screen.", 
						waitTime, "EnemyTargetMultiple");
					
					AddTrainingInfo(trainingIndex++, 
						"Great. Upgrading your Rocket improves it's damage.", 
						waitTime, finishedFunction);
				}
				else if (uniqueName == NInventoryManager.NITEM_WEAPON_HELI_FLAME_THROWER)
				{
					AddTrainingInfo(trainingIndex++, 
						"You have the Flame Thrower equipped. Touch anywhere in front of the Helicopter to fire away.", 
						waitTime, "ShowWeaponEnergy");
	
					AddTrainingInfo(trainingIndex++,
						"Take out these targets by moving closer to them and touching and holding until they are destroyed.",
						waitTime, "EnemyTargetOne");
					
					AddTrainingInfo(trainingIndex++, 
						"Great. Upgrading your Flame Thrower improves it's duration and power.", 
						waitTime, finishedFunction);				
				}
			}
		}
		
		AddTrainingInfo(trainingIndex++,
			"Let's quickly talk about Enerjules. They look like blue fireballs that some Aliens drop when they die.", 
			waitTime, finishedFunction);
		
		AddTrainingInfo(trainingIndex++,
			"Destroy these enemies and collect 40 Enerjules.",
			waitTime, "EnerjulesIntro");
		
		AddTrainingInfo(trainingIndex++,
			"Excellent. Collected Enerjules can be traded in to upgrade your current equipment or to buy new items.",
			waitTime, "EnerjulesFinished");
		
		AddTrainingInfo(trainingIndex++, 
			"That completes the Training Simulation. Please re-run the simulation for any new weapons that you equip.", 
			waitTime, finishedFunction);
	
	}
	
	/// <summary>
	/// Freezes the typing and slides the panel out, and OnLevelUnpaused reverses both. Tick's
	/// countdown is not touched here.
	/// </summary>
	public void OnLevelPaused()
	{
		mTextAnimator.SetPauseAnimation(true);
		
		mTrainingUIGO.animation.Play("NMenuTrainingPanelOut");
	}
	
	public void OnLevelUnpaused(float pauseTime)
	{
		mTextAnimator.SetPauseAnimation(false);
		
		mTrainingUIGO.animation.Play("NMenuTrainingPanelIn");
	}
}
