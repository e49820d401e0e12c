using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: a fresh engine, a prefs file of its own, and the game's singletons and
/// static tables cleared, as a new run of the player would have them.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string mPrefsPath;

	protected GameTest()
	{
		mPrefsPath = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");
		Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", mPrefsPath);
		ResetAll();
	}

	public virtual void Dispose()
	{
		ResetAll();
		if (File.Exists(mPrefsPath)) File.Delete(mPrefsPath);
	}

	static void ResetAll()
	{
		StandInPlayer.Reset();
		SetStatic(typeof(NAppProfile), "OnlyInstance", null);
		SetStatic(typeof(NPlatform), "NPlatformInstance", null);
		SetStatic(typeof(NInventoryManager), "ThisInstance", null);
		SetStatic(typeof(NMenuManager), "ThisInstance", null);
		SetStatic(typeof(GameDirector), "ThisInstance", null);
		SetStatic(typeof(NPool), "ThisInstance", null);
		SetStatic(typeof(LevelLoadManager), "ThisInstance", null);
		SetStatic(typeof(NStageProfile), "mStageProfiles", null);
		NAppProfile.DEMO_MODE = false;
		tk2dAnimatedSprite.g_paused = false;
		MessengerInternal.eventTable.Clear();
		foreach (Type service in new Type[] { typeof(GPGManager), typeof(GameCenterManager), typeof(GoogleIABManager),
			typeof(GameCenterBinding), typeof(PlayGameServices), typeof(GoogleIAB) })
		{
			ResetStatics(service);
		}
	}

	/// <summary>
	/// A service stand-in keeps its events and what it was told in statics; a new run starts with
	/// none of them.
	/// </summary>
	static void ResetStatics(Type type)
	{
		foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
		{
			if (f.IsLiteral) continue;
			if (f.GetValue(null) is System.Collections.IDictionary) ((System.Collections.IDictionary)f.GetValue(null)).Clear();
			else if (f.GetValue(null) is System.Collections.IList) ((System.Collections.IList)f.GetValue(null)).Clear();
			else if (!f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
		}
	}

	/// <summary>Clears a private static singleton so the next test starts without it.</summary>
	protected static void SetStatic(Type type, string field, object value)
	{
		type.GetField(field, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(null, value);
	}

	/// <summary>Builds an object as a scene holds it: fields are set before Awake runs.</summary>
	protected static T Build<T>(string name, Action<T> setFields = null) where T : Component
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		T c = go.AddComponent<T>();
		if (setFields != null) setFields(c);
		go.SetActive(true);
		return c;
	}

	/// <summary>Runs the frame loop for the given number of frames at 30 frames a second.</summary>
	protected static void Frames(int count)
	{
		for (int i = 0; i < count; i++) StandInPlayer.Frame(1.0f / 30.0f);
	}
}
