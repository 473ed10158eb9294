/*
 * A pooled bomb that shows its body and shadow on spawn and starts its animation. Update waits for
 * the animator to reach "BombLightEnd" and then swaps in the explosion and plays the sound.
 * DisableExplosion turns the blast collider off 0.5 s later and despawns the bomb one second after
 * that.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class PlayerBombScript : MonoBehaviour {

	public GameObject		bomb;
	public GameObject		explosion;
	public GameObject		shadow;
	public Animator			bombAnim;

	[SoundGroupAttribute]
	public string detonateSound;

	/// <summary>
	/// Makes the detonation run once per spawn, even if the state stays active over several frames.
	/// </summary>
	private bool playAnim = true;

	void OnSpawned(){
		explosion.GetComponent<CircleCollider2D>().enabled = true;
		shadow.SetActive(true);
		bomb.SetActive(true);
		explosion.SetActive(false);
		playAnim = true;
		bombAnim.SetTrigger("Spawned");
	}

	void Update () {
		if(bomb.activeSelf){
			if(bombAnim.GetCurrentAnimatorStateInfo(0).IsName("BombLightEnd") && playAnim){
				playAnim = false;
				shadow.SetActive(false);
				bomb.SetActive(false);
				explosion.SetActive(true);
				MasterAudio.PlaySoundAndForget(detonateSound);
				StartCoroutine(DisableExplosion(0.5f));
			}
		}
	}

	IEnumerator DisableExplosion(float timer){
		yield return new WaitForSeconds(timer);
		explosion.GetComponent<CircleCollider2D>().enabled = false;
		yield return new WaitForSeconds(1f);
		PoolBoss.Despawn(this.transform);
	}
}
