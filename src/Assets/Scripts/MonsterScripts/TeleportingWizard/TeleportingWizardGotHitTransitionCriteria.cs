/*
 * The got-hit state's exit check: it switches to Die once the wizard is no longer alive.
 */
using UnityEngine;

public class TeleportingWizardGotHitTransitionCriteria {

	public bool checkForStun;

	TeleportingWizard owner;
	
	public TeleportingWizardGotHitTransitionCriteria (TeleportingWizard ownerEntity)
	{
		owner = ownerEntity;
	}
	
	public void CheckTransitions ()
	{
		if (!owner.healthMod.Alive) {
			owner.logic.SwitchToState((int)TeleportingWizardStateType.Die);
		}
	}
}
