/*
 * A pooled score pickup that can only be collected after a short delay and despawns itself if left
 * alone too long. OnSpawned finds the ScoreCalculator on the "Scripts" object and the GameEvents
 * beside it, turns the collider off, starts WaitForPickup and resets the life timer and full
 * opacity. Update counts the timer down and starts Blink once when it reaches zero. A touch by the
 * player or weapon reports the trophy position, spawns the effect and despawns the parent, just as
 * Blink does when it finishes.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class PickupScore : MonoBehaviour {

	private float timer;
	private Color startColor;
    public ScoreCalculator score;
    private bool picked;
    public Transform pickupFXPrefab;
	public float lifeTimer = 5f;
	public int blinkTimes = 15;
	public float blinkSpace = 0.1f;
	public int scoreValue = 100;
    public GameEvents events;
    private bool blinking;
	[SoundGroup]
	public string pickupSound;
	
	// Call this from the PoolBoss event
	private void OnSpawned() {
		// Pooled objects are reused, so the picked flag from the last life must be cleared here or
		// the pickup could never trigger again.
		picked = false;
        score = GameObject.Find("Scripts").GetComponent<ScoreCalculator>();
        events = score.gameObject.GetComponent<GameEvents>();
		GetComponent<BoxCollider2D>().enabled = false;
		StartCoroutine(WaitForPickup());
		timer = lifeTimer;
		startColor = Color.white;
		startColor.a = 1f;
		GetComponent<Renderer>().material.color = startColor;
		blinking = false;
	}

	// Handles the blinking
	void Update() {
		timer -= Time.deltaTime;
		if (timer <= 0f && !blinking) {
			blinking = true;
			StartCoroutine(Blink());
		}
	}

	void OnTriggerEnter2D(Collider2D coll) {
		// Parsed as (Player and not picked) or (Weapon and not picked), so picked blocks both
		// tags.
		if (coll.tag == "Player" && !picked || coll.tag == "Weapon" && !picked)
			{
				MasterAudio.PlaySoundAndForget(pickupSound);
				events.TrophyPickedUp(transform.position);
				picked = true;
				PoolBoss.SpawnInPool(pickupFXPrefab, transform.position, Quaternion.identity);
				// The parent, not this object, goes back to the pool, so this script sits on a
				// child of the pooled root.
				PoolBoss.Despawn(transform.parent.transform);
			}
		}

	// Makes sure the pickup doesnt trigger immediatly on spawn
	IEnumerator WaitForPickup() {
		yield return new WaitForSeconds(0.5f);
		GetComponent<BoxCollider2D>().enabled = true;
		yield return null;
	}

	// Sort of fade in/out effect
	private IEnumerator Blink() {
		for (int i = 0; i < blinkTimes; i++) {
			yield return new WaitForSeconds(blinkSpace);
			
			// Even steps hide and odd steps show; with blinkTimes 15 and blinkSpace 0.1 it runs i
			// = 0..14 over 1.5 seconds and ends hidden at i = 14 before despawning.
			if (i % 2 == 0) {
				startColor.a = 0f;
				GetComponent<Renderer>().material.color = startColor;
			}
			else {
				startColor.a = 1f;
				GetComponent<Renderer>().material.color = startColor;
			}
		}
		PoolBoss.Despawn(transform.parent.transform);
		yield return null;
	}

    public void OnTweenComplete()
    {
        // Clears picked again so the pickup can be collected once more after a tween ends.
        picked = false;
    }
}
