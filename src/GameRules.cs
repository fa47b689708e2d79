/*
 * Runs one level of a turn-based time-loop puzzle: it loads the level, places the hero, and then
 * moves the hero, the DocM walkers and the hero's clones one grid turn at a time. Each Tick chains
 * onto a promise, so a turn's moves run only after the previous turn's collision checks have
 * resolved. After every turnBeforeLoop turns, time rewinds: a new clone is spawned, and it replays
 * the hero's recorded path, orientations and teleports, which all clones share with this class.
 * Win and loss are decided on the tilemap grid by comparing cells. Animations are frozen between
 * turns and resumed while a turn plays.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Tilemaps;
using System.Linq;
using System;
using A_Time_Paradox.Assets.Scripts;
using AnimationHelper;
using TweenCore;
using DynamicLight2D;
using RSG;

public class GameRules : MonoBehaviour
{
	/// <summary>
	/// Offset added to a cell's world corner to place the hero, clones and teleport targets;
	/// subtracting (0.5, 0.5, 0) gives the offset relative to the cell centre instead.
	/// </summary>
	public Vector3 START_POS_OFFSET = new Vector3(0.5f, 0.7f, 0);
	/// <summary>
	/// Turns per loop; when turnCount is a multiple of this, RewindTime spawns a clone.
	/// </summary>
	public int turnBeforeLoop = 6;
	public GameObject hero;
	public GameObject clones;
	public Tilemap tilemap;
	public GameObject levelClear;
	public UnityEngine.UI.Button nextLevelButton;
	public GameObject paradox;
	public GameObject mapObjects;
	public SpriteRenderer transitionFG;
	public JoystickUpdater joystickUpdater;
	public DriverMenu driverMenu = null;
	public DriverChapterText chapterTextDriver = null;
	public DriverTipsText tipsTextDriver = null;
	public DriverLock driverLock = null;
	public RawImage pause;

	public Color docTalkColor = new Color(1f, 1f, 1f, 1f);
	public Color doc2TalkColor = new Color(1f, 1f, 1f, 1f);
	public Color echoTalkColor = new Color(1f, 1f, 1f, 1f);

	public Move heroMove;

	/// <summary>
	/// Hero world positions, one per resolved turn, with the start position at index 0; clones read
	/// this same list instance.
	/// </summary>
	public List<Vector3> path = new List<Vector3>();
	/// <summary>
	/// One entry per turn: the teleport origin when the hero went through a molecular disassembler,
	/// otherwise null.
	/// </summary>
	private List<Vector3?> teleportations = new List<Vector3?>();
	private List<Orientation> orientations = new List<Orientation>();
	private Orientation initialOrientation;
	public GameObject PauseCanvas;
	public GameObject dialogs;
	/// <summary>
	/// Caps the extra Ticks that are run automatically after a win at 120.
	/// </summary>
	private int afterWonCounter = 120;
	private int turnCount = 0;
    private bool started = false;
    /// <summary>
    /// Time at which the current turn's animation ends; it is positive infinity while no turn is
    /// playing.
    /// </summary>
    private float nextTurnTime = 0;
    /// <summary>
    /// Earliest time a key press may restart a lost level.
    /// </summary>
    private float restartCooldown;

    private Vector3Int endGridPos;
	private Transform startPosition;
	private Vector3Int startGridPos;
	private SpriteRenderer startPosLight;
	private Transform endPosition;

    private string[] dialogTexts = new string[0];
    private List<DialogLineData> dialogLines;
    private List<GameObject> echoTargets;

    private DocM docM;
	private SpriteRenderer docMInitLight;
	private GameObject docMParent;

	private Material animatedDecorations;
	public Material animatedTP;

	/// <summary>
	/// Payload broadcast each frame with the loop progress, which runs from 0 to 1 across one loop.
	/// </summary>
	public struct EventTimeProgress
	{
		public float progress;
		public EventTimeProgress(float progress) { this.progress = progress; }
	}

	private List<Transform> entityList = new List<Transform>();

	private GameObjectArrayPool heroPool;
	private GameObjectArrayPool speechPool;
    private GameObjectArrayPool tpVfxPool;

	private LevelData levelData = null;
    /// <summary>
    /// Resolved by DoChecks once the current turn's checks finish; Tick chains the next turn onto
    /// it.
    /// </summary>
    private IPromise checksDone = null;

    public enum DialogTalker { Doc, Doc2, Echo }

    struct Transfer
	{
		public GameObject entity;
		public Vector3 destination;
	}

	public struct DialogLineData
    {
	    public DialogTalker talker;
	    public string text;
		public FollowHero speech;
	}

	/// <summary>
	/// A walker paired with the world position it will occupy at the end of the current turn.
	/// </summary>
	struct WalkerEndPosition
	{
		public GameObject walker;
		public Vector3 endPosition;
	}

    /// <summary>
    /// The collectible count is stored on the lock driver, so the lock and this class share one
    /// value.
    /// </summary>
    private int remainingCollectibles
    {
        get
        {
	        return driverLock.remaining;
        }
        set
        {
	        driverLock.remaining = value;
        }
    }

    public bool Started
    {
        get
        {
            return started;
        }
        set
        {
            started = value;
        }
    }

    public bool IsOver => IsLost || IsWon;
    public bool IsLost => paradox != null && paradox.activeSelf;
    public bool IsWon => levelClear != null && levelClear.activeSelf;

    public int TurnCount => turnCount;

	void Awake()
    {
	    // Pools capped at 100 clones, 100 speech bubbles and 10 teleport effects.
	    heroPool = new GameObjectArrayPool(AssetProvider.heroPrefab, 100);
	    speechPool = new GameObjectArrayPool(AssetProvider.speechPrefab, 100);
	    tpVfxPool = new GameObjectArrayPool(AssetProvider.tpVfPrefab, 10);
    }

    void Start()
    {
	    FadeIn();
	    docMParent = new GameObject("DocMParent");
		GameObject map = tilemap.gameObject;
	    animatedDecorations = tilemap.GetComponent<TilemapRenderer>().material;

        hero.SetActive(false);
	    Started = false;

	    // The level is loaded asynchronously; if no data comes back, Init still runs on the map
	    // already in the scene.
	    var request = StreamData.GetLevel(GameData.currentLevel, GameData.getCurrentMode());
	    request.Then(data =>
	    {
		    if (data != null)
		    {
			    levelData = data;
				LevelData.updateMap(data, map, Matrix4x4.identity);
				dialogTexts = StreamData.GetLevelTexts(data.id);
            }

		    Init(map);
		    // Started is set only after Init, so Update and Tick ignore the level until the map
		    // and the hero are placed.
		    Started = true;
	    }).Catch(error =>
	    {
		    Debug.LogError(error);
	    });
    }

	/// <summary>
	/// Sets up all per-level state after the map is known; it must run before the first Tick.
	/// </summary>
	public void Init(GameObject map)
	{
        InitMap(map);

        turnCount = 0;
	    nextTurnTime = float.PositiveInfinity;

	    // init collectibles
	    if (mapObjects != null)
	    {
		    var triggers = mapObjects.GetComponentsInChildren<TriggerScript>();
		    // The goal stays locked until this count, taken from the TriggerScript components,
		    // drops to zero.
		    remainingCollectibles = triggers.Length;

		    foreach (var obj in mapObjects.GetComponentsInChildren<TriggerScript>())
		    {
			    obj.OnTrigger += takeCollectible;
		    }
	    }

	    // For a level without collectibles the count may already be zero, and the exit opens at
	    // once.
	    updateEndColor();

		// teleport hero at the start position
		hero.SetActive(true);
        hero.transform.position = tilemap.CellToWorld(startGridPos) + START_POS_OFFSET;
        heroMove.LastPosition = heroMove.EndPosition = hero.transform.position;
        PauseAnimations();
        // The checks below run in order, so the last one that matches wins: RIGHT beats LEFT, LEFT
        // beats DOWN, DOWN beats UP. For example, ground above and to the left gives LEFT.
        initialOrientation = Orientation.DOWN;

        if (heroMove != null)
        {
            var heroPos = tilemap.WorldToCell(hero.transform.position);
            if (isGround(heroPos + Vector3Int.up)) initialOrientation = Orientation.UP;
            if (isGround(heroPos + Vector3Int.down)) initialOrientation = Orientation.DOWN;
            if (isGround(heroPos + Vector3Int.left)) initialOrientation = Orientation.LEFT;
            if (isGround(heroPos + Vector3Int.right)) initialOrientation = Orientation.RIGHT;
            heroMove.displayOrientation(initialOrientation);

            heroMove.canWalk = (nextPos, currPos) => heroCanWorldWalkAt(nextPos, currPos);
        }

        // Seeds index 0 of the path and of the teleport list with the start turn, so clones begin
        // where the hero began.
        path.Add(hero.transform.position);
        teleportations.Add(null);

        // init Docms
        if (docM != null && docM.gameObject.activeSelf)
        {
	        docM.createDocs(0, turnBeforeLoop, docMParent.transform, START_POS_OFFSET - new Vector3(0.5f, 0.5f, 0f));
	        docMInitLight = docM.transform.GetComponentInChildren<SpriteRenderer>();
	        docMInitLight.transform.position = new Vector3(docM.data.path[0].x, docM.data.path[0].y, docMInitLight.transform.position.z);
        }

        // init Dialogs
        dialogLines = new List<DialogLineData>();
        // A line is read as "speaker:text". A line with no colon, or whose prefix starts with
        // neither doc2 nor echo, is a Doc line; it is kept whole, prefix included, and gets no {0}
        // substitution. For other lines, {0} is replaced with half the stored turn count, rounded.
        foreach (var dialogText in dialogTexts)
        {
		    var sep = dialogText.IndexOf(":");
		    var talker = GetTalker(sep < 0 ? string.Empty : dialogText.Substring(0, sep));
			var data = new DialogLineData()
			{
				talker = talker,
				text = sep < 0 || talker == DialogTalker.Doc ? dialogText : dialogText.Substring(sep + 1).Replace("{0}", Mathf.RoundToInt(GameData.getTurnCount() / 2).ToString()),
			};

            var speech = createDialog(data);
            data.speech = speech;
            dialogLines.Add(data);
		    speech.transform.SetParent(dialogs.transform);
		    speech.transform.position = AssetProvider.speechPrefab.transform.position;
		    speech.transform.localScale = Vector3.one;
		    // The target stays null until updateDialogTexts attaches the bubble to a walker or an
		    // echo marker.
		    speech.target = null;
        }

        // init Echo teleporters
        echoTargets = new List<GameObject>();
        // Every cell whose tile is named "echo" gets an empty marker object at the cell centre;
        // Echo dialog lines are pinned to these markers.
        foreach(var position in tilemap.cellBounds.allPositionsWithin)
        {
	        var tile = tilemap.GetTile(position);
	        if (tile != null && tile.name == "echo")
	        {
		        var go = new GameObject("Echo position");
		        go.transform.position = tilemap.CellToWorld(position) + new Vector3(0.5f, 0.5f, 0f);
                echoTargets.Add(go);
		    }
        }

        updateDialogTexts();
	}

	/// <summary>
	/// Fades the foreground to opaque over 0.2 s with a quadratic ease-in; the callback runs on the
	/// step where progress equals 1, which is how level changes wait for the fade.
	/// </summary>
	public void FadeOut(Action callback = null)
	{
		if (!transitionFG) throw new Exception("transitionFG should have a value");
		transitionFG.color = new Color(1f, 1f, 1f, 0f);
		this.AnimateOverTime01(0.2f, i =>
		{
			transitionFG.color = new Color(1f, 1f, 1f, Easing.QuadIn(i));
			if (i == 1 && callback != null) callback();
		});
	}

	/// <summary>
	/// Reverse of FadeOut: the foreground goes from opaque to transparent over 0.2 s.
	/// </summary>
	public void FadeIn(Action callback = null)
	{
		if (!transitionFG) throw new Exception("transitionFG should have a value");
		transitionFG.color = new Color(1f, 1f, 1f, 1f);
		this.AnimateOverTime01(0.2f, i =>
		{
			transitionFG.color = new Color(1f, 1f, 1f, Easing.QuadIn(1f - i));
			if (i == 1 && callback != null) callback();
		});
	}

	void Update()
	{
		var time = Time.time;
		// After a loss, any key restarts the level, but only once the 0.5 s cooldown set by
		// TriggerLose has passed.
		if (IsLost && GameData.AnyKeyToContinue() && time > restartCooldown) 
		{
			// Reset the pitch immediately
			if (AudioScript.source != null)
				AudioScript.source.pitch = 1;
			FadeOut(() => GameData.restartLevel());
		}

		if (Started && nextTurnTime < float.PositiveInfinity)
		{
			// Progress through the loop. turnCount is already incremented when a turn starts, so
			// with 6 turns per loop, turn 7 starts at 1/6. tickTimeOffset goes from 0 to 1 over
			// the turn, because nextTurnTime is set one turn duration ahead. So the progress of
			// turn 7 runs from 1/6 to 2/6.
			var startTimeOffset = (float)(turnCount % turnBeforeLoop) / turnBeforeLoop;
			var tickTimeOffset = (Time.time - nextTurnTime + Constants.TURN_DURATION) / Constants.TURN_DURATION;
			var progress = startTimeOffset + (tickTimeOffset / turnBeforeLoop);

			EventManager<EventTimeProgress>.TriggerEvent(new EventTimeProgress(progress));

            // The start-cell light grows brighter as the loop nears its rewind.
            startPosLight.color = new Color
            {
                r = startPosLight.color.r,
                g = startPosLight.color.g,
                b = startPosLight.color.b,
                a = Easing.QuintIn(Math.Min(progress, 1)),
            };

	        if (docMInitLight != null)
	        {
		        // The DocM light is shifted by DocM's own loop offset and wraps once it passes
		        // 1.1. For example, with offset 3 of 6 and progress 0.7, 0.7 + 0.5 = 1.2 becomes
		        // 0.2.
		        var docMStartTimeOffset = (float)(docM.data.offset % turnBeforeLoop) / turnBeforeLoop;
		        var docMProgress = progress + docMStartTimeOffset;
		        if (docMProgress > 1.1f) docMProgress -= 1;
		        docMInitLight.color = new Color
		        {
			        r = docMInitLight.color.r,
			        g = docMInitLight.color.g,
			        b = docMInitLight.color.b,
			        a = Easing.QuintIn(Math.Min(docMProgress, 1)),
		        };
	        }
        }

        // Runs once per turn: the end time goes back to infinity so the pause is not repeated.
        if (time >= nextTurnTime) {
            PauseAnimations();
            nextTurnTime = float.PositiveInfinity;
        }

        // decorations and teleportation animation
        if (animatedDecorations != null && animatedTP != null && !pause.enabled)
        {
	        animatedDecorations.SetFloat("_AnimTime", animatedDecorations.GetFloat("_AnimTime")+Time.deltaTime);
	        animatedTP.SetFloat("_AnimTime", animatedDecorations.GetFloat("_AnimTime")*3);
        }

        if (endPosition != null) driverLock.transform.position = endPosition.position;
    }

	public void InitMap(GameObject map)
    {
        // Start, End and DocM are direct children of the map, found by tag.
        startPosition = map.transform.Cast<Transform>().First(child => child.CompareTag("Start"));
        endPosition = map.transform.Cast<Transform>().First(child => child.CompareTag("End"));
        if (startPosition == null || endPosition == null) throw new Exception("Start and End objects must exists under Grid > map game objects");
        startPosLight = startPosition.GetComponentInChildren<SpriteRenderer>();

        var docMObj = map.transform.Cast<Transform>().First(child => child.CompareTag("DocM"));
        if (docMObj != null) docM = docMObj.GetComponent<DocM>();
        // A DocM with an empty path is disabled, and the Tick methods then skip it.
        if (docM != null && docM.data.path.Count == 0)  docM.gameObject.SetActive(false);
        else if (docM != null && docM.data.path.Count != docM.data.orientations.Count) Debug.LogError("Path and orientations lists should be the same length");

        startGridPos = tilemap.WorldToCell(startPosition.position);
        endGridPos = tilemap.WorldToCell(endPosition.position);
    }

	/// <summary>
	/// An analytics failure is logged and does not stop the move to the next level.
	/// </summary>
	public void GiveNote(int note)
    {
	    try
	    {
		    if (levelData != null)
			    Analytics.LevelNote(levelData, note);
	    }
	    catch (Exception ex)
	    {
		    Debug.LogException(ex);
	    }
        FadeOut(() => GameData.gotoNextLevel());
    }

	public void GotoNextLevel()
    {
        FadeOut(() => GameData.gotoNextLevel());
    }

	/// <summary>
	/// Unsubscribes while the capsule flies, so that touching it again does not count it twice. It
	/// re-subscribes after the capsule is hidden and put back at its original place.
	/// </summary>
	private void takeCollectible(TriggerScript col)
	{
        // deactivate the collectible when its animation is over
        col.OnTrigger -= takeCollectible;

		Vector2 initialPos = col.transform.position;
        col.AnimateOverTime01(0.5f, i =>
        {
	        // Over 0.5 s the capsule moves toward the exit along the RewindEase2 curve.
	        col.transform.position = Vector2.Lerp(initialPos, endPosition.position, Tweens.RewindEase2(i));
            if (i == 1)
            {
                col.gameObject.SetActive(false);
                col.transform.position = initialPos;
                col.OnTrigger += takeCollectible;
            }
        });

        remainingCollectibles--;
        updateEndColor();
	}

	/// <summary>
	/// Opens the exit only when no collectibles remain: the exit gets alpha 0.8, plays its opening
	/// animation once and loses its collider.
	/// </summary>
	private void updateEndColor()
	{
		if (remainingCollectibles == 0)
		{
			// update color
			var endColor = endPosition.GetComponentInChildren<SpriteRenderer>();
			endColor.color = new Color
			{
				r = endColor.color.r,
				g = endColor.color.g,
				b = endColor.color.b,
				a = 0.8f,
			};

			// trigger opening animation
			var selfAnimated = endPosition.GetComponentInChildren<SelfAnimated>();
			selfAnimated.PlayOnce("opening", 0.25f);
			selfAnimated.GetComponent<SpriteRenderer>().color = endColor.color;
			selfAnimated.GetComponent<Collider2D>().enabled = false;
		}
	}

	/// <summary>
	/// A clone gets the same list instances as the hero, so the turns the hero records later are
	/// visible to every clone.
	/// </summary>
	private GameObject createClone()
    {
        var clone = heroPool.Spawn();
        clone.transform.position = tilemap.CellToWorld(startGridPos) + START_POS_OFFSET;
        clone.transform.SetParent(clones.transform, true);

        var follower = clone.gameObject.AddComponent<PathFollower>();
        follower.path = path;
        follower.orientations = orientations;
        follower.teleportations = teleportations;
        follower.UpdateOrientation(initialOrientation);

        var sprite = clone.gameObject.GetComponent<SpriteRenderer>();
        // Sort order 1 draws the clone above sprites left at the default order.
        sprite.sortingOrder = 1;

        return clone;
    }

	private FollowHero createDialog(DialogLineData line)
    {
        var speech = speechPool.Spawn();
		var speechText = speech.GetComponentInChildren<Text>();
        speechText.text = line.text;

		switch(line.talker)
        {
	        case DialogTalker.Doc:
		        speechText.color = docTalkColor;
		        break;
	        case DialogTalker.Doc2:
		        speechText.color = doc2TalkColor;
		        break;
	        case DialogTalker.Echo:
		        speechText.color = echoTalkColor;
		        break;
        }

        return speech.GetComponent<FollowHero>();
    }

	/// <summary>
	/// Ticks are serialized through checksDone: the moves of a turn run only after the checks of
	/// the previous turn have resolved. A lost level ignores Ticks.
	/// </summary>
	public void Tick(float turnDuration)
	{
		if (IsLost) {
			return;
		}

		// each doc-m should know its next position in a list
		// if hero death => trigger end conditions and stop propagation.

		if (checksDone == null)
			checksDone = Promise.Resolved();

        if (Started)
        {
            checksDone.Then(() =>
            {
	            turnCount++;
                // each character moves its position if possible
                if (!IsOver) TickHero(turnDuration);
                TickDocMMoves();
                TickClonesMoves();
	            TickDoors();
				TickMolecularDisassemblers();

				// update animations and rewind time if needed
				if (turnCount % turnBeforeLoop == 0) RewindTime(turnDuration);
                else ResumeAnimations();

                // do end check if need

                checksDone = new Promise();
                // The delay is given in milliseconds, hence the factor of 1000. Checks run after
                // the turn's movement has played; after a win, further Ticks are chained, up to
                // afterWonCounter of them.
                this.setTimeout(() => { 
					var lights = FindObjectsOfType<DynamicLight>();
					foreach (var light in lights) light.Rebuild();
					DoChecks((Promise)checksDone);
					if (IsWon && afterWonCounter > 0) {
						afterWonCounter--;
						Tick(Constants.TURN_DURATION);
					}
				}, turnDuration * 1000);

                // Update uses this to compute progress and to pause animations when the turn ends.
                nextTurnTime = Time.time + turnDuration;
            }).Catch(Debug.LogError);
        }
	}

    /// <summary>
    /// Runs the end-condition check before and after walkers update their orientation, so the sight
    /// test sees both the old and the new facing. It then resolves the promise that Tick is waiting
    /// on.
    /// </summary>
    public void DoChecks(Promise checksDone = null) {
        // Collision checks between hero and docm
        if (!IsOver) CheckEndConditions(heroMove.EndPosition, heroMove.LastPosition);
        TickDocMOrientation();
        TickClonesOrientation();

        // Collision checks between hero and docm
        if (!IsOver) CheckEndConditions(heroMove.EndPosition, heroMove.LastPosition);

		// resolve the promise to allow the next tick
		if (checksDone != null && checksDone.CurState != PromiseState.Resolved)
			checksDone.Resolve();
    }

	/// <summary>
	/// Spawns one more clone, which replays the path from index 0, restarts the collectible
	/// animators and reassigns the dialog bubbles to the new set of walkers.
	/// </summary>
	private void RewindTime(float turnDuration)
	{
		createClone();
		InitAnimations(turnDuration);
		ResumeAnimations();
        updateDialogTexts();
	}

	/// <summary>
	/// A door opens when any walker ends the turn on its trigger cell. It closes when nobody is on
	/// the trigger, and it is told whether someone is standing in the doorway. A trigger that is
	/// still occupied while the door is already open changes nothing.
	/// </summary>
	private void TickDoors()
	{
		var entities = FindWalkersEndTurnPositions();
		var doors = mapObjects.transform.GetComponentsInChildren<DriverDoor>();
		foreach (var door in doors)
		{
			bool anyWalkerIsOnTrigger = entities.Exists(w =>
			{
				var walkerCell = tilemap.WorldToCell(w.endPosition);
				var triggerCell = tilemap.WorldToCell(door.trigger.transform.position);
				return walkerCell == triggerCell;
			});

			if (anyWalkerIsOnTrigger && !door.isOpen)
			{
				door.TriggerDoor(true);
				continue;
			}

			if (!anyWalkerIsOnTrigger)
			{
				if (door.isOpen || door.isFreezingSomeone)
				{
					// tell the door whether someone is on it when closing
                    var anyWalkerIsOnDoor = entities.Exists(w =>
                    {
                        var walkerCell = tilemap.WorldToCell(w.endPosition);
                        var doorCell = tilemap.WorldToCell(door.door.transform.position);
                        return walkerCell == doorCell;
                    });

					door.TriggerDoor(false, anyWalkerIsOnDoor);
				}
				continue;
			}
		}
	}

	private void TickMolecularDisassemblers()
	{
		// Only the hero uses disassemblers here, and only the first trigger matching its cell is
		// used. The hero is sent to the next sibling trigger; clones replay this through the
		// teleport list.
		var mds = GameObject.FindGameObjectsWithTag("MolecularDisassembler");
		foreach (var md in mds)
		{
			foreach (Transform trigger in md.transform) {
				var heroGridPos = tilemap.WorldToCell(heroMove.EndPosition);
				var triggerGridPos = tilemap.WorldToCell(trigger.position);

				if (heroGridPos == triggerGridPos)
				{
					var origin = trigger.position;
					var nextTp = getNextTP(md.transform, trigger).position;
					heroMove.TeleportTo(nextTp + START_POS_OFFSET - new Vector3(0.5f, 0.5f, 0f));
					AnimateTP(origin, nextTp, hero.transform);
					teleportations.Add(origin + START_POS_OFFSET - new Vector3(0.5f, 0.5f, 0f));
					return;
				}
			}
		}

		// Adds null when no teleport happened, so the list still gets one entry for this turn.
		teleportations.Add(null);
	}

	/// <summary>
	/// Does nothing for an inactive entity. Otherwise it plays a pooled beam effect and squashes
	/// the entity's scale down and back up over one turn. The effect is returned to the pool when
	/// it ends.
	/// </summary>
	private void AnimateTP(Vector3 origin, Vector3 destination, Transform entity)
	{
		if (!entity.gameObject.activeSelf) return;

		var tpvfxgo = tpVfxPool.Spawn();
		var driverTpvfx = tpvfxgo.GetComponent<DriverTPVFX>();
		driverTpvfx.from = origin;
		driverTpvfx.to = destination;
		driverTpvfx.Animate(Constants.TURN_DURATION,
			k => entity.localScale = new Vector2(1 - k.Yoyo(Easing.Linear), 1 - k.Yoyo(Easing.CubicOut)),
			() => tpVfxPool.Recycle(tpvfxgo)
		);
	}

	/// <summary>
	/// Triggers form a ring in sibling order; with 3 children, index 2 wraps to index 0.
	/// </summary>
	private Transform getNextTP(Transform molecularDisassembler, Transform currentTP)
	{
		return molecularDisassembler.GetChild((currentTP.GetSiblingIndex() + 1) % molecularDisassembler.childCount);
	}

    private void TickClonesMoves()
    {
        if (clones == null) return;

        foreach (Transform child in clones.transform)
        {
            var clone = child.GetComponent<PathFollower>();
			clone.TickTurn(AnimateTP, isHolomurWorld);
		}
    }

    private void TickDocMMoves()
    {
        if (docM == null || !docM.gameObject.activeSelf) return;
        docM.TickTurn(turnCount, turnBeforeLoop, docMParent.transform, START_POS_OFFSET - new Vector3(0.5f, 0.5f, 0), AnimateTP, isHolomurWorld);
    }

    private void TickClonesOrientation()
    {
        if (clones == null) return;

        foreach (Transform child in clones.transform)
        {
            var clone = child.GetComponent<PathFollower>();
            clone.UpdateOrientation();
        }
    }

    private void TickDocMOrientation()
    {
        if (docM == null || !docM.gameObject.activeSelf) return;
        docM.UpdateOrientation();
    }

    /// <summary>
    /// Records the hero's end position and next orientation for the clones before resolving the
    /// move; returns null when there is no mover.
    /// </summary>
    private Vector3? TickHero(float turnDuration)
    {
        if (heroMove != null)
        {
	        var pos = heroMove.EndPosition;
            var orientation = heroMove.NextOrientation;
            orientations.Add(orientation);
            path.Add(pos);
            heroMove.ResolveTurn(turnDuration, isHolomurWorld);
            return pos;
        }
        return null;
    }

	/// <summary>
	/// Sends analytics, which are capped at 200 path characters and log instead of throwing. It
	/// shows the clear screen, saves the score and records one final hero turn. It then freezes the
	/// hero and slowly enlarges the visible speech text.
	/// </summary>
	private void TriggerWin()
    {
	    try
		{
		    if (levelData != null)
		    {
			    var path = Analytics.serializePath(this.path);
			    Analytics.LevelCompleted(levelData,
				    $"{{\"1\":[\"turnCount\", {turnCount}],\"2\":[\"duration\", {Time.timeSinceLevelLoad}],\"3\":[\"restartCount\", {GameData.restartCount}],\"4\":[\"path\", \"{path.Truncate(200)}\"]}}");
		    }
	    }
	    catch (Exception ex)
	    {
		    Debug.LogException(ex);
	    }

		levelClear.SetActive(true);
	    tipsTextDriver.gameObject.SetActive(false);

        GameData.saveScore(GameData.getCurrentMode(), GameData.currentLevel, turnCount);
        GameData.incrementTurnCount(turnCount);

        this.TickHero(Constants.TURN_DURATION);

        joystickUpdater.HideControllers();
        heroMove.FreezeMoves();
        heroMove.FadeOut();
		dialogs.transform.Cast<RectTransform>().Where(s => s.gameObject.activeSelf).ToList().ForEach(speech =>
		{
            this.AnimateOverTime01(0.3f, i =>
            {
                var text = speech.GetComponentInChildren<Text>();
                // Each frame lerps from the current size, so the text grows toward 40 over 0.3 s.
                text.fontSize = Mathf.RoundToInt(Mathf.Lerp(text.fontSize, 40, i));
			});
		});
    }

	/// <summary>
	/// Activating the paradox object makes IsLost true. That stops Tick and starts the restart
	/// handling in Update, which also resets the pitch raised here.
	/// </summary>
	private void TriggerLose(Transform clone)
    {
	    try
		{
		    if (levelData != null)
		    {
			    var path = Analytics.serializePath(this.path);
			    Analytics.LevelFailed(levelData, GameData.restartCount,
				    $"{{\"1\":[\"turnCount\", {turnCount}],\"2\":[\"duration\", {Time.timeSinceLevelLoad}],\"3\":[\"restartCount\", {GameData.restartCount}],\"4\":[\"path\", \"{path.Truncate(200)}\"]}}");
		    }
	    }
	    catch (Exception ex)
	    {
		    Debug.LogException(ex);
	    }

		clone.GetComponent<PathFollower>().surprise();
		heroMove.FreezeMoves();
        paradox.SetActive(true);
        restartCooldown = Time.time + 0.5f;
        GameData.incrementTurnCount(turnCount);
        // Alter pitch
        if (AudioScript.source != null)
	        AudioScript.source.pitch = 1.5f;
    }

	/// <summary>
	/// turnOffset moves the look-ahead along the walkers' recorded paths; the calls in this class
	/// use 0.
	/// </summary>
	private void CheckEndConditions(Vector3 heroPos, Vector3 heroPrevPos, int turnOffset = 0)
    {
        if (heroMove == null) return;

        var lastHeroGridPos = tilemap.WorldToCell(heroPos);
        var lastHeroPrevGridPos = tilemap.WorldToCell(heroPrevPos);

        checkLoseConditions(lastHeroGridPos, lastHeroPrevGridPos, turnOffset);

        // if the hero is on the end position => finished
        checkWinConditions(lastHeroGridPos);
    }

	/// <summary>
	/// A win needs the hero on the exit cell with no capsules left. Standing on the exit with
	/// capsules left replaces the first visible speech bubble with a reminder and reports it.
	/// </summary>
	private void checkWinConditions(Vector3Int lastHeroGridPos)
    {
	    if (!IsOver && lastHeroGridPos.Equals(endGridPos) && remainingCollectibles <= 0)
	    {
		    TriggerWin();
		    return;
	    }

	    // Display end-level message if need to collect capsules
	    if (lastHeroGridPos.Equals(endGridPos) && remainingCollectibles > 0)
	    {
		    var speech = dialogs.transform.Cast<RectTransform>().Where(s => s.gameObject.activeSelf);
		    if (speech.Count() > 0)
			    speech.First().GetComponentInChildren<Text>().text = "Il reste des capsules à collecter";
            try
            {
                if (levelData != null)
                    Analytics.CapsuleLeft(levelData);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }
    }

	/// <summary>
	/// Uses each spotter's current cell and its cell for the next turn. The hero loses by landing
	/// on a spotter's next cell, or by swapping cells with it.
	/// </summary>
	private void checkLoseConditions(Vector3Int heroCurrGridPos, Vector3Int heroPrevGridPos, int turnOffset = 0)
    {
		// gather walkers
	    FindSpotters(ref entityList);

	    foreach (var clone in entityList)
	    {
		    var follower = clone.GetComponent<PathFollower>();
		    var animated = clone.GetComponent<SelfAnimated>();
		    var clonePreNextPos = tilemap.WorldToCell(follower.GetPosition(follower.turn + 1 + turnOffset));
		    var clonePreCurrPos = tilemap.WorldToCell(follower.GetPosition(follower.turn + turnOffset));

		    // get the current animation
		    var directionX = 0;
		    var directionY = 0;
		    if (animated.gameObject.activeSelf && animated.currentAnimation != null)
		    {
			    directionX = animated.currentAnimation.Contains("LEFT") ? -1 : animated.currentAnimation.Contains("RIGHT") ? 1 : 0;
			    directionY = animated.currentAnimation.Contains("DOWN") ? -1 : animated.currentAnimation.Contains("UP") ? 1 : 0;
            }

		    if (heroCurrGridPos == clonePreNextPos
		        || heroPrevGridPos == clonePreNextPos && clonePreCurrPos == heroCurrGridPos)
		    {
			    TriggerLose(clone);
			    return;
		    }

		    // another end condition for case when a clone is looking right to you
		    // in a closed space (hero are not colliding the clone but the clone can see it)
			for (int i = 0; i < 3; i++)
		    {
			    var seekingPos = clonePreNextPos + new Vector3Int(directionX * i, directionY * i, 0);
			    if (!heroCanSeeAt(seekingPos)) break;
			    if (heroCurrGridPos == seekingPos) { TriggerLose(clone); return; }
		    }
	    }
    }

    /// <summary>
    /// Refills the caller's list rather than creating a new one: all clone children and the active
    /// DocM walkers.
    /// </summary>
    private void FindSpotters(ref List<Transform> list)
    {
        list.Clear();
        if (clones != null)
            list.AddRange(clones.transform.Cast<Transform>().ToList());
        
        list.AddRange(docM.docs.Where(pf => pf.gameObject.activeSelf).Select(pf => pf.transform));
    }

    /// <summary>
    /// Clones, active DocM walkers and the hero, each with its position at the end of the turn;
    /// doors test these positions.
    /// </summary>
    private List<WalkerEndPosition> FindWalkersEndTurnPositions()
    {
	    var walkers = new List<WalkerEndPosition>();
	    walkers.AddRange(clones.transform.GetComponentsInChildren<PathFollower>().Select(pf => new WalkerEndPosition() { walker = pf.gameObject, endPosition = pf.GetEndPosition() }));
		walkers.AddRange(docM.docs.Where(pf => pf.gameObject.activeSelf).Select(pf => new WalkerEndPosition() { walker = pf.gameObject, endPosition = pf.GetEndPosition() }));
		walkers.Add(new WalkerEndPosition() { walker = heroMove.gameObject, endPosition = heroMove.EndPosition });
	    return walkers;
    }

	/// <summary>
	/// A move also needs that no freezing door holds the hero's current cell.
	/// </summary>
	private bool heroCanWorldWalkAt(Vector3 nextPos, Vector3 currPos) => heroCanWalkAt(tilemap.WorldToCell(nextPos)) && !isHeroStuckByADoor(currPos);
	private bool heroCanWalkAt(Vector3Int pos) => (isGround(pos) || isHolomur(pos)) && isDoorOpen(pos);
	private bool heroCanSeeAt(Vector3Int pos) => tilemap.GetColliderType(pos) == Tile.ColliderType.None && isDoorOpen(pos);
	/// <summary>
	/// Ground has no collider and an untinted tile; a holomur has a collider and a tinted tile, so
	/// the two tests exclude each other. Sight ignores tint.
	/// </summary>
	private bool isGround(Vector3Int pos) => tilemap.GetColliderType(pos) == Tile.ColliderType.None && tilemap.GetColor(pos) == UnityEngine.Color.white;
	public bool isHolomur(Vector3Int pos) => tilemap.GetColliderType(pos) != Tile.ColliderType.None && tilemap.GetColor(pos) != UnityEngine.Color.white;
	public bool isHolomurWorld(Vector3 pos) => isHolomur(tilemap.WorldToCell(pos));

	/// <summary>
	/// Door objects keep the blocking piece as child index 1; a cell is blocked while that child's
	/// collider is enabled.
	/// </summary>
	private bool isDoorOpen(Vector3Int pos)
	{
		foreach (Transform obj in mapObjects.transform) {
			if (obj.CompareTag("Door"))
			{
				var objGridPos = tilemap.WorldToCell(obj.GetChild(1).position);
				if (objGridPos == pos && obj.GetChild(1).GetComponent<Collider2D>().enabled) return false;
			}
		}
		return true;
	}

	private bool isHeroStuckByADoor(Vector3 currPos)
	{
		return mapObjects.transform.GetComponentsInChildren<DriverDoor>().Where(driver => driver.isFreezingSomeone && tilemap.WorldToCell(currPos) == tilemap.WorldToCell(driver.door.transform.position)).Count() > 0;
	}

	/// <summary>
	/// Doc2 lines are pinned to the active DocM walkers, newest first. Doc and Echo lines are
	/// handled up to one per completed loop.
	/// </summary>
	private void updateDialogTexts()
	{
        // dynamic doc-m text
        var docs = docM.docs.Where(pf => pf.gameObject.activeSelf).Select(pf => pf.gameObject).Reverse().ToArray();
        var docm2Dialogs = dialogLines.Where(dld => dld.talker == DialogTalker.Doc2).ToArray();
		for(int i = 0; i < docs.Length && i < docm2Dialogs.Length; i++)
        {
            var doc = docs[i];
            docm2Dialogs[i].speech.target = doc;
            docm2Dialogs[i].speech.transform.position = doc.transform.position;
        }

        // dynamic Hero Echo text
        var heroClones = this.clones.transform.Cast<Transform>().Where(pf => pf.gameObject.activeSelf).Select(pf => pf.gameObject).Reverse().ToList();
        // The list is the reversed active clones followed by the hero. Doc lines take index 1 and
        // remove it. For example, with clones C1, C2, C3 the list is [C3, C2, C1, hero], and
        // successive Doc lines go to C2, then C1, then the hero.
        heroClones.Add(hero);

        var echoTargets = this.echoTargets.ToList();
        echoTargets.Reverse();

        var docHDialogs = dialogLines.Where(dld => dld.talker == DialogTalker.Doc || dld.talker == DialogTalker.Echo).ToArray();
        for (int i = 0; i < docHDialogs.Length && i < turnCount / turnBeforeLoop; i++)
        {
            var dialog = docHDialogs[i];
            if (dialog.talker == DialogTalker.Doc && heroClones.Count > 1)
            {
                var hclone = heroClones[1];
                heroClones.RemoveAt(1);

                dialog.speech.target = hclone;
                dialog.speech.transform.position = hclone.transform.position;
            }
            else if (dialog.talker == DialogTalker.Echo && echoTargets.Count > 0)
            {
                var echo = echoTargets[0];
                echoTargets.RemoveAt(0);
                // An Echo line also removes one hero entry, so the next Doc line skips a clone.
                heroClones.RemoveAt(1);

                dialog.speech.target = echo;
                dialog.speech.transform.position = echo.transform.position;
            }
        }
    }

	/// <summary>
	/// The check ignores case and only looks at how the name starts; anything else, empty included,
	/// means Doc.
	/// </summary>
	private DialogTalker GetTalker(string name)
    {
		if (name.ToLower().StartsWith("doc2")) return DialogTalker.Doc2;
		if (name.ToLower().StartsWith("echo")) return DialogTalker.Echo;
		return DialogTalker.Doc;
	}

	/// <summary>
	/// Shows again every Collectible-tagged child of mapObjects that was hidden after pickup.
	/// </summary>
	private void reactivatePickedCollectibles()
    {
        foreach (Transform obj in mapObjects.transform)
        {
            if (obj.CompareTag("Collectible") && !obj.gameObject.activeSelf)
                obj.gameObject.SetActive(true);
        }
    }

    public void InitAnimations(float turnDuration)
    {
        if (mapObjects == null) return;
        // Synchro2D : Collectible rotation around animation
        var animators = mapObjects.GetComponentsInChildren<Animator>();
        foreach (var animator in animators)
        {
            // The third argument is a normalized time, so each loop restarts the idle animation at
            // turnBeforeLoop * turnDuration cycles.
            animator.Play("CollectibleIddle", 0, turnBeforeLoop * turnDuration);
        }
    }

    /// <summary>
    /// Called between turns: animators go into playback mode, self-animated objects stop, and the
    /// pause overlay is shown, which also stops the shader time in Update.
    /// </summary>
    private void PauseAnimations()
    {
        if (mapObjects != null)
        {
            var animators = mapObjects.GetComponentsInChildren<Animator>();
            foreach (var animator in animators)
	        {
                animator.StartPlayback();
            }

            var animateds = mapObjects.GetComponentsInChildren<SelfAnimated>();
            foreach (var animated in animateds)
			{
                animated.animate = false;
            }
        }
        var heroAnimated = hero.GetComponent<SelfAnimated>();
        heroAnimated.Pause();

        if (clones != null)
        {
            var cloneAnimateds = clones.GetComponentsInChildren<SelfAnimated>();
            foreach (var cloneAnimated in cloneAnimateds)
	        {
                cloneAnimated.Pause();
            }
        }

        if (docMParent != null)
        {
            var docMAnimateds = docMParent.GetComponentsInChildren<SelfAnimated>();
            foreach (var docAnimated in docMAnimateds)
	        {
                docAnimated.Pause();
            }
        }

        if (pause != null)
            pause.enabled = true;
    }

    /// <summary>
    /// Mirror of PauseAnimations, run while a turn plays.
    /// </summary>
    private void ResumeAnimations()
    {
        var heroAnimated = hero.GetComponent<SelfAnimated>();
        heroAnimated.Resume();

        if (clones != null)
        {
            var cloneAnimateds = clones.GetComponentsInChildren<SelfAnimated>();
            foreach (var cloneAnimated in cloneAnimateds)
			{
                cloneAnimated.Resume();
            }
        }

        if (docMParent != null)
        {
            var docMAnimateds = docMParent.GetComponentsInChildren<SelfAnimated>();
			foreach (var docAnimated in docMAnimateds)
			{
                docAnimated.Resume();
            }
        }

        if (mapObjects != null)
        {
            var animators = mapObjects.GetComponentsInChildren<Animator>();
			foreach (var animator in animators)
	        {
                animator.StopPlayback();
            }

            var animateds = mapObjects.GetComponentsInChildren<SelfAnimated>();
			foreach (var animated in animateds)
			{
                animated.animate = true;
            }
        }

        if (pause != null)
            pause.enabled = false;
    }
    /// <summary>
    /// Builds a box two cells long from the position along the orientation, with a negative size
    /// for DOWN and LEFT, and returns an enumerator over it; UP is also the default case.
    /// </summary>
    private UnityEngine.BoundsInt.PositionEnumerator getConflictPositions(Vector3Int position, Orientation orientation)
	{
		switch (orientation)
		{
			case Orientation.DOWN:
				return new BoundsInt(position.x, position.y, position.z, 1, -2, 1).allPositionsWithin;
			case Orientation.LEFT:
				return new BoundsInt(position.x, position.y, position.z, -2, 1, 1).allPositionsWithin;
			case Orientation.RIGHT:
				return new BoundsInt(position.x, position.y, position.z, 2, 1, 1).allPositionsWithin;
			case Orientation.UP:
			default:
				return new BoundsInt(position.x, position.y, position.z, 1, 2, 1).allPositionsWithin;
		}
    }
}
