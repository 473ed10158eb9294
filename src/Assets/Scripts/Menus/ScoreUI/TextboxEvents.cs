// The score screen's text-box events: BringInRateApp puts up the "rate the app" panel, holds the score screen while it is open, and brings in the score screen's buttons once it is closed.
using System.Collections;
using UnityEngine;

public class TextboxEvents : MonoBehaviour
{
	public RatingsPanel ratingsPanel;
	public ScoreCalculator score;

	public void BringInRateApp()
	{
		DLog.Log("Asking for a rating");
		score.waitingForRating = true;
		MenuState.UpdateMenuState(ActiveMenu.Rating);
		ratingsPanel.BringIn();
		StartCoroutine(ButtonsAfterRating());
	}

	IEnumerator ButtonsAfterRating()
	{
		while (score.waitingForRating)
			yield return null;
		MenuState.UpdateMenuState(ActiveMenu.Score);
		score.FinalButtonPos();
	}
}
