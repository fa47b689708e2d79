/*
 * Moves the object along a per-turn list of waypoints, blending from path[turn] to path[turn + 1]
 * by the time elapsed since the last tick. TickTurn advances the turn, records the tick time,
 * starts any teleport animation and asks whether the next position is holomur. UpdatePosition then
 * sets the position and eases the sprite's alpha. When the lists have no entry for the next turn,
 * the object snaps to its final position and fades out. surprise freezes both movement and
 * orientation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PathFollower : MonoBehaviour, IPath
{
	/// <summary>
	/// -1 means no tick yet, so Update leaves the position alone until TickTurn first runs.
	/// </summary>
	private float lastTickTime = -1;
	public int turn = 0;
	[Vector3Path]
	public List<Vector3> path;
	public List<Orientation> orientations;
	/// <summary>
	/// An optional detour point for each turn, where null means a straight move; an empty list
	/// means no teleports at all.
	/// </summary>
	public List<Vector3?> teleportations;
	private SelfAnimated anim;
	private SpriteRenderer spriteRenderer;
	private GameObject torch;
	private GameObject shadow;
	private bool freeze;
	private bool nextPosIsHolomur;

	public void InitInternalRefs()
	{
		// Expects child 0 to be the torch and child 1 the shadow.
		torch = transform.GetChild(0).gameObject;
		shadow = transform.GetChild(1).gameObject;
		anim = GetComponent<SelfAnimated>();
		spriteRenderer = GetComponent<SpriteRenderer>();
	}

	void Awake()
	{
		InitInternalRefs();
		InitPosition();
		UpdateOrientation();
	}

	void Update()
	{
		if (lastTickTime == -1) {
			return;
		}
		UpdatePosition();
	}

	public void UpdatePosition()
	{
		// Progress is elapsed time over the turn duration, so half a turn gives 0.5. It is not
		// capped, but Vector3.Lerp clamps it to 1.
		UpdatePosition((Time.time - lastTickTime) / Constants.TURN_DURATION);
	}

	public void InitPosition()
	{
		if (path != null) {
			transform.position = GetPosition(turn + 1);
		}
	}

	public void UpdatePosition(float moveProgress)
	{
		// No entry for the next turn means the path is over: snap to the last position and fade
		// alpha to 0 over 0.4 s, then deactivate.
		if ((path != null && path.Count <= turn + 1) || (orientations != null && orientations.Count <= turn + 1)) {
			transform.position = GetPosition(turn);
			AnimationHelper.Animations.AnimateOverTime01(this, 0.4f, (f) =>
				{
					spriteRenderer.color = new Color(1, 1, 1, Mathf.Lerp(1, 0, TweenCore.Easing.CubicIn(f)));
					if (f == 1) {
						gameObject.SetActive(false);
					}
				}
			);
		}
		if (freeze || path == null || turn < 0 || orientations == null) {
			return;
		}
		Vector3 start = GetPosition(turn);
		Vector3 end = GetPosition(turn + 1);
		Vector3? tp = GetTeleportation(turn);
		if (tp != null) {
			// For the first half of the turn the object moves toward the teleport point (progress
			// 0.25 puts it a quarter of the way there), then jumps straight to the end.
			transform.position = moveProgress <= 0.5f ? Vector3.Lerp(start, tp.Value, Math.Min(moveProgress, 1)) : end;
		} else {
			transform.position = Vector3.Lerp(start, end, moveProgress);
		}
		if (nextPosIsHolomur) {
			// Each frame eases from the current alpha, so the fade toward 0.45 (holomur) or 1
			// builds on itself.
			spriteRenderer.color = new Color(1, 1, 1, Mathf.Lerp(spriteRenderer.color.a, .45f, TweenCore.Easing.CubicIn(moveProgress)));
		} else {
			spriteRenderer.color = new Color(1, 1, 1, Mathf.Lerp(spriteRenderer.color.a, 1, TweenCore.Easing.CubicIn(moveProgress)));
		}
	}

	public delegate bool IsHolomur(Vector3 position);

	public void TickTurn(Action<Vector3, Vector3, Transform> AnimateTP, IsHolomur IsHolomur)
	{
		lastTickTime = Time.time;
		// The turn is advanced first, so the teleport and holomur lookups refer to the new step.
		turn++;
		var tp = GetTeleportation(turn);
		if (tp != null) {
			AnimateTP(tp.Value, GetPosition(turn + 1), transform);
		}
		nextPosIsHolomur = IsHolomur(GetPosition(turn + 1));
	}

	public void UpdateOrientation(Orientation? initialOrientation = null)
	{
		if (freeze) {
			return;
		}
		// With no orientation for the next turn, the first orientation is shown instead.
		if (orientations == null || turn + 1 >= orientations.Count || turn + 1 < 0) {
			if (orientations != null && orientations.Count > 0 && anim != null && torch != null && shadow != null)
				MoveHelpers.displayOrientation(GetOrientation(0), anim, torch.transform, shadow.transform);
			return;
		}
		if (anim != null && torch.transform != null)
			MoveHelpers.displayOrientation(initialOrientation != null ? initialOrientation.Value : GetOrientation(turn + 1),
				anim, torch.transform, shadow.transform);
	}

	public Vector3 GetPosition(int turn)
	{
		// Indexes are clamped: with 3 waypoints, turn 5 gives index 2 and turn -1 gives index 0.
		return path[Math.Max(0, Math.Min(path.Count - 1, turn))];
	}

	Vector3? GetTeleportation(int turn)
	{
		if (teleportations.Count == 0) {
			return null;
		}
		return teleportations[Math.Max(0, Math.Min(teleportations.Count - 1, turn))];
	}

	public Orientation GetOrientation(int turn)
	{
		return orientations[Math.Max(0, Math.Min(orientations.Count - 1, turn))];
	}

	internal void surprise()
	{
		freeze = true;
	}

	internal Vector3 GetEndPosition()
	{
		return GetPosition(turn + 1);
	}
}
