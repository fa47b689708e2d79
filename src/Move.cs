/*
 * Moves a character one tile per turn on a grid and animates the step between turns. Each frame,
 * Update turns keyboard axes or the first touch near an on-screen joystick into a planned
 * orientation. It also slides the sprite toward EndPosition and asks gameRules to Tick once a
 * turn's duration has passed. ResolveTurn commits the plan, computes the next tile with
 * planPosition and canWalk, and restarts the clock, so it shares the position fields, the
 * orientations and lastTurnTime with Update. MoveHelpers picks the walk or stop clip and places
 * the torch and shadow for a direction.
 */
using System;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;



// Script permettant de gerer le deplacement du personnage
public class Move : MonoBehaviour
{	
	#region Editor parameters

	[SerializeField]
	public int playerId = 1;

	[SerializeField]
	public float movesPerTurn = 1.0f;
	/// <summary>
	/// Decides whether a step from currentPosition to nextPosition is allowed; planPosition treats
	/// a null delegate as a refusal.
	/// </summary>
	public delegate bool CanWalk(Vector3 nextPosition, Vector3 currentPosition);
	public CanWalk canWalk;

	[SerializeField]
	public Tilemap tilemap;

	[SerializeField]
	public float pauseButtonTouchSize = 40; //size of the joystick moreover the position of the joystick will be realigned to the middle
	public float deadZone = 15;


	public GameObject character;
	#endregion


	#region public variables

	public Orientation NextOrientation {
		get {
			return orientation;
		}
	}

	public Orientation PlannedOrientation {
		get {
			return plannedOrientation;
		}
	}

	/// <summary>
	/// Falls back to the transform position while the field still holds the uninitialized sentinel.
	/// </summary>
	public Vector3 EndPosition {
		get {
			return endPosition != uninitialized ? endPosition : transform.position;

		}
		set {
			endPosition = value;
		}
	}
	public Vector3 LastPosition {
		get {
			return lastPosition != uninitialized ? lastPosition : transform.position;
		}
		set {
			lastPosition = value;
		}
	}

	public int Horizontal {
		get {
			return horizontal;		
		}
	}

	public int Vertical {
		get {
			return vertical;
		}
	}

	public Vector2 TouchOrigin {
		get {
			return joystickCenter;
		}
	}
	#endregion

	#region private variables
	SelfAnimated anim;
	SpriteRenderer characterSpriteRenderer;

	private int horizontal = 0;
	private int vertical = 0;
	private Vector3 lastPosition = uninitialized;
	private Vector3 endPosition = uninitialized;
	/// <summary>
	/// Where the sprite was when the last turn began; Update interpolates from here, so a step
	/// started mid-animation does not jump.
	/// </summary>
	private Vector3 lastVisualPosition = default(Vector3);
	/// <summary>
	/// Set only by TeleportTo and cleared by ResolveTurn; while set, Update moves the sprite in two
	/// phases.
	/// </summary>
	private Vector3? teleportationOrigin = null;

	bool endPositionIsHolomur;

	/// <summary>
	/// Negative until the first ResolveTurn, which makes moveProgress read as finished.
	/// </summary>
	private float lastTurnTime = -1;


	private GameObject torch;
	private GameObject shadow;

	private Orientation orientation;
	private Orientation plannedOrientation = Orientation.NONE;

	/// <summary>
	/// Sentinel for unset; compared by value, so a real position equal to it would also count as
	/// unset.
	/// </summary>
	private static Vector3 uninitialized = new Vector3 (-777, -777, -777);

	public JoystickUpdater joystickUpdater;
	public DriverMenu menuDriver;
	public CanvasScaler canvasScaler;


	private Vector2 joystickCenter = - Vector2.one;

	public GameRules gameRules;

	/// <summary>
	/// Once FreezeMoves sets it, Update returns at once; nothing here clears it.
	/// </summary>
	private bool freeze = false;

	#endregion

	#region Monobehavior inherit

	void Awake ()
	{
		anim = character.GetComponent<SelfAnimated> ();
		// Torch and shadow must be the character's first and second children.
		torch = character.transform.GetChild(0).gameObject;
		shadow = character.transform.GetChild(1).gameObject;
		characterSpriteRenderer = character.GetComponent<SpriteRenderer>();
	}
	/// <summary>
	/// Becomes true when input is let go, so holding a direction into a wall stops ticking.
	/// </summary>
	bool releasedInput = false;

	// Update is called once per frame
	void Update ()
	{
		if (freeze)
			return;

		// Fraction of the turn elapsed; e.g. if TURN_DURATION were 0.25, 0.1 s after the turn
		// began gives 0.4.
		float moveProgress = lastTurnTime < 0 ? 1.0f : (Time.time - lastTurnTime) / Constants.TURN_DURATION;

		var touching = UpdateInput (moveProgress);

		// When idle, a newly planned direction is shown at once, before the turn that acts on it.
		if (orientation == Orientation.NONE && plannedOrientation != Orientation.NONE) {
			displayOrientation (plannedOrientation);
			if (anim != null)
				anim.Resume ();
		}

		if (teleportationOrigin.HasValue) {
			// While teleporting, up to 0.5 the sprite moves toward the origin (at 0.3 it is 30
			// percent of the way there), and past 0.5 it sits on the destination.
			character.transform.position = moveProgress <= 0.5f ? Vector3.Lerp (lastVisualPosition, teleportationOrigin.Value, Math.Min (moveProgress, 1.0f)) : EndPosition;
		} else {
			character.transform.position = Vector3.Lerp (lastVisualPosition, EndPosition, Math.Min (moveProgress, 1.0f));
		}

		if (endPositionIsHolomur) {
			// Alpha eases toward 0.45 on a holomur tile and toward 1 elsewhere, by a factor that
			// grows with moveProgress.
			characterSpriteRenderer.color = new Color (1.0f, 1.0f, 1.0f, Mathf.Lerp (characterSpriteRenderer.color.a, 0.45f, TweenCore.Easing.CubicIn (moveProgress)));
		} else {
			characterSpriteRenderer.color = new Color (1.0f, 1.0f, 1.0f, Mathf.Lerp (characterSpriteRenderer.color.a, 1.0f, TweenCore.Easing.CubicIn (moveProgress)));
		}


		if (moveProgress >= 1.0f) {

			var continuousMoveInWall = IsContinuousMoveInWall(touching);
			joystickUpdater.Highlight(null);
			if (!continuousMoveInWall) {
				// In stepByStepMode a held or pressed input is needed to tick; a continuous push
				// into a wall never ticks.
				if (touching || !GameData.stepByStepMode) {
					releasedInput = false;
					gameRules.Tick (Constants.TURN_DURATION);
				}
			}
		}


	}

	private bool IsContinuousMoveInWall(bool touching) {
		if (!touching)
			releasedInput = true;

		bool continuousMove = false;
		// A wall push requires input held since the last Tick, in the current direction, with
		// planPosition unable to leave EndPosition.
		if (!releasedInput && orientation != Orientation.NONE && plannedOrientation == orientation) {
			if (planPosition(tilemap, plannedOrientation, EndPosition, canWalk) == EndPosition) {
				continuousMove = true;
				releasedInput = false;
			}

		}
		return continuousMove;
	}

	Vector3 ScreenToWorld(float x, float y) {
		var camera = Camera.current;
		var screenSpace = camera.WorldToScreenPoint (transform.position);
		return camera.ScreenToWorldPoint(new Vector3(x, camera.pixelHeight - y, screenSpace.z));
	}

	Rect ScreenRect(int x, int y, int w, int h) {
		var p1 = ScreenToWorld (x, y);
		var p2 = ScreenToWorld (x + w, y + h);
		return new Rect (p1.x, p1.y, p2.x - p1.x, p2.y - p1.y);
	}

	void OnDrawGizmos() {
		Gizmos.color = Color.white;
		Gizmos.DrawWireSphere(Camera.main.ScreenToWorldPoint(joystickUpdater.InputStaticScreenPosition),
			Camera.main.ScreenToWorldPoint(new Vector3(Camera.main.WorldToScreenPoint (Vector3.zero).x + pauseButtonTouchSize * canvasScaler.scaleFactor, 0f)).x);
	}

	#endregion
	/// <summary>
	/// Update Orientation with currentInput
	/// </summary>
	/// <returns><c>true</c>, if new input has been captured <c>false</c> otherwise.</returns>
	/// <param name="moveProgress">Move progress.</param>
	bool UpdateInput(float moveProgress) {
		var inputHorizontal = Input.GetAxis ("Horizontal" + playerId);
		var inputVertical = Input.GetAxis("Vertical" + playerId);

		var aButtonDown = inputHorizontal != 0f || inputVertical != 0f;

		if (Input.touchCount > 0 && !menuDriver.IsMenuOpen()) { //only process input when menu is closed
			var t = Input.touches[0];
			//don't capture when a tap is in menu bar (left or right areas)
			if (GameData.tapInMenu(t.position) == false) {
				/* We need to calculate the new touch input:
				 * - Input is unchanged when the player touches near the joystick origin
				 * - A touch *IN* the button counts as input without changing the direction
				 * - Otherwise, the input is the offset of the touch from the joystick origin
				 */

				joystickCenter = joystickUpdater.InputStaticScreenPosition;

				var mag = Vector2.Distance(t.position, joystickCenter);
				// Touches beyond the button plus the dead zone steer by their offset, touches on
				// the button press without steering, and the ring between gives nothing; e.g. size
				// 40, dead zone 15 and scale 1 steer past 55 pixels and press under 40.
				if (mag > (pauseButtonTouchSize + deadZone) * canvasScaler.scaleFactor) { 
					inputHorizontal = t.position.x - joystickCenter.x;
					inputVertical = t.position.y - joystickCenter.y;

					aButtonDown = true;

				} else if(mag < pauseButtonTouchSize * canvasScaler.scaleFactor) {

					aButtonDown = true;
				}
			}
		}

		//do not allow diagonal moves
		horizontal = Mathf.Abs (inputHorizontal) > Mathf.Abs (inputVertical) ? Math.Sign(inputHorizontal) : 0;
		vertical = Mathf.Abs (inputVertical) > Mathf.Abs (inputHorizontal) ? Math.Sign(inputVertical) : 0; 

		if (horizontal > 0)
			plannedOrientation = Orientation.RIGHT;
		else if (horizontal < 0)
			plannedOrientation = Orientation.LEFT;
		else if (vertical > 0)
			plannedOrientation = Orientation.UP;
		else if (vertical < 0)
			plannedOrientation = Orientation.DOWN;
		else if (Input.GetKeyDown (KeyCode.Space))
			aButtonDown = true;
		else if (orientation != Orientation.NONE) {
			
			// With no input during a move the plan is dropped, but once the move has finished an
			// existing plan is kept.
			if (moveProgress < 1f)
				plannedOrientation = Orientation.NONE;
		}

		return aButtonDown;
	}
	public void FreezeMoves() {
		freeze = true;
	}


	#region publicAPI
	public void ResolveTurn(float turnDuration, IsHolomur IsHolomur) {
		// Reading input at progress 1 refreshes the plan without clearing it.
		UpdateInput (1.0f);
		lastVisualPosition = character.transform.position;
		// LastPosition is updated before planPosition reads it, so the step starts from the tile
		// just reached.
		lastPosition = EndPosition;

		displayOrientation (plannedOrientation);
		endPosition = planPosition (tilemap, plannedOrientation, LastPosition, canWalk);

		if (EndPosition != LastPosition) {
			if (anim != null)
				anim.Resume ();

		} else {
			if (anim != null)
				anim.Pause ();
		}

		lastTurnTime = Time.time;
		orientation = plannedOrientation;
		plannedOrientation = Orientation.NONE;
		teleportationOrigin = null;

		// Checked on the new target, so Update fades the sprite during the step into it.
		endPositionIsHolomur = IsHolomur (EndPosition);

		joystickUpdater.Highlight (orientation);
	}
		
	public static Vector3 planPosition(Tilemap tilemap, Orientation orientation, Vector3 currentPos, CanWalk canWalk) {
		var nextPos = currentPos;

		//calcule v(t+1)
		switch (orientation) {
		case Orientation.UP:
			nextPos += Vector3.up;
			break;

		case Orientation.DOWN:
			nextPos += Vector3.down;
			break;

		case Orientation.LEFT:
			nextPos += Vector3.left;
			break;	


		case Orientation.RIGHT:
			nextPos += Vector3.right;
			break;

		}

		if (canWalk == null || !canWalk (nextPos, currentPos))
			nextPos = currentPos;

		return nextPos;
	}
		
	public void displayOrientation(Orientation o) {
		if (anim != null && torch != null && shadow != null)
			MoveHelpers.displayOrientation (o, anim, torch.transform, shadow.transform);

		if (joystickUpdater != null) {
			joystickUpdater.Highlight (o);
		}
	}

	internal void TeleportTo(Vector3 destination)
	{
		// The sprite first heads for the tile it was moving to, then appears at the destination.
		this.teleportationOrigin = this.EndPosition;
		this.EndPosition = destination;
	}

	internal void FadeOut ()
	{
		// Over 0.4 s the alpha eases from 1 to 0, and the character is deactivated when progress
		// reaches exactly 1.
		AnimationHelper.Animations.AnimateOverTime01 (this, 0.4f, i => {

			characterSpriteRenderer.color = new Color (1.0f, 1.0f, 1.0f, Mathf.Lerp (1.0f, 0f, TweenCore.Easing.CubicIn (i)));

			if (i == 1f)
				character.SetActive (false);
		});
	}

	public delegate bool IsHolomur (Vector3 position);

	#endregion



}


public class MoveHelpers {
	public static void displayOrientation (Orientation o, SelfAnimated anim, Transform torch, Transform shadow) {
		if (anim.gameObject.activeSelf && anim.currentAnimation != null) {
			// NONE turns the current Move clip into its Stop form, e.g. MoveLEFT into StopLEFT;
			// the clip is paused until Move resumes it.
			var nextAnim = o != Orientation.NONE ? "Move" + o.ToString() : anim.currentAnimation.Replace ("Move", "Stop");
			anim.PlayOnce (nextAnim);
			anim.Pause ();
		}
		
		switch (o) {
		case Orientation.UP:
			torch.rotation = Quaternion.Euler (0, 0, 0);
			torch.localPosition = new Vector3 (0.0f, 0.3f, 0.0f);
			shadow.localPosition = new Vector3 (0.0f, -0.385f, 0.0f);
			break;
		
		case Orientation.DOWN:
			torch.rotation = Quaternion.Euler (0, 0, 180);
			torch.localPosition = new Vector3 (-0.19f, -0.12f, 0.0f);
			shadow.localPosition = new Vector3 (0.0f, -0.35f, 0.0f);
			break;
		
		case Orientation.LEFT:
			torch.rotation = Quaternion.Euler (0, 0, 90);
			torch.localPosition = new Vector3 (-0.27f, 0.0f, 0.0f);
			shadow.localPosition = new Vector3 (0.052f, -0.437f, 0.0f);
			break;
		
		case Orientation.RIGHT:
			torch.rotation = Quaternion.Euler (0, 0, -90);
			torch.localPosition = new Vector3 (0.27f, 0.0f, 0.0f);
			shadow.localPosition = new Vector3 (-0.051f, -0.437f, 0.0f);
			break;
		}
	}
}
