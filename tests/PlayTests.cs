using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Playing a level: its start, moves, the time loop, guards, capsules, doors, teleporters, losing,
/// winning and the final level.
/// </summary>
public class PlayTests : GameTest
{
	/// <summary>
	/// The map text is indexed by row first, so y picks the line and x the column.
	/// </summary>
	static char Cell(string screen, int x, int y) => Map(screen)[y][x];

	[Fact]
	public void LevelStartsWithItsMapTextsAndChapterIntro()
	{
		Boot();
		var screen = Do("click Select");

		Assert.Contains("Chapitre 1\nNiveau 01", screen);
		Assert.Contains("Chapitre 1 : La boucle", screen);
		Assert.Contains("[ChapterContinue]", screen);
		Assert.Equal(new[] { "#######", "#.....#", "#@.c.E#", "#.....#", "#######" }, Map(screen));
		// While the chapter intro shows, a move ticks no turn.
		Assert.Contains("turn 0 ", Do("right"));

		screen = Do("click ChapterContinue", "time 0.5");
		Assert.DoesNotContain("[ChapterContinue]", screen);
		Assert.Contains("Maintenez une direction pour avancer", screen);
		// Once the intro is closed the hero moves, and the start cell shows as S.
		Assert.Equal("#S@c.E#", Map(Do("right"))[2]);

		// A chapter with no intro starts its level 01 at once.
		WithoutTexts("chapter.01");
		screen = StartLevel("story", 0);
		Assert.DoesNotContain("[ChapterContinue]", screen);
		Assert.Contains("Maintenez une direction pour avancer", Do("time 1"));
	}

	[Fact]
	public void HeroMovesByArrowsAndTouchesWalksHolomurAndWaits()
	{
		StartLevel("story", 1);
		var center = Object.FindObjectOfType<JoystickUpdater>().InputStaticScreenPosition;
		int x = (int)center.x, y = (int)center.y;
		// 100 px from the joystick is inside its dead zone ((40 + 15) px at scale 2); 200 px is beyond.

		Assert.Equal('@', Cell(Do($"touch {x + 100} {y}"), 1, 1));
		Assert.Equal('@', Cell(Do($"touch {x + 200} {y}"), 2, 1));
		// L steps back from column 2 to column 1.
		Assert.Equal('@', Cell(Moves("L"), 1, 1));
		var screen = Moves("D");
		Assert.Equal('%', Cell(screen, 1, 2));
		Assert.Contains("turn 3 ", screen);

		screen = Moves("W");
		// W waits: the turn count goes from 3 to 4 and the hero doesn't move.
		Assert.Contains("turn 4 ", screen);
		Assert.Equal('%', Cell(screen, 1, 2));
	}

	[Fact]
	public void WallStopsTheHeroAndPushingOnTicksNoTurn()
	{
		StartLevel("story", 1);

		Input.Hold("RightArrow");
		Host.Frames(10 * 30); // ten turns; the wall is six cells away
		Input.Release("RightArrow");
		Host.Frames(2);

		var screen = Play.Screen();
		// Six moves reach column 7 from column 1. The four pushes against the wall tick no turn.
		Assert.Contains("turn 6 ", screen);
		Assert.Equal('@', Cell(screen, 7, 1));
	}

	[Fact]
	public void EverySixTurnsACopyReplaysTheMovesAndSpeaks()
	{
		StartLevel("story", 1);

		var screen = Moves("RRRRRR");
		// The sixth move closes the loop, and a copy appears at the start.
		Assert.Equal("#h.....@#", Map(screen)[1]);
		Assert.Contains("(hero) Tous les six tours, le temps fait une boucle.", screen);
		Assert.Equal("#Sh....,#", Map(Moves("D"))[1]);

		screen = Moves("DDLLL");
		Assert.Equal("#h.....h#", Map(screen)[1]);
		// The copy replays the hero's first loop, so it says the same line.
		Assert.Contains("(copy) Tous les six tours, le temps fait une boucle.", screen);
		Assert.Contains("(echo tile) J'ai déjà marché 0 tours dans ces couloirs.", screen);
	}

	[Fact]
	public void GuardWalksItsPatrolAndEachLoopAddsAnEcho()
	{
		var screen = StartLevel("demo", 0);
		Assert.Equal('G', Cell(screen, 5, 4));
		Assert.Contains("(guard) Halte ! Zone surveillée.", screen);

		// The guard walks up one row per turn, from row 4 to row 1.
		for (int row = 3; row >= 1; row--) Assert.Equal('G', Cell(Moves("D"), 5, row));

		Moves("WWW");
		var guards = Object.FindObjectOfType<DocM>().docs.Where(guard => guard.gameObject.activeSelf).ToList();
		Assert.Equal(2, guards.Count);
		// Each loop adds one guard echo, which runs 6 turns behind the newer one.
		Assert.Equal(guards[0].turn - 6, guards[1].turn);

		// A teleport in a patrol leads to the faced cell, shifted as every point of the path is.
		var path = new List<Vector3>();
		var orientations = new List<Orientation>();
		var teleportations = new List<Vector3?>();
		var patrol = new DocM.Data(new List<Vector3> { new Vector3(2, 3, 1), new Vector3(5, 3, 0) }, new List<Orientation> { Orientation.RIGHT, Orientation.RIGHT }, 0);
		DocM.BuildFullPath(patrol, ref path, ref orientations, ref teleportations, new Vector3(0, 0.2f, 0));
		// The offset is added to every point: (2,3,1) becomes (2,3.2,1), and the cell it faces to
		// the right is (3,3.2,1).
		Assert.Equal(new Vector3(2, 3.2f, 1), path[0]);
		Assert.Equal(new Vector3(3, 3.2f, 1), teleportations[0]);
	}

	[Fact]
	public void TakingTheLastCapsuleOpensTheExit()
	{
		StartLevel("story", 0);

		var screen = Moves("R");
		Assert.Contains("capsules 1", screen);
		Assert.Equal("#S@c.E#", Map(screen)[2]);

		screen = Moves("R");
		Assert.Contains("capsules 0", screen);
		// With no capsule left, the exit E turns into the open O.
		Assert.Equal("#S.@.O#", Map(screen)[2]);
		Do("time 1");
		Assert.Empty(GameObject.FindGameObjectsWithTag("Collectible"));
	}

	[Fact]
	public void ExitWithCapsulesLeftSaysSo()
	{
		StartLevel("story", 0);

		var screen = Moves("URRRRD");

		// URRRRD reaches the exit without the capsule; the sixth move also starts a copy at the
		// start.
		Assert.Equal("#h.c.@#", Map(screen)[2]);
		Assert.Contains("(hero) Il reste des capsules à collecter", screen);
		Assert.DoesNotContain("Salle terminée !", screen);
	}

	[Fact]
	public void TriggerOpensTheDoorForHeroAndCopy()
	{
		StartLevel("challenges", 0);

		Assert.Equal('D', Cell(Moves("RRRRRRR"), 5, 3));
		Assert.Equal('/', Cell(Moves("R"), 5, 3));
		Assert.Equal('D', Cell(Moves("WD"), 5, 3));
		Assert.Equal('D', Cell(Moves("DLL"), 5, 3));
		// The door opens again with the hero away from the trigger, this time for the copy.
		Assert.Equal('/', Cell(Moves("L"), 5, 3));
	}

	[Fact]
	public void DoorShuttingOnTheHeroGetsStuckAndHoldsHim()
	{
		StartLevel("challenges", 0);
		Moves("RRRRRRRRWDDLLLL");

		var screen = Moves("U");
		var door = Object.FindObjectOfType<DriverDoor>();
		Assert.True(door.isFreezingSomeone);
		Assert.Equal('@', Cell(screen, 5, 3));

		screen = Moves("L");
		// The held hero still ticks turns: the count reaches 17 but he stays at (5,3).
		Assert.Contains("turn 17 ", screen);
		Assert.Equal('@', Cell(screen, 5, 3));
	}

	[Fact]
	public void TeleportersMoveHeroAndCopyToTheRingsNextPoint()
	{
		StartLevel("challenges", 1);

		Assert.Equal('@', Cell(Moves("WWDDRRR"), 9, 1));
		Assert.Equal('@', Cell(Moves("LLRR"), 8, 4));
		Assert.Equal('h', Cell(Moves("R"), 3, 3));

		// The copy replays the teleport of turn 7: it shrinks into the teleporter, then stands at the
		// ring's next point.
		var copy = Object.FindObjectOfType<GameRules>().clones.transform.GetChild(0);
		Input.Hold("DownArrow");
		// Halfway through the turn the copy has shrunk below half scale; it reappears on the
		// ring's next point after the turn.
		Host.Frames(15);
		Assert.True(copy.localScale.x < 0.5f);
		Host.Frames(14);
		Input.Release("DownArrow");
		Assert.Equal('h', Cell(Do("time 0.1"), 9, 1));
	}

	[Fact]
	public void MeetingACopyLosesAndAKeyLaterRestartsWithoutIntro()
	{
		StartLevel("story", 0);

		var screen = Moves("RLRLRL");
		Assert.Contains("Paradoxe !", screen);
		// A key pressed at once keeps the paradox screen. Only after 0.5 s does a key restart the
		// level.
		Assert.Contains("Paradoxe !", Do("key Submit1"));
		Assert.Equal(6, GameData.getTurnCount());

		screen = Do("time 0.5", "key Submit1", "time 0.5");
		Assert.Equal(1, GameData.restartCount);
		Assert.DoesNotContain("Paradoxe !", screen);
		Assert.DoesNotContain("[ChapterContinue]", screen);
		// The restart starts a fresh turn count, so one move reads turn 1.
		Assert.Contains("turn 1 ", Do("right"));
	}

	[Fact]
	public void WinShowsLevelClearSavesAndNextLoadsTheNextLevel()
	{
		StartLevel("story", 0);

		var screen = Moves("RRRR");
		Assert.Contains("Salle terminée !", screen);
		Assert.Contains("Record : 4 tours\nCette partie : 4 tours", screen);
		Assert.Equal(Color.green, Object.FindObjectOfType<DriverBestScore>().text.color);
		Assert.Equal(4, GameData.getScore("story", 0));

		screen = Do("click Next");
		Assert.Contains("Niveau 02", screen);
		Assert.Equal(1, GameData.getBestLevel("story"));
	}

	[Fact]
	public void WinsAddUpTheGlobalTurnCountAndSaveEachScore()
	{
		StartLevel("story", 0);
		Moves("URRDRR");
		Assert.Equal(Color.red, Object.FindObjectOfType<DriverBestScore>().text.color);
		Assert.Equal(6, GameData.getScore("story", 0));
		Assert.Equal(6, GameData.getTurnCount());

		Do("click Next", "time 0.5");
		var screen = Moves("RRRRRRDDDLLLLLL");
		Assert.Contains("(echo tile) J'ai déjà marché 3 tours dans ces couloirs.", screen);
		Assert.Equal(15, GameData.getScore("story", 1));
		// The global count adds up the wins: 6 + 15 = 21.
		Assert.Equal(21, GameData.getTurnCount());
	}

	[Theory]
	[InlineData("story", 2, "DDDDRRRRRRUDUUUULLLLU", "TheEnd")]
	[InlineData("demo", 0, "DDDRRURRRRDRR", "TheEndDemo")]
	[InlineData("challenges", 1, "WWDDRRRLLRRRD", "LevelSelector")]
	public void RatingAfterAModesLastLevelOpensItsEnd(string mode, int index, string solution, string scene)
	{
		StartLevel(mode, index);
		Assert.Contains("Salle terminée !", Moves(solution));

		Do("click Rate2");

		Assert.Equal(scene, SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void FinalLevelTakesTheCapsulesOneAtATime()
	{
		StartLevel("story", 2);

		var screen = Moves("DDDDRRRRRR");
		Assert.Contains("capsules 2", screen);
		Assert.Equal("#.#c.c#.#", Map(screen)[4]);
		Assert.Contains("capsules 1", Moves("U"));
		// The second capsule can't be taken yet: the count stays at 1 until the final U.
		Assert.Contains("capsules 1", Moves("DUUUULLLL"));
		Assert.Contains("Salle terminée !", Moves("U"));
	}
}
