/*
 * A pooled pickup that is collected into the inventory as potion index 0 when a slot is free, with
 * a sound and a pooled pickup effect. Its lifetime counts down in every frame, tutorial or not,
 * and when it runs out Blink flashes the sprite and despawns it. OnSpawned resets the timer, alpha
 * and blink state for each reuse. It also consumes SpawnCop.fromBoss to hold the collider off for
 * half a second.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class MayhemPotion : MonoBehaviour
{
    public InventoryManager im;
    public GameEvents events;
    public float lifeTimer = 5f;
    private float timer;
    private Color startColor;
    public int blinkTimes = 15;
    public float blinkSpace = 0.1f;
    public Transform pickupFXPrefab;
    private bool blinking;
    [SoundGroupAttribute]
    public string pickupSound;
    private SpawnCop sc;


	void Start ()
    {
        events = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<GameEvents>();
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
        // Because && binds tighter than ||, a Player touch needs only availableSlot, while a
        // Weapon touch also needs the tutorial to be off.
        if ((coll.gameObject.tag == "Player" && im.availableSlot) || (coll.gameObject.tag == "Weapon") && im.availableSlot && !Tutorial.inTutorial)
        {
            // CheckForSlot is asked only after the tag test passes; if it fails, the potion stays
            // in place.
            if (im.CheckForSlot())
            {
                MasterAudio.PlaySoundAndForget(pickupSound);
                PoolBoss.SpawnInPool(pickupFXPrefab, transform.position, Quaternion.identity);
                im.AcquirePotion(0, this.transform);
                PoolBoss.Despawn(this.transform);
            }
        }
    }

    void OnSpawned()
    {
        blinking = false;
        timer = lifeTimer;
        startColor.a = 1;
        GetComponent<Renderer>().material.color = startColor;
        sc = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<SpawnCop>();
        if (sc.fromBoss)
        {
            sc.fromBoss = false;
            StartCoroutine(BossCollect());
        }
    }
	
	void Update ()
    {

        timer -= Time.deltaTime;
        if (timer <= 0 && !blinking)
        {
            blinking = true;
            StartCoroutine(Blink());
        }
	}

    IEnumerator Blink()
    {
        // With the defaults there are 15 steps of 0.1 s. Even steps hide the sprite and odd steps
        // show it, so after 1.5 s the sprite is left hidden on step 14 and then despawned.
        for (int i = 0; i < blinkTimes; i++)
        {
            yield return new WaitForSeconds(blinkSpace);
            if (i%2 == 0)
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
