/*
 * Handles gargoyle death. Enter disables the flash component and collider, spawns the death effect
 * chosen at spawn by Gargoyle, and starts a one-shot coroutine. That coroutine runs DeathSpawn,
 * plays the death sound, and reports score unless the object carries IsMenuMonster. It also pulses
 * the Death animator bool for one frame and fades sprite and shadow over 0.2 seconds. After one
 * second it hides and resets the sprite, reports the kill and any ability kill, and returns the
 * object to the pool.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class GargoyleDieState : MonoBehaviour, AIState {
	public Transform spritePivot;
	public Transform deathFX;
	public CircleCollider2D cir2d;
	public Animator anim;
	public SpriteRenderer sr;
	private GameEvents events;
	private HitByAbility hitAbility;

	public GameObject shadow;
	private bool stateActive;
    public EnemySounds sounds;
    public FlashRed flashRed;

	internal Transform transform;
	public DeathSpawn ds;
	
	public int stateID
	{
		get { return EnemyDefines.STATE_DIE; }
	}
	
	void Awake() {
		transform = GetComponent<Transform>();
		events = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<GameEvents>();
		hitAbility = GetComponent<HitByAbility>();

    }
	
	public void Enter() {
		stateActive = true;
		Die();
    }
	
	public void Execute() {
		
    }
	
	public void Exit() {
        stateActive = false;
    }

    public void Die() {
		flashRed.enabled = false;
		StopAllCoroutines();
		flashRed.PauseFlashing(sr.gameObject);
		cir2d.enabled = false;
        PoolBoss.SpawnInPool(deathFX, spritePivot.position, Quaternion.identity);

		StartCoroutine(PlayOnce("Death"));
    }

	/// <summary>
	/// The bool is true for a single frame and then cleared, so the animator sees one pulse, not a
	/// held state.
	/// </summary>
	IEnumerator PlayOnce(string dead){
		if(gameObject.GetComponent<IsMenuMonster>() == null){
			ds.OnDeath();
		}
		MasterAudio.PlaySoundAndForget(sounds.deathSound);

        DLog.Log("Gargoyle death");
		if(gameObject.GetComponent<IsMenuMonster>() == null){
			events.MonsterScorePop(3, transform.position);
		}
		anim.SetBool(dead, true);
		// Stops the shadow tween named ShadowMove that GargoyleGotHitState starts on exit.
		iTween.StopByName("ShadowMove");
		iTween.StopByName(sr.gameObject, "RepeatFlash");
        sr.DOFade(0, 0.2f);
        SpriteRenderer shadSR = shadow.GetComponent<SpriteRenderer>();
        shadSR.DOFade(0, 0.2f);
        yield return null;
		anim.SetBool(dead, false);
		yield return new WaitForSeconds(1f);
        sr.enabled = false;
		// Color and scale are reset before the object goes back to the pool, so the next spawn
		// starts from defaults.
		sr.color = Color.white;
		transform.localScale = Vector3.one;
        DLog.LogWarning("Gargoyle dead");
		if(gameObject.GetComponent<IsMenuMonster>() == null){
			events.MonsterKill(3);
		}
		// Counted as an ability kill if an ability hit the gargoyle or the player was dashing at
		// this moment, one second after death.
		if(hitAbility.hitByAbility || PlayerControl.isDashing){
			events.AbilityKill();
		}
		PoolBoss.Despawn(transform);
	}
}
