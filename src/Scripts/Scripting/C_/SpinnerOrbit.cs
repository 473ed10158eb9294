/*
 * Orbits this object around baseParent while easing it onto a circle of the given radius. It also
 * toggles three ball sprites and a damage volume on a timer. SpinnerToggle alternates waits of
 * onTimer and offTimer and starts Flash after each one. Flash blinks the balls and sound, then
 * uses flashOn to end either with them shown and the damage volume active, or hidden and inactive.
 */
using UnityEngine;

using System.Collections;

using DarkTonic.MasterAudio;

public class SpinnerOrbit : MonoBehaviour {

	public float orbitSpeed;
	public Transform baseParent;
	public float radius = 0.1f;
	public float radiusSpeed = 0.5f;
	public float onTimer;
	public float offTimer;
	public float pauseTimer = 0.25f;
	public int flashNumber = 3;

	public SpriteRenderer ball1;
	public SpriteRenderer ball2;
	public SpriteRenderer ball3;

	public GameObject damageVolume;

	private Vector3 desiredPosition;
	private bool flashOn;

	public BoxCollider2D box;
	
	[SoundGroup]
	public string spinnerSound;

    void OnSpawned() {

		flashOn = false;

		ball1.enabled = true;
		ball2.enabled = true;
		ball3.enabled = true;
		box.enabled = true;

		// flashOn starts false, so the Flash after onTimer runs the hiding branch and the one
		// after offTimer runs the showing branch.
		StartCoroutine(SpinnerToggle(onTimer, offTimer));
	
	}

	void Update () {

		transform.RotateAround (baseParent.transform.position, Vector3.forward, orbitSpeed * Time.deltaTime);

				// Finds the point at distance radius in the current direction from the centre.
				// MoveTowards then limits the radial correction to radiusSpeed units per second.
				desiredPosition = (transform.position - baseParent.transform.position).normalized * radius + baseParent.transform.position;

				transform.position = Vector3.MoveTowards(transform.position, desiredPosition, Time.deltaTime * radiusSpeed); 
		
	}

	IEnumerator SpinnerToggle(float timer1, float timer2) {

		while (true) {

			yield return new WaitForSeconds (timer1);

			// Flash runs as its own coroutine, so the next wait starts counting while the blinking
			// is still going on.
			StartCoroutine (Flash ());

			yield return new WaitForSeconds (timer2);

			StartCoroutine (Flash ());

		}
	}

	IEnumerator Flash() {
	
		if (flashOn) {

			int i = 0;

			// The <= makes the loop run flashNumber + 1 times: with 3 and pauseTimer 0.25, four
			// blinks take 2 seconds.
			while (i <= flashNumber) {

				MasterAudio.PlaySound3DAtTransformAndForget(spinnerSound, transform);

				ball1.enabled = true;
				ball2.enabled = true;
				ball3.enabled = true;

				yield return new WaitForSeconds (pauseTimer);

				MasterAudio.StopSoundGroupOfTransform(transform, spinnerSound);

				ball1.enabled = false;
				ball2.enabled = false;
				ball3.enabled = false;

				yield return new WaitForSeconds (pauseTimer);

				i++;
			}

			MasterAudio.PlaySound3DAtTransformAndForget(spinnerSound, transform);

			ball1.enabled = true;
			ball2.enabled = true;
			ball3.enabled = true;

			damageVolume.SetActive(true);
			
		} else {

			int i = 0;
			
			while (i <= flashNumber) {

				MasterAudio.StopSoundGroupOfTransform(transform, spinnerSound);
			
				ball1.enabled = false;
				ball2.enabled = false;
				ball3.enabled = false;
			
				yield return new WaitForSeconds (pauseTimer);

				MasterAudio.PlaySound3DAtTransformAndForget(spinnerSound, transform);
			
				ball1.enabled = true;
				ball2.enabled = true;
				ball3.enabled = true;

				yield return new WaitForSeconds (pauseTimer);
				
				i++;
			}

			MasterAudio.StopSoundGroupOfTransform(transform, spinnerSound);

			ball1.enabled = false;
			ball2.enabled = false;
			ball3.enabled = false;

			damageVolume.SetActive(false);

		}

		flashOn = !flashOn;
		
	}
	
}
