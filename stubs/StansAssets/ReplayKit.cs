// Stand-in for Stan's IOS Native ReplayKit (global namespace): keeps the recording state; stopping a recording reports a saved video; the share dialog is closed without sharing.
using System;
using SA.Common.Models;
using UnityEngine;

public class ReplayKitVideoShareResult
{
	public string[] Sources { get; private set; }

	public ReplayKitVideoShareResult(string[] sources)
	{
		Sources = sources;
	}
}

public class ISN_ReplayKit : SA.Common.Pattern.Singleton<ISN_ReplayKit>
{
	public static event Action<Result> ActionRecordStarted;
	public static event Action<Result> ActionRecordStoped;
	public static event Action<Error> ActionRecordInterrupted;
	public static event Action<ReplayKitVideoShareResult> ActionShareDialogFinished;

	bool recording;
	bool hasVideo;

	static ISN_ReplayKit()
	{
		Engine.Resetting += () =>
		{
			ActionRecordStarted = null;
			ActionRecordStoped = null;
			ActionRecordInterrupted = null;
			ActionShareDialogFinished = null;
		};
	}

	public void StartRecording(bool microphoneEnabled = true)
	{
		if (recording)
		{
			Debug.Log("[StansAssets] ReplayKit: already recording");
			Engine.Later(1, () => Raise(ActionRecordStarted, new Result(new Error(1, "A recording is already running"))));
			return;
		}
		recording = true;
		Debug.Log("[StansAssets] ReplayKit: recording started" + (microphoneEnabled ? " with microphone" : string.Empty));
		Engine.Later(1, () => Raise(ActionRecordStarted, new Result()));
	}

	public void StopRecording()
	{
		if (!recording)
		{
			Debug.Log("[StansAssets] ReplayKit: stop asked, but nothing is recording");
			Engine.Later(1, () => Raise(ActionRecordStoped, new Result(new Error(2, "No recording is running"))));
			return;
		}
		recording = false;
		hasVideo = true;
		Debug.Log("[StansAssets] ReplayKit: recording stopped, video saved");
		Engine.Later(1, () => Raise(ActionRecordStoped, new Result()));
	}

	public void ShowVideoShareDialog()
	{
		Debug.Log("[StansAssets] ReplayKit: share dialog " + (hasVideo ? "shown and closed without sharing" : "not shown, no video"));
		Engine.Later(1, () =>
		{
			if (ActionShareDialogFinished != null)
			{
				ActionShareDialogFinished(new ReplayKitVideoShareResult(new string[0]));
			}
		});
	}

	static void Raise(Action<Result> action, Result result)
	{
		if (action != null)
		{
			action(result);
		}
	}
}
