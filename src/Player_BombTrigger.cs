/*
 * Applies an explosion to each collider at most once per enable. Enemies try BossSlimeAI, then
 * Damage, then AttackableMod on themselves or three parents up, and are pushed away from the
 * blast. Breakables take 15 damage and bosses get ExternalHit.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerBombTrigger : MonoBehaviour
{
	public bool doDamage = true;
	public float explosionForce;
	public Vector2[] offsets;
	private List<Collider2D> collList;
	private bool done = false;
	private bool force = false;

	void OnEnable(){
		// A new list on each enable lets a reused explosion hit the same targets again on its next
		// detonation.
		collList = new List<Collider2D>();
	}

	void OnTriggerEnter2D (Collider2D coll) {
		
		if(coll.transform.tag == "Enemy" && !collList.Contains(coll)){
			DLog.Log("Hit enemy: "+ coll.name);
			collList.Add(coll);
			DLog.Log("added enemy to list");
			// The flags are reset for each enemy: done means damage was applied, and force means a
			// push was applied.
			done = false;
			force = false;

			Vector3 dir = transform.position-coll.transform.position;
			// When the centers match, normalizing a zero vector gives zero, so a random preset
			// offset supplies a push direction.
			if(dir == Vector3.zero && offsets.Length > 0){ 
				dir = (Vector3)offsets[Random.Range (0, offsets.Length)];
			}

			if(doDamage){
				DLog.Log("Is this a boss slime?");
				BossSlimeAI slyme = coll.gameObject.GetComponent<BossSlimeAI>();
				if(slyme != null){
					slyme.Damage(1);
					done = true;
				}
				DLog.Log("Done with boss slime");
			}
			if(doDamage && !done){
			DLog.Log("Attempting to damage");
				Damage comp = coll.gameObject.GetComponent<Damage>();
				if(comp != null){
					DLog.Log("CompDamage not null");
					comp.ignoreShield = true;
					comp.ReceiveDamage(1, true);
					done = true;
				}
			}


				DLog.Log("Looking for rigidbody2d");
				Rigidbody2D rigid = coll.gameObject.GetComponent<Rigidbody2D>();
				if(rigid != null && done) {
					// dir points from the enemy to the blast, so negating it pushes the enemy
					// outward.
					coll.gameObject.GetComponent<Rigidbody2D>().AddForce(-dir.normalized * explosionForce);
					force = true;
				}else if(done && !force){
					// A collider with no rigidbody of its own uses the rigidbody three parents up.
					rigid = coll.transform.parent.parent.parent.GetComponent<Rigidbody2D>();
					if(rigid != null){
						rigid.AddForce(-dir.normalized * explosionForce);
						force = true;
					}
				}
			DLog.Log("Done w rigidbody2d, looking for ammod");

				if(!done && doDamage){
				AttackableMod checkMod = coll.gameObject.GetComponent<AttackableMod>();
				
					DLog.Log("Attackable mod null?: " + (checkMod==null));
					if(checkMod!=null && !done){
						DLog.Log("Attempting to run externaldamage()");
 						// Reached only when neither BossSlimeAI nor Damage handled the enemy.
 						checkMod.ExternalDamage(1, transform.position, true);
						done = true;
					}else if(checkMod == null && !done){
						DLog.Log("Looking for another ammod");
						checkMod = coll.transform.parent.parent.parent.GetComponent<AttackableMod>();
						if(checkMod!=null){
							checkMod.ExternalDamage(1, transform.position, true);
							done = true;
						}
					}
				}

		}else if(coll.transform.tag =="Breakable" && !collList.Contains(coll)){
			collList.Add(coll);
			DLog.Log("Teleport destroying: " + coll.transform.name);
			BreakableScript brk = coll.gameObject.GetComponent<BreakableScript>();

			brk.Damage(transform.position, 15);

		}else if(coll.transform.tag =="Boss" && !collList.Contains(coll)){
			collList.Add(coll);
			DLog.Log("Teleport hit: " + coll.transform.name);
			Vector3 dir = transform.position-coll.transform.position;
			if(dir == Vector3.zero && offsets.Length > 0){ 
				dir = (Vector3)offsets[Random.Range (0, offsets.Length)];
			}
			//attempt to damage
			coll.gameObject.GetComponent<AttackableMod>().ExternalHit(coll, true);
		}
		
	}

}
