using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

/// <summary>
/// The builders of the scenes that the scripts load by name, each making that scene's objects and
/// components wired as the scripts expect.
/// </summary>
public static class Scenes
{
	/// <summary>The virtual joystick's world position with its default anchor (265, 150).</summary>
	static readonly Vector3 JoystickWorld = new Vector3(9f, -4f, 0f);

	public static void Register()
	{
		// Prefabs come first, because Preload copies their fields into the AssetProvider.
		Prefabs.Make();
		Host.RegisterScene("Preload", Preload);
		Host.RegisterScene("LevelSelector", LevelSelector);
		Host.RegisterScene("Game", Game);
		Host.RegisterScene("TheEnd", TheEnd);
		Host.RegisterScene("TheEndDemo", TheEndDemo);
		// Its name matches the night sheet that the Game scene's Decor asks for.
		Host.AddResource("Sprites/night", Build.Blank("night0"), Build.Blank("night1"));
	}

	static void Preload()
	{
		Build.Obj("Preload").AddComponent<PreloadOnStart>();

		var assets = Build.Obj("AssetProvider").AddComponent<AssetProvider>();
		assets.tiles_ = Prefabs.tiles;
		assets.docSprites_ = Prefabs.docSprites;
		assets.doc2Sprites_ = Prefabs.doc2Sprites;
		assets.echoSprites_ = Prefabs.echoSprites;
		assets.startPrefab_ = Prefabs.start;
		assets.endPrefab_ = Prefabs.end;
		assets.collectiblePrefab_ = Prefabs.collectible;
		assets.docMPrefab_ = Prefabs.docM;
		assets.docMEntityPrefab_ = Prefabs.docMEntity;
		assets.heroPrefab_ = Prefabs.heroCopy;
		assets.speechPrefab_ = Prefabs.speech;
		assets.doorTriggerPrefab_ = Prefabs.door;
		assets.molecularDisassemblerPrefab_ = Prefabs.molecularDisassembler;
		assets.tpVfPrefab_ = Prefabs.tpVfx;
		assets.runnerPrefab_ = Prefabs.runner;

		// Icon is the only Image under Sound, so Play.Screen reports its sprite name, SoundOn at
		// first.
		var sound = Build.Ui("Sound");
		var audio = sound.AddComponent<AudioScript>();
		audio.source_ = sound.AddComponent<AudioSource>();
		audio.on = Build.Blank("SoundOn");
		audio.off = Build.Blank("SoundOff");
		Build.Picture("Icon", sound.transform).sprite = audio.on;
	}

	/// <summary>The UI's root; its CanvasScaler is the scale the scripts read.</summary>
	static CanvasScaler UiRoot()
	{
		return Build.Ui("Canvas").AddComponent<CanvasScaler>();
	}

	static Camera MainCamera()
	{
		var camera = Build.Obj("Main Camera", null, "MainCamera").AddComponent<Camera>();
		camera.orthographic = true;
		camera.transform.position = new Vector3(0f, 0.7f, -10f);
		return camera;
	}

	static void LevelSelector()
	{
		MainCamera().gameObject.AddComponent<CameraMenuSizeFromRatio>();
		var canvas = UiRoot().transform;
		Build.Picture("Logo", canvas).gameObject.AddComponent<OnClickShake>();
		Build.Picture("Gear", canvas).gameObject.AddComponent<AutoRotate>();

		var menu = Build.Obj("Menu").AddComponent<MenuScript>();
		// Only the mode menu starts active. The chapter and level menus are built inactive.
		menu.modeSelector = Spirale("ModeMenu", canvas, true);
		menu.chapterSelector = Spirale("ChapterMenu", canvas, false);
		menu.levelSelector = Spirale("LevelMenu", canvas, false);
		menu.backButton = Build.Btn("Back", canvas, "ui.back").gameObject;
		menu.selectButton = Build.Btn("Select", canvas, "ui.select").gameObject;
		menu.modeEntries = new[] {
			Entry("mode.continue"), Entry("mode.story"), Entry("mode.challenges"), Entry("mode.demo"),
		};
	}

	static SpiraleMenu.MenuEntry Entry(string action)
	{
		// The title id is the action with .title appended, and the label is the action itself. For
		// example, mode.story gives mode.story.title.
		return new SpiraleMenu.MenuEntry { action = action, titleLabel = action + ".title", label = action };
	}

	static SpiraleMenu Spirale(string name, Transform parent, bool active)
	{
		var go = Build.Ui(name, parent, active);
		var menu = go.AddComponent<SpiraleMenu>();
		menu.titleText = Build.Label("Title", go.transform);
		menu.entryTitleText = Build.Label("EntryTitle", go.transform);
		// Five labels, Label1 to Label5. In SpiraleMenu the first one shows the selected entry.
		menu.labels = new Text[5];
		for (int i = 0; i < menu.labels.Length; i++) menu.labels[i] = Build.Label("Label" + (i + 1), go.transform);
		return menu;
	}

	static void Game()
	{
		var camera = MainCamera();
		var scaler = UiRoot();
		var canvas = scaler.transform;
		var hud = Build.Ui("HUD", canvas);
		var sizer = camera.gameObject.AddComponent<CameraSizeFromRatio>();
		sizer.canvasScaler = scaler;
		sizer.localScalers = new[] { hud };

		var grid = Build.Obj("Grid");
		var map = Build.Obj("Map", grid.transform);
		var tilemap = map.AddComponent<Tilemap>();
		map.AddComponent<TilemapRenderer>().material = new Material();

		var rules = Build.Obj("GameRules").AddComponent<GameRules>();
		rules.tilemap = tilemap;
		rules.mapObjects = map;
		// Clones holds the hero's copies, and MapScreen marks each active child as h.
		rules.clones = Build.Obj("Clones");
		rules.dialogs = Build.Ui("Dialogs", canvas);
		rules.PauseCanvas = Build.Ui("PauseCanvas", canvas);
		rules.pause = Build.Ui("Pause", rules.PauseCanvas.transform).AddComponent<RawImage>();
		rules.animatedTP = new Material();
		rules.transitionFG = Build.Sprite(Build.Obj("TransitionFG"), "transition");
		rules.docTalkColor = new Color(1f, 1f, 0.6f, 1f);
		rules.doc2TalkColor = new Color(1f, 0.6f, 0.6f, 1f);
		rules.echoTalkColor = new Color(0.6f, 0.9f, 1f, 1f);

		// The hero: Move on it, the walker's torch and shadow as its first children.
		var hero = Prefabs.Walker("Hero", "Player");
		hero.AddComponent<BoxCollider2D>();
		var move = hero.AddComponent<Move>();
		move.character = hero;
		move.tilemap = tilemap;
		move.canvasScaler = scaler;
		move.gameRules = rules;
		rules.hero = hero;
		rules.heroMove = move;

		// The menu bar: menu button, retry, edit mode, and the menu's content (Menu, Perf, Quality).
		var bar = Build.Ui("MenuBar", hud.transform);
		var menu = bar.AddComponent<DriverMenu>();
		menu.gameRules = rules;
		menu.normalColor = Color.white;
		menu.activeColor = new Color(1f, 0.6f, 0f, 1f);
		menu.hLine = Build.Picture("MenuLine", bar.transform).rectTransform;
		menu.mask = Build.Picture("MenuMask", bar.transform);
		menu.menuButton = Build.Btn("MenuButton", bar.transform);
		menu.retryButton = Build.Btn("Retry", bar.transform, "ui.retry");
		menu.editMode = Build.Btn("Edit", bar.transform, "ui.place");
		// The menu content starts hidden, and the Menu, Perf and Quality buttons sit inside it.
		menu.menuContent = Build.Ui("MenuContent", bar.transform, false);
		menu.gotoMenuButton = Build.Btn("Menu", menu.menuContent.transform, "ui.menu");
		var quality = Build.Ui("QualitySwitch", menu.menuContent.transform).AddComponent<DriverQualitySwitch>();
		quality.Ticker = Build.Picture("QualityTicker", quality.transform).rectTransform;
		quality.perfs = Build.Btn("Perf", quality.transform, "ui.perf");
		quality.quality = Build.Btn("Quality", quality.transform, "ui.quality");
		move.menuDriver = menu;
		rules.driverMenu = menu;

		// The virtual joystick, placed so that its saved anchor lands on the screen.
		var joystickArea = Build.Ui("JoystickArea", canvas);
		// This is JoystickWorld minus the default anchor: (9 - 265, -4 - 150) gives (-256, -154,
		// 0).
		joystickArea.transform.position = JoystickWorld - new Vector3(265f, 150f, 0f);
		// The updater sits on its own object outside the canvas. The virtual pad and its five
		// pictures go under the area.
		var joystick = Build.Obj("Joystick").AddComponent<JoystickUpdater>();
		joystick.virtualJoystick = Build.Ui("VirtualJoystick", joystickArea.transform);
		joystick.move = move;
		joystick.menuDriver = menu;
		var pad = joystick.virtualJoystick.transform;
		joystick.topVisual = Build.Picture("Top", pad);
		joystick.leftVisual = Build.Picture("Left", pad);
		joystick.bottomVisual = Build.Picture("Bottom", pad);
		joystick.rightVisual = Build.Picture("Right", pad);
		joystick.insideVisual = Build.Picture("Inside", pad);
		joystick.joystickIddleSprite = Build.Blank("joystickIdle");
		joystick.joystickActiveSprite = Build.Blank("joystickActive");
		joystick.insideIddleSprite = Build.Blank("insideIdle");
		joystick.insideActiveSprite = Build.Blank("insideActive");
		move.joystickUpdater = joystick;
		rules.joystickUpdater = joystick;

		// The HUD: level, best score, tips, clock and gears, the exit's lock.
		var texts = Build.Obj("LevelTexts").AddComponent<LevelTextUpdateWorkflow>();
		texts.textLevel = Build.Label("LevelText", hud.transform);
		texts.move = move;
		// DriverBestScore writes to the label's own Text.
		var best = Build.Label("BestScore", hud.transform).gameObject.AddComponent<DriverBestScore>();
		best.text = best.GetComponent<Text>();
		best.gameRules = rules;
		best.beatenColor = Color.green;
		best.unbeatenColor = Color.red;
		var tips = Build.Label("Tips", hud.transform).gameObject.AddComponent<DriverTipsText>();
		texts.tipsText = tips;
		rules.tipsTextDriver = tips;

		// MapScreen reads ClockFill's fillAmount as the clock percentage: fillAmount times 100,
		// rounded.
		var clock = Build.Ui("Clock", hud.transform).AddComponent<DriverClock>();
		clock.rewindAnimationDurationInSeconds = 0.05f;
		clock.Ticker = Build.Picture("ClockHand", clock.transform).rectTransform;
		clock.TimePassed = Build.Picture("ClockFill", clock.transform);
		var gears = Build.Ui("Gears", hud.transform).AddComponent<DriverGears>();
		gears.Gear1 = Build.Picture("Gear1", gears.transform).rectTransform;
		gears.Gear2 = Build.Picture("Gear2", gears.transform).rectTransform;
		gears.Gear3 = Build.Picture("Gear3", gears.transform).rectTransform;
		gears.ClockDriver = clock;
		gears.MenuDriver = menu;

		// The exit lock sits on the canvas, not the HUD. MapScreen prints its remaining count as
		// capsules.
		var driverLock = Build.Ui("ExitLock", canvas).AddComponent<DriverLock>();
		Build.Picture("Remaining", driverLock.transform).rectTransform.sizeDelta = new Vector2(0f, 0.2f);
		Build.Ui("LockIcon", driverLock.transform).AddComponent<RawImage>();
		rules.driverLock = driverLock;

		// The panels: chapter intro, before we start, purchase, level clear, paradox.
		var chapter = ChapterText(canvas);
		// LevelTextUpdateWorkflow and GameRules share this one chapter panel.
		texts.chapterText = chapter;
		rules.chapterTextDriver = chapter;

		// The panels are built inactive, each with a translated text and its buttons.
		texts.beforeWeStart = Build.Ui("BeforeWeStart", canvas, false);
		Build.Label("Text", texts.beforeWeStart.transform, "ui.beforeWeStart");
		texts.beforeWeStartButton = Build.Btn("BeforeWeStartOk", texts.beforeWeStart.transform, "ui.play");

		texts.purchaseScreen = Build.Ui("PurchaseScreen", canvas, false);
		Build.Label("Text", texts.purchaseScreen.transform, "ui.purchaseText");
		texts.purchaseErrorText = Build.Label("PurchaseError", texts.purchaseScreen.transform);
		texts.purchaseButton = Build.Btn("Purchase", texts.purchaseScreen.transform, "ui.purchase");
		texts.toMenuButton = Build.Btn("ToMenu", texts.purchaseScreen.transform, "ui.toMenu");

		rules.levelClear = Build.Ui("LevelClear", canvas, false);
		var clear = rules.levelClear.transform;
		Build.Label("Text", clear, "ui.levelClear");
		// Next calls GotoNextLevel directly when clicked.
		rules.nextLevelButton = Build.Btn("Next", clear, "ui.nextLevel", rules.GotoNextLevel);
		Build.Label("Rate", clear, "ui.rate");
		for (int note = 1; note <= 3; note++)
		{
			// A copy is made on each pass. Otherwise every lambda would capture the one shared
			// loop variable, and each button would give 4.
			int given = note;
			// There is no labelId, so these buttons have no text and appear only by name, Rate1 to
			// Rate3.
			Build.Btn("Rate" + note, clear, null, () => rules.GiveNote(given));
		}

		rules.paradox = Build.Ui("Paradox", canvas, false);
		Build.Label("Text", rules.paradox.transform, "ui.paradox");
		Build.Label("PressKey", rules.paradox.transform, "ui.pressKey");

		// The other parts of the scene.
		var finalLevel = Build.Obj("FinalLevel").AddComponent<FinalLevelMode>();
		finalLevel.finalLevelId = "story.02_level01";
		finalLevel.tilemap = tilemap;
		finalLevel.pause = rules.pause;

		var gifCamera = Build.Obj("GifCamera");
		gifCamera.AddComponent<Camera>().orthographic = true;
		gifCamera.AddComponent<Moments.Recorder>();
		gifCamera.AddComponent<DriverMoment>();

		Build.Sprite(Build.Obj("Dust"), "dust").gameObject.AddComponent<RandomMove>();
		var decor = Build.Obj("Decor");
		// This matches the Sprites/night resource registered in Register.
		decor.AddComponent<ReskinAnimation>().spriteSheetName = "night";
		Build.Sprite(Build.Obj("Tile", decor.transform), "0");
	}

	/// <summary>The chapter text panel: a title, four lines (Name, Text, Image) and its button.</summary>
	static DriverChapterText ChapterText(Transform canvas)
	{
		var driver = Build.Obj("ChapterTextDriver").AddComponent<DriverChapterText>();
		// The panel starts inactive, and the driver lives on its own object outside the canvas.
		var panel = Build.Ui("ChapterText", canvas, false).transform;
		driver.ChapterTextParent = panel;
		driver.chapterTextText = Build.Label("ChapterTitle", panel);
		driver.dialogLinesObjects = new GameObject[4];
		// The lines are Line1 to Line4, stored in dialogLinesObjects in the same order.
		for (int i = 0; i < driver.dialogLinesObjects.Length; i++)
		{
			var line = Build.Ui("Line" + (i + 1), panel);
			Build.Label("Name", line.transform);
			Build.Label("Text", line.transform);
			Build.Picture("Image", line.transform);
			driver.dialogLinesObjects[i] = line;
		}
		driver.button = Build.Btn("ChapterContinue", panel, "ui.play");
		return driver;
	}

	static void TheEnd()
	{
		MainCamera();
		var canvas = UiRoot().transform;
		var end = Build.Obj("TheEnd").AddComponent<TheEndChapterText>();
		// TheEnd reuses the Game scene's chapter panel builder for its texts.
		end.chapterTexts = ChapterText(canvas);
		end.credits = Build.Ui("Credits", canvas, false);
		Build.Label("Text", end.credits.transform, "ui.credits.text");
		end.fader = Build.Picture("Fader", canvas);
		end.fader.enabled = false;
		// Credits and Menu call TheEndChapterText directly when clicked.
		Build.Btn("Credits", canvas, "ui.credits", end.ShowCredits);
		Build.Btn("Menu", canvas, "ui.menu", end.GotoMainMenu);
		// Both end scenes also continue on a key press.
		end.gameObject.AddComponent<pressKeyToContinue>();
	}

	static void TheEndDemo()
	{
		MainCamera();
		var canvas = UiRoot().transform;
		Build.Label("Text", canvas, "ui.demoEnd");
		Build.Obj("PressKey").AddComponent<pressKeyToContinue>();
		Build.Btn("Back", canvas, "ui.menu").gameObject.AddComponent<GotoMainLevelOnLick>();
	}
}
