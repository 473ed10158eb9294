// Stand-in for Daikon Forge GUI (global namespace): tweens that move a component's field or property on the engine clock, groups of tweens, easing.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum dfEasingType
{
	Linear,
	QuadEaseIn,
	QuadEaseOut,
	QuadEaseInOut,
	CubicEaseIn,
	CubicEaseOut,
	CubicEaseInOut,
	SineEaseIn,
	SineEaseOut,
	SineEaseInOut,
	ExpoEaseIn,
	ExpoEaseOut,
	ExpoEaseInOut,
	BackEaseIn,
	BackEaseOut,
	BackEaseInOut,
	Bounce,
	Spring
}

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
/// Moves Target (component + member name) from StartValue to EndValue over Length seconds with the easing Function,
/// after StartDelay, once, looping or ping-ponging; raises TweenStarted / TweenCompleted / TweenStopped / TweenReset.
/// </summary>
public abstract class dfTweenComponent<T> : dfTweenPlayableBase
{
	protected string tweenName = "";
	protected dfComponentMemberInfo target;
	protected dfEasingType easingType = dfEasingType.Linear;
	protected float length = 1f;
	protected float delayBeforeStarting;
	protected dfTweenLoopType loopType = dfTweenLoopType.Once;
	protected bool syncStartWhenRun;
	protected bool syncEndWhenRun;
	protected bool autoRun;
	protected T startValue;
	protected T endValue;

	[NonSerialized] private bool isRunning;
	[NonSerialized] private bool begun;
	[NonSerialized] private float delayLeft;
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

	public dfEasingType Function
	{
		get { return easingType; }
		set { easingType = value; }
	}

	public float Length
	{
		get { return length; }
		set { length = Mathf.Max(0f, value); }
	}

	public float StartDelay
	{
		get { return delayBeforeStarting; }
		set { delayBeforeStarting = Mathf.Max(0f, value); }
	}

	public dfTweenLoopType LoopType
	{
		get { return loopType; }
		set { loopType = value; }
	}

	/// <summary>Start from the target's current value instead of StartValue.</summary>
	public bool SyncStartValueWhenRun
	{
		get { return syncStartWhenRun; }
		set { syncStartWhenRun = value; }
	}

	/// <summary>End at the target's value when the tween starts instead of EndValue.</summary>
	public bool SyncEndValueWhenRun
	{
		get { return syncEndWhenRun; }
		set { syncEndWhenRun = value; }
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
		begun = false;
		elapsed = 0f;
		delayLeft = delayBeforeStarting;
		playFrame = Time.frameCount;
		dfRuntime.Add(this);
		if (delayLeft <= 0f)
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
		begun = true;
		T current = (T)target.GetValueAs(typeof(T));
		from = syncStartWhenRun ? current : startValue;
		to = syncEndWhenRun ? current : endValue;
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
		if (!begun)
		{
			delayLeft -= deltaTime;
			if (delayLeft > 0f)
				return;
			deltaTime = -delayLeft;
			Begin();
			if (!isRunning)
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
		target.SetValue(Evaluate(from, to, dfEasing.Ease(easingType, t)));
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

/// <summary>Easing curves: progress 0..1 in, eased progress out (Back, Spring and Bounce may leave 0..1 on the way).</summary>
internal static class dfEasing
{
	internal static float Ease(dfEasingType type, float t)
	{
		const float s = 1.70158f;
		const float s2 = s * 1.525f;
		switch (type)
		{
			case dfEasingType.QuadEaseIn:
				return t * t;
			case dfEasingType.QuadEaseOut:
				return -t * (t - 2f);
			case dfEasingType.QuadEaseInOut:
				return t < 0.5f ? 2f * t * t : -2f * t * t + 4f * t - 1f;
			case dfEasingType.CubicEaseIn:
				return t * t * t;
			case dfEasingType.CubicEaseOut:
				return (t - 1f) * (t - 1f) * (t - 1f) + 1f;
			case dfEasingType.CubicEaseInOut:
				return t < 0.5f ? 4f * t * t * t : (2f * t - 2f) * (2f * t - 2f) * (2f * t - 2f) / 2f + 1f;
			case dfEasingType.SineEaseIn:
				return 1f - Mathf.Cos(t * Mathf.PI / 2f);
			case dfEasingType.SineEaseOut:
				return Mathf.Sin(t * Mathf.PI / 2f);
			case dfEasingType.SineEaseInOut:
				return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
			case dfEasingType.ExpoEaseIn:
				return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
			case dfEasingType.ExpoEaseOut:
				return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
			case dfEasingType.ExpoEaseInOut:
				if (t <= 0f || t >= 1f)
					return t;
				return t < 0.5f ? Mathf.Pow(2f, 20f * t - 10f) / 2f : (2f - Mathf.Pow(2f, -20f * t + 10f)) / 2f;
			case dfEasingType.BackEaseIn:
				return t * t * ((s + 1f) * t - s);
			case dfEasingType.BackEaseOut:
				t -= 1f;
				return t * t * ((s + 1f) * t + s) + 1f;
			case dfEasingType.BackEaseInOut:
				t *= 2f;
				if (t < 1f)
					return t * t * ((s2 + 1f) * t - s2) / 2f;
				t -= 2f;
				return (t * t * ((s2 + 1f) * t + s2) + 2f) / 2f;
			case dfEasingType.Bounce:
				if (t < 1f / 2.75f)
					return 7.5625f * t * t;
				if (t < 2f / 2.75f)
				{
					t -= 1.5f / 2.75f;
					return 7.5625f * t * t + 0.75f;
				}
				if (t < 2.5f / 2.75f)
				{
					t -= 2.25f / 2.75f;
					return 7.5625f * t * t + 0.9375f;
				}
				t -= 2.625f / 2.75f;
				return 7.5625f * t * t + 0.984375f;
			case dfEasingType.Spring:
				return (Mathf.Sin(t * Mathf.PI * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t));
			default:
				return t;
		}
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
