/*
 * A pooled heart that heals on contact: after a half-second pickup delay, a Player or Weapon touch
 * plays a sound and reports healFactor to GameEvents.PickedUpHeart. It then spawns a pooled pickup
 * effect and despawns its parent. If nobody collects it, it counts lifetime down every frame, and
 * then Blink flashes it and despawns the parent.
 */
using DarkTonic.MasterAudio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PickupHeart : MonoBehaviour
{
    public int healFactor = 1;
    public float lifeTimer = 5f;
    private float timer;
    private Color startColor;
    public int blinkTimes = 15;
    public float blinkSpace = 0.1f;
    private bool blinking;
    private bool picked;
    public GameEvents events;
    public Transform pickupFXPrefab;

    [SoundGroupAttribute]
    public string pickupSound;

    /// <summary>
    /// Every spawn resets the countdown, the full alpha and the picked flag.
    /// </summary>
    void OnSpawned()
    {
        blinking = false;
        timer = lifeTimer;
        startColor = Color.white;
        startColor.a = 1;
        GetComponent<Renderer>().material.color = startColor;
        picked = false;
   
        // The collider stays off until WaitForPickup turns it back on 0.5 s after the spawn.
        GetComponent<BoxCollider2D>().enabled = false;
        StartCoroutine(WaitForPickup());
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

	void OnTriggerEnter2D(Collider2D coll)
    {
        // picked blocks a second pickup from another contact before the despawn takes effect;
        // OnSpawned and OnTweenComplete clear it.
        if (coll.tag == "Player" && !picked || coll.tag == "Weapon" && !picked)
        {
            MasterAudio.PlaySoundAndForget(pickupSound);
            picked = true;
            events.PickedUpHeart(healFactor);
            PoolBoss.SpawnInPool(pickupFXPrefab, transform.position, Quaternion.identity);
            // The parent, not this object, goes back to the pool; Blink does the same.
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
        // With the defaults: 15 steps 0.1 s apart; even steps hide the sprite, so it ends hidden
        // after 1.5 s and then the parent is despawned.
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
        PoolBoss.Despawn(transform.parent.transform);
        yield return null;
    }

    public void OnTweenComplete()
    {
        picked = false;
    }

}
