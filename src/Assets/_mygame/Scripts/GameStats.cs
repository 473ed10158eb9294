// The game's run timer (on the Scripts object): counts play time while timeStarted, shows it in timeDisplay, and starts over on a game reset.
using UnityEngine;

public class GameStats : MonoBehaviour
{
	public float timer;
	public bool timeStarted;
	public dfLabel timeDisplay;

	void OnEnable()
	{
		GameEvents.gameReset += ResetTimer;
	}

	void OnDisable()
	{
		GameEvents.gameReset -= ResetTimer;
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
