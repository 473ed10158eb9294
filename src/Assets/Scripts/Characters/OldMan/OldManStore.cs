/*
 * Runs a pooled store character. On spawn it plays a spawn sound, attaches a screen indicator that
 * follows it, and walks its path. StoreTour alternates a walking window of walkSeconds with a stop
 * of talkSeconds in the talk animation, then turns toward its target and walks on; the stop is
 * skipped when bStoreVisited is set. Wait handles the timing and also ends the tour when the path
 * completes. Once the path completes the character despawns with spawn FX; the first store instead
 * waits up to 6 s or until st.nextWave. readyToTalk and callPlayed let PlayCallSound run only once
 * per window.
 */
using PathologicalGames;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class OldManStore : MonoBehaviour{

	[SoundGroup]
	public string soundStoreSpawn;
	[SoundGroup]
	public string soundStoreSpawn1st;
	[SoundGroup]
	public string soundStoreCall;
	[SoundGroup]
	public string soundStoreDespawn;

	public bool bStoreVisited;
	private float timer;
	public float timeAvailable = 10f; // user input seconds to find the store - at bottom
	public bool solid;
	public Transform indicatorPrefab;
	private dfSprite indicatorSprite;
	public storeTrigger st;
	private Transform indicator;
	private dfFollowObject followScript;
	public dfGUIManager manager;
	public PathFindMod pathFindMod;
	public TargetMod targetMod;
	private EnemySpawner spawner;
	private Transform target; // the other side of oasis
	public AIController aicontrol;
	/// <summary>
	/// Keeps IndicatorVisible's loop running; StoreTour clears it when the tour ends.
	/// </summary>
	private bool playing;
	public Animator anim;
	public GameObject spawnFX;
	/// <summary>
	/// Speed recorded in Awake and restored on despawn, because StoreTour can lower it to 0.66.
	/// </summary>
	private float originalSpeed;
	public bool nextWave;
	public bool firstStore;
	public dfTweenFloat flash;
	private TileFadeOut level;
	public AIPathing aiPath;
	public int walkSeconds = 5;
	public int talkSeconds = 3;
	/// <summary>
	/// Together with callPlayed, lets PlayCallSound start at most one call sequence per walk or
	/// talk window.
	/// </summary>
	private bool readyToTalk;
	private bool callPlayed;
	private UIIndicatorCop uiCop;
	public Transform forestEndPoints, townEndPoints, dungEndPoints, throneEndPoints;

	void Awake(){
		GameObject gpm = GameObject.FindGameObjectWithTag("Scripts2");
		level = gpm.GetComponent<TileFadeOut>();
		uiCop = gpm.GetComponent<UIIndicatorCop>();
		st = GetComponent<storeTrigger>();
		manager = GameObject.FindGameObjectWithTag("UIManager").GetComponent<dfGUIManager>();
		spawner = GameObject.FindGameObjectWithTag("Spawner").GetComponent<EnemySpawner>();
		originalSpeed = aicontrol.speed;
	}

	void OnSpawned(){		
		StartCoroutine(InitAnim());
		readyToTalk = false;
		callPlayed = false;
        // Fetches a Heyzap incentivized ad ahead of time when AdManager reports none available.
        if(!AdManager.incAdAvailable){
            Heyzap.HZIncentivizedAd.Fetch();
        }
		if(firstStore){
			MasterAudio.PlaySoundAndForget(soundStoreSpawn1st);
		}
		else{
			MasterAudio.PlaySoundAndForget(soundStoreSpawn);
		}
		nextWave = false;
		timer = timeAvailable;
		// The indicator comes from the pool and is reparented under the UI manager; it starts
		// hidden, and IndicatorVisible shows it 0.1 s later.
		indicator = (Transform)PoolBoss.SpawnInPool(indicatorPrefab, transform.position, Quaternion.identity);
		indicatorSprite = indicator.GetComponent<dfSprite>();
		flash = indicator.GetComponent<dfTweenFloat>();
		indicator.parent = manager.transform;
		indicatorSprite.enabled = true;
		indicatorSprite.IsVisible = false;
		// Registers the sprite with UIIndicatorCop so that component can reach the current store
		// indicator.
		uiCop.storeIndicator = indicatorSprite;
		followScript = indicator.GetComponent<dfFollowObject>();
		followScript.attach = gameObject;
		followScript.enabled = true;
		StartCoroutine(IndicatorVisible());		
		targetMod.target = target;
		if(firstStore){
			// Clears a completion flag left over from earlier pathing so that StoreTour's loop
			// runs.
			pathFindMod.aiPathing.pathComplete = false; // store guy will hang close to spawn point and not leave		
		}
		pathFindMod.StartPathing();
		StartCoroutine(StoreTour());
	}

	IEnumerator InitAnim(){
		// Holds Direction at 7 for 0.1 s before RevertAnim resets it.
		anim.SetInteger("Direction", 7);
		yield return new WaitForSeconds(0.1f);
		StartCoroutine(RevertAnim("Direction"));
	}

	void OnDespawned(){
		aicontrol.speed = originalSpeed;
		if(indicator != null){
			PoolBoss.Despawn(indicator);
		}
		pathFindMod.StopPathing();
	}

	public void IndicatorOff(){
		indicatorSprite.enabled = false;
	}

	IEnumerator IndicatorVisible(){
		yield return new WaitForSeconds(0.1f);
		indicatorSprite.IsEnabled = true;
		indicatorSprite.IsVisible = true;
		indicatorSprite.Opacity = 1f;
		playing = true;
		flash.Play();
		bool checkedForPause = false;
		bool checkedForStore = false;
		bool checkedForDeath = false;

		// move the indicator sprite to correct position since it's an anchored sprite (top right)
		followScript.enabled = false;
		yield return new WaitForEndOfFrame();
		followScript.enabled = true;

		while (playing){
			// Each hide condition is latched by its flag, so the sprite is hidden once when the
			// condition starts and shown once when it ends instead of every frame. Ending a pause
			// also clears the store flag.
			if(pauseButton.isPaused && !checkedForPause){
				checkedForPause = true;
				indicatorSprite.IsVisible = false; // force the turn off because this guy is in an odd scene
			}
			if(StoreScript.storeActive && !checkedForStore){
				checkedForStore = true;
				indicatorSprite.IsVisible = false;
			}
			if(PlayerHealth.playerIsDead && !checkedForDeath){
				checkedForDeath = true;
				indicatorSprite.IsVisible = false;
			}
			if(!pauseButton.isPaused && checkedForPause){
				checkedForPause = false;
				checkedForStore = false;
				indicatorSprite.IsVisible = true;
			}
			if(!StoreScript.storeActive && checkedForStore){
				checkedForStore = false;
				indicatorSprite.IsVisible = true;
			}
			if(!PlayerHealth.playerIsDead && checkedForDeath){
				checkedForDeath = false;
				indicatorSprite.IsVisible = true;
			}
			yield return null;
		}
	}

	IEnumerator StoreTour(){
		// Each pass is one walk window and then, unless bStoreVisited is set, one talk stop.
		// Completion is checked only between passes.
		while(!pathFindMod.aiPathing.pathComplete){
			// store grows in anticipation when close
			flash.EndValue = 0.8f;
			readyToTalk = true;
			// Returns after walkSeconds, but if the path completes during the window, Wait ends
			// the tour and despawns the character itself.
			yield return StartCoroutine(Wait(walkSeconds));
			readyToTalk = false;
			callPlayed = false;
			if(!bStoreVisited){
				pathFindMod.StopPathing();
				GetComponent<Rigidbody2D>().velocity = Vector3.zero;
				readyToTalk = true;
				DLog.Log("Calling talk anims");
				anim.SetInteger("Direction", 10);
				StartCoroutine(RevertAnim("Direction"));
				indicatorSprite.IsVisible = true; // unforce the off
				// The flash target rises from 0.8 while walking to 1.0 while stopped to talk.
				flash.EndValue = 1f;
				yield return StartCoroutine(Wait(talkSeconds));
				readyToTalk = false;
				callPlayed = false;
				anim.SetInteger("Direction", 7);
				StartCoroutine(RevertAnim("Direction"));
				// A short pause lets the Direction change start before the character turns toward
				// the path target and walks again.
				yield return new WaitForSeconds(0.2f);
				aiPath.CallRotate(targetMod.target.position);
				pathFindMod.StartPathing();					
			}
			else{
				// if already here and time goes up, he'll speed up
				aicontrol.speed = 0.66f;
			}
		}
		bStoreVisited = false;
		playing = false;
		// Other stores vanish at once with spawn FX. The first store checks st.nextWave once per
		// second for up to 6 s, then despawns the same way.
		if(!firstStore){
			PoolBoss.SpawnInPool(spawnFX.transform, transform.position, Quaternion.identity);
			PoolBoss.Despawn(indicator);
			DLog.Log("Store guy despawning - not first store");
			PoolBoss.Despawn(transform);
		}
		else{ // First store - bomb destroys path or area, Store guy waits till one of two things happens - store visited or next wave
			DLog.Log("First store ending?");
			GetComponent<Rigidbody2D>().velocity = Vector2.zero;
			anim.SetInteger("Direction", 10);
			StartCoroutine(RevertAnim("Direction"));
			for(int i = 0; i < 6; i++){ // wait 6 seconds in case player isn't satisfied
				yield return new WaitForSeconds(1f);
				if(st.nextWave){
					break;
				}
			}
			PoolBoss.SpawnInPool(spawnFX.transform, transform.position, Quaternion.identity);
			PoolBoss.Despawn(indicator);
			PoolBoss.Despawn(transform);
		}
	}

	IEnumerator IntroStoreTour(){
		// no hints here - navigate then stop and start dialog
		while(transform.position != targetMod.target.position){
			yield return null;
		}
		DLog.Log("Calling talk direction");
		anim.SetInteger("Direction", 10);
		StartCoroutine(RevertAnim("Direction"));
	}

	IEnumerator Wait(float duration){
		//This is a coroutine
		float timer = 0f;

		// Adds frame time after each yielded frame; with walkSeconds 5 it ends on the frame where
		// the total reaches 5 s.
		while (timer < duration){
			// If the path completes during the wait, the flags are reset and the character is
			// despawned from here instead of from StoreTour.
			if(pathFindMod.aiPathing.pathComplete){
				pathFindMod.StopPathing();
				pathFindMod.aiPathing.pathComplete = false; // reset if player visits
				bStoreVisited = false;
				if(!firstStore){
					PoolBoss.SpawnInPool(spawnFX.transform, transform.position, Quaternion.identity);
					PoolBoss.Despawn(indicator);
					PoolBoss.Despawn(transform);						
				}
				else{ // First store - bomb destroys path or area, Store guy waits till one of two things happens - store visited or next wave
					DLog.Log("First store ending after wait?");
					GetComponent<Rigidbody2D>().velocity = Vector2.zero;
					anim.SetInteger("Direction", 10);
					StartCoroutine(RevertAnim("Direction"));
					for(int i = 0; i < 6; i++){ // wait 6 seconds in case player isn't satisfied
						yield return new WaitForSeconds(1f);
						if(st.nextWave){
							break;
						}
					}
					PoolBoss.SpawnInPool(spawnFX.transform, transform.position, Quaternion.identity);
					PoolBoss.Despawn(indicator);
					PoolBoss.Despawn(transform);
				}
			}
			yield return null;
			timer += Time.deltaTime;
		}
	}

	IEnumerator RevertAnim(string animName){
		// wait till out of transition
		while(anim.IsInTransition(0)){
			yield return null;
		}
		yield return new WaitForEndOfFrame();
		anim.SetInteger(animName, 0);
	}

	public void PlayCallSound(){
		// Call sounds play only while StoreTour has a talk window open, and at most once per
		// window, because callPlayed is reset when each window closes.
		if(readyToTalk && !callPlayed){
			StartCoroutine(PlayCallSounds());
		}
	}

	IEnumerator PlayCallSounds(){
		callPlayed = true;
		yield return StartCoroutine(MasterAudio.PlaySoundAndWaitUntilFinished(soundStoreCall));
		yield return StartCoroutine(MasterAudio.PlaySoundAndWaitUntilFinished(soundStoreCall));
		// Plays the call twice, pauses talkDelay seconds, then plays it twice more, each time
		// waiting for the previous sound to finish.
		yield return new WaitForSeconds(talkDelay);
		yield return StartCoroutine(MasterAudio.PlaySoundAndWaitUntilFinished(soundStoreCall));
		yield return StartCoroutine(MasterAudio.PlaySoundAndWaitUntilFinished(soundStoreCall));
	}
	public float talkDelay = 0.5f;
}
