/*
 * Holds health as a clamped float, or passes damage on to a HealthScript on the same object when
 * one exists and takes maxHealth from it.
 */
using UnityEngine;

[System.Serializable]
public class HealthMod : MonoBehaviour
{
	public float maxHealth = 100;
	public float currentHealth = 100;
    public int addForceAmount;
    
	public bool Alive 
	{
		get
		{
			return currentHealth > 0 ? true : false;
		}
	}

	public HealthScript hs;

    void Start()
    {
        hs = GetComponent<HealthScript>();
        if (hs != null)
        {
            maxHealth = hs.maxHP;
        }
    }

    void OnSpawned()
    {
        hs = GetComponent<HealthScript>();
        if (hs != null)
        {
            maxHealth = hs.maxHP;
        }
        else
        {
            // currentHealth is refilled only when there is no HealthScript, since that script then
            // holds the health that counts.
            currentHealth = maxHealth;
        }
    }

	public void RegisterDamage(float damageAmount)
	{
		// Clamps at zero: with 10 health, 15 damage gives 0 and 4 damage gives 6.
		currentHealth = damageAmount > currentHealth ? 0 : currentHealth -= damageAmount;
	}
    /// <summary>
    /// Pushes this body away from damager, scaled by addForceAmount, and sends floored damage to
    /// hs; currentHealth is not touched.
    /// </summary>
    public void RegisterDamage(float damageAmount, Transform damager)
    {
        if (GetComponent<Rigidbody2D>() != null)
        {
            GetComponent<Rigidbody2D>().AddForce((this.transform.position - damager.position) * addForceAmount);
        }
        if (hs != null)
        {
            hs.Damage(Mathf.FloorToInt(damageAmount));
        }
    }
	public void Heal(float healthAmount)
	{
		// Caps at maxHealth: with a max of 100 and 90 current, healing 15 gives 100.
		currentHealth = healthAmount > (maxHealth - currentHealth) ? maxHealth : currentHealth += healthAmount;
	}
    public void Kill()
    {
        if (hs != null)
        {
            hs.Damage(5);
        }
    }
}
