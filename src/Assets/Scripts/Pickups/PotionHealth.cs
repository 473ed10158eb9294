/*
 * A pooled health potion that goes into the inventory when touched and blinks away if ignored.
 * Start finds the UI manager, GameEvents and InventoryManager by tag and sets the life timer.
 * OnSpawned re-enables the collider and, if SpawnCop marked the spawn as a boss drop, clears that
 * flag and runs BossCollect to block pickup for half a second. A touch by the player or weapon
 * hands the potion to the inventory as type 4 only if a slot is free, then despawns this object.
 * Update and Blink run the same countdown and fade-out as the other potions.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class PotionHealth : MonoBehaviour {

	private float timer;
	private Color startColor;

	public float yVarianceMax;

    public Transform potionFX;
	public Transform pickupFXPrefab;
	public float lifeTimer = 5f;
	public int blinkTimes = 15;
	public float blinkSpace = 0.1f;
    private bool blinking;
    private SpawnCop sc;
    private dfGUIManager manager;
    public GameEvents events;
    public InventoryManager im;
    [SoundGroup]
	public string pickupSound;
    /// <summary>
    /// These lookups rely on objects tagged UIManager, Scripts2 and Inventory existing in the
    /// scene.
    /// </summary>
    void Start()
    {
        manager = GameObject.FindGameObjectWithTag("UIManager").GetComponent<dfGUIManager>();
        events = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<GameEvents>();
        im = GameObject.FindGameObjectWithTag("Inventory").GetComponent<InventoryManager>();
		timer = lifeTimer;
		startColor = Color.white;
		startColor.a = 1f;
		GetComponent<Renderer>().material.color = startColor;
	}

    /// <summary>
    /// Briefly disables pickup when spawned from boss
    /// </summary>
    IEnumerator BossCollect()
    {
        // Off for 0.5 seconds so a potion dropped onto the player is not collected the moment it
        // appears.
        gameObject.GetComponent<BoxCollider2D>().enabled = false;
        yield return new WaitForSeconds(0.5f);
        gameObject.GetComponent<BoxCollider2D>().enabled = true;
    }

	void OnTriggerEnter2D(Collider2D coll) {
		// availableSlot is a quick first check; CheckForSlot below has the final say before
		// anything is consumed.
		if (coll.transform.tag == "Player" && im.availableSlot || coll.transform.tag == "Weapon" && im.availableSlot)
        {
            if (im.CheckForSlot())
            {
				MasterAudio.PlaySoundAndForget(pickupSound);
				PoolBoss.SpawnInPool(pickupFXPrefab, transform.position, Quaternion.identity);
				// Type 4 tells the inventory this is a health potion; the transform is passed
				// along with it.
				im.AcquirePotion(4, transform);

				PoolBoss.Despawn(transform);
			}
		}
	}

    /// <summary>
    /// Plays a fixed sound, raises GainedHealthPotion with 1, spawns potionFX at the spawned
    /// transform and despawns that transform, not this one.
    /// </summary>
    private void PickupAtDestination()
    {
		MasterAudio.PlaySoundAndForget("Item - Potion Collect 01");
		Debug.Log("PickupAtDestination()");
        events.GainedHealthPotion(1);
        PoolBoss.SpawnInPool(potionFX, spawned.position, Quaternion.identity);
        PoolBoss.Despawn(spawned);
    }

	// Handles the blinking
	void Update() {
		timer -= Time.deltaTime;
		if (timer <= 0f && !blinking) {
			blinking = true;
			StartCoroutine(Blink());
		}
	}

    public UnityEngine.Transform spawnedPotionUI;
    public UnityEngine.Transform motionTarget;
    public UnityEngine.BoxCollider2D bc2d;

    // Got to keep track of the collider so we can turn it off an on
    void OnSpawned()
    {
        bc2d = gameObject.GetComponent<BoxCollider2D>();
        bc2d.enabled = true;
        sc = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<SpawnCop>();
        // The flag is cleared once it is read, so only the next potion spawned after a boss drop
        // gets the delay.
        if (sc.fromBoss)
        {
            sc.fromBoss = false;
            StartCoroutine(BossCollect());
        }
        blinking = false;
        timer = lifeTimer;
        // Only alpha is reset here; the RGB values are kept from the last life.
        startColor.a = 1f;
        GetComponent<Renderer>().material.color = startColor;
    }

    // Blink back out
	private IEnumerator Blink() {
		for (int i = 0; i < blinkTimes; i++) {
			yield return new WaitForSeconds(blinkSpace);
			
			// Same pattern as the other pickups: even steps hide, odd steps show, and the potion
			// despawns after the last step.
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

    private dfSprite uiPotion;
    private dfSprite motionSprite;
    private Transform spawned;
}
