using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: does Unity's part. It loads the first scene, runs the frames, takes one command a
/// line from standard input and prints the screen as text after each.
/// </summary>
public static class Play
{
	/// <summary>Frames in a turn: a turn lasts Constants.TURN_DURATION seconds.</summary>
	static int TurnFrames => Mathf.RoundToInt(Constants.TURN_DURATION / Host.FrameTime);

	public static void Main(string[] args)
	{
		// Saved progress goes where PlayerPrefs keeps it; PLAY_DATA_DIR points it elsewhere.
		var dataDir = Environment.GetEnvironmentVariable("PLAY_DATA_DIR");
		if (!string.IsNullOrEmpty(dataDir)) Application.persistentDataPath = dataDir;
		Console.WriteLine(Boot());
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			var screen = Do(line);
			if (screen == null) return;
			Console.WriteLine(screen);
		}
	}

	/// <summary>Starts from nothing in the first scene, "Preload", and lets it open the menu.</summary>
	public static string Boot()
	{
		Scenes.Register();
		Host.Reset();
		SceneManager.LoadScene("Preload");
		Host.Frames(TurnFrames);
		return Screen();
	}

	/// <summary>Runs one command; answers the screen after it, or null once the game is over.</summary>
	public static string Do(string command)
	{
		var words = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return Screen();
		switch (words[0])
		{
			case "up": Hold("UpArrow"); break;
			case "down": Hold("DownArrow"); break;
			case "left": Hold("LeftArrow"); break;
			case "right": Hold("RightArrow"); break;
			case "wait": Hold("Space"); break;
			case "key" when words.Length == 2:
				Input.Hold(words[1]);
				Host.Frame();
				Input.Release(words[1]);
				Host.Frames(TurnFrames);
				break;
			case "click" when words.Length == 2:
				if (!Click(words[1])) return "no active object named " + words[1] + "\n" + Screen();
				Host.Frames(TurnFrames);
				break;
			case "touch" when words.Length == 3:
				Touch(new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture)));
				break;
			case "time" when words.Length == 2:
				Host.Frames(Mathf.RoundToInt(float.Parse(words[1], CultureInfo.InvariantCulture) / Host.FrameTime));
				break;
			case "quit": return null;
			default: return "commands: up, down, left, right, wait, key NAME, click NAME, touch X Y, time SECONDS, quit\n" + Screen();
		}
		return Host.quitRequested ? null : Screen();
	}

	/// <summary>
	/// Frames an input is held for a turn: it is released on the turn's last frame, while the move
	/// still runs, as a player's short press; released later, Move keeps the direction planned.
	/// </summary>
	static int HoldFrames => TurnFrames - 1;

	/// <summary>Holds a key until one turn has passed, then releases it.</summary>
	static void Hold(string key)
	{
		Input.Hold(key);
		Host.Frames(HoldFrames);
		Input.Release(key);
		AfterTurn();
	}

	/// <summary>A touch held for a turn, its last frame Ended, then lifted.</summary>
	static void Touch(Vector2 position)
	{
		for (int frame = 0; frame < HoldFrames; frame++)
		{
			var phase = frame == 0 ? TouchPhase.Began : frame == HoldFrames - 1 ? TouchPhase.Ended : TouchPhase.Stationary;
			Input.SetTouches(new UnityEngine.Touch { position = position, phase = phase });
			Host.Frame();
		}
		Input.SetTouches();
		AfterTurn();
	}

	/// <summary>The turn ends, its checks run, and what they showed gets its Start.</summary>
	static void AfterTurn() => Host.Frames(TurnFrames + 2 - HoldFrames);

	/// <summary>Clicks the active object of that name: its Button, OnPointerClick or OnMouseDown.</summary>
	static bool Click(string name)
	{
		var target = GameObject.Find(name);
		if (target == null) return false;
		var button = target.GetComponent<Button>();
		if (button != null)
			button.onClick.Invoke();
		else if (target.GetComponent<IPointerClickHandler>() != null)
			target.GetComponent<IPointerClickHandler>().OnPointerClick(new PointerEventData());
		else
			target.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
		return true;
	}

	/// <summary>Who a speech follows: the hero, a copy (under Clones), a guard, or an echo tile.</summary>
	static string Speaker(GameObject target)
	{
		if (target.CompareTag("Player")) return "hero";
		if (target.CompareTag("DocMEntity")) return "guard";
		return target.transform.parent != null ? "copy" : "echo tile";
	}

	/// <summary>The screen as text: the scene, the texts, the buttons, and in Game the map.</summary>
	public static string Screen()
	{
		var screen = new StringBuilder("== " + SceneManager.GetActiveScene().name + " ==\n");
		foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>())
		{
			if (!text.enabled || string.IsNullOrEmpty(text.text)) continue;
			var speech = text.GetComponentInParent<FollowHero>();
			if (speech == null) screen.AppendLine(text.text);
			else if (speech.target != null) screen.AppendLine("(" + Speaker(speech.target) + ") " + text.text);
		}
		foreach (var mesh in UnityEngine.Object.FindObjectsOfType<TextMesh>())
			if (!string.IsNullOrEmpty(mesh.text)) screen.AppendLine(mesh.text);
		var buttons = UnityEngine.Object.FindObjectsOfType<Button>().Select(b => "[" + b.name + "]");
		if (buttons.Any()) screen.AppendLine(string.Join(" ", buttons));
		var sound = UnityEngine.Object.FindObjectOfType<AudioScript>();
		if (sound != null) screen.AppendLine("sound icon: " + sound.GetComponentInChildren<Image>().sprite.name);
		var rules = UnityEngine.Object.FindObjectOfType<GameRules>();
		if (rules != null && rules.Started) MapScreen.Append(screen, rules);
		return screen.ToString();
	}
}
