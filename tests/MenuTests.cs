using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The LevelSelector's menus (mode, chapter, level), Continue, the secret taps and the end scenes.</summary>
public class MenuTests : GameTest
{
	static MenuScript Menus => Object.FindObjectOfType<MenuScript>();

	/// <summary>A menu's labels, the selected entry first.</summary>
	static string Shown(SpiraleMenu menu) => string.Join(" ", menu.labels.Select(label => label.text).Where(text => text != ""));

	static string BootWithBestStoryLevel(int level)
	{
		GameData.saveBestLevel("story", level);
		return Boot();
	}

	[Fact]
	public void ModeMenuShowsTheModesMovesWithTheArrowsAndGoesUpWithBack()
	{
		Boot();
		Assert.Equal("Choisissez un mode", Menus.modeSelector.titleText.text);
		// With no saved progress, the first entry is Jouer, not Continuer.
		Assert.Equal("Jouer Histoire Défis Démo", Shown(Menus.modeSelector));

		Do("key RightArrow");
		Assert.Equal("Suivez l'histoire du Doc", Menus.modeSelector.entryTitleText.text);
		Do("key LeftArrow", "key LeftArrow");
		Assert.Equal("Un avant-goût du jeu", Menus.modeSelector.entryTitleText.text);

		Assert.Contains("Choisissez un chapitre", Do("key LeftArrow", "click Select"));
		Assert.Contains("Choisissez un mode", Do("click Back"));
	}

	[Fact]
	public void ChapterAndLevelMenusListTheModesLevelsAndStartOne()
	{
		Boot();
		Do("key RightArrow", "click Select");
		// With no best level, the chapter menu shows 01 and one locked "??".
		Assert.Equal("01 ??", Shown(Menus.chapterSelector));
		Do("click Select");
		Assert.Equal("01 ??", Shown(Menus.levelSelector));
		Assert.Contains("Niveau 01", Do("click Select", "time 0.5"));
		Assert.Equal(0, GameData.currentLevel);

		Boot();
		Do("key RightArrow", "key RightArrow", "click Select");
		Assert.Equal("02 01", Shown(Menus.chapterSelector));
		Boot();
		// Demo has a single chapter here, so Select goes straight to the level menu.
		Assert.Contains("Choisissez un niveau", Do("key LeftArrow", "click Select"));
		Assert.Equal("demo", GameData.getCurrentMode());
		Assert.Equal("01", Shown(Menus.levelSelector));
	}

	[Fact]
	public void LockedEntriesFollowTheBestLevelAndDoNothing()
	{
		BootWithBestStoryLevel(1);
		Do("key RightArrow", "click Select");
		Assert.Equal("01 ??", Shown(Menus.chapterSelector));
		Do("key RightArrow", "click Select");
		// Selecting a locked "??" does nothing: the chapter menu stays open.
		Assert.Equal("??", Menus.chapterSelector.labels[0].text);
		Assert.True(Menus.chapterSelector.gameObject.activeSelf);

		Do("key LeftArrow", "click Select");
		Assert.Equal("02 01", Shown(Menus.levelSelector));

		BootWithBestStoryLevel(2);
		Do("key RightArrow", "click Select");
		Assert.Equal("02 01", Shown(Menus.chapterSelector));
	}

	[Fact]
	public void ContinueIsTitledWithTheProgressAndHiddenPastTheModesEnd()
	{
		BootWithBestStoryLevel(1);
		// Best levels count from 0, so a best of 1 is shown as niveau 02.
		Assert.Equal("Reprendre : Histoire, chapitre 01, niveau 02", Menus.modeSelector.entryTitleText.text);
		Assert.Equal("Continuer Histoire Défis Démo", Shown(Menus.modeSelector));

		// A best of 26 is past the end of story mode, so Continue is hidden.
		BootWithBestStoryLevel(26);
		Assert.Equal("Histoire Défis Démo", Shown(Menus.modeSelector));
	}

	[Fact]
	public void ContinueStartsTheBestStoryLevel()
	{
		BootWithBestStoryLevel(1);
		var screen = Do("click Select", "time 0.5");

		Assert.StartsWith("== Game ==", screen);
		Assert.Contains("Niveau 02", screen);
		Assert.Equal(1, GameData.currentLevel);
	}

	[Fact]
	public void FifthTapOnTheLogoRaisesTheBestStoryLevelTo26()
	{
		Boot();
		// Four taps change nothing; only the fifth counts.
		Do("click Logo", "click Logo", "click Logo", "click Logo");
		Assert.Equal(0, GameData.getBestLevel("story"));

		Do("click Logo");
		Assert.Equal(26, GameData.getBestLevel("story"));
	}

	[Fact]
	public void FifthTapOnTheLogoErasesEverythingFrom26On()
	{
		// The erase also clears challenges, not only story.
		GameData.saveBestLevel("challenges", 1);
		BootWithBestStoryLevel(26);
		Do("click Logo", "click Logo", "click Logo", "click Logo", "click Logo");

		Assert.Equal(0, GameData.getBestLevel("story"));
		Assert.Equal(0, GameData.getBestLevel("challenges"));
	}

	[Fact]
	public void TheEndShowsChapter10AndTheCreditsThenReturnsToTheMenu()
	{
		Boot();
		GameData.saveCurrentMode("story");
		// The level after 2 is past the end of story mode, so gotoNextLevel opens TheEnd.
		GameData.currentLevel = 2;
		GameData.gotoNextLevel();
		var screen = Do("time 0.5");
		Assert.StartsWith("== TheEnd ==", screen);
		Assert.Contains("Tu as réparé la boucle. Le temps reprend son cours.", screen);

		Assert.Contains("Merci d'avoir joué !", Do("click Credits", "time 1"));
		Assert.StartsWith("== LevelSelector ==", Do("click Menu"));

		GameData.saveCurrentMode("demo");
		// Demo ends after its first level, so the next one opens the demo's end screen.
		GameData.currentLevel = 0;
		GameData.gotoNextLevel();
		Assert.Contains("Fin de la démo", Do("time 0.5"));
		Assert.StartsWith("== LevelSelector ==", Do("key Submit1"));

		// With chapter 10 short of its texts, the end still opens and its buttons work.
		WithoutTexts("chapter.10");
		GameData.saveCurrentMode("story");
		GameData.currentLevel = 2;
		GameData.gotoNextLevel();
		Assert.Contains("Merci d'avoir joué !", Do("time 0.5", "click Credits", "time 1"));
		Assert.StartsWith("== LevelSelector ==", Do("click Menu"));
	}
}
