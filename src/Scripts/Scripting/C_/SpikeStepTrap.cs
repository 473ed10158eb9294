/*
 * Cycles spikes forever on a timer. Every 2 seconds the spikes come out with a sound and
 * animation, and trapArea stays enabled for upPeriod seconds before they retract and the area
 * turns off. A player touching the area while it is on takes 1 damage, hears a hit voice picked by
 * the male or female option, and is pushed away by hitForce. PlayerHealth and HealthScript are
 * found once in Start on the object tagged Player.
 */
using UnityEngine;

using System.Collections;

using DarkTonic.MasterAudio;

public class SpikeStepTrap : MonoBehaviour {

	public Animator anim;
	public BoxCollider2D trapArea;

	public float hitForce;
	public int nameKey;

	[SoundGroup]
	public string spikesOutSound;
	
	[SoundGroup]
	public string spikesInSound;
	
	public float upPeriod = 2f;

	private PlayerHealth ph;
	private HealthScript hs;

	void Start () {
	
		ph = GameObject.FindGameObjectWithTag("Player").GetComponent ("PlayerHealth") as PlayerHealth;

		hs = GameObject.FindGameObjectWithTag("Player").GetComponent ("HealthScript") as HealthScript;
	
	}
	
	void OnEnable() {
	
		// The area starts off to match the retracted spikes that the loop begins with.
		trapArea.enabled = false;

		StartCoroutine (this.SpikeTrap(upPeriod));
	
	}

	private IEnumerator SpikeTrap(float upPeriod){

		while (true) {

			yield return new WaitForSeconds(2f);

			MasterAudio.PlaySound3DAtTransformAndForget(spikesOutSound, null);
		
			anim.SetTrigger("SpikeTriggered");

			trapArea.enabled = true;

			yield return new WaitForSeconds(upPeriod);

			MasterAudio.PlaySound3DAtTransformAndForget(spikesInSound, null);

			anim.SetTrigger("SpikeReset");

			trapArea.enabled = false;

			yield return null;

		}
	
	}

	void OnTriggerEnter2D(Collider2D coll){

		if(coll.transform.tag == "Player"){

			MasterAudio.PlaySoundAndForget(ph.playerDamageSound);
			
			if (AppOptions.bGlobalIsMale){
				MasterAudio.PlaySoundAndForget(ph.playerHitVoice);
			}else{

				MasterAudio.PlaySoundAndForget(ph.playerFemaleHitVoice);
			}
			
			
			Vector3 v = transform.position - coll.transform.position;
			
			// Damage goes to the components cached in Start, not to ones read from coll.
			hs.Damage(1);
			ph.hit = true;
			ph.projectileHit = true;
			ph.killNameKey = nameKey;
			
			if(coll.gameObject.GetComponent<Rigidbody2D>() != null){
				
				coll.gameObject.GetComponent<Rigidbody2D>().AddForce(-v.normalized * hitForce);
				
			}

		}
	
	}
}
