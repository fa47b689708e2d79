using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// One engine: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays from nothing, through play/'s scenes and commands, with its own saved data; what
/// the game logs is kept in Log.
/// </summary>
public abstract class GameTest : IDisposable
{
	readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
	readonly TextWriter standardError = Console.Error;
	readonly StringWriter log = new StringWriter();

	protected GameTest()
	{
		Application.persistentDataPath = dataDir;
		Console.SetError(log);
		Screen.SetResolution(1280, 720, false);
		Screen.orientation = ScreenOrientation.LandscapeLeft;
		GameData.currentLevel = -1;
		GameData.restartCount = 0;
		OnClickShake.count = 0;
		// As a new process: the store not yet initialised (it is kept for the whole run otherwise).
		typeof(StoreListener).GetField("initialization", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	protected string Log => log.ToString();

	protected static string Boot() => Play.Boot();

	/// <summary>Runs the commands in turn; answers the last screen.</summary>
	protected static string Do(params string[] commands)
	{
		string screen = null;
		foreach (var command in commands) screen = Play.Do(command);
		return screen;
	}

	/// <summary>Moves written as letters: U, D, L, R, and W to wait.</summary>
	protected static string Moves(string moves) =>
		Do(moves.Select(move => move switch { 'U' => "up", 'D' => "down", 'L' => "left", 'R' => "right", _ => "wait" }).ToArray());

	/// <summary>Starts a mode's level (0 the first) as the menus do, and closes a chapter intro.</summary>
	protected static string StartLevel(string mode, int index)
	{
		Boot();
		GameData.saveCurrentMode(mode);
		GameData.currentLevel = index - 1;
		GameData.gotoNextLevel();
		var screen = Do("time 0.5");
		return screen.Contains("[ChapterContinue]") ? Do("click ChapterContinue", "time 0.5") : screen;
	}

	/// <summary>Reads the data again, then leaves out a key's texts, as a texts.json without them.</summary>
	protected static void WithoutTexts(string key)
	{
		StreamData.indexFile = "./index.json";
		StreamData.GetIndex();
		var field = typeof(StreamData).GetField("texts", BindingFlags.NonPublic | BindingFlags.Static);
		var texts = (Array)field.GetValue(null);
		var kept = texts.Cast<object>().Where(text => (string)text.GetType().GetField("key").GetValue(text) != key).ToArray();
		var array = Array.CreateInstance(texts.GetType().GetElementType(), kept.Length);
		Array.Copy(kept, array, kept.Length);
		field.SetValue(null, array);
	}

	/// <summary>The map's rows, top first, as the screen prints them.</summary>
	protected static string[] Map(string screen) =>
		screen.Split('\n').SkipWhile(line => !line.StartsWith("turn ")).Skip(1).Where(line => line.Length > 0).ToArray();

	public void Dispose()
	{
		Host.Reset();
		// Names the index again, so the next test reads all the data afresh.
		StreamData.indexFile = "index.json";
		Console.SetError(standardError);
		if (Directory.Exists(dataDir)) Directory.Delete(dataDir, true);
	}
}
