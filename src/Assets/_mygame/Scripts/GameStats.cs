// The game's run timer (on the Scripts object): counts play time while timeStarted (from the run's start; PauseTimer stops it at a
// death and starts it again after a revive), shows it in timeDisplay, and starts over on a game reset.
using UnityEngine;

public class GameStats : MonoBehaviour
{
	public float timer;
	public bool timeStarted;
	public dfLabel timeDisplay;

	void OnEnable()
	{
		GameEvents.gameReset += ResetTimer;
		GameEvents.gameStart += StartTimer;
		GameEvents.pauseTimer += PauseTimer;
	}

	void OnDisable()
	{
		GameEvents.gameReset -= ResetTimer;
		GameEvents.gameStart -= StartTimer;
		GameEvents.pauseTimer -= PauseTimer;
	}

	void StartTimer(int level)
	{
		timeStarted = true;
	}

	void PauseTimer()
	{
		timeStarted = !timeStarted;
	}

	void Update()
	{
		if (timeStarted)
		{
			timer += Time.deltaTime;
			ShowTime();
		}
	}

	void ResetTimer()
	{
		timeStarted = false;
		timer = 0f;
		ShowTime();
	}

	void ShowTime()
	{
		int seconds = (int)timer;
		timeDisplay.Text = string.Format("{0}:{1:00}", seconds / 60, seconds % 60);
	}
}
