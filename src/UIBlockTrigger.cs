// The trigger around the ability menu's demo knight: during the block demo (dState block) an enemy reaching it makes the demo raise the shield.
using UnityEngine;

public class UIBlockTrigger : MonoBehaviour
{
	public demoState dState;
	public AbilityMenu abilityMenu;

	void OnTriggerEnter2D(Collider2D other)
	{
		if (dState != demoState.block || abilityMenu == null)
			return;
		if (other.gameObject.tag == "Enemy")
			abilityMenu.raiseShield = true;
	}
}
