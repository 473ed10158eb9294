// Stand-in for Daikon Forge GUI (global namespace): sprite animations that step a sprite's name through a clip's frames on the engine clock.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>The frames of an animation: sprite names in order.</summary>
public class dfAnimationClip : MonoBehaviour
{
	protected List<string> sprites = new List<string>();

	public List<string> Sprites
	{
		get { return sprites; }
	}
}

/// <summary>
/// Sets Target (by default the SpriteName of the dfSprite on this object) to each frame of Clip in turn over Length seconds,
/// once, looping or ping-ponging. Pause holds the current frame; IsPlaying stays true until it is stopped or done.
/// </summary>
public class dfSpriteAnimation : dfTweenPlayableBase
{
	protected string animationName = "";
	protected dfAnimationClip clip;
	protected dfComponentMemberInfo memberInfo;
	protected dfTweenLoopType loopType = dfTweenLoopType.Loop;
	protected float length = 1f;
	protected bool autoRun;

	[NonSerialized] private bool isRunning;
	[NonSerialized] private bool isPaused;
	[NonSerialized] private float elapsed;
	[NonSerialized] private int lastFrame = -1;
	[NonSerialized] private int playFrame = -1;

	public event TweenNotification AnimationStarted;
	public event TweenNotification AnimationCompleted;

	public override string TweenName
	{
		get { return animationName; }
		set { animationName = value; }
	}

	public dfAnimationClip Clip
	{
		get { return clip; }
		set { clip = value; }
	}

	public dfComponentMemberInfo Target
	{
		get { return memberInfo; }
		set { memberInfo = value; }
	}

	public dfTweenLoopType LoopType
	{
		get { return loopType; }
		set { loopType = value; }
	}

	public float Length
	{
		get { return length; }
		set { length = Mathf.Max(0f, value); }
	}

	public bool AutoRun
	{
		get { return autoRun; }
		set { autoRun = value; }
	}

	public override bool IsPlaying
	{
		get { return isRunning; }
	}

	private void Start()
	{
		if (autoRun && !isRunning)
			Play();
	}

	private void OnDisable()
	{
		Stop();
	}

	public override void Play()
	{
		if (isRunning)
			Stop();
		if (!isActiveAndEnabled)
			return;
		if (memberInfo == null || !memberInfo.IsValid)
		{
			dfSprite sprite = GetComponent<dfSprite>();
			if (sprite != null)
				memberInfo = new dfComponentMemberInfo { Component = sprite, MemberName = "SpriteName" };
		}
		isRunning = true;
		isPaused = false;
		elapsed = 0f;
		lastFrame = -1;
		playFrame = Time.frameCount;
		dfRuntime.Add(this);
		ShowFrame(0);
		if (AnimationStarted != null)
			AnimationStarted(this);
	}

	public void Pause()
	{
		if (isRunning)
			isPaused = true;
	}

	public override void Stop()
	{
		if (!isRunning)
			return;
		isRunning = false;
		isPaused = false;
		dfRuntime.Remove(this);
	}

	public override void Reset()
	{
		isRunning = false;
		isPaused = false;
		dfRuntime.Remove(this);
		lastFrame = -1;
		ShowFrame(0);
	}

	internal override void Advance(float deltaTime)
	{
		if (!isRunning || isPaused || Time.frameCount == playFrame)
			return;
		elapsed += deltaTime;
		int count = FrameCount();
		if (loopType == dfTweenLoopType.Once && elapsed >= length)
		{
			ShowFrame(count - 1);
			isRunning = false;
			dfRuntime.Remove(this);
			if (AnimationCompleted != null)
				AnimationCompleted(this);
			return;
		}
		if (count == 0 || length <= 0f)
			return;
		float t;
		if (loopType == dfTweenLoopType.PingPong)
			t = Mathf.PingPong(elapsed, length) / length;
		else
			t = Mathf.Repeat(elapsed, length) / length;
		ShowFrame(Mathf.Min(count - 1, Mathf.FloorToInt(t * count)));
	}

	private int FrameCount()
	{
		return clip != null ? clip.Sprites.Count : 0;
	}

	private void ShowFrame(int frame)
	{
		if (frame < 0 || frame >= FrameCount() || frame == lastFrame || memberInfo == null || !memberInfo.IsValid)
			return;
		lastFrame = frame;
		memberInfo.SetValue(clip.Sprites[frame]);
	}
}
