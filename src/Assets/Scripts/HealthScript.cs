/*
 * Tracks hit points for a player or enemy object and sets the dead flag once hp falls to zero or
 * below; the global game-reset event clears that flag. For objects tagged Player, every change
 * also sets PlayerHealth.healthChange.
 */
using UnityEngine;

public class HealthScript : MonoBehaviour
{
    public int baseMaxHP;
    public int hp = 1;
    public int maxHP = 6;
    public bool isEnemy = true;
    public bool dead;

    void OnEnable()
    {
        GameEvents.gameReset += GameReset;
    }

    void OnDisable()
    {
        GameEvents.gameReset -= GameReset;
    }

    void GameReset()
    {
        dead = false;
    }

	public void Damage(int damageCount)
    {
        if (transform.tag == "Player")
        {
            // Player damage is skipped entirely in god mode or during mayhem, and hp can go below
            // zero: hp 1 taking 3 damage gives -2.
            if (!AppOptions.isGodMode && !MayhemTest.inMayhem)
            {
                hp -= damageCount;
                if (transform.tag == "Player")
                    PlayerHealth.healthChange = true;
                if (hp <= 0)
                {
                    DLog.Log("healthscript dead true 1");
                    dead = true;
                }
            }
        }
        else
        {
            hp -= damageCount;
            if (transform.tag == "Player")
                PlayerHealth.healthChange = true;
            if (hp <= 0)
            {
                DLog.Log("healthscript dead true 2");
                dead = true;
            }
        }
    }

	public void Heal(int healCount)
	{
		// Healing applies only while below maxHP and is then clamped: hp 5, max 6, heal 3 gives 8,
		// cut back to 6.
		if (hp < maxHP) 
		{
			hp += healCount;

			if (hp > maxHP)
				hp = maxHP;
		}
        if(transform.tag=="Player")
            PlayerHealth.healthChange = true;
	}

    public void HeallAll()
    {
        hp = maxHP;
        if (transform.tag == "Player")
            PlayerHealth.healthChange = true;

    }
}
