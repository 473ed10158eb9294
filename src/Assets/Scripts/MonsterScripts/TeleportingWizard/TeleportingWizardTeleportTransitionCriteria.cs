/*
 * Exits teleport: to Die when the wizard is dead, otherwise back to Search when the target is
 * lost.
 */
using UnityEngine;

public class TeleportingWizardTeleportTransitionCriteria {

	TeleportingWizard owner;

	public TeleportingWizardTeleportTransitionCriteria (TeleportingWizard ownerEntity)
	{
		owner = ownerEntity;
	}

	public void CheckTransitions ()
	{
		if (!owner.healthMod.Alive)
		{
			owner.logic.SwitchToState((int)TeleportingWizardStateType.Die);
		}

		else if (owner.targetMod.target == null)
		{
			owner.logic.SwitchToState((int)TeleportingWizardStateType.Search);	
		}
	}
}
