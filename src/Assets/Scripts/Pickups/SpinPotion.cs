/*
 * A pooled spin potion, type 2 in the inventory, with the same spawn, pickup and blink flow as the
 * other potions. OnSpawned reads and clears SpawnCop's boss flag to delay pickup by half a second
 * and resets the timer. A touch by the player or weapon is taken only when the inventory has a
 * slot. The life countdown stops while Tutorial.inTutorial is set.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class SpinPotion : MonoBehaviour {

	private float timer;
	private Color startColor;
	public Transform pickupFXPrefab;
	public float lifeTimer = 5f;
	public int blinkTimes = 15;
	public float blinkSpace = 0.1f;
    private bool blinking;
    private SpawnCop sc;
    [SoundGroup]
	public string pickupSound;

    public GameEvents events;
    private InventoryManager im;
	// Use this for initialization
	void Start () {
        im = GameObject.FindGameObjectWithTag("Inventory").GetComponent<InventoryManager>();
        events = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<GameEvents>();
        timer = lifeTimer;
		startColor = Color.white;
		startColor.a = 1f;
		GetComponent<Renderer>().material.color = startColor;
	}

    IEnumerator BossCollect()
    {
        gameObject.GetComponent<BoxCollider2D>().enabled = false;
        yield return new WaitForSeconds(0.5f);
        gameObject.GetComponent<BoxCollider2D>().enabled = true;
    }


	void OnSpawned() {
        sc = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<SpawnCop>();
        if (sc.fromBoss)
        {
            sc.fromBoss = false;
            StartCoroutine(BossCollect());
        }
        blinking = false;
        timer = lifeTimer;
        // Only alpha is restored; the RGB set in Start carries over between pool reuses.
        startColor.a = 1f;
        GetComponent<Renderer>().material.color = startColor;
	}

	void OnTriggerEnter2D(Collider2D coll) {
        // The tag check and availableSlot must both pass before CheckForSlot is asked.
        if (coll.gameObject.tag == "Player" && im.availableSlot || coll.gameObject.tag == "Weapon" && im.availableSlot)
        {
            if (im.CheckForSlot())
            {
				MasterAudio.PlaySoundAndForget(pickupSound);
				PoolBoss.SpawnInPool(pickupFXPrefab, transform.position, Quaternion.identity);
				// Type 2 is the code the inventory uses for this potion.
				im.AcquirePotion(2, transform);
				PoolBoss.Despawn(transform);
			}
		}
	}

	// Handles the blinking
	void Update() {
        // Pausing the countdown keeps tutorial potions from blinking out before the player reaches
        // them.
        if (!Tutorial.inTutorial)
        {
            timer -= Time.deltaTime;
            if (timer <= 0f && !blinking)
            {
                blinking = true;
                StartCoroutine(Blink());
            }
        }
	}
	
	private IEnumerator Blink() {
		for (int i = 0; i < blinkTimes; i++) {
			yield return new WaitForSeconds(blinkSpace);
			
			// With blinkTimes 15 and blinkSpace 0.1 the blink lasts 1.5 seconds, so the potion
			// lives 6.5 seconds in total with the defaults.
			if (i % 2 == 0) {
				startColor.a = 0f;
				GetComponent<Renderer>().material.color = startColor;
			}
			else {
				startColor.a = 1f;
				GetComponent<Renderer>().material.color = startColor;
			}
		}
		PoolBoss.Despawn(transform);
		yield return null;
	}
}
