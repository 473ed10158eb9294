/*
 * Holds the inspector-set details of one special ability: number, name, description, sprite, cost
 * and unlock key.
 */
using UnityEngine;

public class SpecialAbilityData : MonoBehaviour
{
    public int abilityNumber;
    public string abilityName;
    public int nameKey;
    public string abilityDescription;
    public int descriptionKey;
    public string spriteName;
    public int costInGold;
    public string unlockKey;
}
