/*
 * Keeps the active menu in static fields shared by all code, with one step of history:
 * UpdateMenuState saves the current state and an optional control before switching, and
 * RevertMenuState returns to them.
 */
using UnityEngine;
public class MenuState : MonoBehaviour
{
	public static ActiveMenu mState;
	public static ActiveMenu previousMState;
	public static dfControl previousControl;
	
	void OnEnable()
	{
		GameEvents.readyButtons += handleReadyButtons;
	}
	void OnDisable()
	{
		GameEvents.readyButtons -= handleReadyButtons;
	}
	void handleReadyButtons(ActiveMenu am)
	{
		mState = am;
	}
	public static void UpdateMenuState(ActiveMenu am, dfControl prev = null)
	{
		DLog.Log("Updating menu state to: " + am.ToString(), Color.magenta);
		previousMState = mState;
		previousControl = prev;
		mState = am;
	}
	
	public static void RevertMenuState()
	{
		DLog.Log("Reverting to previous state: " + previousMState.ToString());
		mState = previousMState;
		if(previousControl != null)
		{
			DLog.Log("Previous control: " + previousControl.name);
			previousControl.Focus();
			
		}
		else
		{
			// With no saved control, asks the GameEvents on the Scripts2-tagged object to ready
			// buttons for the restored menu.
			GameObject.FindGameObjectWithTag("Scripts2").GetComponent<GameEvents>().ReadyButtons(mState);
			DLog.Log("previous control was null");
		}
	}
}
