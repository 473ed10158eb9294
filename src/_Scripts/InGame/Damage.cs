/*
 * Incoming hits are recorded as flags and values. Non-shot calls set hit, shot calls set
 * hitWithShot and contactPoint, and the ignore-shield variant also sets ignoreShield. Every call
 * tells hitAbility whether an ability caused the hit. Nothing in this class clears these flags.
 */
using UnityEngine;

public class Damage : MonoBehaviour {

    public bool hit = false, hitWithShot = false;
    public bool ignoreShield;

    public int dmgValue;
    public Vector3 contactPoint;

    public bool isDarknut, immuneToShots;

	public Transform blockFX;

    public HitByAbility hitAbility;

    public bool isBoss;

    // Non-shot damage
    public void ReceiveDamage(int damage, bool ability = false)
    {
        hit = true;
        dmgValue = damage;
        DLog.Log("ReceiveDamage called");
        UpdateAbilityHit(ability);
    }

    public void ReceiveDamage(int damage, Vector3 point, bool ability = false)
    {
        if (!immuneToShots) {
            hitWithShot = true;
            dmgValue = damage;
            contactPoint = point;
        } else {
            PoolBoss.SpawnInPool(blockFX, point, Quaternion.identity);
		}
        UpdateAbilityHit(ability);
    }

    public void ReceiveDamageIgnoreShield(int damage, bool ability = false)
    {
        hit = true;
        dmgValue = damage;
        ignoreShield = true;
        UpdateAbilityHit(ability);
    }

    private void UpdateAbilityHit(bool wasIHit)
    {
        if (GameplayManager.inGame && hitAbility != null)
        {
            hitAbility.hitByAbility = wasIHit;
        }
    }
}
