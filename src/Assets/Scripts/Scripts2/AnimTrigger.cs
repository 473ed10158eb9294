// On the player: TriggerAnim fires the trigger of the player's Animator that plays the ending animation.
using UnityEngine;

public class AnimTrigger : MonoBehaviour
{
	public string triggerName = "End";

	public void TriggerAnim()
	{
		Animator anim = GetComponent<Animator>();
		if (anim != null)
			anim.SetTrigger(triggerName);
	}
}
