// The in-game pause button: PauseGame opens the pause menu with the quest board (UnlockManager.ShowQuestsOnPause) and stops play (Time.timeScale 0, player controls off), and closes both again; isPaused tells the rest of the game.
using UnityEngine;

public class pauseButton : MonoBehaviour
{
	public static bool isPaused;

	public dfControl pauseMenu;		// the pause menu panel
	public dfControl optionsBtn;	// the pause menu's Options button: focus goes back to it when the options close
	public dfControl questsBtn;		// the pause menu's Quests button: focus goes back to it when the quests close
	public PlayerControl pc;
	public GameEvents events;
	public UnlockManager unlockMan;
	public ActiveUIControl auic;	// switches the pause screen's objects on and off

	private float timeScaleBefore = 1f;
	private bool controlsBefore;

	// The button, the back key and the gamepad's Start all call this: it pauses, or resumes when paused.
	public void PauseGame()
	{
		if (isPaused)
			Resume();
		else
			Pause();
	}

	void Pause()
	{
		DLog.Log("Game paused");
		isPaused = true;
		timeScaleBefore = Time.timeScale;
		Time.timeScale = 0f;
		if (pc != null)
		{
			controlsBefore = pc.controlsEnabled;
			pc.DisableControls(true);
		}
		if (auic != null)
			auic.OnPauseEnable();
		if (pauseMenu != null)
		{
			pauseMenu.IsVisible = true;
			pauseMenu.IsInteractive = true;
		}
		MenuState.UpdateMenuState(ActiveMenu.Pause);
		if (events != null)
			events.ReadyButtons(ActiveMenu.Pause);
		if (unlockMan != null)
			unlockMan.ShowQuestsOnPause();
	}

	void Resume()
	{
		DLog.Log("Game resumed");
		isPaused = false;
		Time.timeScale = timeScaleBefore;
		HideMenu();
		if (auic != null)
			auic.OnPauseDisable();
		if (unlockMan != null)
			unlockMan.PauseQuestsOut();
		MenuState.UpdateMenuState(ActiveMenu.InGame);
		if (pc != null && controlsBefore)
			pc.EnableControls();
	}

	// A new game from the score screen: nothing is paused any more.
	public void HandleReset()
	{
		isPaused = false;
		Time.timeScale = 1f;
		timeScaleBefore = 1f;
		HideMenu();
	}

	void HideMenu()
	{
		if (pauseMenu == null)
			return;
		pauseMenu.IsVisible = false;
		pauseMenu.IsInteractive = false;
	}
}
