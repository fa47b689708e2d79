using System;
using System.Collections.Generic;
using System.Linq;
using A_Time_Paradox.Assets.Scripts;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Analytics, the store, the level tools, the small parts, the TurnTicker and StreamData.</summary>
public class PartsTests : GameTest
{
	/// <summary>
	/// Records each call in order, so a test can check that Tick comes before LateTick within every
	/// turn.
	/// </summary>
	class Counter : MonoBehaviour, ITickable
	{
		public List<string> calls = new List<string>();
		public void Tick(float turnDuration) => calls.Add("Tick");
		public void LateTick(float turnDuration) => calls.Add("LateTick");
	}

	/// <summary>
	/// GetLevel must answer within the call. The assert fails on a late answer, so a null return
	/// means GetLevel itself answered null.
	/// </summary>
	static LevelData Level(int index, string mode)
	{
		LevelData level = null;
		var resolved = false;
		StreamData.GetLevel(index, mode).Then(data => { level = data; resolved = true; });
		Assert.True(resolved);
		return level;
	}

	[Fact]
	public void EveryTrackedMomentSendsItsRequestWithoutFailing()
	{
		StartLevel("story", 0);
		Assert.Contains("Il reste des capsules à collecter", Moves("DRRRRU"));
		Assert.Contains("[Rate1]", Moves("LLRR"));
		Assert.Contains("Niveau 02", Do("click Rate1", "time 0.5"));
		Do("click Retry", "time 0.5");
		// Story levels run from index 0 to 2, so the next level after index 2 is the TheEnd scene.
		GameData.currentLevel = 2;
		GameData.gotoNextLevel();
		Assert.StartsWith("== TheEnd ==", Do("time 0.5"));
		GameData.saveCurrentMode("challenges");
		GameData.currentLevel = 1;
		GameData.gotoNextLevel();
		Assert.StartsWith("== LevelSelector ==", Do("time 0.5"));
		Assert.DoesNotContain("Exception", Log);
		Assert.Matches("^[0-9a-f]{16}$", PlayerPrefs.GetString("analytics_visitorId"));
	}

	[Fact]
	public void TrackEventRequestHoldsTheSiteVisitorScreenEventAndEscapedData()
	{
		// A 720x1280 portrait window must appear in the request as res=1280x720.
		Screen.SetResolution(720, 1280, false);
		Screen.orientation = ScreenOrientation.Portrait;
		var request = Analytics.GetTrackEventRequest("LevelStart", "Level", "Start", "C01L01@story/01_level01.json", 3, "{\"1\": [\"turnCount\", 4]}");
		var visitor = PlayerPrefs.GetString("analytics_visitorId");

		Assert.StartsWith("https://data.analytics-host.example/piwik.php?idsite=5&rec=1&action_name=LevelStart&", request);
		Assert.Matches("^[0-9a-f]{16}$", visitor);
		Assert.Contains("&_id=" + visitor + "&", request);
		// The custom variables are form-encoded: spaces become '+' and each of {"[]:, is
		// percent-encoded.
		Assert.Contains("&res=1280x720&cvar=%7B%221%22%3A+%5B%22turnCount%22%2C+4%5D%7D&", request);
		Assert.EndsWith("&e_c=Level&e_a=Start&e_n=C01L01%40story%2F01_level01.json&e_v=3", request);

		// Without a name and value the request ends at e_a, with no e_n, e_v or cvar. The visitor
		// id stays the same across calls.
		request = Analytics.GetTrackEventRequest("GameOver", "Level", "Note");
		Assert.Contains("&_id=" + visitor + "&", request);
		Assert.EndsWith("&res=1280x720&e_c=Level&e_a=Note", request);
	}

	[Fact]
	public void StoreStartsAtBootAndAnswersAPurchaseUnpaid()
	{
		Boot();
		StoreListener store = null;
		StoreListener.instance.Then(listener => store = listener);
		Assert.Equal("full_game", store.controller.products.all.Single().definition.id);

		Exception answer = null;
		// The purchase is declined here, so the callback gets the error and the purchased flag
		// stays 0.
		StoreListener.DoPurchase(error => answer = error);
		Assert.Equal("purchase failed: PaymentDeclined", answer.Message);
		Assert.Equal(0, PlayerPrefs.GetInt("purchased", 0));
	}

	[Theory]
	[InlineData("challenges", 0)]
	[InlineData("challenges", 1)]
	public void FromMapGivesBackTheLevelThatUpdateMapBuiltTheMapFrom(string mode, int index)
	{
		StartLevel(mode, index);
		var level = Level(index, mode);
		// level.path is relative to StreamingAssets, so the asset prefix is added to rebuild from
		// the scene's Map object.
		var rebuilt = LevelData.fromMap(GameObject.Find("Map"), "Assets/StreamingAssets/" + level.path);

		Assert.Equal(level.id, rebuilt.id);
		Assert.Equal(level.tileTypes, rebuilt.tileTypes);
		Assert.Equal(level.tiles, rebuilt.tiles);
		Assert.Equal(level.start, rebuilt.start);
		Assert.Equal(level.end, rebuilt.end);
		Assert.Equal(level.collectibles, rebuilt.collectibles);
		// Doors and guards are compared through their JsonUtility text, field by field.
		Assert.Equal(JsonUtility.ToJson(level.doors), JsonUtility.ToJson(rebuilt.doors));
		Assert.Equal(JsonUtility.ToJson(level.docM), JsonUtility.ToJson(rebuilt.docM));
		Assert.Equal(level.molecularDisassemblers.Select(ring => ring.list), rebuilt.molecularDisassemblers.Select(ring => ring.list));
	}

	[Fact]
	public void LevelToolsReadPathsTurnOrientationsAndWrapArrays()
	{
		// "02_level3a" splits into chapter "02" and level "3a". A name without that pattern, such
		// as index.json, gives null.
		var guess = LevelData.guessChapterAndLevel("story/02_level3a.json").Value;
		Assert.Equal(("02", "3a"), (guess.chapter, guess.level));
		Assert.Null(LevelData.guessChapterAndLevel("story/index.json"));
		// The id drops the StreamingAssets prefix and the extension, is lowercased, and uses '.'
		// for '/'.
		Assert.Equal("story.01_level02", LevelData.AssetPathToId("Assets/StreamingAssets/Story/01_Level02.json"));

		var turns = new[] { Orientation.UP, Orientation.LEFT, Orientation.DOWN, Orientation.RIGHT, Orientation.UP };
		// Rotate turns a quarter anticlockwise: UP to LEFT to DOWN to RIGHT and back to UP. NONE
		// stays NONE.
		Assert.Equal(turns.Skip(1), turns.Take(4).Select(LevelData.Rotate));
		Assert.Equal(Orientation.NONE, LevelData.Rotate(Orientation.NONE));
		Assert.Equal(new[] { 4, 2 }, JsonHelper.getJsonArray<int>(JsonHelper.arrayToJson(new[] { 4, 2 })));
	}

	[Fact]
	public void GetLevelAnswersTheModesLevelsAndNullPastTheirEnd()
	{
		// The index counts across chapters, so story index 2 is chapter 02, level 01. Past the
		// end, negative or an unknown mode gives null.
		Assert.Equal("story/02_level01.json", Level(2, "story").path);
		Assert.Equal("challenges/02_level01.json", Level(1, "challenges").path);
		Assert.Null(Level(3, "story"));
		Assert.Null(Level(1, "demo"));
		Assert.Null(Level(-1, "story"));
	}

	[Fact]
	public void PlayOnceResolvesAfterItsDuration()
	{
		StartLevel("story", 0);
		var exitLock = GameObject.FindWithTag("End").GetComponentInChildren<SelfAnimated>();
		var done = false;
		exitLock.PlayOnce("open", 0.5f).Then(() => done = true);

		// 0.5 s is about 30 frames, so the promise is still pending after 29 frames and resolved
		// after 31.
		Host.Frames(29);
		Assert.False(done);
		Host.Frames(2);
		Assert.True(done);
		Assert.Equal("open", exitLock.currentAnimation);
	}

	[Fact]
	public void TurnTickerTicksThenLateTicksEachTurnWhileAKeyIsHeldOrOnItsOwn()
	{
		Boot();
		var ticker = new GameObject("Ticker").AddComponent<TurnTicker>();
		var counter = ticker.gameObject.AddComponent<Counter>();
		ticker.objects.Add(counter);
		// Entries that aren't ITickable are skipped and don't stop the others from ticking.
		ticker.objects.Add(ticker); // not ITickable: skipped
		Host.Frames(60);
		// In step-by-step mode nothing ticks without input.
		Assert.Empty(counter.calls);

		Input.Hold("Space");
		// 40 frames of holding make two turns. Nothing ticks after the key is released.
		Host.Frames(40);
		Input.Release("Space");
		Host.Frames(60);
		Assert.Equal(new[] { "Tick", "LateTick", "Tick", "LateTick" }, counter.calls);

		GameData.stepByStepMode = false;
		try
		{
			Host.Frames(30);
			// With step-by-step mode off, 30 frames tick one more turn on their own, taking the
			// count from 4 to 6.
			Assert.Equal(6, counter.calls.Count);
		}
		finally
		{
			// GameData is static, so the mode is restored for the other tests.
			GameData.stepByStepMode = true;
		}
	}

	[Fact]
	public void SmallPartsOfTheScenesTurnTranslateMoveReskinFollowAndGoBack()
	{
		Assert.Contains("Choisir", Boot());
		var gear = GameObject.Find("Gear").GetComponent<AutoRotate>();
		gear.speed = -90f;
		Host.Frames(60);
		// -90 degrees per second for one second reads back as 270 in eulerAngles.
		Assert.Equal(270, gear.transform.eulerAngles.z, 0);

		StartLevel("demo", 0);
		var dust = GameObject.Find("Dust").transform;
		var dustWas = dust.position;
		Host.Frame();
		Assert.NotEqual(dustWas, dust.position);
		Assert.Equal("night0", GameObject.Find("Decor").GetComponentInChildren<SpriteRenderer>().sprite.name);
		// Only the speech follower has a target. It is moved 5 units away and must come back to
		// it.
		var speech = Object.FindObjectsOfType<FollowHero>().Single(follower => follower.target != null);
		speech.transform.position += new Vector3(5f, 0f, 0f);
		Host.Frames(30);
		Assert.Equal(speech.target.transform.position.x, speech.transform.position.x, 2);

		GameData.gotoNextLevel();
		Assert.StartsWith("== TheEndDemo ==", Do("time 0.5"));
		Assert.StartsWith("== LevelSelector ==", Do("click Back"));
	}

	[Fact]
	public void MenuCallsAndGotoNextLevelOnInputStartLevels()
	{
		Boot();
		Object.FindObjectOfType<MenuScript>().StartChapter(1);
		Assert.Contains("Niveau 01", Do("time 0.5"));
		Boot();
		var menu = Object.FindObjectOfType<MenuScript>();
		menu.ToLevelSelector();
		Do("time 0.1");
		// ToLevelSelector loads a new scene, so a different MenuScript instance is found.
		Assert.NotSame(menu, Object.FindObjectOfType<MenuScript>());

		Object.FindObjectOfType<MenuScript>().StartLevel(2);
		Assert.Contains("Niveau 02", Do("time 0.5"));
		new GameObject("Input").AddComponent<GotoNextLevelOnInput>().gotoNextLevel();
		Assert.Contains("Chapitre 2\nNiveau 01", Do("time 0.5"));
	}

	[Fact]
	public void RunnerPoolDoubleTapAndConstructionGuideAnswerTheirCallers()
	{
		Boot();
		var runner = Runner.GetInstance();
		Assert.NotNull(runner);
		Assert.Same(runner, Runner.GetInstance());

		// The pool has a capacity of 1, yet a second Spawn still gives a distinct active object.
		var pool = new GameObjectArrayPool(AssetProvider.collectiblePrefab, 1);
		var pooled = pool.Spawn();
		var extra = pool.Spawn();
		Assert.True(pooled.activeSelf && extra.activeSelf && pooled != extra);
		pool.Recycle(pooled);
		Assert.False(pooled.activeSelf);
		Assert.Same(pooled, pool.Spawn());
		// The object spawned past the capacity can't be recycled.
		Assert.Throws<InvalidOperationException>(() => pool.Recycle(extra));

		var taps = 0;
		var tapped = new GameObject("Tapped").AddComponent<OnMouseDownHandler>();
		tapped.OnDoubleTap = new UnityEvent();
		tapped.OnDoubleTap.AddListener(() => taps++);
		var guide = new GameObject("Guide").AddComponent<ConstructionLineCube>().gameObject;
		tapped.SendMessage("OnMouseDown");
		// Taps 6 frames apart count as one double tap. The third tap, 30 frames later, doesn't
		// pair with the second.
		Host.Frames(6);
		tapped.SendMessage("OnMouseDown");
		Host.Frames(30);
		tapped.SendMessage("OnMouseDown");
		Assert.Equal(1, taps);
		// Unity's == reports a destroyed object as null, so this checks the guide is gone.
		Assert.True(guide == null);
	}
}
