/*
 * Handles hits on the slime boss. Update counts baseTime down each frame, and a weapon collision
 * only counts once it has reached zero; each such hit then resets it to delay (1 s). A counted hit
 * either damages the boss through bsai with a red flash, or, while isInvulnerable is set, spawns
 * the block effect. Both cases push the weapon's body away from the boss. Trigger contacts with
 * objects tagged Breakable break them, with item spawning held off for that one call.
 */
using UnityEngine;
using Random = System.Random;

public class BossSlimeCollision : MonoBehaviour
{
    /// <summary>
    /// Hit cooldown in seconds; collisions are ignored while this is above zero.
    /// </summary>
    public float baseTime;

    public BossSlimeAI bsai;
    public GameObject spriteObj;
    private Rigidbody2D playerR2D;
   
    private bool aboutToDie = false;
    public bool isInvulnerable = false;
    
    public Transform hitFX;
    public Transform blockFX;

	public HealthScript healthscript;

	public bool hit;

    private float delay = 1.0f;

    public int force = 100;
    public int forceMult = 100;

    void Update()
    {
        baseTime -= Time.deltaTime;
    }

	void OnTriggerEnter2D(Collider2D coll) {
		// break breakable
		if (coll.transform.tag == "Breakable") {
			BreakableScript b = coll.gameObject.GetComponent<BreakableScript> ();
			bool spawn = b.bSpawnItem;
			// The item-spawn flag is cleared only for this Damage call and then put back to its
			// prior value, so the breakable keeps its own setting.
			b.bSpawnItem = false;
			b.Damage (coll.transform.position, 100);
			b.bSpawnItem = spawn;
		}
	}

	void OnCollisionEnter2D(Collision2D coll) 
	{
	
		if(baseTime <= 0  && coll.contacts[0].collider.tag == "Weapon" ) 
		{
			
			// Take Dmg
			if(!isInvulnerable) {

			DLog.Log("Weapon collision");
			hit = true;
			int dmg = 1;
			bsai.Damage(dmg);
			PoolBoss.SpawnInPool(hitFX, coll.contacts[0].point, Quaternion.identity);
			// Example: hp 1 and dmg 1 gives 0, so a looping red flash starts and stays; aboutToDie
			// then blocks any further flash on later hits.
			if(healthscript.hp-dmg <= 0 && !aboutToDie) {
				iTween.ColorTo(spriteObj, iTween.Hash("color", Color.red, "time", 0.3f,"looptype", iTween.LoopType.pingPong, "name","RepeatFlash"));
				aboutToDie = true;
			} else if(!aboutToDie){
				// One-shot flash whose completion calls ColorBack to fade the sprite back to
				// white.
				iTween.ColorTo(spriteObj, iTween.Hash("color", Color.red, "time", 0.3f,  "oncompletetarget", gameObject,"oncomplete","ColorBack", "name","HitFlash"));

			}

			// This vector points from the weapon to the boss; it is negated below so the push
			// sends the weapon away from the boss.
			Vector3 force = transform.position - coll.transform.position;
			if(coll.gameObject.GetComponent<Rigidbody2D>() != null) coll.gameObject.GetComponent<Rigidbody2D>().AddForce(-force.normalized * this.force);

			baseTime = delay;
			} else {
				DLog.Log("Hit with weapon but Invulerable");
				PoolBoss.SpawnInPool(blockFX, coll.contacts[0].point, Quaternion.identity);
				
				Vector3 force = transform.position - coll.transform.position;
				if(coll.gameObject.GetComponent<Rigidbody2D>() != null) coll.gameObject.GetComponent<Rigidbody2D>().AddForce(-force.normalized * this.force);

				baseTime = delay;
			}
		}
	}
	
	public void ColorBack() {
		iTween.ColorTo(spriteObj, iTween.Hash("color", Color.white, "time", 0.3f, "name","HitFlashBack"));
	}

	/// <summary>
	/// Same push as a weapon hit, applied to the given player, who must carry a Rigidbody2D.
	/// </summary>
	public void KnockBackPlayer(Transform player) {
	    DLog.Log("Adding force", Color.yellow);
		Vector3 force = transform.position - player.position;
		player.gameObject.GetComponent<Rigidbody2D>().AddForce(-force.normalized * this.force);
	}

}
