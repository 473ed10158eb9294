/*
 * Raises the spikes when the player enters the trigger and lowers them when the player leaves,
 * playing a sound and an animator trigger each time. The triggered flag stops a repeated enter or
 * exit from firing twice.
 */
using UnityEngine;


using DarkTonic.MasterAudio;

public class ProximitySpikeTrap : MonoBehaviour {

	public Animator anim;

	private bool triggered = false;

	[SoundGroup]

	public string spikesOutSound;

	

	[SoundGroup]

	public string spikesInSound;

	

	public float upPeriod = 2f;

	

	void OnTriggerEnter2D (Collider2D coll) {

		if(coll.transform.tag == "Player" && !triggered){

			MasterAudio.PlaySound3DAtTransformAndForget(spikesOutSound, null);

			triggered = true;

			anim.SetTrigger("SpikeTriggered");

		}

	}

	

	void OnTriggerExit2D(Collider2D coll) {

		if(coll.transform.tag == "Player" && triggered){

			MasterAudio.PlaySound3DAtTransformAndForget(spikesInSound, null);

			triggered = false;

			anim.SetTrigger("SpikeReset");

		}

	}

}
