// Stand-in for Google Play Games video recording (GooglePlayGames.BasicApi.Video): this device does not support capture; requests answer at once that nothing can be recorded.
using System;
using UnityEngine;

namespace GooglePlayGames.BasicApi.Video
{
	public enum VideoCaptureMode
	{
		Unknown = -1,
		File = 0,
		Stream = 1
	}

	public enum VideoQualityLevel
	{
		Unknown = -1,
		SD = 0,
		HD = 1,
		XHD = 2,
		FullHD = 3
	}

	public enum VideoCaptureOverlayState
	{
		Unknown = -1,
		Shown = 1,
		Started = 2,
		Stopped = 3,
		Dismissed = 4
	}

	public interface CaptureOverlayStateListener
	{
		void OnCaptureOverlayStateChanged(VideoCaptureOverlayState overlayState);
	}

	public class VideoCapabilities
	{
		internal VideoCapabilities()
		{
		}

		public bool IsCameraSupported { get { return false; } }

		public bool IsMicSupported { get { return false; } }

		public bool IsWriteStorageSupported { get { return false; } }

		public bool SupportsCaptureMode(VideoCaptureMode captureMode) { return false; }

		public bool SupportsQualityLevel(VideoQualityLevel qualityLevel) { return false; }
	}

	public class VideoCaptureState
	{
		internal VideoCaptureState()
		{
		}

		public bool IsCapturing { get { return false; } }

		public VideoCaptureMode CaptureMode { get { return VideoCaptureMode.Unknown; } }

		public VideoQualityLevel QualityLevel { get { return VideoQualityLevel.Unknown; } }
	}

	public interface IVideoClient
	{
		void GetCaptureCapabilities(Action<ResponseStatus, VideoCapabilities> callback);
		void ShowCaptureOverlay();
		void GetCaptureState(Action<ResponseStatus, VideoCaptureState> callback);
		void IsCaptureAvailable(VideoCaptureMode captureMode, Action<ResponseStatus, bool> callback);
		bool IsCaptureSupported();
		void RegisterCaptureOverlayStateChangedListener(CaptureOverlayStateListener listener);
		void UnregisterCaptureOverlayStateChangedListener();
	}

	internal class VideoClient : IVideoClient
	{
		CaptureOverlayStateListener listener;

		public void GetCaptureCapabilities(Action<ResponseStatus, VideoCapabilities> callback)
		{
			Debug.Log("[GooglePlayGames] Google Play Games video: no capture capabilities on this device");
			callback(ResponseStatus.Success, new VideoCapabilities());
		}

		public void ShowCaptureOverlay()
		{
			Debug.Log("[GooglePlayGames] Google Play Games video: capture overlay not shown, capture is not supported");
		}

		public void GetCaptureState(Action<ResponseStatus, VideoCaptureState> callback)
		{
			Debug.Log("[GooglePlayGames] Google Play Games video: not capturing");
			callback(ResponseStatus.Success, new VideoCaptureState());
		}

		public void IsCaptureAvailable(VideoCaptureMode captureMode, Action<ResponseStatus, bool> callback)
		{
			Debug.Log("[GooglePlayGames] Google Play Games video: capture to " + captureMode + " unavailable");
			callback(ResponseStatus.Success, false);
		}

		public bool IsCaptureSupported()
		{
			return false;
		}

		public void RegisterCaptureOverlayStateChangedListener(CaptureOverlayStateListener listener)
		{
			this.listener = listener;
			Debug.Log("[GooglePlayGames] Google Play Games video: overlay listener registered");
		}

		public void UnregisterCaptureOverlayStateChangedListener()
		{
			if (listener != null)
			{
				Debug.Log("[GooglePlayGames] Google Play Games video: overlay listener unregistered");
			}
			listener = null;
		}
	}
}
