using UnityEngine;

[System.Serializable]
public class DamageMod : MonoBehaviour 
{
	public int baseAttackDamage = 0; 
	public int damage; // how much damage the item does to baseAttackDamage
	public int maxDamage; // cap for damage overall for the object
	
	void Awake()
	{
		Initialize();
	}
	
	protected void Initialize()
	{
		// Folds baseAttackDamage into damage, capped at maxDamage: 3 + 2 with a max of 10 gives 5,
		// and 8 + 4 gives 10.
		if(damage + baseAttackDamage < maxDamage)
		{
			damage += baseAttackDamage;
		}
		else damage = maxDamage;
	}
}
