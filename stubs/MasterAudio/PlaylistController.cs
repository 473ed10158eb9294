// Stand-in for Dark Tonic Master Audio's Playlist Controller (DarkTonic.MasterAudio): holds its volume; nothing is heard.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public class PlaylistController : MonoBehaviour
	{
		public float _playlistVolume = 1f;

		/// <summary>Setting it stops a running fade of this controller (MasterAudio.FadePlaylistToVolume ...).</summary>
		public float PlaylistVolume
		{
			get { return _playlistVolume; }
			set
			{
				MasterAudio.StopFade(this);
				_playlistVolume = Mathf.Clamp01(value);
			}
		}
	}
}
