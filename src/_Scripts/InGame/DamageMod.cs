/*
 * AttackMod is a DamageMod whose Awake calls Initialize, then squares attackModeDistance, so the
 * default 2.0 is stored as 4.0.
 */
using UnityEngine;
using System;

[Serializable]
public class AttackMod : DamageMod {

    private new void Awake()
    {
        Initialize();
        attackModeDistance *= attackModeDistance;
    }

    public float attackModeDistance = 2.0f;
    public float attackSpeed = 2.0f;
}
