/*
 * Drives a three-step level picker: a mode menu, a chapter menu and a level menu, each a
 * SpiraleMenu, with one brought forward at a time. Choosing an entry calls the matching Trigger
 * method. That method builds the next menu's entries from the stream index and the saved best
 * level, and a level pick hands play to GameData. The shared Back and Select buttons act on
 * whichever selector is active. The chosen mode is saved in GameData so that later steps can read
 * it back.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using RSG;

public class MenuScript : MonoBehaviour
{
	
	public SpiraleMenu modeSelector;
	public SpiraleMenu chapterSelector;
	public SpiraleMenu levelSelector;

	public GameObject backButton;
	public GameObject selectButton;

	/// <summary>
	/// Editor-set templates whose titleLabel and label hold translation keys; ShowModeChooser
	/// translates them and may drop or rewrite the entry whose action is mode.continue.
	/// </summary>
	public SpiraleMenu.MenuEntry[] modeEntries;

	// Use this for initialization
	void Awake ()
	{
		backButton.GetComponentInChildren<Button> ().onClick.AddListener (OnBackButtonClick);
		selectButton.GetComponentInChildren<Button> ().onClick.AddListener (OnSelectButtonClick);

		// Callbacks and titles are assigned before ShowModeChooser, so the first menu already has
		// its action handler when it appears.
		modeSelector.onActionTrigger = TriggerModeSelectionAction;
		modeSelector.menuTitle = StreamData.T ("ui.modeSelection");

		chapterSelector.onActionTrigger = TriggerChapterSelectionAction;
		chapterSelector.menuTitle = StreamData.T ("ui.chapterSelection");

		levelSelector.onActionTrigger = TriggerLevelSelectionAction;
		levelSelector.menuTitle = StreamData.T ("ui.levelSelection");

		ShowModeChooser ();


		EventManager<StoreListener>.StartListening (OnStoreEnabled);
	}

	void OnDestroy() {
		// The null checks cover buttons already destroyed; RemoveAllListeners clears every
		// listener on the button, not only the one added in Awake.
		if (backButton != null)
			backButton.GetComponentInChildren<Button> ().onClick.RemoveAllListeners ();
		if (selectButton != null)
			selectButton.GetComponentInChildren<Button> ().onClick.RemoveAllListeners ();

		EventManager<StoreListener>.StopListening (OnStoreEnabled);
	}

	void OnStoreEnabled(StoreListener listener)
	{
		Debug.Log ("Store initialized : " + listener.controller.products.all.Length + " products");

	}

	public void TriggerModeSelectionAction (string action) {
		// Infinite, weekly challenge and any unknown action leave the menus unchanged, while demo
		// skips the chapter step and opens chapter 01 directly.
		switch (action) {
		case "mode.story":
			ShowChapterChooser ("story");
			break;
		case "mode.demo":
			ShowLevelChooser ("demo", "01");
			break;
		case "mode.challenges":
			ShowChapterChooser ("challenges");
			break;
		case "mode.continue":
			Continue ();
			break;
		case "mode.infinite":
			break;
		case "mode.weeklyChallenge":
			break;
		}
	}
	private void Continue() {
		GameData.saveCurrentMode ("story");
		// currentLevel is set one below the best story level before gotoNextLevel; e.g. best level
		// 12 leaves currentLevel at 11.
		GameData.currentLevel = GameData.getBestLevel("story") - 1;
		GameData.gotoNextLevel ();
	}
	void TriggerLevelSelectionAction (string action) {
		// The action is the level's index string built in ShowLevelChooser, and int.Parse throws
		// if it is not numeric.
		GameData.currentLevel = int.Parse(action) - 1;
		GameData.gotoNextLevel ();
	}
	void TriggerChapterSelectionAction (string action) {
		 
		// Relies on the mode saved by ShowChapterChooser.
		ShowLevelChooser (GameData.getCurrentMode (), action);
	}

	void OnBackButtonClick() {
		// Back returns from levels to chapters of the saved mode and from chapters to modes; on
		// the mode menu it does nothing.
		if (levelSelector.gameObject.activeSelf)
			
			ShowChapterChooser (GameData.getCurrentMode());
		else if (chapterSelector.gameObject.activeSelf)
			ShowModeChooser ();

	}

	void OnSelectButtonClick() {
		// Checked from the deepest menu up, so if several selectors are still active the level or
		// chapter one wins.
		if (levelSelector.gameObject.activeSelf)
			levelSelector.TriggerSelectedEntry ();
		else if (chapterSelector.gameObject.activeSelf)
			chapterSelector.TriggerSelectedEntry ();
		else if (modeSelector.gameObject.activeSelf)
			modeSelector.TriggerSelectedEntry ();
	}

	public void DisableAll() {
		DisabledSelector (modeSelector);
		DisabledSelector (levelSelector);
		DisabledSelector (chapterSelector);
	}

	public void DisabledSelector(SpiraleMenu selector) {
		// Only active selectors are animated out, and deactivation waits for the hide callback, so
		// a selector stays active while it fades.
		if (selector.gameObject.activeSelf) {
			selector.AnimateHide (() => {
				selector.gameObject.SetActive (false);
			});
		}
	}



	public void ShowLevelChooser(string mode, string chapter) {
		GameData.saveCurrentMode (mode);

		// The index load and then the best-level load run in sequence; a failure at either stage
		// is logged by its own Catch and leaves the menus as they were.
		StreamData.GetIndex ()
			.Then (index => {

				int bestLevelId = GameData.getBestLevel(mode);
				StreamData.GetLevel (bestLevelId, mode)
					.Then (bestLevelData => {
						// Ends as the count of unlocked entries minus one and is preselected
						// below; with none unlocked it stays -1.
						int lastIdxAcc = -1;
						var levelPaths = StreamData.getModeLevels(index.levels, mode);
						var entries = StreamData.getLevelDatas(levelPaths).Where(levelData => levelData.chapter == chapter).Select (levelData => {
							var idx = Array.IndexOf(levelPaths, levelData.path);

							// Unlocked when the level's position in the mode's list is at or below
							// the best level id; e.g. best 5 with positions 4, 5, 6 opens two and
							// shows ?? for the third.
							bool unlocked = idx <= bestLevelId;
							if (unlocked)
								lastIdxAcc++;

							return new SpiraleMenu.MenuEntry {
								action = unlocked ? idx + "": null,
								titleLabel = StreamData.T("ui.playLevel"),
								label = unlocked ? levelData.level : "??"
							};
						}).ToArray ();

						DisableAll();
						//BackButton
						backButton.SetActive(false);
						levelSelector.gameObject.SetActive (true);
						levelSelector.SetEntries (entries);
						levelSelector.SetSelectedEntry (lastIdxAcc);
						levelSelector.AnimateShow(()=> {
							backButton.SetActive(true);	
						});
					})
					.Catch(Debug.LogError);
				
				
			})
			.Catch(Debug.LogError);

	}

	public void ShowChapterChooser (string mode) {

		GameData.saveCurrentMode (mode);

		StreamData.GetIndex ()
			.Then (index => {

				int bestLevelId = GameData.getBestLevel(mode);
				StreamData.GetLevel (bestLevelId, mode)
					.Then (bestLevelData => {
						int lastIdxAcc = -1;

						var levelsPaths = StreamData.getModeLevels(index.levels, mode);

						var levels = StreamData.getLevelDatas(levelsPaths);
						var entries = levels.Select(levelData => levelData.chapter)
							.Distinct()
							.Select(chapter => {
								
								// The highest open chapter is 01 when no best level is recorded,
								// 999 when its data is null, otherwise the best level's own
								// chapter.
								string maxChapter = bestLevelId <= 0 ? "01" : bestLevelData == null ? "999" : bestLevelData.chapter;
								// Chapters compare as strings, so with a max of 03 chapters 01 to
								// 03 open and 04 does not; challenges opens every chapter.
								bool unlocked = chapter.CompareTo(maxChapter) <= 0 || mode == "challenges";
								if (unlocked)
									lastIdxAcc++;
								return new SpiraleMenu.MenuEntry {
									action = unlocked ? chapter : null,
									titleLabel = unlocked ? StreamData.T("ui.selectChapter") : string.Empty,
									label = unlocked ? chapter : "??"
								};
							}).ToArray ();

						

						DisableAll();

						//BackButton
						backButton.SetActive(false);
						chapterSelector.gameObject.SetActive (true);
						chapterSelector.SetEntries (entries);
						chapterSelector.SetSelectedEntry (lastIdxAcc);
						chapterSelector.AnimateShow(()=> {
							backButton.SetActive(true);	
						});
					}).Catch(Debug.LogError);
			})
			.Catch(Debug.LogError);

	}

	public void ShowModeChooser () {
		string mode = GameData.getCurrentMode ();
		StreamData.GetLevel (GameData.getBestLevel (mode), mode)
			.Then (bestLevelData => {
				DisableAll();

				backButton.SetActive (false);
				modeSelector.gameObject.SetActive (true);
				// Continue is dropped when no best level data loaded; otherwise its title fills
				// {0} with the mode name, {1} with the chapter and {2} with the level, and its
				// label becomes ui.play at chapter 01 level 01.
				modeSelector.SetEntries (modeEntries.Where (entry => entry.action != "mode.continue" || bestLevelData != null).Select(entry => {
						if (entry.action == "mode.continue" && bestLevelData != null) {
							return new SpiraleMenu.MenuEntry () {
								titleLabel = StreamData.T ("mode.continue.title").Replace("{0}", StreamData.T("mode." + mode)).Replace("{1}", bestLevelData.chapter).Replace("{2}", bestLevelData.level),
								label = StreamData.T (bestLevelData.chapter == "01" && bestLevelData.level == "01" ? "ui.play" : entry.label),
								action = entry.action
							};
						}
						return new SpiraleMenu.MenuEntry () {
							titleLabel = StreamData.T (entry.titleLabel),
							label = StreamData.T (entry.label),
							action = entry.action
						};
					}).ToArray ());
				modeSelector.AnimateShow();
				// The top menu offers no Back, so the button stays hidden.
				backButton.SetActive (false);
			})
			.Catch (Debug.LogError);

	}


	public void ToLevelSelector (){
		SceneManager.LoadScene ("LevelSelector");
	}

	public void StartChapter(int chapterNumber){
		// A chapterNumber outside 1 to 4 leaves currentLevel unchanged before gotoNextLevel.
		switch (chapterNumber) {
		case 1:
			GameData.currentLevel = -1;
			break;

		case 2:
			GameData.currentLevel = 7;
			break;

		case 3:
			GameData.currentLevel = 16;
			break;

		case 4:
			GameData.currentLevel = 24;
			break;
		}

		GameData.gotoNextLevel ();
	}

	public void StartLevel(int levelNumber){
		// levelNumber 3 sets currentLevel to 1 before gotoNextLevel.
		GameData.currentLevel = levelNumber - 2;
		GameData.gotoNextLevel ();
	}


}
