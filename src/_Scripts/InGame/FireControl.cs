/*
 * Fire() forwards to the assigned attackState's FireShot, so attackState must be set.
 */
using UnityEngine;

public class FireControl : MonoBehaviour {

    public KnightRangedAttackState attackState;

    public void Fire()
    {
        attackState.FireShot();
    }
}
