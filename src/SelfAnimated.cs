using System;
using System.Linq;
using RSG;
using UnityEngine;

/// <summary>
/// Named sprite animations shown on the object's SpriteRenderer. Frames advance only while animate
/// is true (Pause and Resume set it).
/// </summary>
public class SelfAnimated : MonoBehaviour
{
	[Serializable]
	public class NamedAnimation
	{
		public string name;
		public Sprite[] frames;
	}

	private const float DefaultFrameDuration = 0.1f;

	public NamedAnimation[] animations = new NamedAnimation[0];
	/// <summary>
	/// The name last played, even one with no sprites; the prefab sets the first.
	/// </summary>
	public string currentAnimation;
	public bool animate = true;

	private float frameDuration = DefaultFrameDuration;
	private bool loop = true;
	private float animatedTime;
	private Promise playedOnce;
	private float playedOnceEndTime;

	/// <summary>
	/// Plays the animation in a loop, each frame shown frameDuration seconds (0.1 s by default).
	/// </summary>
	public void Play(string name, float frameDuration = default)
	{
		Begin(name, frameDuration > 0 ? frameDuration : DefaultFrameDuration, true);
	}

	/// <summary>
	/// Plays the animation once over duration seconds (by default 0.1 s a frame) and stays on its
	/// last frame. The promise resolves once that time has passed, on game time even while paused;
	/// one replaced by a later Play or PlayOnce never resolves.
	/// </summary>
	public IPromise PlayOnce(string name, float duration = default)
	{
		var frameCount = FramesOf(name).Length;
		if (duration <= 0) duration = frameCount * DefaultFrameDuration;
		Begin(name, frameCount > 0 ? duration / frameCount : DefaultFrameDuration, false);
		var promise = new Promise();
		playedOnce = promise;
		playedOnceEndTime = Time.time + duration;
		if (duration <= 0) EndPlayedOnce();
		return promise;
	}

	public void Pause()
	{
		animate = false;
	}

	public void Resume()
	{
		animate = true;
	}

	void Update()
	{
		if (animate)
		{
			animatedTime += Time.deltaTime;
			ShowFrame();
		}
		if (playedOnce != null && Time.time >= playedOnceEndTime) EndPlayedOnce();
	}

	private void Begin(string name, float frameDuration, bool loop)
	{
		currentAnimation = name;
		this.frameDuration = frameDuration;
		this.loop = loop;
		animatedTime = 0;
		playedOnce = null;
		ShowFrame();
	}

	private void EndPlayedOnce()
	{
		var promise = playedOnce;
		playedOnce = null;
		promise.Resolve();
	}

	private void ShowFrame()
	{
		var frames = FramesOf(currentAnimation);
		if (frames.Length == 0) return;
		var index = (int)(animatedTime / frameDuration);
		GetComponent<SpriteRenderer>().sprite = frames[loop ? index % frames.Length : Math.Min(index, frames.Length - 1)];
	}

	private Sprite[] FramesOf(string name)
	{
		var animation = animations.FirstOrDefault(candidate => candidate.name == name);
		return animation != null && animation.frames != null ? animation.frames : new Sprite[0];
	}
}
