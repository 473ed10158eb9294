/*
 * Plain stat holder for weapons; Sword reads knockbackForce for its knockback speed.
 */
using UnityEngine;

public class Weapon : MonoBehaviour
{
    public string weaponName = "Generic Weapon";
    public float damage = 25;
    public float attackSpeed = 1;
    public float knockbackForce = 1;
    public float stunDuration = 1;
}
