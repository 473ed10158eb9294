// Switches the arena between the game's four worlds (currentEnviron: 1 forest, 2 town, 3 dungeon, 4 throne): fades one world's tiles out and the next one's in, raises GameEvents.levelChangeTo (ids 0-3) and plays the world's music.
using System.Collections;
using UnityEngine;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class TileFadeOut : MonoBehaviour
{
	public static int currentEnviron = 1;

	public GameObject[] worlds = new GameObject[4];	// tile roots of the forest, town, dungeon and throne, in that order
	public string[] playlists = { "Forest Playlist", "Town Playlist", "Dungeon Playlist", "Throne Playlist" };
	public float fadeTime = 1f;
	public dfControl levelBanner;		// "level cleared" banner shown before the world changes
	public float bannerTime = 2f;
	public EnemySpawner spawner;
	public LevelIntroBanner introBanner;	// names the new world once it is in
	public bool tutorial;				// set by GameplayManager and Tutorial when the tutorial is on; nothing here reads it

	private GameEvents events;
	private PlaylistController plc;
	private bool changing;
	private const string fadeId = "TileFade";

	// The spawner waits on this before changing worlds.
	public IEnumerator LevelBanner()
	{
		DLog.Log("Level banner");
		MasterAudio.FadeAllPlaylistsToVolume(0f, bannerTime);
		if (levelBanner != null)
		{
			levelBanner.Opacity = 1f;
			levelBanner.IsVisible = true;
		}
		yield return new WaitForSeconds(bannerTime);
		if (levelBanner != null)
			levelBanner.IsVisible = false;
	}

	// In play: the current world fades out, the next fades in; the spawner's bLevelChanged goes true when it is done.
	public void ChangeLevelTo(int world)
	{
		if (!ValidWorld(world))
		{
			DLog.LogError("No world " + world + " to change to");
			return;
		}
		StopFades();
		StartCoroutine(FadeTo(world));
	}

	IEnumerator FadeTo(int world)
	{
		changing = true;
		DLog.Log("Changing world from " + currentEnviron + " to " + world);
		GameObject from = WorldRoot(currentEnviron);
		if (from != null && world != currentEnviron)
		{
			Fade(from, 0f);
			yield return new WaitForSeconds(fadeTime);
		}
		DOTween.Kill(fadeId);
		Show(world);
		if (from != null)
			SetAlpha(from, 1f);
		GameObject to = WorldRoot(world);
		if (to != null && from != to)
		{
			SetAlpha(to, 0f);
			Fade(to, 1f);
		}
		Entered(world);
		ResetMusic();
		yield return new WaitForSeconds(fadeTime);
		if (introBanner != null)
			introBanner.MoveIn(world);
		FindSpawner();
		if (spawner != null)
			spawner.bLevelChanged = true;
		changing = false;
	}

	// Main menu: the world changes at once, no fade and no music.
	public void ResetLevel(int world)
	{
		if (!ValidWorld(world))
		{
			DLog.LogError("No world " + world + " to reset to");
			return;
		}
		StopFades();
		Show(world);
		Entered(world);
	}

	// Start of play: the world the spawner starts with, fully shown, with its music.
	public void GameplayReset()
	{
		FindSpawner();
		int world = spawner != null && ValidWorld(spawner.worldToStartWith) ? spawner.worldToStartWith : 1;
		DLog.Log("Gameplay reset to world " + world);
		ResetLevel(world);
		ResetMusic();
	}

	// After a boss: back to the current world's playlist.
	public void ResetMusic()
	{
		if (plc == null)
		{
			GameObject go = GameObject.FindGameObjectWithTag("PLC");
			if (go != null)
				plc = go.GetComponent<PlaylistController>();
		}
		if (plc != null)
			plc.PlaylistVolume = SPrefs.GetFloat("MusicVol");
		MasterAudio.StartPlaylist(playlists[currentEnviron - 1]);
	}

	void StopFades()
	{
		if (changing)
		{
			StopAllCoroutines();
			changing = false;
		}
		DOTween.Kill(fadeId);
		foreach (GameObject root in worlds)
		{
			if (root != null)
				SetAlpha(root, 1f);
		}
	}

	void Entered(int world)
	{
		currentEnviron = world;
		if (events == null)
			events = GetComponent<GameEvents>();
		if (events != null)
			events.LevelChangeTo(world - 1);
	}

	// Only the world's own tiles are active, so its GameField is the one found by tag.
	void Show(int world)
	{
		for (int i = 0; i < worlds.Length; i++)
		{
			if (worlds[i] != null)
				worlds[i].SetActive(i == world - 1);
		}
	}

	void Fade(GameObject root, float alpha)
	{
		foreach (SpriteRenderer sr in root.GetComponentsInChildren<SpriteRenderer>())
			sr.DOFade(alpha, fadeTime).SetId(fadeId);
	}

	static void SetAlpha(GameObject root, float alpha)
	{
		foreach (SpriteRenderer sr in root.GetComponentsInChildren<SpriteRenderer>(true))
		{
			Color c = sr.color;
			c.a = alpha;
			sr.color = c;
		}
	}

	GameObject WorldRoot(int world)
	{
		return ValidWorld(world) && world - 1 < worlds.Length ? worlds[world - 1] : null;
	}

	bool ValidWorld(int world)
	{
		return world >= 1 && world <= playlists.Length;
	}

	void FindSpawner()
	{
		if (spawner != null)
			return;
		GameObject go = GameObject.FindGameObjectWithTag("Spawner");
		if (go != null)
			spawner = go.GetComponent<EnemySpawner>();
	}
}
