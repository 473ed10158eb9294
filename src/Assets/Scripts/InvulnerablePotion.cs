/*
 * A pooled pickup that a Player touch collects into the inventory as potion index 3, but only when
 * the inventory reports a free slot; it plays a sound, spawns a pooled pickup effect and then
 * returns itself to the pool. Update counts lifeTimer down only outside the tutorial, and when it
 * reaches zero Blink flashes the sprite and despawns it. OnSpawned resets the countdown, alpha and
 * blink flag on each reuse.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using System.Collections;
using System.Collections.Generic;

public class InvulnerablePotion : MonoBehaviour
{
    public GameEvents events;
    public InventoryManager im;
    public float lifeTimer = 5f;
    private float timer;
    private Color startColor;
    public int blinkTimes = 15;
    public float blinkSpace = 0.1f;
    private bool blinking;
    public Transform pickupFXPrefab;
    private SpawnCop sc;

    [SoundGroupAttribute]
    public string pickupSound;

	void Start ()
    {
        im = GameObject.FindGameObjectWithTag("Inventory").GetComponent<InventoryManager>();
        timer = lifeTimer;
        startColor = Color.white;
        startColor.a = 1;
        GetComponent<Renderer>().material.color = startColor;
	}

    private IEnumerator BossCollect()
    {
        gameObject.GetComponent<BoxCollider2D>().enabled = false;
        yield return new WaitForSeconds(0.5f);
        gameObject.GetComponent<BoxCollider2D>().enabled = true;
    }

    void OnTriggerEnter2D(Collider2D coll)
    {
        // Both the availableSlot flag and CheckForSlot must pass; if either fails, the potion
        // stays where it is.
        if (coll.gameObject.tag == "Player" && im.availableSlot && im.CheckForSlot())
        {
            MasterAudio.PlaySoundAndForget(pickupSound);
            PoolBoss.SpawnInPool(pickupFXPrefab, transform.position, Quaternion.identity);
            im.AcquirePotion(3, this.transform);
            PoolBoss.Despawn(this.transform);
        }
    }

    void OnSpawned()
    {
        sc = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<SpawnCop>();
        // Clearing fromBoss here means only the first potion spawned after the flag is set gets
        // the half-second collider delay from BossCollect.
        if (sc.fromBoss)
        {
            sc.fromBoss = false;
            StartCoroutine(BossCollect());
        }
        blinking = false;
        startColor.a = 1;
        GetComponent<Renderer>().material.color = startColor;
        timer = lifeTimer;
    }
	
	void Update ()
    {
        if (!Tutorial.inTutorial)
        {
            timer -= Time.deltaTime;
            // The blinking flag keeps Blink from starting again on each later frame while the
            // timer stays at or below zero.
            if (timer <= 0 && !blinking)
            {
                blinking = true;
                StartCoroutine(Blink());
            }
        }
	}

    IEnumerator Blink()
    {
        for (int i = 0; i < blinkTimes; i++)
        {
            yield return new WaitForSeconds(blinkSpace);
            if (i % 2 == 0)
            {
                startColor.a = 0;
                GetComponent<Renderer>().material.color = startColor;
            }
            else
            {
                startColor.a = 1;
                GetComponent<Renderer>().material.color = startColor;
            }
        }
        PoolBoss.Despawn(transform);
        yield return null;
    }
}
