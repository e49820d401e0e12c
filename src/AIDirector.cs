using UnityEngine;
using System.Collections.Generic; //need this for list and dictionary

/// <summary>
/// AIDirector. Keeps track of the active AI controllers and the spawn points they can use
/// </summary>
public class AIDirector : NManager
{
	public List<NSpawnPoint> mSpawnPoints = new List<NSpawnPoint>();


#region members
	private List<AIController> mAIControllers; ///< active AI controllers
	
	private int mTotalLiveEnemies; ///< total enemies still alive
	private int mDifficulty; ///< 'difficulty' setting of the game (this may adjust enemy spawn sizes and depth sizes)
#endregion
	
	
	//==============================================
	// Initialize our spawn system
	public override void NInitialize()
	{
		base.NInitialize();
		mAIControllers = new List<AIController>();
		
		// The event names and signatures must match the RemoveListener calls in OnDestroy exactly,
		// or the handlers stay registered.
		Messenger<uint,int>.AddListener("AI Destroyed", OnAIDestroyed);
		Messenger.AddListener("Level Ended", OnLevelEnded);
	}

	
	//==============================================
	// Remove listeners
	private void OnDestroy()
	{
		Messenger<uint,int>.RemoveListener("AI Destroyed", OnAIDestroyed);
		Messenger.RemoveListener("Level Ended", OnLevelEnded);		
	}
	
	
	
	
	//==============================================
	// Manage the active AIController objects
	public override void NTick()
	{
		// only allow updating logic if we’re not paused!
		if( GameDirector.GetInstance().IsPaused )
		{
			return;
		}
	}//END Tick
	
	
	
	
	//------------------------
	/// <summary>
	/// if the AI is destroyed within a wave manager, we can reduce the size of it.
	/// we don't have to worry about respawns
	/// </summary>
	/// <param name='inNID'>
	/// = index of the AI that we are tracking
	/// </param>
	/// <param name='inWaveID'>
	/// = id of the wave manager that spawned the AI (if > 0).
	/// </param>
	public void OnAIDestroyed(uint inNID, int inWaveID)
	{
		// A wave ID of -1 marks an AI that was not spawned by a wave manager. Such AIs are not
		// tracked here.
		if(inWaveID == -1)
			return;
			
		int lAICount = mAIControllers.Count;
		
		// cycle through our list to find our NID
		for(int dex = 0; dex < lAICount; dex++)
		{
			if(mAIControllers[dex].NID == inNID)
			{
				mAIControllers.RemoveAt(dex);
				
				break;
			}
		}
		
	}//END OnAIDestroyed
	

	
	
	//------------------------
	/// <summary>
	/// Messaged to indicate the level is over. This is called after the level complete screen
	/// is closed. That way we have everything cleaned up for the next level
	/// </summary>
	public void OnLevelEnded()
	{
	}
	
	
	//------------------------
	// Instantiate all AI prefabs up front so they don't need to be instantiated during the game.
	private void InstantiateAIPrefabs()
	{
		// The name and count arrays are matched by index. Only slots with a count above 0 are
		// pre-instantiated.
		int lPrefabCount = 10;
		string[] lPrefabName = new string[lPrefabCount];
		int[] lPrefabInstantiateCount = new int[lPrefabCount];

		lPrefabName[0] = "Prefab/Aliens/PFScreemer";

		for(int i = 0; i < lPrefabCount; ++i)
		{
			if( !NPool.GetInstance().HasPoolObject(lPrefabName[i])
				&& lPrefabInstantiateCount[i] > 0)
			{
				NPool.GetInstance().PreInstantiate(lPrefabName[i], lPrefabInstantiateCount[i]);	
			}
		}
	}//INstantiateAIPrefabs



	public NSpawnPoint GetRandomSpawnPoint()
	{
		//reserve 4 "start" points for player
		int index = Random.Range(0, Mathf.Min(4,mSpawnPoints.Count) );
		return mSpawnPoints[index];
	}//END GetRandomSpawnPoint
	
	
	
	public AIController GetRandomAIController()
	{
		// The start index is 0 to Count-2, since the max is excluded. The scan runs forward
		// without wrapping and returns null if no live AI lies at or after the start.
		for(int i = Random.Range(0, mAIControllers.Count-1); i < mAIControllers.Count; i++)
		{
			if(mAIControllers[i].IsAIStateAlive())
				return mAIControllers[i];
		}
		return null;
	}
}
