// Stand-in for Dark Tonic Master Audio (DarkTonic.MasterAudio): nothing is heard; logs what is played and keeps bus, playlist and mute settings.
// The bare namespace DarkTonic (imported by src/Assets/Scripts/QuestCompletionListener.cs) exists through this one.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	/// <summary>Marks a string field as naming a Sound Group (inspector only).</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class SoundGroupAttribute : Attribute
	{
	}

	/// <summary>A bus: sound groups routed to it share its volume and mute. Made on first use by name.</summary>
	public class GroupBus
	{
		public string busName;
		public float volume = 1f;
		public bool isMuted;
	}

	public class MasterAudio : MonoBehaviour
	{
		/// <summary>The same attribute under the older nested name ([MasterAudio.SoundGroupAttribute] in src/Tutorial.cs).</summary>
		[AttributeUsage(AttributeTargets.Field)]
		public class SoundGroupAttribute : Attribute
		{
		}

		private class Fade
		{
			public object target;
			public Action<float> apply;
			public float from;
			public float to;
			public float duration;
			public float elapsed;
		}

		private static readonly Dictionary<string, GroupBus> buses = new Dictionary<string, GroupBus>();
		private static readonly List<Fade> fades = new List<Fade>();
		private static float playlistMasterVolume = 1f;
		private static float masterVolumeLevel = 1f;
		private static bool mixerMuted;

		static MasterAudio()
		{
			Engine.FrameTick += TickFades;
			Engine.Resetting += Clear;
		}

		private static void Clear()
		{
			buses.Clear();
			fades.Clear();
			playlistMasterVolume = 1f;
			masterVolumeLevel = 1f;
			mixerMuted = false;
		}

		// ---------- sound effects ----------

		public static void PlaySound(string sType)
		{
			Play(sType, "");
		}

		public static void PlaySoundAndForget(string sType, float volumePercentage = 1f)
		{
			Play(sType, volumePercentage == 1f ? "" : " at volume " + volumePercentage);
		}

		public static void PlaySound3DAndForget(string sType)
		{
			Play(sType, "");
		}

		public static void PlaySound3DAtTransform(string sType, Transform sourceTrans)
		{
			Play(sType, At(sourceTrans));
		}

		public static void PlaySound3DAtTransformAndForget(string sType, Transform sourceTrans = null, float volumePercentage = 1f)
		{
			Play(sType, At(sourceTrans) + (volumePercentage == 1f ? "" : " at volume " + volumePercentage));
		}

		public static void PlaySound3DAtVector3AndForget(string sType, Vector3 sourcePosition)
		{
			Play(sType, " at " + sourcePosition);
		}

		public static void PlaySound3DFollowTransform(string sType, Transform sourceTrans)
		{
			Play(sType, Following(sourceTrans));
		}

		public static void PlaySound3DFollowTransformAndForget(string sType, Transform sourceTrans)
		{
			Play(sType, Following(sourceTrans));
		}

		/// <summary>Nothing is heard, but a sound still takes its time: the caller's coroutine goes on after a clip's length
		/// (callers loop on these, e.g. a stunned boss's dizzy sound).</summary>
		public static IEnumerator PlaySound3DFollowTransformAndWaitUntilFinished(string sType, Transform sourceTrans)
		{
			Play(sType, Following(sourceTrans));
			yield return new WaitForSeconds(ClipLength);
		}

		public static IEnumerator PlaySoundAndWaitUntilFinished(string sType)
		{
			Play(sType, "");
			yield return new WaitForSeconds(ClipLength);
		}

		private const float ClipLength = 0.5f;

		public static void StopAllOfSound(string sType)
		{
			if (!string.IsNullOrEmpty(sType))
				Debug.Log("[MasterAudio] stop all of " + sType);
		}

		public static void FadeOutAllOfSound(string sType, float fadeTime)
		{
			if (!string.IsNullOrEmpty(sType))
				Debug.Log("[MasterAudio] fade out all of " + sType + " over " + fadeTime + "s");
		}

		public static void StopAllSoundsOfTransform(Transform sourceTrans)
		{
			if (sourceTrans != null)
				Debug.Log("[MasterAudio] stop all sounds of " + sourceTrans.name);
		}

		public static void StopSoundGroupOfTransform(Transform sourceTrans, string sType)
		{
			if (sourceTrans != null && !string.IsNullOrEmpty(sType))
				Debug.Log("[MasterAudio] stop " + sType + " of " + sourceTrans.name);
		}

		/// <summary>Stops every sound effect and every playlist.</summary>
		public static void StopEverything()
		{
			Debug.Log("[MasterAudio] stop everything");
			StopAllPlaylists();
		}

		public static void SetGroupVolume(string sType, float volumeLevel)
		{
			if (!string.IsNullOrEmpty(sType))
				Debug.Log("[MasterAudio] group " + sType + " volume " + volumeLevel);
		}

		private static void Play(string sType, string where)
		{
			if (string.IsNullOrEmpty(sType))
				return;
			Debug.Log("[MasterAudio] play " + sType + where + (mixerMuted ? " (muted)" : ""));
		}

		private static string At(Transform t) { return t == null ? "" : " at " + t.name; }

		private static string Following(Transform t) { return t == null ? "" : " following " + t.name; }

		// ---------- mute, master volume, buses ----------

		public static float MasterVolumeLevel { get { return masterVolumeLevel; } }

		public static void MuteEverything()
		{
			mixerMuted = true;
			Debug.Log("[MasterAudio] mute everything");
		}

		public static void UnmuteEverything()
		{
			mixerMuted = false;
			Debug.Log("[MasterAudio] unmute everything");
		}

		public static GroupBus GrabBusByName(string busName)
		{
			GroupBus bus;
			if (!buses.TryGetValue(busName, out bus))
			{
				bus = new GroupBus { busName = busName };
				buses[busName] = bus;
			}
			return bus;
		}

		public static void MuteBus(string busName)
		{
			GrabBusByName(busName).isMuted = true;
			Debug.Log("[MasterAudio] mute bus " + busName);
		}

		public static void UnmuteBus(string busName)
		{
			GrabBusByName(busName).isMuted = false;
			Debug.Log("[MasterAudio] unmute bus " + busName);
		}

		public static void SetBusVolumeByName(string busName, float newVolume)
		{
			GroupBus bus = GrabBusByName(busName);
			StopFade(bus);
			bus.volume = Mathf.Clamp01(newVolume);
			Debug.Log("[MasterAudio] bus " + busName + " volume " + bus.volume);
		}

		public static void FadeBusToVolume(string busName, float newVolume, float fadeTime)
		{
			GroupBus bus = GrabBusByName(busName);
			Debug.Log("[MasterAudio] fade bus " + busName + " to " + newVolume + " over " + fadeTime + "s");
			StartFade(bus, bus.volume, Mathf.Clamp01(newVolume), fadeTime, v => bus.volume = v);
		}

		// ---------- playlists ----------

		/// <summary>Scales every playlist's volume (the options' music slider).</summary>
		public static float PlaylistMasterVolume
		{
			get { return playlistMasterVolume; }
			set
			{
				playlistMasterVolume = Mathf.Clamp01(value);
				Debug.Log("[MasterAudio] playlist master volume " + playlistMasterVolume);
			}
		}

		/// <summary>Starts the named playlist on the scene's Playlist Controller(s).</summary>
		public static void StartPlaylist(string playlistName)
		{
			PlaylistController[] controllers = FindObjectsOfType<PlaylistController>();
			if (controllers.Length == 0)
			{
				Debug.LogWarning("[MasterAudio] no Playlist Controller in the scene: cannot start playlist " + playlistName);
				return;
			}
			Debug.Log("[MasterAudio] start playlist " + playlistName);
		}

		public static void StopAllPlaylists()
		{
			Debug.Log("[MasterAudio] stop all playlists");
		}

		public static void FadeAllPlaylistsToVolume(float targetVolume, float fadeTime)
		{
			Debug.Log("[MasterAudio] fade all playlists to " + targetVolume + " over " + fadeTime + "s");
			foreach (PlaylistController pc in FindObjectsOfType<PlaylistController>())
				FadePlaylist(pc, targetVolume, fadeTime);
		}

		/// <summary>Fades the scene's one Playlist Controller.</summary>
		public static void FadePlaylistToVolume(float targetVolume, float fadeTime)
		{
			PlaylistController pc = FindObjectOfType<PlaylistController>();
			if (pc == null)
			{
				Debug.LogWarning("[MasterAudio] no Playlist Controller in the scene: cannot fade the playlist");
				return;
			}
			Debug.Log("[MasterAudio] fade playlist to " + targetVolume + " over " + fadeTime + "s");
			FadePlaylist(pc, targetVolume, fadeTime);
		}

		private static void FadePlaylist(PlaylistController pc, float targetVolume, float fadeTime)
		{
			StartFade(pc, pc._playlistVolume, Mathf.Clamp01(targetVolume), fadeTime, v => pc._playlistVolume = v);
		}

		// ---------- fades: linear, on the unscaled clock (they finish while the game is paused) ----------

		internal static void StopFade(object target)
		{
			fades.RemoveAll(f => ReferenceEquals(f.target, target));
		}

		private static void StartFade(object target, float from, float to, float duration, Action<float> apply)
		{
			StopFade(target);
			if (duration <= 0f)
			{
				apply(to);
				return;
			}
			fades.Add(new Fade { target = target, apply = apply, from = from, to = to, duration = duration });
		}

		private static void TickFades()
		{
			foreach (Fade f in fades.ToArray())
			{
				if (f.target is UnityEngine.Object && (UnityEngine.Object)f.target == null)
				{
					fades.Remove(f);
					continue;
				}
				f.elapsed += Time.unscaledDeltaTime;
				float t = Mathf.Clamp01(f.elapsed / f.duration);
				f.apply(Mathf.Lerp(f.from, f.to, t));
				if (t >= 1f)
					fades.Remove(f);
			}
		}
	}
}
