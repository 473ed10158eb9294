/*
 * Runs one bomb trap's cycle. When the player enters its box trigger, it turns off the trap's
 * break collider and its own box, and fires the "BombTrigger" animation. EnableBomb then shows the
 * bomb and starts ExplosionCount. After waitTime, that hides the bomb sprite, activates the
 * explosion and starts DisableExplosion, which shuts the blast collider, fades out, hides the
 * parts and despawns the object through PoolBoss. OnSpawned and Setup undo these changes so the
 * trap can run again.
 */
using UnityEngine;

using System.Collections;

using DarkTonic.MasterAudio;

public class BombTrapScript : MonoBehaviour {

	public SpriteRenderer sr;
	public GameObject bomb;
	public GameObject explosion;
	public Animator bombAnim;
	public Animator bombObjAnim;
	public SpriteRenderer bombSR;
	public BoxCollider2D box;
	public TrapBreakableScript ts;
	public float waitTime = 2f;

	[SoundGroup]
	public string deploySound;
	
	[SoundGroup]
	public string explodeSound;
	
	private bool playAnim = true;

	void OnSpawned() {

		bombAnim.enabled = true;

		box.enabled = true;
		
		bombAnim.SetTrigger("ResetToIdle");

		// DisableExplosion switches this collider off, so it must be turned back on before the
		// next blast.
		explosion.GetComponent<CircleCollider2D>().enabled = true;

		bombSR.enabled = true;
	}

	public void Setup() {

		bombAnim.enabled = true;
		
		box.enabled = true;
		
		bombAnim.SetTrigger("ResetToIdle");
		
		DLog.Log("" + sr.color);

		explosion.GetComponent<CircleCollider2D>().enabled = true;
		
		bombSR.enabled = true;
	}

	void OnDespawned() {
	
		DLog.Log("Despawning");

		bombAnim.enabled = false;

		// Resets the sprite tint to opaque white before the object goes back to the pool.
		sr.color = new Color(1f, 1f, 1f, 1f);
	
	}

	/// <summary>
	/// The time from blast to despawn is timer plus 4 seconds; with the 0.5 that ExplosionCount
	/// passes, that is 4.5 seconds.
	/// </summary>
	IEnumerator DisableExplosion(float timer){
	
		yield return new WaitForSeconds(timer);

		explosion.GetComponent<CircleCollider2D>().enabled = false;

		yield return new WaitForSeconds(2f);

		bombAnim.SetTrigger("FadeOut");

		yield return new WaitForSeconds(2f);

		explosion.SetActive(false);

		bomb.SetActive(false);

		PoolBoss.Despawn(transform);
	
	}

	void OnTriggerEnter2D (Collider2D coll) {

		if(coll.transform.tag == "Player"){
			
			ts.breakCollider.enabled = false;

			box.enabled = false;
			
			bombAnim.SetTrigger("BombTrigger");

			MasterAudio.PlaySound3DAtTransformAndForget(deploySound, transform);

		}
		
	}

	public void EnableBomb() {

		bomb.SetActive (true);

		StartCoroutine (ExplosionCount ());
	
	}

	IEnumerator ExplosionCount() {
	
		yield return new WaitForSeconds(waitTime);

		bombSR.enabled = false;

		explosion.SetActive(true);

		MasterAudio.PlaySound3DAtTransformAndForget(explodeSound, transform);

		DLog.Log("Hit the end");

		StartCoroutine(DisableExplosion(.5f));
	
	}
}
