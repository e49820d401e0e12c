/*
 * Passes each of its three calls to the linked CheggArm: spore launch, defend-in finished and
 * defend-out finished.
 */
using UnityEngine;

public class CheggAttackCallback : MonoBehaviour {
	
	public CheggArm mCheggArm;
	
	public void DoSporeLaunch()
	{
		mCheggArm.LaunchSpore();
	}
	
	public void FinishedDefendingIn()
	{
		mCheggArm.FinishedDefendingIn();
	}
	
	public void FinishedDefendingOut()
	{
		mCheggArm.FinishedDefendingOut();
	}
}
