/*
 * Pooled heart pickup that, on spawn, finds GameEvents, InventoryManager and SpawnCop by tag and
 * keeps its collider off for half a second. After lifeTimer seconds it blinks and then despawns
 * its parent. Touching a Player- or Weapon-tagged collider plays the pickup sound, hands the heart
 * to AcquireHeart, spawns the pickup effect and despawns the parent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class BigHeart : MonoBehaviour {

	public float lifeTimer = 5f;
	public int blinkTimes = 15;
	public float blinkSpace = 0.1f;
	public int healFactor = 1;
	public Transform pickupFXPrefab;

	private float timer;
	private Color startColor;
	public GameEvents events;
	private bool blinking = false;

	SpawnCop sc;
	InventoryManager im;

	[SoundGroupAttribute()]
	public string pickupSound;
	void OnSpawned()
	{
		events = GameObject.FindGameObjectWithTag ("Scripts2").GetComponent<GameEvents> ();
		im = GameObject.FindGameObjectWithTag("Inventory").GetComponent<InventoryManager>();
		transform.GetComponent<BoxCollider2D>().enabled = false;
		StartCoroutine(WaitForPickup());

		timer = lifeTimer;
		GetComponent<Renderer>().material.color = Color.white;
		blinking = false;
		startColor = Color.white;
		sc = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<SpawnCop>();
		// fromBoss is consumed here, so only the one heart spawned while it was set takes the boss
		// path.
		if(sc.fromBoss) {
			sc.fromBoss = false;
			StartCoroutine(BossCollect());
		}
	}

	/// <summary>
	/// This runs alongside WaitForPickup, and both re-enable the collider after 0.5 seconds.
	/// </summary>
	IEnumerator BossCollect() {
       gameObject.GetComponent<BoxCollider2D>().enabled = false;
        yield return new WaitForSeconds(.5f);
        gameObject.GetComponent<BoxCollider2D>().enabled = true;
	}
	
	void Update () {
		timer -= Time.deltaTime;
		if(timer <= 0f && !blinking)
		{
			blinking = true;
			StartCoroutine(Blink());
		}
	}
	
	void OnTriggerEnter2D(Collider2D coll)
	{
		if(coll.tag == "Player" || coll.tag == "Weapon")
		{
			MasterAudio.PlaySoundAndForget(pickupSound);
            im.AcquireHeart(transform);
			PoolBoss.SpawnInPool(pickupFXPrefab, transform.position, Quaternion.identity);
			// The parent is despawned rather than this object, because the heart lives as a child
			// of the pooled transform.
			PoolBoss.Despawn(transform.parent);
		}
	}
	
	IEnumerator WaitForPickup()
	{
		yield return new WaitForSeconds(0.5f);
		GetComponent<BoxCollider2D>().enabled = true;
		yield return null;
	}
	
	IEnumerator Blink()
	{
		for(int i = 0; i < blinkTimes; i++)
		{
			yield return new WaitForSeconds(blinkSpace);
			// Even steps hide and odd steps show; with 15 blinks 0.1 seconds apart this lasts
			// about 1.5 seconds and ends on step 14, which leaves the heart hidden when it
			// despawns.
			if(i%2 == 0)
			{
				startColor.a = 0;
				GetComponent<Renderer>().material.color = startColor;
			}
			else
			{
				startColor.a = 1f;
				GetComponent<Renderer>().material.color = startColor;
			}
		}
		PoolBoss.Despawn(transform.parent.transform);
		yield return null;
	}

		public void OnTweenComplete() {
	}
}
