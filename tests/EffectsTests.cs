using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Job 21: backgrounds and effects (parallax layers, background flyers, FX, animators, easing,
/// splines). Job 24: the 2D Toolkit demo controllers.
/// </summary>
public class EffectsTests : GameTest
{
	static GameObject Go(string name, GameObject parent, float x = 0, float z = 0)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		go.transform.position = new Vector3(x, 0, z);
		return go;
	}

	static T Add<T>(GameObject go, Action<T> set = null) where T : Component
	{
		T c = go.AddComponent<T>();
		if (set != null) set(c);
		return c;
	}

	/// <summary>A sprite the given number of units wide.</summary>
	static tk2dSprite Sprite(GameObject go, float width, string tag = "Untagged")
	{
		go.tag = tag;
		return Add<tk2dSprite>(go, s => s.Collection = new tk2dSpriteCollectionData { spriteNames = new[] { "s" }, spriteSizes = new[] { new Vector2(width, 10) } });
	}

	/// <summary>An animated sprite with one clip of the given frames at 30 fps, played once.</summary>
	static tk2dAnimatedSprite Anim(GameObject go, string clip, int frames)
	{
		tk2dSpriteAnimationClip c = new tk2dSpriteAnimationClip { name = clip, fps = 30, wrapMode = tk2dSpriteAnimationClip.WrapMode.Once, frames = new tk2dSpriteAnimationFrame[frames] };
		for (int i = 0; i < frames; i++) c.frames[i] = new tk2dSpriteAnimationFrame();
		return Add<tk2dAnimatedSprite>(go, a => a.anim = new tk2dSpriteAnimation { clips = new[] { c } });
	}

	/// <summary>
	/// A stage (P9_Stage1) that goes straight into play after a tenth of a second: camera (300 by
	/// 200 units on screen), pool, audio, HUD, event director and the director. extra adds the job's objects.
	/// </summary>
	internal static GameDirector Stage(Action<GameObject, HUDManager> extra)
	{
		StandInPlayer.SetPlatform(RuntimePlatform.WindowsEditor);
		StartTests.RegisterGlobalPrefabs();
		StartTests.Prefab<AudioInstance>("Prefab/Audio/PFAudioInstance");
		foreach (string p in new[] { "Items/PFPickupShockwave", "Items/PFPickupMultiplier", "Items/PFPickupWeaponTertiary", "Items/PFPickupWeaponSecondary", "Weapons/PFScreenBlast", "Items/PFPickupShield" })
			StartTests.Prefab<NPoolGameObj>("Prefab/" + p);
		foreach (string s in new[] { "P9_Start", "P9_NMenu", "P9_LoadingScreen" }) StandInPlayer.RegisterScene(s, null);
		GameDirector director = null;
		StandInPlayer.RegisterScene("P9_Stage1", () =>
		{
			GameObject scene = Go("Stage", null);
			scene.SetActive(false);
			GameObject cam = Go("Main Camera", scene, 0, -300);
			cam.tag = "MainCamera";
			Add<Camera>(cam, c => { c.orthographic = true; c.orthographicSize = 100; });
			Add<NPool>(Go("NPool", scene));
			Add<AudioManager>(Go("PFAudioManager", scene));
			Add<EventDirector>(Go("EventDirector", scene));
			HUDManager hud = Add<HUDManager>(Go("HUDManager", scene), h =>
			{
				h.mReticulePrefab = "Prefab/HUD/PFReticule";
				h.mNumPoolReticules = 0;
				StartTests.Wire(h);
				h.mWarningSprite.transform.parent = Go("Warning", h.gameObject).transform;
				for (int i = 0; i < h.mWeaponInfos.Length; i++) h.mWeaponInfos[i] = new HUDManager.HUDWeaponInfo { mGameObject = Go("Weapon" + i, h.gameObject) };
			});
			extra(scene, hud);
			GameObject gd = Go("GameDirector", scene);
			director = Add<GameDirector>(gd, d => { d.mGameInstance = Add<GameInstance>(gd); d.mStartState = GameDirector.GAMESTATE.GS_STARTING; d.mGameStartTime = 0.1f; });
			scene.SetActive(true);
		});
		Application.LoadLevel("P9_Stage1");
		Frames(1);
		return director;
	}

	[Fact]
	public void ParallaxLayersScrollAtTheirDepthsSpeedAndWrapTheirTiles()
	{
		List<tk2dSprite> edge = new List<tk2dSprite>();
		List<NParallaxTile> fitted = new List<NParallaxTile>(), random = new List<NParallaxTile>();
		Stage((scene, hud) =>
		{
			GameObject mgr = Go("Parallax", scene);
			Add<NParallaxManager>(mgr, m => { m.mMaxDepth = 100; m.mMasterHorizontalScroll = -60; });
			// Edge layer half way back: four 100-wide sprites end to end.
			GameObject e = Go("Edge", mgr, 0, 50);
			for (int i = 0; i < 4; i++) edge.Add(Sprite(Go("E" + i, e, -150 + 100 * i, 50), 100));
			Add<NParallaxLayerEdge>(e, l => { l.mLocalScrollRatio = 1; l.mPublicSprites = new List<tk2dSprite>(edge); });
			// Fitted layer at the front: three 150-wide tiles.
			GameObject f = Go("Fitted", mgr);
			for (int i = 0; i < 3; i++) { GameObject t = Go("F" + i, f, -150 + 150 * i); Sprite(t, 150); fitted.Add(Add<NParallaxTile>(t)); }
			Add<NParallaxLayerFitted>(f, l => { l.mLocalScrollRatio = 1; l.mPublicTiles = new List<NParallaxTile>(fitted); });
			// Random layer three quarters back: tiles 50 apart, a recycled one gets a 50 gap.
			GameObject r = Go("Random", mgr, 0, 75);
			for (int i = 0; i < 8; i++) random.Add(Add<NParallaxTile>(Go("R" + i, r, -150 + 50 * i, 75)));
			Add<NParallaxLayerRandom>(r, l => { l.mLocalScrollRatio = 1; l.mMinTileWidth = 50; l.mMaxTileWidth = 50; });
		});
		Frames(60);
		float e0 = edge[0].transform.position.x, f0 = fitted[0].ScrollPosition, r0 = random[7].ScrollPosition;
		Frames(15);
		// Full speed: 60 units a second, times 1 - depth / 100.
		Assert.Equal(-15.0f, edge[0].transform.position.x - e0, 2);
		Assert.Equal(-30.0f, fitted[0].ScrollPosition - f0, 2);
		Assert.Equal(-7.5f, random[7].ScrollPosition - r0, 2);

		Frames(300);
		// Tiles leaving on the left came back at the right: rows stay whole and cover the screen.
		float[] ex = edge.Select(s => s.transform.position.x).OrderBy(x => x).ToArray();
		Assert.Equal(new[] { 100f, 100f, 100f }, ex.Zip(ex.Skip(1), (a, b) => (float)Math.Round(b - a, 2)).ToArray());
		Assert.InRange(ex[0], -250f, -150f);
		float[] fx = fitted.Select(t => t.ScrollPosition).OrderBy(x => x).ToArray();
		Assert.Equal(new[] { 150f, 150f }, fx.Zip(fx.Skip(1), (a, b) => (float)Math.Round(b - a, 2)).ToArray());
		Assert.InRange(fx[0], -300f, -150f);
		Assert.All(random, t => Assert.InRange(t.ScrollPosition, -200f, 250f));
	}

	[Fact]
	public void BackgroundFlyersCrossTheScreenInWaves()
	{
		const string flyer = "Prefab/BG/PFBGFlyer";
		StartTests.Prefab(flyer, go =>
		{
			Add<AIMover>(go, m => m.mMoveInfos.Add(new AIMover.AIMoveInfo { moveType = AIMover.MoveType.MOVE_TO_LOCATION, moveMaxSpeed = 90, moveAcceleration = 1000 }));
			Add<BGFlightController>(go);
		});
		Stage((scene, hud) =>
		{
			// The stage's wave manager fills the pool with the flyers.
			Add<WaveManager>(Go("WaveManager", scene), w => w.mPrefabPreinstances.Add(new WaveManager.PrefabPreinstance { resType = flyer, numInstances = 3 }));
			Add<BGFlightManager>(Go("BGFlightManager", scene), m =>
			{
				m.mBGFlyers.Add(new BGFlightManager.BGFlyerInfo { flyerType = flyer, maxEnemies = 4, spawnTimer = 0.5f });
				m.mSpawnPoints.Add(Add<NSpawnPoint>(Go("SpawnRight", scene, 135, 40)));
			});
		});
		Frames(75);
		// One wave of 3 (maxEnemies 4: from half + 1 up to, not with, the max), half a second apart,
		// each flying from its spawn point to the far side.
		BGFlightController[] flyers = UnityEngine.Object.FindObjectsOfType(typeof(BGFlightController)).Cast<BGFlightController>().ToArray();
		Assert.Equal(3, flyers.Length);
		Frames(90);
		Assert.All(flyers, f => Assert.Equal(new Vector3(-135, 0, 40), f.transform.position));
	}

	[Fact]
	public void DemoControllersSpinTheObjectAndReloadTheScene()
	{
		int builds = 0;
		tk2dDemoButtonController spinner = null;
		StandInPlayer.RegisterScene("Menu", null);
		StandInPlayer.RegisterScene("tk2dDemo", () =>
		{
			builds++;
			spinner = Build<tk2dDemoButtonController>("Spinner");
			Build<tk2dDemoReloadController>("Reload");
		});
		Application.LoadLevel("tk2dDemo");
		Frames(1);

		// 4 degrees a second about the up axis: left, then right, then stopped.
		float sin4 = (float)Math.Sin(Math.PI / 45);
		spinner.SendMessage("SpinLeft");
		Frames(30);
		Assert.Equal(sin4, spinner.transform.forward.x, 3);
		spinner.SendMessage("SpinRight");
		Frames(60);
		Assert.Equal(-sin4, spinner.transform.forward.x, 3);
		spinner.SendMessage("StopSpinning");
		Frames(30);
		Assert.Equal(-sin4, spinner.transform.forward.x, 3);

		GameObject.Find("Reload").SendMessage("Reload");
		Frames(1);
		Assert.Equal(("tk2dDemo", 2), (Application.loadedLevelName, builds));
	}

	[Fact]
	public void TileEffectsAndExplosionsPlayAndGoBackToThePool()
	{
		const string flak = "Prefab/FX/PFFlakExplosion", boom = "Prefab/FX/PFExplosion";
		StartTests.Prefab(flak, go => { Anim(go, "FlakExplosion", 3); Sprite(Go("Laser", go), 20, "FXLaser"); go.AddComponent<FXLaserFlak>(); });
		StartTests.Prefab(boom, go => { Anim(go, "ExplosionSmall", 6); Add<FXExplosion>(go, x => { x.mEnableMovement = true; x.mMovementDirection = Vector3.right; x.mMovementSpeed = 30; }); });
		tk2dSprite blink = null, fade = null;
		GameDirector director = Stage((scene, hud) =>
		{
			GameObject mgr = Go("Parallax", scene);
			Add<NParallaxManager>(mgr, m => { m.mMaxDepth = 100; m.mMasterHorizontalScroll = -1; });
			// A fitted layer: a tile with blinking and fading sprites, a flak tile, a plain tile.
			GameObject f = Go("Fitted", mgr);
			List<NParallaxTile> tiles = new List<NParallaxTile>();
			for (int i = 0; i < 3; i++)
			{
				GameObject t = Go("T" + i, f, -100 + 100 * i);
				Sprite(t, 100);
				tiles.Add(Add<NParallaxTile>(t, x => x.mFXType = new[] { NParallaxTile.FX_TYPE.FX_GENERAL, NParallaxTile.FX_TYPE.FX_FLAKEXPLOSION, NParallaxTile.FX_TYPE.FX_NONE }[i]));
			}
			blink = Sprite(Go("Blink", tiles[0].gameObject, -100), 10);
			Add<FXBlink>(blink.gameObject, x => x.mFXEnabled = true);
			fade = Sprite(Go("Fade", tiles[0].gameObject, -100), 10);
			Add<FXFadeInOut>(fade.gameObject, x => x.mFXEnabled = true);
			Add<NParallaxLayerFitted>(f, l => { l.mLocalScrollRatio = 1; l.mPublicTiles = tiles; });
		});
		Frames(5);
		bool shown = blink.renderer.enabled, blinked = false, flakSeen = false, flakBack = false;
		float alpha = fade.color.a;
		for (int i = 0; i < 270; i++)
		{
			Frames(1);
			blinked |= blink.renderer.enabled != shown;
			FXLaserFlak live = (FXLaserFlak)UnityEngine.Object.FindObjectsOfType(typeof(FXLaserFlak)).FirstOrDefault();
			flakBack |= flakSeen && live == null;
			if (live == null) continue;
			flakSeen = true;
			// The flak's laser points left, within 45 degrees of level.
			Assert.InRange(live.GetComponentsInChildren<tk2dSprite>().First(s => s.CompareTag("FXLaser")).transform.right.x, -1.001f, -0.705f);
		}
		// The blink toggled, the fade ran from one end to the other, flak burst and went back to the pool.
		Assert.True(blinked && flakSeen && flakBack);
		Assert.Equal(1 - alpha, fade.color.a);

		// An explosion: at the explosion depth, twice its size, drifting right at 30 a second until its clip ends.
		director.SpawnExplosion(boom, new Vector3(10, 20, 0), 2);
		FXExplosion fx = (FXExplosion)UnityEngine.Object.FindObjectsOfType(typeof(FXExplosion)).Single();
		Assert.Equal(new Vector3(2, 2, 2), fx.GetComponent<tk2dAnimatedSprite>().scale);
		Frames(3);
		Assert.Equal(new Vector3(13, 20, GameDirector.EXPLOSION_Z), fx.transform.position);
		Frames(6);
		Assert.False(fx.gameObject.activeSelf);
	}

	[Fact]
	public void AnimatorsReachTheirTargetsOverTheirTimes()
	{
		NFillSpriteAnimate fill = null;
		NUISliderAnimate bar = null;
		NTextNumAnimator counter = null;
		SimpleAnim bob = null;
		Stage((scene, hud) =>
		{
			fill = Add<NFillSpriteAnimate>(Go("Fill", scene), a => a.mFilledSprite = Add<UIFilledSprite>(a.gameObject));
			bar = Add<NUISliderAnimate>(Go("Bar", scene), a => StartTests.Wire(a).mChangeColor = true);
			counter = Add<NTextNumAnimator>(Go("Counter", scene), a => a.mLabel = Add<UILabel>(a.gameObject));
			bob = Add<SimpleAnim>(Go("Bob", scene, 10), a => { a.mHorizontalInfo = new SimpleAnim.AnimInfo { mRange = 5, mSpeed = 10, mDir = 1 }; a.mVerticalInfo = new SimpleAnim.AnimInfo(); });
		});
		Frames(1);
		NEaser easer = new NEaser(NEaser.NEASE_TYPE.NEASE_OUT);
		easer.Activate(2, 0, 10);
		fill.HardSet(0.2f);
		fill.AnimateTo(1, 0.5f);
		bar.HardSet(0);
		Assert.Equal(Color.red, bar.mForegroundSprite.color);
		bar.AnimateTo(1, 2);
		counter.SetupAnimation(1000, 0, 0, 0.2f, null, null);
		counter.StartAnimation();
		bob.Spawn();
		float min = 10, max = 10;
		for (int i = 0; i < 90; i++)
		{
			Frames(1);
			counter.Tick();
			bob.Tick();
			min = Mathf.Min(min, bob.transform.localPosition.x);
			max = Mathf.Max(max, bob.transform.localPosition.x);
			if (i == 29)
			{
				// Half way: the ease-out is at sin 60 degrees, the counter is counting, the bar is yellow.
				Assert.Equal(8.66f, easer.CalculateValue(), 2);
				Assert.InRange(int.Parse(counter.mLabel.text), 400, 600);
				Assert.Equal((1f, Color.yellow), (bar.mSlider.sliderValue, bar.mForegroundSprite.color));
				Assert.InRange(fill.mFilledSprite.fillAmount, 0.68f, 0.72f);
			}
		}
		Assert.Equal((10f, false), (easer.CalculateValue(), easer.IsActive()));
		Assert.Equal(1f, fill.mFilledSprite.fillAmount);
		Assert.Equal(("1000", false), (counter.mLabel.text, counter.IsPlaying()));
		// The bob swings 5 either side of where it started.
		Assert.Equal((5f, 15f), (min, max));
	}

	static void Near(Vector3 expected, Vector3 actual) { Assert.True(Vector3.Distance(expected, actual) < 0.001f, expected + " != " + actual); }

	[Fact]
	public void SplinesPassThroughTheirPoints()
	{
		Vector3 a = Vector3.zero, b = new Vector3(10, 0, 0), c = new Vector3(10, 10, 0), d = new Vector3(20, 10, 0), e = new Vector3(30, 0, 0);
		QuadBez quad = new QuadBez(a, c, b);
		Near(a, quad.Interp(0));
		Near(c, quad.Interp(1));
		Near(2 * (b - a), quad.Velocity(0));
		CubicBez cubic = new CubicBez(a, d, b, c);
		Near(a, cubic.Interp(0));
		Near(d, cubic.Interp(1));
		Near(3 * (d - c), cubic.Velocity(1));
		// Catmull-Rom runs from the second point to the last but one, through each point between.
		CRSpline cr = new CRSpline(a, b, c, d, e);
		Near(b, cr.Interp(0));
		Near(c, cr.Interp(0.5f));
		Near(d, cr.Interp(1));
		// Evenly spaced: the samples start on the curve's start and keep at least 2 apart.
		CRSplineConstantDistance even = new CRSplineConstantDistance(a, b, c, d, e);
		Near(b, even.mPts[0]);
		float length = 0;
		for (int i = 1; i < even.mPts.Length; i++)
		{
			Assert.True(Vector3.Distance(even.mPts[i - 1], even.mPts[i]) >= CRSplineConstantDistance.POINT_DISTANCE);
			length += Vector3.Distance(even.mPts[i - 1], even.mPts[i]);
		}
		Assert.Equal(length, even.mSplineTotalLength, 3);
		Assert.InRange(Vector3.Distance(d, even.mPts[even.mPts.Length - 1]), 0f, CRSplineConstantDistance.POINT_DISTANCE);
	}
}
