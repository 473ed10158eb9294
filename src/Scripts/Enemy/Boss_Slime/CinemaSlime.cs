/*
 * Drives a pooled slime. On spawn it resets health, palette and shadow. Outside the level select
 * menu it then arcs to initialJumpPos; inside the menu it is kept at 0.65 scale. JumpNowInitial
 * waits for AnimDone after the prep trigger, then runs SampleParabola, which moves the slime and
 * its shadow each frame and restores the collider and sorting layer on landing. Damage comes from
 * weapon collisions, from player contact during the invulnerability power-up, or from
 * damageScript.hit polled in Update, and all of it goes through HealthScript. Update spots death
 * once, fades the shadow, spawns an effect sized by maxHP and runs PlayOnce, which despawns the
 * slime.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using Random = UnityEngine.Random;
using DarkTonic.MasterAudio;

public class CinemaSlime : MonoBehaviour
{
    public float moveSpeedMult;

    private Vector3 newPos;
    private Vector3 startPos;

    public Vector3[] offsets;
    public Vector3 initialJumpPos;
    /// <summary>
    /// Hit cooldown; counted down in Update and reset to delay (1 s) by each counted collision.
    /// </summary>
    private float baseTime;
    private float delay = 1.0f;
    private float curTime;
    public float arcHeight = 1f;
    public float speed = 5f;
    public float jumpSpeed = 0.1f;
    public float h = 0.5f;
    private float jumpTime = 1f;
    
    public Animator anim;
    public float waitTime = 0.5f;

    public HealthScript healthscript;
    private GameEvents events;

    private bool deathChecked;

    private Transform player;
    private bool firstJump = true;


    public bool initialJump = true;
    private bool safe;

    /// <summary>
    /// Set by AnimDone and cleared by JumpNowInitial; gates the jump until the prep animation
    /// reports it has finished.
    /// </summary>
    public bool animDone;
    public Tutorial tutorial;

    public float moveSpeedMin = 1.25f;
    public float moveSpeedMax = 2f;
    public float constMoveSpeed = 2f;

    public Damage damageScript;
    public DeathSpawn ds;

    public GameObject hitFX;
    public Transform hitFXpixel1;
    public Transform hitFXpixel2;
    public Transform hitFXpixel3;
    public Transform flashFX;
    public GameObject spawnFX;
    public Transform spawnFXUI;

    public bool hitWeapon;
    public bool hitInvuln;

    public GameObject shadow;
    private SpriteRenderer shadowSR;

    public AudioClip hitSound;

    public SpriteRenderer sr;
    /// <summary>
    /// Sorting layer captured in Start and restored after each jump, because SampleParabola moves
    /// the sprite to "Top" while airborne.
    /// </summary>
    string srSorting;
    public CircleCollider2D cir2d;

    private GameplayManager gm;

    private bool fromHit;
    private bool colliderStop;
    public WizardTeleportArea gameField;

    private bool jumpSoundPlaying;
    private bool landSoundPlaying;

    public Texture2D paletteTex;

    public Transform deathFX1;
    public Transform deathFX2;
    public Transform deathFX3;

    public EnemySounds sounds;

    /// <summary>
    /// Set when the slime spawns while the level select menu is open; it then keeps the slime and
    /// its shadow at 0.65 scale.
    /// </summary>
    public bool abilitySlime;

    void Start()
    {
       // Caches the manager, game field, renderer and player found by tag; each of these tagged
       // objects must exist in the scene.
       gm = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<GameplayManager>();
       gameField = GameObject.FindGameObjectWithTag("GameField").GetComponent<WizardTeleportArea>();
        sr = this.GetComponent<SpriteRenderer>();
        srSorting = sr.sortingLayerName;
        player = GameObject.FindGameObjectWithTag("Player").transform;
        events = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<GameEvents>();
    }
	void OnSpawned() {
	    PoolBoss.SpawnInPool(spawnFXUI, transform.position, Quaternion.identity);
	    shadowSR = shadow.GetComponent<SpriteRenderer>();
	    shadowSR.color = new Color(1f,1f,1f,0.5f);
        // Reading sr.material gives this renderer its own material instance, so the palette
        // texture set here does not change other slimes.
        sr.material.SetTexture("_PaletteTex", paletteTex);
		sr.enabled = true;
		healthscript = GetComponent<HealthScript> ();
		// Pooled objects are reused, so health and the death flags are reset on every spawn.
		healthscript.hp = healthscript.maxHP;
		healthscript.dead = false;
		deathChecked = false;
        // Makes the first JumpNowInitial skip its waitTime delay.
        fromHit = true;
        
        if(!GameObject.Find("LevelSelect").GetComponent<LevelSelectMenu>().inMenu) {
            transform.localScale = Vector3.one;
            anim.SetTrigger("JumpPrep");
            StartCoroutine(JumpNowInitial());
        } else {
            abilitySlime = true;
        }
	}

    IEnumerator JumpNowInitial() {

        if(healthscript.dead) {
            yield break;
        }
        // The first call after a spawn jumps at once; later calls wait waitTime first.
        if(fromHit) {
            fromHit = false;
        } else {
            yield return new WaitForSeconds(waitTime);
        }

        curTime = 0; // reset curtime
        // Play Anticipation Animation
        anim.SetTrigger("JumpPrep");
        yield return new WaitForEndOfFrame();

        // The target is copied into newPos before initialJumpPos is cleared to zero, unless safe
        // is set.
        if (initialJump) {
            newPos = initialJumpPos;
            startPos = transform.position;
            if(!safe) {
                initialJumpPos = Vector2.zero;
            }
        }
        
        // wait for anticipate anim to end.
        while (!animDone) {
            yield return null;
        }
                
        // Cleared so the next jump waits for its own prep animation.
        animDone = false;
        // Play Jump Animation
        anim.SetTrigger("Jump");
        yield return StartCoroutine(SampleParabola (startPos, newPos, h, curTime));
        yield return new WaitForSeconds(waitTime);
        colliderStop = false;

    }
    void LateUpdate() {

        if(abilitySlime) {
            // LateUpdate runs after Update and animation each frame, so this scale overrides any
            // scale set earlier in the frame.
            transform.localScale = new Vector3(0.65f,0.65f,1f);
        }
    }
    void Update()
	{
		baseTime -= Time.deltaTime;
	    // Consumes the hit flag so each reported hit is applied once.
	    if(damageScript.hit) {
	        damageScript.hit = false;
	        Damage(damageScript.dmgValue);
		}
		// deathChecked makes this branch run once per life; OnSpawned resets it.
		if(healthscript.dead && ! deathChecked) {
            deathChecked = true;
            shadowSR.DOFade(0f, 0.5f);
			StopAllCoroutines();
			GetComponent<CircleCollider2D>().enabled = false;
		    // maxHP picks the death effect size; values other than 1 to 3 spawn none.
		    switch(healthscript.maxHP) {
                case 1:
		            PoolBoss.SpawnInPool(deathFX1, transform.position, Quaternion.identity);
		            break;
                case 2:
                    PoolBoss.SpawnInPool(deathFX2, transform.position, Quaternion.identity);
		            break;
                case 3:
                    PoolBoss.SpawnInPool(deathFX3, transform.position, Quaternion.identity);
		            break;
		    }
		    StartCoroutine(PlayOnce("Death"));
		}
	}

	/// <summary>
	/// Moves x toward end.x at speed units per second. The y value is a straight line between the
	/// endpoints plus a parabola that is zero at both ends. Example: x0 0, x1 4, arcHeight 1, at x
	/// 2 gives 2·(−2)/(−0.25·16) = 1, the full arc height. The x0 value comes from the startPos
	/// field, which JumpNowInitial sets to the same point it passes as start.
	/// </summary>
	IEnumerator SampleParabola(Vector3 start, Vector3 end, float height, float t) {
	    // set sorting order
	    sr.sortingLayerName = "Top";
        Vector3 endShadow = end + new Vector3(0f,-0.05f,0f);
	    curTime = 0; // reset curtime
	    bool arrived = false;
	    bool scaleRoutine = false;
	    var shadowScale = (Vector2)shadow.transform.localScale;

	    if(!healthscript.dead) {
	        while(!arrived) {
	            
	            float x0 = startPos.x;
	            float x1 = end.x;
	            float dist = x1 - x0;
	            float nextX = Mathf.MoveTowards (transform.position.x, x1, speed * Time.deltaTime);
	            float baseY = Mathf.Lerp (startPos.y, end.y, (nextX - x0) / dist);
	            float arc = arcHeight * (nextX - x0) * (nextX - x1) / (-0.25f * dist * dist);
	            Vector3 nextPos = new Vector3 (nextX, baseY + arc, transform.position.z);
	            transform.position = nextPos;
	            // The shadow tracks x and slides in a straight line to just below the landing
	            // point.
	            shadow.transform.position = new Vector2(transform.position.x, Mathf.Lerp(start.y, endShadow.y, Mathf.InverseLerp(start.x, endShadow.x, transform.position.x)));
	            float lerpPercent = Mathf.InverseLerp(start.x, endShadow.x, transform.position.x);
	            // The shadow shrinks to 0.1 by mid-jump and grows back by landing. Example:
	            // lerpPercent 0.25 gives halfway between the original scale and 0.1.
	            if(lerpPercent <= 0.5f) {
	                shadow.transform.localScale = new Vector2(Mathf.Lerp(shadowScale.x, 0.1f, lerpPercent*2.0f), Mathf.Lerp(shadowScale.y, 0.1f, lerpPercent*2.0f));
	            } else {
	                shadow.transform.localScale = new Vector2(Mathf.Lerp(0.1f, shadowScale.x, (lerpPercent-0.5f)*2.0f), Mathf.Lerp(0.1f, shadowScale.y,(lerpPercent-0.5f)*2.0f));
	            }
	                     
	            // If at new position
	            if (nextPos == end) {
	                arrived = true;
	                
	            }
	            yield return null;
	        }
	    }
	    // Snaps the shadow back to its resting local offset under the slime.
	    shadow.transform.localPosition = new Vector3(shadow.transform.localPosition.x, -0.05f, -1f);
	    if(abilitySlime) {
            shadow.transform.localScale = new Vector3(0.65f,0.65f,1f);
        }
	    MasterAudio.PlaySound3DAtTransformAndForget(sounds.landSound);

        anim.SetTrigger("JumpHoldDone");

        yield return new WaitForSeconds(0.1f);

        // Checked again after the 0.1 s wait, putting the shadow back if it has moved off its
        // resting offset.
        if(shadow.transform.localPosition.y != -0.05f) {
            shadow.transform.localPosition = new Vector3(shadow.transform.localPosition.x, -0.05f, -1f);
        }
	    GetComponent<CircleCollider2D>().enabled = true;
	        sr.sortingLayerName = srSorting;

    }

    IEnumerator JumpOver(float time) {
        yield return new WaitForSeconds(time-0.5f);
        DLog.Log("End of jump");
        anim.SetTrigger("JumpHoldDone");
    }
	/// <summary>
	/// Advances the tutorial counter. It then sets the death bool for one frame so the animator
	/// sees it, and after 1 s hides the sprite, resets the scale and returns the slime to the pool.
	/// </summary>
	IEnumerator PlayOnce(string dead) {
	    gm.tutScript.tutorialAdvance++;
        MasterAudio.PlaySoundAndForget(sounds.deathSound);
        anim.StopPlayback();
		anim.SetBool (dead, true);
	    yield return null;
        anim.SetBool(dead, false);
        yield return new WaitForSeconds(1.0f);
        sr.enabled = false;
        transform.localScale = new Vector3(1,1,1);
        PoolBoss.Despawn(transform);
	}
	void OnCollisionEnter2D(Collision2D coll) 
	{
	    // Weapon damage comes from WeaponStats on the touching collider; maxHP picks the hit
	    // effect size.
	    if(baseTime <= 0  && coll.contacts[0].collider.tag == "Weapon" ) 
		{
	        baseTime = delay;

		    switch (healthscript.maxHP) {
                case 1:
                    PoolBoss.SpawnInPool(hitFXpixel1, coll.contacts[0].point, Quaternion.identity);
                    break;
                case 2:
                    PoolBoss.SpawnInPool(hitFXpixel2, coll.contacts[0].point, Quaternion.identity);
                    break;
                case 3:
                    PoolBoss.SpawnInPool(hitFXpixel3, coll.contacts[0].point, Quaternion.identity);
		            break;
		    }
			
			WeaponStats w = coll.contacts[0].collider.gameObject.GetComponent<WeaponStats>();
			int dmg = w.Damage();
			hitWeapon = true;
			Damage(dmg);
		} 
        else if(baseTime <= 0  && coll.contacts[0].collider.tag == "Player" && PowerUpManager.isInvulnerable) {
            switch (healthscript.maxHP) {
                case 1:
                    PoolBoss.SpawnInPool(hitFXpixel1, coll.contacts[0].point, Quaternion.identity);
                    break;
                case 2:
                    PoolBoss.SpawnInPool(hitFXpixel2, coll.contacts[0].point, Quaternion.identity);
                    break;
                case 3:
                    PoolBoss.SpawnInPool(hitFXpixel3, coll.contacts[0].point, Quaternion.identity);
		            break;
		    }
			baseTime = delay;

			hitInvuln = true;
			Damage(1);
		}
	
    }
	void RemoveDead() {
	    DLog.Log ("Trying to destroy");
		anim.StopPlayback ();
		PoolBoss.Despawn (transform);
	}

	public void Damage(int dmg) {
		healthscript.Damage(dmg);
	}

    /// <summary>
    /// The two flags alternate, so each sound plays once per jump or landing even if its event
    /// fires repeatedly; playing one re-arms the other.
    /// </summary>
    public void PlayJumpSound() {
        landSoundPlaying = false;
        if(!jumpSoundPlaying) {
            MasterAudio.PlaySoundAndForget(sounds.jumpSound);
            jumpSoundPlaying = true;
        }
    }
    public void PlayLandSound() {
        jumpSoundPlaying = false;
        if(!landSoundPlaying) {
            landSoundPlaying = true;
            MasterAudio.PlaySoundAndForget(sounds.landSound);
        }
    }

	float PingPong (float aValue, float aMin, float aMax)
	{
		// Maps aValue into aMin to aMax and back. Example: range 1.25 to 2 with aValue 1 gives
		// PingPong(1, 0.75) = 0.5, plus 1.25 = 1.75.
		return Mathf.PingPong (aValue, aMax - aMin) + aMin;
	}

    public void DisableAfterAnim() {
        sr.enabled = false;
        
    }

    public void AnimDone() {
        animDone = true;
    }
}
