/*
 * Wraps the FlurryAndroid analytics calls behind one object. Constructing it opens a session and
 * records a page view; the session key depends on demo or freemium mode. mInitialized guards
 * Initialize and Shutdown, so repeated calls do nothing, and Shutdown followed by Initialize opens
 * a new session. DoFirstEvent sends a launch event once per instance, while the LogEvent overloads
 * and EndTimedEvent pass straight through.
 */
using System.Collections.Generic;
using UnityEngine;

public class NFlurry
{
    //android
    const string mFlurryAndroidKey = "YOUR_FLURRY_ANDROID_KEY";
    const string mFlurryAndroidDemoKey = "YOUR_FLURRY_ANDROID_DEMO_KEY";

    bool mInitialized = false;
    /// <summary>
    /// Set by DoFirstEvent so the launch event is sent at most once per NFlurry instance.
    /// </summary>
    bool mFirstEvent = false;
    
    public NFlurry()
    {
        Initialize();
        
        FlurryAndroid.onPageView();
    }
    
    public void Initialize()
    {
        if(!mInitialized)
        {
	        // Demo and freemium builds report under the demo key; all other builds use the main
	        // key.
	        if(NAppProfile.DEMO_MODE || NAppProfile.FREEMIUM_MODE)
	        {
          		FlurryAndroid.onStartSession(mFlurryAndroidDemoKey, false, false );
	        }
	        else
	        {
          		FlurryAndroid.onStartSession(mFlurryAndroidKey, false, false );
	        }
			
			mInitialized = true;
		}
    }
    
    public void Shutdown()
    {
	    if(mInitialized)
	    {
            FlurryAndroid.onEndSession();

        	mInitialized = false;
	    }
    }
    
    public void DoFirstEvent()
    {
        if(mFirstEvent)
            return;
        
        mFirstEvent = true;
        
        //app launched event
        string       timeSinceEpoch    = NAppProfile.GetSecondsSinceEpoch().ToString();
        // Application.genuine is a bool, so this parameter is sent as "True" or "False".
        string       isGenuineInstall  = Application.genuine.ToString();

        NAppProfile appProfile = NAppProfile.GetInstance();
        
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("id",     appProfile.vUniqueIdentifier);
        parameters.Add("device", SystemInfo.deviceModel);
        parameters.Add("os",     SystemInfo.operatingSystem);
        parameters.Add("time",   timeSinceEpoch);
        parameters.Add("gen",    isGenuineInstall);
        parameters.Add("ver",    appProfile.AppProfileVersion);
        FlurryAndroid.logEvent("AppLaunched", parameters);
    }
    
    public void LogEvent(string   eventId, 
                         bool     isTimed)
    {
        // A timed event is closed by EndTimedEvent called with the same eventId.
        FlurryAndroid.logEvent(eventId, isTimed);
    }

    public void LogEvent(string                    eventId, 
                         Dictionary<string,string> parameters, 
                         bool                      isTimed)
    {
        FlurryAndroid.logEvent(eventId, parameters, isTimed);
    }
    
    public void EndTimedEvent(string eventId)
    {
        FlurryAndroid.endTimedEvent(eventId);
    }
}
