// Stand-in for Daikon Forge GUI (global namespace): tweens that move a component's field or property on the engine clock, groups of tweens.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum dfTweenLoopType
{
	Once,
	Loop,
	PingPong
}

public delegate void TweenNotification(dfTweenPlayableBase sender);

/// <summary>Something that plays over time: a tween, a tween group or a sprite animation.</summary>
public abstract class dfTweenPlayableBase : MonoBehaviour
{
	public abstract string TweenName { get; set; }
	public abstract bool IsPlaying { get; }
	public abstract void Play();
	public abstract void Stop();
	public abstract void Reset();

	/// <summary>One frame of unscaled time (Daikon Forge tweens run on real time, so they go on while the game is paused).</summary>
	internal abstract void Advance(float deltaTime);
}

/// <summary>
/// Moves Target (component + member name) from StartValue to EndValue over Length seconds, evenly,
/// once, looping or ping-ponging; raises TweenStarted / TweenCompleted / TweenStopped / TweenReset.
/// </summary>
public abstract class dfTweenComponent<T> : dfTweenPlayableBase
{
	protected string tweenName = "";
	protected dfComponentMemberInfo target;
	protected float length = 1f;
	protected dfTweenLoopType loopType = dfTweenLoopType.Once;
	protected bool autoRun;
	protected T startValue;
	protected T endValue;

	[NonSerialized] private bool isRunning;
	[NonSerialized] private float elapsed;
	[NonSerialized] private int playFrame = -1;
	[NonSerialized] private T from;
	[NonSerialized] private T to;

	public event TweenNotification TweenStarted;
	public event TweenNotification TweenStopped;
	public event TweenNotification TweenReset;
	public event TweenNotification TweenCompleted;

	public override string TweenName
	{
		get { return tweenName; }
		set { tweenName = value; }
	}

	public dfComponentMemberInfo Target
	{
		get { return target; }
		set { target = value; }
	}

	public float Length
	{
		get { return length; }
		set { length = Mathf.Max(0f, value); }
	}

	public dfTweenLoopType LoopType
	{
		get { return loopType; }
		set { loopType = value; }
	}

	/// <summary>Play on Start.</summary>
	public bool AutoRun
	{
		get { return autoRun; }
		set { autoRun = value; }
	}

	public T StartValue
	{
		get { return startValue; }
		set { startValue = value; }
	}

	public T EndValue
	{
		get { return endValue; }
		set { endValue = value; }
	}

	public override bool IsPlaying
	{
		get { return isRunning; }
	}

	protected abstract T Evaluate(T a, T b, float t);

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
		if (target == null || !target.IsValid)
		{
			Debug.LogError("[DaikonForge] tween '" + tweenName + "' on " + name + " has no valid target " + target);
			return;
		}
		isRunning = true;
		elapsed = 0f;
		playFrame = Time.frameCount;
		dfRuntime.Add(this);
		Begin();
	}

	public override void Stop()
	{
		if (!isRunning)
			return;
		isRunning = false;
		dfRuntime.Remove(this);
		if (TweenStopped != null)
			TweenStopped(this);
	}

	/// <summary>Stops without notice and puts the target back at StartValue.</summary>
	public override void Reset()
	{
		isRunning = false;
		dfRuntime.Remove(this);
		if (target != null && target.IsValid)
			target.SetValue(startValue);
		if (TweenReset != null)
			TweenReset(this);
	}

	private void Begin()
	{
		from = startValue;
		to = endValue;
		target.SetValue(from);
		if (TweenStarted != null)
			TweenStarted(this);
		if (isRunning && length <= 0f && loopType == dfTweenLoopType.Once)
			Complete();
	}

	internal override void Advance(float deltaTime)
	{
		if (!isRunning || Time.frameCount == playFrame)
			return;
		if (target == null || !target.IsValid)
		{
			Stop();
			return;
		}
		elapsed += deltaTime;
		float t;
		if (length <= 0f)
			t = 1f;
		else if (loopType == dfTweenLoopType.Once)
		{
			if (elapsed >= length)
			{
				Complete();
				return;
			}
			t = elapsed / length;
		}
		else if (loopType == dfTweenLoopType.Loop)
			t = Mathf.Repeat(elapsed, length) / length;
		else
			t = Mathf.PingPong(elapsed, length) / length;
		target.SetValue(Evaluate(from, to, t));
	}

	private void Complete()
	{
		target.SetValue(to);
		isRunning = false;
		dfRuntime.Remove(this);
		if (TweenCompleted != null)
			TweenCompleted(this);
	}
}

public class dfTweenFloat : dfTweenComponent<float>
{
	protected override float Evaluate(float a, float b, float t)
	{
		return a + (b - a) * t;
	}
}

public class dfTweenVector2 : dfTweenComponent<Vector2>
{
	protected override Vector2 Evaluate(Vector2 a, Vector2 b, float t)
	{
		return a + (b - a) * t;
	}
}

public class dfTweenVector3 : dfTweenComponent<Vector3>
{
	protected override Vector3 Evaluate(Vector3 a, Vector3 b, float t)
	{
		return a + (b - a) * t;
	}
}

/// <summary>Plays its Tweens all at once (Concurrent) or one after another (Sequence); completes when they have all finished.</summary>
public class dfTweenGroup : dfTweenPlayableBase
{
	public enum TweenGroupMode
	{
		Concurrent,
		Sequence
	}

	public string groupName = "";
	public List<dfTweenPlayableBase> Tweens = new List<dfTweenPlayableBase>();
	public TweenGroupMode Mode = TweenGroupMode.Concurrent;

	[NonSerialized] private bool isRunning;
	[NonSerialized] private int index;

	public event TweenNotification TweenStarted;
	public event TweenNotification TweenStopped;
	public event TweenNotification TweenReset;
	public event TweenNotification TweenCompleted;

	public override string TweenName
	{
		get { return groupName; }
		set { groupName = value; }
	}

	public override bool IsPlaying
	{
		get { return isRunning; }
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
		isRunning = true;
		index = 0;
		dfRuntime.Add(this);
		if (TweenStarted != null)
			TweenStarted(this);
		if (Mode == TweenGroupMode.Concurrent)
		{
			foreach (dfTweenPlayableBase tween in Tweens.ToArray())
				if (tween != null)
					tween.Play();
		}
		else
			PlayCurrent();
	}

	private void PlayCurrent()
	{
		while (index < Tweens.Count && Tweens[index] == null)
			index++;
		if (index < Tweens.Count)
			Tweens[index].Play();
	}

	public override void Stop()
	{
		if (!isRunning)
			return;
		isRunning = false;
		dfRuntime.Remove(this);
		foreach (dfTweenPlayableBase tween in Tweens.ToArray())
			if (tween != null && tween.IsPlaying)
				tween.Stop();
		if (TweenStopped != null)
			TweenStopped(this);
	}

	public override void Reset()
	{
		isRunning = false;
		dfRuntime.Remove(this);
		for (int i = Tweens.Count - 1; i >= 0; i--)
			if (Tweens[i] != null)
				Tweens[i].Reset();
		if (TweenReset != null)
			TweenReset(this);
	}

	internal override void Advance(float deltaTime)
	{
		if (!isRunning)
			return;
		if (Mode == TweenGroupMode.Concurrent)
		{
			foreach (dfTweenPlayableBase tween in Tweens)
				if (tween != null && tween.IsPlaying)
					return;
		}
		else
		{
			if (index < Tweens.Count && Tweens[index] != null && Tweens[index].IsPlaying)
				return;
			index++;
			PlayCurrent();
			if (index < Tweens.Count)
				return;
		}
		isRunning = false;
		dfRuntime.Remove(this);
		if (TweenCompleted != null)
			TweenCompleted(this);
	}
}

/// <summary>Advances every playing tween once a frame on the engine clock; forgets them, and the focus, when the engine resets.</summary>
internal static class dfRuntime
{
	private static readonly List<dfTweenPlayableBase> playing = new List<dfTweenPlayableBase>();
	private static bool hooked;

	internal static void Hook()
	{
		if (hooked)
			return;
		hooked = true;
		Engine.FrameTick += Tick;
		Engine.Resetting += OnResetting;
	}

	internal static void Add(dfTweenPlayableBase tween)
	{
		Hook();
		if (!playing.Contains(tween))
			playing.Add(tween);
	}

	internal static void Remove(dfTweenPlayableBase tween)
	{
		playing.Remove(tween);
	}

	private static void Tick()
	{
		float dt = Time.unscaledDeltaTime;
		foreach (dfTweenPlayableBase tween in playing.ToArray())
		{
			if (tween == null)
			{
				playing.Remove(tween);
				continue;
			}
			if (playing.Contains(tween))
				tween.Advance(dt);
		}
	}

	private static void OnResetting()
	{
		playing.Clear();
		dfGUIManager.ResetState();
	}
}
