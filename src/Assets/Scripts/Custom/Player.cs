/*
 * Entity subtype that adds references to the player's health and XP components.
 */
using UnityEngine;


public class Player : Entity
{
    public HealthMod healthMod;
    public XPMod xpMod;
}
