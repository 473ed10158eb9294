/*
 * Each spawn from the pool plays one falling fireball: a warning shows, the fireball drops from
 * above, and Impact then explodes it and enables its collider. iTween calls Impact when the drop
 * ends, and DisableSR hides the sprite and despawns the parent object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class BossLichFireball : MonoBehaviour {

    public Animator anim;
    public GameObject fireball;
    public SpriteRenderer sr;
    public SpriteRenderer warning;

    public CircleCollider2D cir2D;

    public float dropTime = 1f;
    public float warnTime = 0.5f;
    public Vector3 initialOffset = new Vector3(0f, 10f, 0f);
    public Vector3 fxOffset = new Vector3(0f, 0.25f, 0f);

    public Transform hitFX;

    [SoundGroupAttribute]
    public string dropSound;
    [SoundGroupAttribute]
    public string explodeSound;
    [SoundGroupAttribute]
    public string warnSound;

    void OnSpawned()
    {
        sr.enabled = true;
        warning.enabled = true;
        cir2D.enabled = false;
        StartCoroutine(Fireball());
    }

    private IEnumerator Fireball()
    {
        // An islocal MoveFrom starts the fireball initialOffset above its resting point (10 units
        // by default) and slides it linearly back to its local position over dropTime.
        iTween.MoveFrom(fireball, iTween.Hash("position", initialOffset, "easetype", iTween.EaseType.linear, "islocal", true, "time", dropTime, "oncompletetarget", gameObject, "oncomplete", "Impact"));
        MasterAudio.PlaySoundAndForget(warnSound);
        // With warnTime 0.5 and dropTime 1, the warning hides halfway through the fall. A warnTime
        // above dropTime would let Impact run before the warning hides.
        yield return new WaitForSeconds(warnTime);
        warning.enabled = false;
        MasterAudio.PlaySoundAndForget(dropSound);
    }

    public void Impact()
    {
        anim.SetTrigger("Impact");
        MasterAudio.PlaySound3DAtTransformAndForget(explodeSound, transform);
        PoolBoss.SpawnInPool(hitFX, transform.position + fxOffset, Quaternion.identity);
        cir2D.enabled = true;
    }

    public void DisableSR()
    {
        sr.enabled = false;
        PoolBoss.Despawn(transform.parent);
    }
}
