// Stand-in for the Moments GIF recorder (Moments): keeps its state and frame count; Save reports progress and the file's path through the callbacks.
// Nothing is drawn, encoded or written; the callbacks fire over a few frames, as the real encoder's do.
using System;
using System.Collections;
using System.IO;
using UnityEngine;

namespace Moments
{
	public enum RecorderState
	{
		Recording,
		Paused,
		PreProcessing
	}

	public class Recorder : MonoBehaviour
	{
		/// <summary>Called when the frames are ready and encoding starts.</summary>
		public Action OnPreProcessingDone;
		/// <summary>Encoding progress of file (id, 0..1).</summary>
		public Action<int, float> OnFileSaveProgress;
		/// <summary>Called with (id, path) when a file is saved (this game's copy makes it static).</summary>
		public static Action<int, string> OnFileSaved;
		/// <summary>This game's flag, set by its own OnFileSaved handler.</summary>
		public static bool savingDone;

		private const int FramePerSecond = 15;
		private const float BufferSize = 3f;
		private const int EncodeSteps = 4;
		private static int lastId;

		private int frames;
		private float sinceCapture;

		static Recorder()
		{
			Engine.Resetting += () =>
			{
				OnFileSaved = null;
				savingDone = false;
				lastId = 0;
			};
		}

		public RecorderState State { get; private set; } = RecorderState.Paused;

		public void Record()
		{
			State = RecorderState.Recording;
			Debug.Log("[Moments] record");
		}

		public void Pause()
		{
			if (State == RecorderState.PreProcessing)
			{
				Debug.LogWarning("[Moments] attempting to pause recording during the pre-processing step; the recorder is left in its state");
				return;
			}
			State = RecorderState.Paused;
			Debug.Log("[Moments] pause (" + frames + " frames held)");
		}

		public void Save()
		{
			if (State == RecorderState.PreProcessing)
			{
				Debug.LogWarning("[Moments] attempting to save during the pre-processing step");
				return;
			}
			if (frames == 0)
			{
				Debug.LogWarning("[Moments] nothing to save; maybe you forgot to start the recorder?");
				return;
			}
			State = RecorderState.PreProcessing;
			StartCoroutine(SaveSteps(++lastId, Path.Combine(Application.persistentDataPath, "Moments-" + lastId + ".gif")));
		}

		/// <summary>Captures at FramePerSecond on the unscaled clock, keeping the last BufferSize seconds.</summary>
		private void Update()
		{
			if (State != RecorderState.Recording)
				return;
			sinceCapture += Time.unscaledDeltaTime;
			if (sinceCapture < 1f / FramePerSecond)
				return;
			sinceCapture = 0f;
			frames = Mathf.Min(frames + 1, Mathf.RoundToInt(BufferSize * FramePerSecond));
		}

		private IEnumerator SaveSteps(int id, string path)
		{
			Debug.Log("[Moments] save " + frames + " frames as " + path);
			yield return null;
			State = RecorderState.Paused;
			if (OnPreProcessingDone != null)
				OnPreProcessingDone();
			for (int i = 1; i <= EncodeSteps; i++)
			{
				yield return null;
				if (OnFileSaveProgress != null)
					OnFileSaveProgress(id, (float)i / EncodeSteps);
			}
			Debug.Log("[Moments] saved " + path + " (no file is written here)");
			if (OnFileSaved != null)
				OnFileSaved(id, path);
		}
	}
}
