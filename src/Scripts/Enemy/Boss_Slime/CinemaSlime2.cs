/*
 * Drives a cutscene slime that, each time it is enabled, restores health and starts a jump loop
 * after 1.5 s. The loop visits slimeTarget2[0], slimeTarget2[1], slimeTarget2[0], then oldManPos,
 * and repeats. A hit that does not kill plays the Hit animation and restarts the loop from the
 * beginning. Update handles death once, turning off the collider and deactivating the object 1 s
 * after the death animation.
 */
using UnityEngine;
using System.Collections;

public class CinemaSlime2 : MonoBehaviour
{
	private Vector3 newPos;
	private Vector3 startPos;

	public Transform[] slimeTarget1;
    public Transform[] slimeTarget2;
    public Transform oldManPos;

    private float baseTime;
	private float curTime;
	public float h = 0.5f;
	private float jumpTime = 1f;

	public Animator anim;

    /// <summary>
    /// Random extra added to curTime each frame, picked once in Start, so slimes drift slightly out
    /// of step.
    /// </summary>
    private float jumpSpeedMult;

    public Damage damageScript;
    public HealthScript healthscript;
    public bool deathChecked;

	// Use this for initialization
	void Start ()
    {
        jumpSpeedMult = Random.Range(0f, 0.005f);
	}


    /// <summary>
    /// Runs on each enable; PlayOnce deactivates the object on death, so health, collider and
    /// deathChecked are reset here.
    /// </summary>
    void OnEnable() {
		  healthscript = GetComponent<HealthScript> ();
		  healthscript.hp = healthscript.maxHP;
		  healthscript.dead = false;
          GetComponent<CircleCollider2D>().enabled = true;
        deathChecked = false;
        StartCoroutine(WaitAndJump());
    }
	
	// Update is called once per frame
	void Update ()
    {
        baseTime -= Time.deltaTime;

        if (damageScript.hit)
        {
            damageScript.hit = false;
            Damage(damageScript.dmgValue);
        }

        if (healthscript.dead && !deathChecked)
        {
            deathChecked = true;
            StopAllCoroutines();

            GetComponent<CircleCollider2D>().enabled = false;
            StartCoroutine(PlayOnce ("Death"));
        }
    }

	IEnumerator WaitAndJump() {
		
		yield return new WaitForSeconds (1.5f);
        int i = 0;
        while (true) {

            // The counter goes 0,1,2,3: even steps jump to slimeTarget2[0], odd steps to
            // slimeTarget2[1], and at 3 it resets and goes to the old man first, then continues at
            // step 0.
            if (i == 3)
            {
                i = 0;
                // In final jump go to oldman
                startPos = transform.position;
                newPos = oldManPos.position;
                curTime = 0; // reset curtime

                anim.SetTrigger("JumpPrep");
                yield return StartCoroutine(Wait(0.5f));
                yield return StartCoroutine(SampleParabola(startPos, newPos, h, curTime));
                yield return StartCoroutine(Wait(0.5f));
                
            }
            // Slime 1 has 2 spots
            if (i % 2 == 0) {
				i++;
                startPos = transform.position;
                newPos = slimeTarget2[0].position;
                curTime = 0; // reset curtime

                anim.SetTrigger("JumpPrep");
                yield return StartCoroutine(Wait(0.5f));
                yield return StartCoroutine(SampleParabola(startPos, newPos, h, curTime));
                yield return StartCoroutine(Wait(0.5f));
                
            }
            else {
				i++;
                startPos = transform.position;
                newPos = slimeTarget2[1].position;
                curTime = 0; // reset curtime

                anim.SetTrigger("JumpPrep");
                yield return StartCoroutine(Wait(0.5f));
                yield return StartCoroutine(SampleParabola(startPos, newPos, h, curTime));
                yield return StartCoroutine(Wait(0.5f));
               
            }
		}
	}

	/// <summary>
	/// curTime runs from 0 up to jumpTime (1), so parabolicT runs from −1 to 1. The offset (1 −
	/// p²)·height peaks at curTime 0.5; with h 0.5, that is 0.5 units. The direction up is
	/// perpendicular to the travel line within its vertical plane.
	/// </summary>
	IEnumerator SampleParabola(Vector3 start, Vector3 end, float height, float t) {
        // Overrides the argument so the arc always starts from where the slime currently is.
        start = transform.position;
		while(curTime < jumpTime) {
			float parabolicT = curTime * 2f - 1f;

			Vector3 travelDirection = end - start;
			Vector3 levelDirecteion = end - new Vector3(start.x, end.y, start.z);
			Vector3 right = Vector3.Cross(travelDirection,levelDirecteion);
			Vector3 up = Vector3.Cross(right,travelDirection);

			// Flip arc if going up
			if(end.y > start.y) {
				up = -up;
			}

			Vector3 result = start + curTime * travelDirection;
			result += (-parabolicT * parabolicT + 1f) * height * up.normalized;
			transform.position = result;

			// Example: at 60 fps with jumpSpeedMult 0.005 each frame adds about 0.0217, so the
			// jump ends in about 46 frames instead of 60.
			curTime += Time.deltaTime + jumpSpeedMult;
			yield return null;
		}
        
		anim.SetTrigger("JumpHoldDone");
		yield return new WaitForSeconds(0.1f);
	}

    IEnumerator Wait(float duration)
    {
        // Counts scaled frame time, so the wait stretches or pauses with Time.timeScale.
        for (float timer = 0; timer < duration; timer += Time.deltaTime)
            yield return null;
    }

    IEnumerator PlayOnce(string dead) {
        anim.SetBool (dead, true);
        yield return null;
        anim.SetBool (dead, false);
        yield return new WaitForSeconds (1.0f);
        gameObject.SetActive(false);
	}

	public void Damage(int dmg) {
		healthscript.Damage(dmg);
		// Only non-lethal hits restart the jump loop; lethal ones are left for Update's death
		// handling.
		if (! healthscript.dead) {
			anim.SetTrigger ("Hit");
			StopAllCoroutines ();
			StartCoroutine(WaitAndJump());
		}
	}

	void RemoveDead() {
	    DLog.Log ("Trying to destroy");
		anim.StopPlayback ();
		PoolBoss.Despawn (transform);
	}
}
