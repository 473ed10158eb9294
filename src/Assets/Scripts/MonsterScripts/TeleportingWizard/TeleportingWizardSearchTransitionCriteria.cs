/*
 * Exits search: Die comes first when the wizard is dead; otherwise the wizard moves to Teleport
 * once a target exists whose health is alive.
 */
using UnityEngine;

public class TeleportingWizardSearchTransitionCriteria {

	TeleportingWizard owner;

	public TeleportingWizardSearchTransitionCriteria (TeleportingWizard ownerEntity)
	{
		owner = ownerEntity;
	}

	public void CheckTransitions ()
	{

		if (!owner.healthMod.Alive)
		{
			owner.logic.SwitchToState((int)TeleportingWizardStateType.Die);
		}

		else if (owner.targetMod.target != null && owner.targetMod.targetHealth.Alive)
		{
			owner.logic.SwitchToState((int)TeleportingWizardStateType.Teleport);
		}
	}
}
