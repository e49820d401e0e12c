/*
 * Plays the startup splash sequence, then loads the main menu through the loading scene. Start
 * resets every logo, initializes the app profile and shows the first logo eligible for this market
 * and build. Update counts down each logo's display time, fading it in over the first half and out
 * over the second, then moves to the next eligible logo. When no logos remain, LoadGame loads
 * saved data and chooses the main menu as the next stage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NStart : MonoBehaviour
{
    public List<NSplashLogo> mLogoList = new List<NSplashLogo>();
    public UIPanel mForestSplashPanel = null;
    public UIPanel mNeptuneSplashPanel = null;
    public UIPanel mDemoSplashPanel = null;
    /// <summary>
    /// Seconds left for the current logo; while it is 0, Update does nothing.
    /// </summary>
    private float mLogoCountdown = 0.0f;
    private int mLogoIndex = 0;

    void Start()
    {
        mLogoCountdown = 0.0f;
        int numLogos = mLogoList.Count;
        for (int i = 0; i < numLogos; i++)
        {
            mLogoList[i].NReset();
        }

        NPlatform platform = NPlatform.GetInstance();

        NAppProfile.InitializeNAppProfile(false);

        // Set to -1 so that the first GotoNextLogo call starts its check at index 0.
        mLogoIndex = -1;
        GotoNextLogo();
        // If no logo is eligible, the index equals the count and nothing is shown.
        if (mLogoIndex >= 0 && mLogoIndex < numLogos)
        {
            mLogoCountdown = mLogoList[mLogoIndex].mDisplayTime;
            mLogoList[mLogoIndex].NShow();
        }
    }

    void GotoNextLogo()
    {
        // Always moves at least one step, then stops at the first eligible logo or at the list
        // count.
        int numLogos = mLogoList.Count;
        mLogoIndex++;
        while (mLogoIndex < numLogos)
        {
            // Skips logos meant for another market, and demo-only logos when not in demo mode.
            // NPLATFORM_ALL means the logo is shown on every market.
            if (mLogoList[mLogoIndex].mTargetMarket != NPlatform.NMARKET.NPLATFORM_ALL &&
                mLogoList[mLogoIndex].mTargetMarket != NPlatform.GetInstance().Market)
            {
                mLogoIndex++;
            }
            else if (mLogoList[mLogoIndex].mDemoOnly && NAppProfile.DEMO_MODE == false)
            {
                mLogoIndex++;
            }
            else 
            {
                break; 
            }
        }
    }

	void Update ()
    {
        if (mLogoCountdown > 0.0f)
        {
            int numLogos = mLogoList.Count;

            mLogoCountdown -= Time.deltaTime;
            if (mLogoCountdown <= 0.0f)
            {
                mLogoCountdown = 0.0f;
                if (mLogoIndex >= 0 && mLogoIndex < numLogos)
                {
                    // The finished logo is hidden before the next one is chosen.
                    mLogoList[mLogoIndex].Alpha = 0.0f;
                }
                GotoNextLogo();
                if (mLogoIndex >= numLogos)
                {
                    LoadGame();
                }
                else
                {
                    mLogoCountdown = mLogoList[mLogoIndex].mDisplayTime;
                    mLogoList[mLogoIndex].NShow();
                }
            }
            else if (mLogoIndex >= 0 && mLogoIndex < numLogos)
            {
                float displayTime = mLogoList[mLogoIndex].mDisplayTime;
                float halfDisplayTime = displayTime * 0.5f;
                // Alpha rises from 0 to 1 in the first half and falls back to 0 in the second; for
                // example, with a display time of 4, a countdown of 3 gives 0.5, 2 gives 1 and 1
                // gives 0.5.
                if (mLogoCountdown > halfDisplayTime)
                {
                    mLogoList[mLogoIndex].Alpha = 1.0f - ((mLogoCountdown - halfDisplayTime) / (displayTime - halfDisplayTime));
                }
                else
                {
                    mLogoList[mLogoIndex].Alpha = mLogoCountdown / (displayTime - halfDisplayTime);
                }
            }

        }
    }

    public void DemoPanelFinished()
    {
        // Outside demo mode this call has no effect.
        if (NAppProfile.DEMO_MODE)
        {
            LoadGame();
        }
    }

    void LoadGame()
    {
        // Saved data is loaded before the first analytics event and the next-stage choice; the
        // scene change comes last.
        NAppProfile.GetInstance().LoadAll();
        NAppProfile.GetInstance().mFlurry.DoFirstEvent();
        NAppProfile.GetInstance().SetNextStageNameDifficulty(NStageProfile.NStageIndex.NSTAGE_MAINMENU, 1);
        Application.LoadLevel(LevelLoadManager.LoadingLevelScene);
    }

    private IEnumerator OrientationFix()
    {
        Debug.Log("Screen orientation 1: " + Screen.orientation);
        Debug.Log("Input orientation 1: " + Input.deviceOrientation);
        switch (Input.deviceOrientation)
        {
            case DeviceOrientation.FaceDown:
            case DeviceOrientation.FaceUp:
            case DeviceOrientation.LandscapeLeft:
            case DeviceOrientation.LandscapeRight:
            case DeviceOrientation.PortraitUpsideDown:
            case DeviceOrientation.Portrait:
                Screen.orientation = ScreenOrientation.AutoRotation;
                Debug.Log("Screen orientation 2: " + Screen.orientation);
                break;
        }
        yield return null;
    }

}
