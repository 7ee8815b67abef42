/*
 * Each test either builds a small scene through Load, whose delegate adds objects and sets
 * inspector fields before Awake, or starts the whole game with the shared Boot helper. It then
 * steps Host's clock and checks transforms, states, colours, sounds and recorded output. Host
 * holds static engine state, so Load resets it before each scene, and tests read Host.exceptions,
 * Host.debugLines and Host.log afterwards. A Host frame lasts 1/60 s, which the frame-count sums
 * below depend on: 15 frames make half of 0.5 s.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Shared;
using Bar = UIBarSliderScript;
using BarState = UIBarSliderScript.EState;

// Effects, UI widgets and sound components, placed as a scene places them and run frame by frame.
public class ComponentTests
{
	// A scene built by build (inspector fields set before Awake), loaded and run for one frame.
	static void Load(Action build)
	{
		// Clears static engine state left by earlier tests before the new scene is registered at
		// index 0.
		Host.Reset();
		Host.RegisterScene("Test", 0, build);
		SceneManager.LoadScene(0);
		// Awake and Start have run by the time the test body starts its asserts.
		Host.RunFrame();
	}

	static GameObject Go(string name, GameObject parent = null, float x = 0f, float y = 0f)
	{
		var go = new GameObject(name);
		// worldPositionStays is false, so the localPosition set next is relative to the parent.
		if (parent != null) go.transform.SetParent(parent.transform, false);
		go.transform.localPosition = new Vector3(x, y, 0f);
		return go;
	}

	static void Near(Vector3 expected, Vector3 actual)
	{
		// Compares by distance with a 0.01 tolerance; the message shows both vectors.
		Assert.True((expected - actual).magnitude < 0.01f, expected + " != " + actual);
	}

	[Fact]
	public void AlertFreezesTimeFadesAndCallsBack()
	{
		Boot();
		var alert = AlertPanelScript.instance;
		Assert.False(alert.gameObject.activeSelf);
		// Set before the alert so the test can check that closing the alert restores this value
		// rather than 1.
		Time.timeScale = 0.5f;
		int ticks = 0, crosses = 0;
		// The cross callback checks that time is already unfrozen when the callback runs. An empty
		// tick text falls back to "Yes", as the next assert shows.
		alert.Alert("T", "D", () => ticks++, () => { crosses++; Assert.Equal(0.5f, Time.timeScale); }, "", "Cancel");
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal("YesCancel", alert.tickText.text + alert.crossText.text);
		alert.crossButton.SendMessage("OnClick");   // during the fade: ignored
		// Five frames are about 0.083 s; the alpha still rises while timeScale is 0, so the fade
		// runs on unscaled time.
		Host.RunFrames(5);
		Assert.InRange(alert.GetComponent<UIPanel>().alpha, 0.2f, 0.5f);
		Host.RunSeconds(0.2f);
		Assert.Equal(AlertPanelScript.EState.On, alert.state);
		alert.crossButton.SendMessage("OnClick");
		// One cross press, no tick call, and the saved 0.5 time scale is back.
		Assert.Equal((1, 0, 0.5f), (crosses, ticks, Time.timeScale));
		Host.RunSeconds(0.3f);
		Assert.False(alert.gameObject.activeSelf);
		// The tick callback is null and both button texts are null; the cross callback opens a
		// second alert.
		alert.Alert("T", "D", null, () => alert.Alert("Next", "D", () => { }, null, null, null), null, null);   // a null callback hides its button
		Assert.Equal((false, true), (alert.tickButton.activeSelf, alert.crossButton.activeSelf));
		// A press whose callback opens a follow-up alert leaves the follow-up shown and time frozen.
		Host.RunSeconds(0.3f);
		alert.crossButton.SendMessage("OnClick");
		Host.RunSeconds(0.5f);
		// The follow-up alert froze time again and its own closing has not run, so timeScale stays
		// at 0.
		Assert.Equal((AlertPanelScript.EState.On, "Next", 0f), (alert.state, alert.title.text, Time.timeScale));
		Assert.Empty(Host.exceptions);
	}

	[Fact]
	public void BarsSlideAndFadeOnUnscaledTimeAndRest()
	{
		UIWidget area = null;
		Bar left = null, fade = null;
		Load(() =>
		{
			area = Go("Area").AddComponent<UIWidget>();
			area.width = 1000;
			// Builds a bar 20 units up at x inside the 1000-wide area, with a sprite the bar moves
			// or fades.
			Bar Slider(string name, float x, Bar.ESide side)
			{
				var bar = Go(name, area.gameObject, x, 20f).AddComponent<UISprite>().gameObject.AddComponent<Bar>();
				bar.side = side;
				return bar;
			}
			(left, fade) = (Slider("Left", 10f, Bar.ESide.Left), Slider("Fade", 0f, Bar.ESide.Fade));
		});
		var fadeSprite = fade.GetComponent<UISprite>();
		Assert.Equal((BarState.Offscreen, 0f), (left.GetState(), fadeSprite.alpha));
		// The off-screen spot is the bar's home x minus the parent's width: 10 - 1000 = -990.
		Near(new Vector3(-990f, 20f, 0f), left.transform.localPosition);
		// With time stopped, any movement proves the bars run on unscaled time.
		Time.timeScale = 0f;
		left.SetState(BarState.MovingOnscreen);
		fade.SetState(BarState.MovingOnscreen);
		// Eight frames, about 0.13 s, leave the left bar partway along.
		Host.RunFrames(8);
		Assert.InRange(left.transform.localPosition.x, -900f, -100f);
		// About 0.33 s in total; both bars have arrived and the fade sprite is fully opaque.
		Host.RunSeconds(0.2f);
		Assert.Equal((BarState.Onscreen, BarState.Onscreen, 1f), (left.GetState(), fade.GetState(), fadeSprite.alpha));
		Near(new Vector3(10f, 20f, 0f), left.transform.localPosition);
		// A move on while on screen is refused; a smaller parent moves the off-screen spot.
		left.SetState(BarState.MovingOnscreen);
		// The refused request leaves the state unchanged instead of restarting the move.
		Assert.Equal(BarState.Onscreen, left.GetState());
		// After one frame the new width is picked up: the off-screen spot becomes 10 - 800 = -790.
		area.width = 800;
		Host.RunFrame();
		left.SetState(BarState.MovingOffscreen);
		Host.RunSeconds(0.3f);
		Assert.Equal(BarState.Offscreen, left.GetState());
		Near(new Vector3(-790f, 20f, 0f), left.transform.localPosition);
	}

	[Fact]
	public void TokenDisplayShowsChangeThenHidesIt()
	{
		Boot();
		var display = GameControllerScript.instance.globalPanelScript.tokensDisplay;
		// The saved count and the display value are set to the same 10, so no change popup is
		// pending.
		SaveDataScript.instance.SetTokens(10);
		display.SetValue(10);   // the silent start; the panel then follows the saved count
		Host.RunFrame();
		// A quarter speed would stretch a scaled timer fourfold; the timings below still hold, so
		// the popup uses unscaled time.
		Time.timeScale = 0.25f;   // slowed play does not stretch the popup's time
		Assert.Equal(("10", BarState.Offscreen), (display.valueLabel.text, display.changeObject.GetState()));
		GameControllerScript.instance.AwardTokens(-3, "SPENT", false);
		// The value drops at once from 10 to 7, and the change and info labels show "-3" and
		// "SPENT".
		Assert.Equal("7 -3 SPENT", display.valueLabel.text + " " + display.changeLabel.text + " " + display.changeInfoLabel.text);
		BarState After(float seconds) { Host.RunSeconds(seconds); return display.changeObject.GetState(); }
		// Tuple items are evaluated left to right, so the waits add up: on screen at 0.3 s and 1.2
		// s, off screen by 1.7 s.
		Assert.Equal((BarState.Onscreen, BarState.Onscreen, BarState.Offscreen), (After(0.3f), After(0.9f), After(0.5f)));
		// A gain is shown with a plus sign, and the change bar is on screen at once, before any
		// frame runs.
		GameControllerScript.instance.AwardTokens(1, "", true);
		Assert.Equal(("+1", BarState.Onscreen), (display.changeLabel.text, display.changeObject.GetState()));
		Assert.Empty(Host.exceptions);
	}

	[Fact]
	public void AutoLayoutSpreadsActiveChildren()
	{
		GameObject[] c = new GameObject[3];
		Load(() =>
		{
			GameObject row = Go("Row");
			c[0] = Go("A", row, 0f);
			c[1] = Go("C", row, 200f);
			c[2] = Go("B", row, 100f);
			// Children are created out of order by x: A at 0, C at 200, B at 100.
			row.AddComponent<AutoLayoutScript>().spaceMultiplier = 20f;
		});
		// B is left out of the layout once inactive.
		c[2].SetActive(false);
		Host.RunFrame();
		// The two active children end up 120 apart, centred on 100.
		Assert.Equal((40f, 160f), (c[0].transform.localPosition.x, c[1].transform.localPosition.x));
	}

	[Fact]
	public void RootWidthFromAspectAndSingletonsKeepTheFirst()
	{
		UIRoot root = null, root2 = null;
		CameraScript cam2 = null;
		Load(() =>
		{
			// Set inside the build so the scaler sees the 16:9 landscape screen when it wakes.
			Host.SetScreenSize(1920, 1080);
			root = Go("Root").AddComponent<UIRoot>();
			root.manualHeight = 1080;
			root.gameObject.AddComponent<UIRootContentScalerScript>();
			root2 = Go("Root2").AddComponent<UIRoot>();
			root2.gameObject.AddComponent<UIRootContentScalerScript>();
			Go("Cam").AddComponent<CameraScript>();
			cam2 = Go("Cam2").AddComponent<CameraScript>();
		});
		// The asserted width for a 1080 manual height on a 1920 by 1080 screen.
		Assert.Equal(3413, root.manualWidth);
		Assert.Same(root.GetComponent<UIRootContentScalerScript>(), UIRootContentScalerScript.instance);
		// Only the first of each singleton survives; the duplicate root and camera compare as
		// destroyed in the bool test.
		Assert.True(CameraScript.instance && !root2 && !cam2);
	}

	[Fact]
	public void AnimatorsChangeColourScaleTextureAndRotation()
	{
		Text text = null;
		MeshRenderer model = null, texR = null;
		GameObject scaled = null, spun = null;
		Texture[] tex = { new Texture2D(1, 1), new Texture2D(1, 1), new Texture2D(1, 1) };
		var shared = new Material();
		// The model shares this material and starts blue, so the model's colour tween runs from
		// blue.
		shared.SetColor("_Colour", Color.blue);
		Load(() =>
		{
			text = Go("Text").AddComponent<Text>();
			model = Go("Model").AddComponent<MeshRenderer>();
			model.sharedMaterial = shared;
			// Text and model each get a one-step 0.5 s tween to green.
			foreach (GameObject go in new[] { text.gameObject, model.gameObject })
			{
				var c = go.AddComponent<ColourAnimatorScript>();
				(c.durations, c.colours) = (new[] { 0.5f }, new[] { Color.green });
			}
			scaled = Go("Scaled");
			var s = scaled.AddComponent<ScaleAnimatorScript>();
			(s.durations, s.scales, s.playOnAwake, s.loop) = (new[] { 0.5f }, new[] { Vector3.one * 3f }, true, true);
			texR = Go("Tex").AddComponent<MeshRenderer>();
			texR.sharedMaterial = new Material();
			var t = texR.gameObject.AddComponent<TextueAnimatorScript>();
			(t.textures, t.speed) = (tex, 10f);
			spun = Go("Spun");
			spun.transform.rotation = Quaternion.Euler(0f, 0f, 30f);
			// Spins 90 degrees a second about y on top of the 30-degree z tilt.
			spun.AddComponent<RotateScript>().rotateSpeed = new Vector3(0f, 90f, 0f);
		});
		text.GetComponent<ColourAnimatorScript>().Play();
		model.GetComponent<ColourAnimatorScript>().Play();
		Host.RunFrames(15);   // half the colours' 0.5 s; 16 frames since the scene loaded
		// White (1,1,1) halfway to green (0,1,0) is (0.5,1,0.5); the Vector4 cast keeps rgba and
		// Near uses rgb.
		Near(new Vector3(0.5f, 1f, 0.5f), (Vector4)text.color);
		// Blue (0,0,1) halfway to green gives (0,0.5,0.5); read through material, the renderer's
		// own instance.
		Near(new Vector3(0f, 0.5f, 0.5f), (Vector4)model.material.GetColor("_Colour"));
		// Started on Awake, so it has had 16/60 s of the 0.5 s step: 1 + 2 × 16/30 ≈ 2.07.
		Near(Vector3.one * (1f + 2f * 16f / 30f), scaled.transform.localScale);
		Assert.Same(tex[2], texR.material.mainTexture);   // 10 textures a second: 2.67
		// 90 × 16/60 = 24 degrees about world y, applied before the starting z tilt.
		Assert.True(Quaternion.Angle(Quaternion.Euler(0f, 24f, 0f) * Quaternion.Euler(0f, 0f, 30f), spun.transform.rotation) < 0.1f);
		Host.RunSeconds(1f);
		// At 1.27 s, past the 0.5 s tween, the text is back to white.
		Assert.Equal(Color.white, text.color);
		// 1.27 s is 0.27 s into the third loop, so x is about 1 + 2 × 0.53 ≈ 2.07.
		Assert.InRange(scaled.transform.localScale.x, 1.5f, 2.5f);   // each loop grows from the start again
		scaled.GetComponent<ScaleAnimatorScript>().Stop();
		// Stopping puts the scale back at one.
		Near(Vector3.one, scaled.transform.localScale);
	}

	[Fact]
	public void AnimStateBehavioursRandomiseAsTheAnimatorEntersStates()
	{
		Animator anim = null;
		Load(() =>
		{
			anim = Go("Ant").AddComponent<Animator>();
			anim.speed = 0.5f;
			// Starts at -1, so a value from 0 to 2 after loading shows the picker ran when the
			// first state was entered.
			anim.SetInteger("randomIndex", -1);
			foreach (string s in new[] { "Idle", "Walk" })
			{
				anim.AddState(s, 1f);
				anim.AddParameter(s, AnimatorControllerParameterType.Trigger);
				anim.AddTransition(s, s);
			}
			var pick = ScriptableObject.CreateInstance<RandomAnimStateBehaviour>();
			pick.numAnims = 3;
			anim.AddBehaviour(pick);
			var speed = ScriptableObject.CreateInstance<RandomAnimSpeedBehaviour>();
			speed.speedVariance = 0.2f;
			// Only the Walk state gets the speed behaviour.
			anim.AddBehaviour(speed, "Walk");
		});
		Assert.InRange(anim.GetInteger("randomIndex"), 0, 2);
		Assert.Equal(0.5f, anim.speed);
		anim.SetTrigger("Walk");
		Host.RunFrame();
		// The range is centred on 1 rather than 0.5, so the behaviour sets the speed instead of
		// scaling the current one.
		Assert.InRange(anim.speed, 0.8f, 1.2f);   // only the walk state has the speed behaviour
		anim.SetTrigger("Idle");
		Host.RunFrame();
		// Entering Idle puts back the 0.5 speed set in the build.
		Assert.Equal(0.5f, anim.speed);
	}

	[Fact]
	public void DebrisShrinksBorrowedChildAndHandsItBack()
	{
		ObjectPoolScript pool = null;
		GameObject holder = null, model = null;
		DebrisScript built = null;
		Load(() =>
		{
			GameObject withChild = Go("WithChild");
			// This debris owns a child of its own, unlike the pooled one.
			Go("Shard", withChild);
			built = withChild.AddComponent<DebrisScript>();
			(built.lifeTime, built.lifeTimeVariance) = (1f, 0f);
			GameObject prefab = Host.CreatePrefab("Debris");
			prefab.AddComponent<Rigidbody>();
			var d = prefab.AddComponent<DebrisScript>();
			(d.lifeTime, d.lifeTimeVariance) = (1f, 0f);
			pool = Go("Pool").AddComponent<ObjectPoolScript>();
			(pool.prefab, pool.size) = (prefab, 1);
			holder = Go("Holder");
			// The model's home: local (1,2,0) and scale 2 under holder, to be restored when it is
			// handed back.
			model = Go("Model", holder, 1f, 2f);
			model.transform.localScale = Vector3.one * 2f;
		});
		var debris = pool.GetFreeObject(false).GetComponent<DebrisScript>();
		debris.Reset(pool);
		int returned = 0;
		// The model is re-parented under the debris, and the callback counts the hand-back.
		debris.SetChild(model, holder, () => returned++);
		Assert.Same(debris.transform, model.transform.parent);
		Host.RunFrames(45);   // 0.75 of its life: half way through the fade, eased by the 4th power
		// 2 × (1 - 0.5⁴) = 1.875, checked to one decimal.
		Assert.Equal(2f * (1f - Mathf.Pow(0.5f, 4f)), model.transform.localScale.x, 1);
		Host.RunSeconds(0.3f);
		Assert.Empty(pool.GetAllActiveObjectsList());
		// Past the 1 s life, the debris is back in the pool, the model is back under holder, and
		// the callback has run once.
		Assert.Equal((holder.transform, 1), (model.transform.parent, returned));
		// The local position and scale saved when borrowed are put back, not the shrunk ones.
		Near(new Vector3(1f, 2f, 0f), model.transform.localPosition);
		Near(Vector3.one * 2f, model.transform.localScale);

		// A debris built with a child of its own hands a borrowed one back at the end of its life too.
		built.Reset();
		// Reset with no pool; the borrowed model is still handed back, raising the count to 2.
		built.SetChild(model, holder, () => returned++);
		Host.RunSeconds(1.1f);
		Assert.Equal((holder.transform, 2), (model.transform.parent, returned));
	}

	[Fact]
	public void RopeHingesToParentWheelVisualFollowsAndNormalsDrawn()
	{
		Rigidbody top = null;
		GameObject link = null, visual = null;
		Load(() =>
		{
			top = Go("Top").AddComponent<Rigidbody>();
			// One unit below the top body, which the rope's hinge connects to.
			link = Go("Link", top.gameObject, 0f, -1f);
			var rope = link.AddComponent<RopeScript>();
			(rope.mass, rope.limit) = (2f, 30f);
			GameObject car = Go("Car", null, 5f);
			car.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
			// Car turned 90 degrees about y, so local (1,0,0) maps to world (0,0,-1): the wheel
			// sits at (5,0,-1).
			var wheel = Go("Wheel", car, 1f).AddComponent<WheelCollider>();
			(wheel.center, wheel.steerAngle) = (new Vector3(0f, -0.2f, 0f), 30f);
			visual = Go("WheelVisual");
			wheel.gameObject.AddComponent<WheelControllerScript>().wheelVisual = visual;
			GameObject go = Go("Mesh", null, 1f);
			go.transform.localScale = Vector3.one * 2f;
			// Two vertices with their normals; the mesh object sits at x 1 with scale 2.
			go.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.right }, normals = new[] { Vector3.up, Vector3.right } };
			go.AddComponent<RenderNormalsScript>().normalLength = 0.5f;
		});
		Host.RunFrames(3);
		var j = link.GetComponent<HingeJoint>();
		// Hinged to the parent body about forward, with spring and limits on.
		Assert.Equal((top, Vector3.forward, true, true), (j.connectedBody, j.axis, j.useSpring, j.useLimits));
		// The limits are ±30 from rope.limit, the body's mass comes from rope.mass, and the spring
		// is 20 with damper 5.
		Assert.Equal((20f, 5f, -30f, 30f, 2f), (j.spring.spring, j.spring.damper, j.limits.min, j.limits.max, link.GetComponent<Rigidbody>().mass));
		// The wheel at (5,0,-1) plus the -0.2 y centre gives (5,-0.2,-1).
		Near(new Vector3(5f, -0.2f, -1f), visual.transform.position);
		// The car's 90 degrees plus the 30-degree steer angle make 120 about y.
		Assert.True(Quaternion.Angle(Quaternion.Euler(0f, 120f, 0f), visual.transform.rotation) < 0.1f);
		Assert.Equal(2, Host.debugLines.Count);   // this frame's, one per normal
		// The right vertex lands at 1 + 2 × 1 = 3, and the 0.5-long normal ends at 3.5.
		Near(new Vector3(3f, 0f, 0f), Host.debugLines[1].start);
		Near(new Vector3(3.5f, 0f, 0f), Host.debugLines[1].end);
	}

	[Fact]
	public void LaunchArrowClampsAngleAndSplitsLength()
	{
		LaunchArrowScript launch = null;
		Load(() =>
		{
			launch = Go("LaunchArrow").AddComponent<LaunchArrowScript>();
			launch.arrow = Go("Arrow", launch.gameObject);
			launch.trajectory = Go("Trajectory", launch.gameObject);
		});
		// With true the arrow is set at once, with no frame run; length 8 becomes arrow 5 and
		// trajectory 4.
		launch.SetArrow(Vector3.right, 8f, true);
		Assert.Equal((5f, 4f), (launch.arrow.transform.localScale.z, launch.trajectory.transform.localScale.z));
		// Pointing right is 90 degrees from forward and gets clamped to 70.
		Vector3 edge = new Vector3(Mathf.Sin(70f * Mathf.Deg2Rad), 0f, Mathf.Cos(70f * Mathf.Deg2Rad));
		Near(edge, launch.GetArrowDirection());
		// A zero direction keeps the last one, as the next asserts show; only the length changes.
		launch.SetArrow(Vector3.zero, 3f);
		Host.RunSeconds(1f);
		Near(edge, launch.GetArrowDirection());
		// Length 3 gives an arrow of 3 and a trajectory of 1.
		Near(new Vector3(3f, 1f), new Vector3(launch.arrow.transform.localScale.z, launch.trajectory.transform.localScale.z));
		launch.SetArrow(new Vector3(-1f, 0f, 1f), 3f);
		Host.RunSeconds(1f);
		// 45 degrees to the left is inside the limit and is reached within a second.
		Near(new Vector3(-1f, 0f, 1f).normalized, launch.GetArrowDirection());
	}

	[Fact]
	public void SfxPlaysClipsAtTheirVolumesFollowsCameraAndKeepsSilentWhenOff()
	{
		Boot();
		var sfx = SFXControllerScript.instance;
		var source = sfx.GetComponent<AudioSource>();
		// The SFX object sits on the main camera's position.
		Near(Camera.main.transform.position, sfx.transform.position);
		AudioClip a = new AudioClip { length = 1f }, b = new AudioClip { length = 1f };
		sfx.click.length = 1f;
		// The asserted one-shot volume is 0.1, not the 0.9 passed in.
		sfx.PlaySound(ESound.Click, 0.9f);
		Assert.Equal((sfx.click, 0.1f), (source.lastOneShot, source.lastOneShotVolume));
		// The token sound override replaces the default clip and plays at 0.2.
		ConfigCommonScript.instance.overrideTokenSound = b;
		sfx.PlaySound(ESound.CollectToken);
		Assert.Equal((b, 0.2f), (source.lastOneShot, source.lastOneShotVolume));
		sfx.PlaySound(a, 1f, true, false);   // something plays: an exclusive sound waits its turn
		Assert.Null(source.clip);
		// With the fourth argument true, a plays even though the one-shots above count as playing.
		sfx.PlaySound(a, 1f, true, true);
		// Refused while a is playing: the clip stays a.
		sfx.PlaySound(new[] { b }, 1f, true, false);
		Assert.Same(a, source.clip);
		// After a's 1 s length, nothing plays, so b can take the source.
		Host.RunSeconds(1.1f);
		Assert.False(sfx.IsAudioPlaying());
		sfx.PlaySound(new[] { b }, 1f, true, false);
		Assert.Equal((b, true), (source.clip, sfx.IsAudioPlaying()));

		// An animation event's sound goes through it at the event's volume; a source follows the setting.
		var model = new GameObject("Model");
		var own = model.AddComponent<AudioSource>();
		model.AddComponent<AudioSourceController>();
		model.AddComponent<AnimatorAudioController>().volume = 0.7f;
		// Sent the way an animation event's sound arrives, carrying the controller's 0.7 volume.
		model.SendMessage("PlaySound", a);
		Assert.Equal((a, 0.7f), (source.lastOneShot, source.lastOneShotVolume));
		// After a frame the model's own source follows the off setting.
		sfx.SetSFXEnabled(false);
		Host.RunFrame();
		Assert.False(own.enabled);
		sfx.PlaySound(ESound.Click);
		model.SendMessage("PlaySound", b);
		// Neither sound was played while off: the last one-shot is still a.
		Assert.Same(a, source.lastOneShot);
		sfx.SetSFXEnabled(true);
		Host.RunFrame();
		Assert.True(own.enabled);
		Assert.Empty(Host.exceptions);
	}

	[Fact]
	public void BallsCollectTokensAndLeaveByTheBottomWall()
	{
		Boot();
		GridControllerScript grid = GameSceneScript.instance.gridController;
		ObjectPoolScript balls = grid.entityPools[(int)GridEntityScript.EType.Ball], tokens = grid.entityPools[(int)GridEntityScript.EType.Token];
		// Takes a free pooled ball, attaches it to the grid and pool, and places it.
		BallScript Ball(Vector3 at)
		{
			var ball = balls.GetFreeObject(false).GetComponent<BallScript>();
			ball.Reset(grid, balls);
			ball.transform.position = at;
			return ball;
		}
		int before = SaveDataScript.instance.GetTokens();
		GameObject token = tokens.GetFreeObject(false);
		token.GetComponent<GridEntityScript>().Reset(grid, tokens);
		token.transform.position = new Vector3(50f, 0f, 50f);
		// A ball placed right on the token.
		Ball(token.transform.position);
		Host.RunFrames(3);
		// The token is taken within three frames and one token is added to the save.
		Assert.Equal((false, before + 1), (token.activeSelf, SaveDataScript.instance.GetTokens()));
		Assert.Same(token.GetComponent<CollectibleTokenScript>().collectSound, SFXControllerScript.instance.GetComponent<AudioSource>().lastOneShot);

		// In a game the paddle's trigger takes back a pickup ball that enters it; the ball waiting there stays.
		StartGame();
		// Two seconds for the game to settle, with a ball waiting at the paddle.
		Host.RunSeconds(2f);
		Transform paddle = grid.paddle.transform;
		// 50 units ahead of the paddle, so it starts outside the trigger.
		BallScript ball = Ball(paddle.position + Vector3.forward * 50f);
		ball.MakePickup();
		Host.RunFrames(3);
		// Moved into the paddle's trigger by hand, then three more frames.
		ball.transform.position = paddle.position;
		Host.RunFrames(3);
		Assert.False(ball.gameObject.activeSelf);
		// The ball that was already waiting at the paddle is still active.
		Assert.Contains(balls.GetAllActiveObjectsList(), b => (b.transform.position - paddle.position).magnitude < 0.5f);
		Assert.Empty(Host.exceptions);
	}

	// One post at a time: a second one while the first is in flight is refused; the answer comes back
	// with its context (a failed post: SocialTests' score queue).
	[Fact]
	public void WebPostsOneFormAtATime()
	{
		using LocalServer server = new LocalServer();
		WebBehaviourScript web = null;
		Load(() => web = Go("Web").AddComponent<WebBehaviourScript>());
		var results = new List<(object, bool)>();
		var form = new WWWForm();
		form.AddField("score", "42");
		// Every post sends the same form "score=42" to the local server's /score.
		bool Post(string context) { return web.Post(server.url + "score", form, (c, ok) => results.Add((c, ok)), context); }
		Assert.True(Post("ctx") && web.posting);
		// Refused while the first post is still in flight.
		Assert.False(Post("other"));
		// Runs Host until the callback has answered.
		Assert.True(RunUntil(() => results.Count > 0, 10, true));
		// The server saw one POST to /score with the url-encoded body.
		Assert.Equal(("POST /score", "score=42"), server.Requests()[0]);
		// One callback, carrying the context given to the accepted post.
		Assert.Equal(new List<(object, bool)> { ("ctx", true) }, results);
		Assert.False(web.posting);
	}

	// In the editor nothing is sent: the callback answers at once from the network's reachability.
	[Fact]
	public void WebFakesPostsInTheEditor()
	{
		WebBehaviourScript web = null;
		Load(() => web = Go("Web").AddComponent<WebBehaviourScript>());
		// Port 1 on loopback means a real send would fail; the editor flag keeps anything from
		// being sent.
		Host.isEditor = true;
		var results = new List<bool>();
		Assert.True(web.Post("http://127.0.0.1:1/score", new WWWForm(), (c, ok) => results.Add(ok)));
		// The second post answers with this reachability.
		Host.internetReachability = NetworkReachability.NotReachable;
		Assert.True(web.Post("http://127.0.0.1:1/score", new WWWForm(), (c, ok) => results.Add(ok)));
		// Both answers arrived without a frame run: true while reachable, false once not.
		Assert.Equal(new List<bool> { true, false }, results);
		Assert.False(web.posting);
		// The faked failure is logged with a "*Fake*" prefix.
		Assert.Contains(Host.log, l => l.StartsWith("*Fake* Post failed"));
	}
}
