/*
 * Starts the required Recorder as the scene starts and follows its saving through callbacks:
 * pre-processing sets m_IsSaving, progress is kept as a percentage, and the saved-file callback
 * stores the path and clears the flag.
 */
using UnityEngine;

namespace Moments
{
	[AddComponentMenu("")]
	[RequireComponent(typeof(Recorder))]
	public class Record : MonoBehaviour
	{
		private Recorder m_Recorder;
		private float m_Progress;
		private bool m_IsSaving;
		private string m_LastFile = string.Empty;

		void Start()
		{
			m_Recorder = GetComponent<Recorder>();
			m_Recorder.Record();

			m_Recorder.OnPreProcessingDone = OnProcessingDone;
			m_Recorder.OnFileSaveProgress = OnFileSaveProgress;
			
			// A static hook, so only the handler assigned last receives saved-file events.
			Recorder.OnFileSaved = OnFileSaved;
		}

		void OnProcessingDone()
		{
			DLog.Log("Processing done!", Color.magenta);
			
			m_IsSaving = true;
		}

		void OnFileSaveProgress(int id, float percent)
		{
			m_Progress = percent * 100f;
		}
		
		void OnFileSaved(int id, string filepath)
		{
			DLog.Log("Saving done", Color.green);
			
			m_LastFile = filepath;
			m_IsSaving = false;
			Recorder.savingDone = true;
		}

		void OnDestroy()
		{
		}
	}
}
