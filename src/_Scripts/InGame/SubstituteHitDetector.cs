/*
 * Forwards its collisions and projectile hits to the assigned AttackableMod, so hits on this
 * collider count for that object.
 */
using UnityEngine;

public class SubstituteHitDetector : MonoBehaviour {

    public AttackableMod attackable;

    private void OnCollisionEnter2D(Collision2D coll)
    {
        attackable.CollisionReplacement(coll);  
    }

    public void ProjectileHit(Vector3 pos)
    {
        attackable.ProjectileHit(pos);
    }
}
