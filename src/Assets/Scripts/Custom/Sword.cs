/*
 * Weapon whose Attack opens its trigger collider for 0.01 seconds, caching the AttackableMod of
 * anything on layer 10 that it touches.
 */
using UnityEngine;
using System.Collections;

public class Sword : Weapon
{
    internal new Collider2D collider2D;
	public GameObject hitEffect;

    private Vector3 knockbackDir;

    private AttackableMod cachedAttackableMod;

    void Awake()
    {
        collider2D = GetComponent<Collider2D>();
    }

    void OnTriggerEnter2D(Collider2D entity)
    {
        // Only colliders on layer 10 are cached, and each later hit overwrites the earlier one.
        if (entity.gameObject.layer == 10)
        {
            cachedAttackableMod = entity.GetComponent<AttackableMod>();
        }
    }

    public void Attack(Vector3 attackDir)
    {
        StartCoroutine("Strike");
        knockbackDir = attackDir;
    }

    IEnumerator Strike()
    {
        collider2D.enabled = true;
        yield return new WaitForSeconds(0.01f);
        collider2D.enabled = false;
    }

    /// <summary>
    /// Drives the enemy along knockbackDir times knockbackForce for 0.25 s, then stops it; the
    /// enemy needs a Rigidbody2D.
    /// </summary>
    IEnumerator DoKnockback(Collider2D enemy)
    {
        enemy.GetComponent<Rigidbody2D>().velocity = (knockbackDir * knockbackForce);
        yield return new WaitForSeconds(0.25f);
        enemy.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
    }
}
