/*
 * Pooled coin pickup that, on each spawn, rolls a coin value and matching sound and keeps its
 * collider off for half a second; after lifeTimer seconds it blinks and despawns its parent. The
 * first Player- or Weapon-tagged touch plays the sound, raises CurrencyChanged, adds the value to
 * PlayerStats (doubled when CoinDoublerScript.engaged is set), spawns the pickup effect and
 * despawns the parent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class CoinPickup : MonoBehaviour
{
    public float lifeTimer = 1f;
    public int blinkTimes = 15;
    public float blinkSpace = 0.1f;
    private float timer;
    private Color startColor;
    public PlayerStats ps;
    /// <summary>
    /// Blocks a second collection when more than one collider touches before the despawn; it is
    /// cleared on spawn and in OnTweenComplete.
    /// </summary>
    private bool picked = false;
    private Vector3 position;
    public Vector3 offset;
    public Transform pickupFXPrefab;
    private GameEvents events;
    public int value;
    public string pickupSound;
    [SoundGroupAttribute]
    public string smallSound;
    [SoundGroupAttribute]
    public string medSound;
    [SoundGroupAttribute]
    public string bigSound;

    private bool blinking = false;

    void OnSpawned()
    {
        picked = false;
        GetComponent<BoxCollider2D>().enabled = false;
        StartCoroutine(WaitForPickup());

        timer = lifeTimer;
        GetComponent<Renderer>().material.color = Color.white;
        startColor = GetComponent<Renderer>().material.color;
        ps = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<PlayerStats>();
		events = GameObject.FindGameObjectWithTag ("Scripts2").GetComponent<GameEvents> ();
        blinking = false;

        // Value bands: up to 0.15 gives 10, up to 0.5 gives 20, up to 0.8 gives 30, up to 0.99
        // gives 50 with the medium sound, and anything above gives 100 with the big sound. For
        // example, r = 0.62 yields 30 with the small sound.
        float r = Random.Range(0f, 1f);

        if (r <= 0.15)
        {
            value = 10;
            pickupSound = smallSound;
        }
        else if (r > 0.15 && r <= 0.5)
        {
            value = 20;
            pickupSound = smallSound;
        }
        else if (r > 0.5 && r <= 0.8)
        {
            value = 30;
            pickupSound = smallSound;
        }
        else if (r > 0.8 && r <= 0.99)
        {
            value = 50;
            pickupSound = medSound;
        }
        else if (r > 0.99 && r <= 1f)
        {
            value = 100;
            pickupSound = bigSound;
        }
    }

    void Update()
    {
        timer -= Time.deltaTime;
        if (timer <= 0f && !blinking)
        {
            blinking = true;
            StartCoroutine(Blink());
        }
    }

    void OnTriggerEnter2D(Collider2D coll)
    {
        if ((coll.tag == "Player" && !picked) || (coll.tag == "Weapon" && !picked))
        {
            MasterAudio.PlaySoundAndForget(pickupSound);
			DLog.Log("CDS engaged?: " + CoinDoublerScript.engaged);
			// CurrencyChanged receives the undoubled value while AddCoins gets the doubled one, so
			// a 30 coin gives the event 30 and PlayerStats 60. The doubled amount stays in value
			// until the next spawn re-rolls it.
			events.CurrencyChanged(value);
			if(CoinDoublerScript.engaged) {
				value *= 2;
			}
            ps.AddCoins(value);
            picked = true;
            PoolBoss.SpawnInPool(pickupFXPrefab, transform.position, Quaternion.identity);
            PoolBoss.Despawn(transform.parent.transform);
        }
    }

    IEnumerator WaitForPickup()
    {
        yield return new WaitForSeconds(0.5f);
        GetComponent<BoxCollider2D>().enabled = true;
        yield return null;
    }

    /// <summary>
    /// With the defaults (lifeTimer 1, and 15 blinks 0.1 seconds apart), an uncollected coin
    /// despawns about 2.5 seconds after spawning.
    /// </summary>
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
                startColor.a = 1f;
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
