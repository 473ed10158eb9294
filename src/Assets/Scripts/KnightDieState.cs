/*
 * Runs a knight's death once its AI enters the DIE state. Enter marks the knight dead and calls
 * Die, which turns off the collider and spawns the death effect at the sprite pivot. Die also
 * notifies DeathSpawn for knights that are neither menu nor UI versions, then starts PlayOnce.
 * PlayOnce plays the sound, shows the score popup, and shrinks and fades the sprite over 0.3
 * seconds. After about a second it restores scale and health so the pooled object can be reused,
 * reports the kill, and despawns the knight.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class KnightDieState : MonoBehaviour, AIState 
{
	public Transform spritePivot;
	public Transform deathFX;
	public CircleCollider2D cir2d;
	public Animator anim;
	public SpriteRenderer sr;
	public HealthMod healthMod;
	public GameObject shadow;
	private GameEvents events;
	private HitByAbility hitAbility;
	public DeathSpawn ds;
	
	public int stateID{
		get {return (int)STATE.DIE;}
	}
	private bool stateActive = false;
	internal new Transform transform;
	/// <summary>
	/// Static, so one flag is shared by every instance: any knight's spawn or death overwrites it.
	/// deadPublic is the per-instance flag.
	/// </summary>
	public static bool dead;
	public bool deadPublic;
	
	private EnemySounds sounds;
	private void Awake( ){
		sounds = GetComponent<EnemySounds>();
		transform = GetComponent<Transform>();
		dead = false;
		hitAbility = GetComponent<HitByAbility>();
		events = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<GameEvents>();
	}
	
	/// <summary>
	/// Called when the pool respawns this object, clearing both death flags left over from the
	/// previous life.
	/// </summary>
	void OnSpawned(){
		deadPublic = false;
		dead = false;
	}
	
	public void Enter( ){
		stateActive = true;
		dead = true;
		Die( );
	}
	
	public void Execute( ){
		
	}
	
	public void Exit( ){		
		
	}
	
	public void Die(){
		deadPublic = true;
		// Stops anything still running on this component before the death sequence starts.
		StopAllCoroutines();
		
		// Only knights that are neither menu monsters nor UI versions notify DeathSpawn.
		if(gameObject.GetComponent<IsMenuMonster>() == null && !gameObject.GetComponent<Knight>().uiVersion){
			ds.OnDeath();
		}
		
		//start diz die animation
		cir2d.enabled = false;
		Debug.Log(gameObject.name + " sprite pivot pos: " + spritePivot.position);
		PoolBoss.SpawnInPool(deathFX, spritePivot.position, Quaternion.identity);
		StartCoroutine(PlayOnce("Death"));
	}
	
	IEnumerator PlayOnce(string dead){
		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(sounds.deathSound);
		if(gameObject.GetComponent<IsMenuMonster>() == null)
			events.MonsterScorePop(5, transform.position);
		
		// The bool is held for exactly one frame (the yield below) and then cleared, so the
		// animator sees it only as a one-shot signal.
		anim.SetBool(dead, true);
		
		// Shrink to 0.1 and fade to transparent run side by side over 0.3 seconds. The one-second
		// wait below outlasts both.
		transform.DOScale(0.1f, 0.3f);
		sr.DOFade(0.0f, 0.3f);
		shadow.SetActive(false);
		yield return null;
		
		anim.SetBool(dead, false);
		
		yield return new WaitForSeconds(1.0f);
		
		Debug.Log("Is Cir2d enabled: " + cir2d.enabled);
		sr.enabled = false;
		// Scale and health are restored before despawn because the pool hands this same object out
		// again on the next spawn.
		transform.localScale = Vector3.one;
		healthMod.currentHealth = healthMod.maxHealth;
		
		if(gameObject.GetComponent<IsMenuMonster>() == null)
			events.MonsterKill(5);
		
		// A kill counts as an ability kill if an ability landed the hit or if the player was
		// dashing at that moment.
		if(hitAbility.hitByAbility || PlayerControl.isDashing)
			events.AbilityKill();
		
		PoolBoss.Despawn(transform);
	}
}
