using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The Game scene's HUD: the in-game menu, the clock and gears, quality, music, GIF capture.</summary>
public class HudTests : GameTest
{
	/// <summary>
	/// Repeat brings the expected angle into [0, 360), which is where eulerAngles reports it: -144
	/// compares as 216. The check is to one decimal place.
	/// </summary>
	static void AssertAngle(float degrees, Transform turned) => Assert.Equal(Mathf.Repeat(degrees, 360f), turned.eulerAngles.z, 1);

	[Fact]
	public void InGameMenuOpensClosesRetriesPlacesTheJoystickAndLeaves()
	{
		StartLevel("story", 0);
		var screen = Do("click MenuButton");
		Assert.Contains("[Menu]", screen);
		Assert.DoesNotContain("[Retry]", screen);
		Assert.Contains("[Retry]", Do("click MenuButton"));

		Assert.Contains("Valider", Do("click Edit"));
		Do("touch 300 200");
		var landscape = GameData.inputStaticHorizontalAnchoredPosition;
		// The touch must have moved the landscape joystick away from (265, 150).
		Assert.NotEqual(new Vector2(265, 150), landscape);
		// In portrait, the next touch places the vertical joystick and leaves the landscape
		// position as it was.
		Screen.SetResolution(720, 1280, false);
		Do("touch 300 300", "click Edit");
		Assert.NotEqual(new Vector2(0, 150), GameData.inputStaticVerticalAnchoredPosition);
		Assert.Equal(landscape, GameData.inputStaticHorizontalAnchoredPosition);

		screen = Do("click Retry", "time 0.5");
		Assert.Equal(1, GameData.restartCount);
		// A retry counts as a restart and does not show the chapter intro again.
		Assert.DoesNotContain("[ChapterContinue]", screen);
		Assert.StartsWith("== LevelSelector ==", Do("click MenuButton", "click Menu"));
	}

	[Fact]
	public void ClockAndGearsFollowTheLoopTwitchWhenIdleAndRewind()
	{
		StartLevel("story", 1);
		var clock = UnityEngine.Object.FindObjectOfType<DriverClock>();
		var gears = UnityEngine.Object.FindObjectOfType<DriverGears>();
		Moves("RR");
		var progress = clock.progress;
		Assert.InRange(progress, 0.3f, 0.5f);
		Assert.Equal(progress, clock.TimePassed.fillAmount);
		AssertAngle(-360 * progress, clock.Ticker);
		AssertAngle(-360 * progress, gears.Gear1);
		AssertAngle(360 * progress, gears.Gear2);

		var highest = progress;
		// Over 90 idle frames the clock twitches ahead, then settles back to exactly where it was.
		for (int frame = 0; frame < 90; frame++, Host.Frame()) highest = Math.Max(highest, clock.progress);
		Assert.True(highest > progress + 0.02f);
		Assert.Equal(progress, clock.progress);

		Moves("RRR");
		Assert.InRange(clock.progress, 0.9f, 1f);
		Input.Hold("RightArrow");
		var lowest = clock.progress;
		// Holding right at the end of the loop rewinds it, so progress goes below 0.
		for (int frame = 0; frame < 29; frame++, Host.Frame()) lowest = Math.Min(lowest, clock.progress);
		Input.Release("RightArrow");
		Assert.True(lowest < 0);

		GameObject.Find("MenuButton").GetComponent<Button>().onClick.Invoke();
		Host.Frames(12);
		// The mask is read partway through the menu animation, 12 frames in, so the gear follows
		// an in-between value.
		var mask = gears.MenuDriver.mask.fillAmount;
		Host.Frame();
		Assert.InRange(mask, 0.05f, 0.95f);
		AssertAngle(-360 * mask, gears.Gear1);
	}

	[Fact]
	public void PerfAndQualitySetTheShaderLevelAndTurnTheTicker()
	{
		StartLevel("story", 0);
		Do("click MenuButton");
		var ticker = GameObject.Find("QualityTicker");
		try
		{
			Do("click Perf");
			Assert.Equal(201, Shader.globalMaximumLOD);
			AssertAngle(-50, ticker.transform);
			Do("click Quality");
			Assert.Equal(1000, Shader.globalMaximumLOD);
			AssertAngle(-125, ticker.transform);
		}
		finally
		{
			// globalMaximumLOD is static, so it is set back for the tests that follow.
			Shader.globalMaximumLOD = 1000;
		}
	}

	[Fact]
	public void MusicMutesWithMOrTheIconAndPlaysOnAcrossScenes()
	{
		Boot();
		var music = AudioScript.source;
		Assert.Contains("sound icon: SoundOff", Do("key M"));
		Assert.True(music.mute);

		var screen = Do("click Select", "time 0.5");
		Assert.StartsWith("== Game ==", screen);
		Assert.Contains("sound icon: SoundOff", screen);
		// Music continues across the scene load because it is the same AudioSource.
		Assert.Same(music, AudioScript.source);
		Assert.Contains("sound icon: SoundOn", Do("click Sound"));
		Assert.False(music.mute);
	}

	[Fact]
	public void KeypadPlusRecordsAndKeypadMinusSavesAGif()
	{
		StartLevel("story", 0);
		var recorder = UnityEngine.Object.FindObjectOfType<Moments.Recorder>();
		Do("key KeypadPlus", "key KeypadMinus");

		Assert.NotNull(recorder.OnFileSaved);
		Assert.NotNull(recorder.OnFileSaveProgress);
		// The GIF is written to persistentDataPath, which is the test's own folder and is deleted
		// in Dispose.
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "moment-1.gif")));
	}
}
