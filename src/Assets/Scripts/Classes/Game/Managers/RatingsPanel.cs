/*
 * Drives a rating prompt panel. Start loads its localized texts and keeps it non-interactive until
 * BringIn shows it and plays the in tween. The later and exit paths play the out tween and clear
 * the score's waitingForRating flag. Texts reload whenever GameEvents.changedLanguage fires.
 */
using UnityEngine;
using System.Collections.Generic;

public class RatingsPanel : MonoBehaviour {


	public dfSprite ratingsRoot;
	public dfTweenFloat rootIn;
	public dfTweenFloat rootOut;
	public dfLabel headerLabel;
	public dfLabel descripLabel;
	public dfButton btnRate;
	public dfButton btnLater;
	public dfButton btnFeedback;
	public dfButton btnExit;
	public ScoreCalculator score;

	Dictionary<int, string> textStrings;
	string retrievedText;

	void Start () {
		ratingsRoot.IsInteractive = false;
		GetStrings();
	}
	/// <summary>
	/// Reads texts 4100 to 4140 from the DialogContainer on the object tagged Dict. A missing key
	/// leaves retrievedText null, so that label gets null text.
	/// </summary>
	void GetStrings() {
		textStrings = GameObject.FindGameObjectWithTag("Dict").GetComponent<DialogContainer>().dialog;

		textStrings.TryGetValue(4100, out retrievedText);
		headerLabel.Text = retrievedText;
		textStrings.TryGetValue(4110, out retrievedText);
		descripLabel.Text = retrievedText;
		textStrings.TryGetValue(4120, out retrievedText);
		btnRate.Text = retrievedText;
		textStrings.TryGetValue(4130, out retrievedText);
		btnLater.Text = retrievedText;
		textStrings.TryGetValue(4140, out retrievedText);
		btnFeedback.Text = retrievedText;
	}


      public void BringIn() {
            ratingsRoot.IsVisible = true;
            ratingsRoot.IsInteractive = true;
            rootIn.Play();
      }

      public void ButtonRateHit() {

      }
      /// <summary>
      /// Counts how often the player chose later, stored under RatingAskRate and starting from 0.
      /// </summary>
      public void ButtonLaterHit() {
		ExitMenu();
		GameStorage.SetValue("RatingAskRate", GameStorage.GetValue("RatingAskRate", 0) + 1);		
      }
	public void ExitMenu() {
		rootOut.Play();
		score.waitingForRating = false;
	}
	public void InTweenDone() {
		if(AppOptions.enableBotStat) {
			GameObject.FindGameObjectWithTag("Scripts2").GetComponent<GameEvents>().BotWasIncremented(ActiveMenu.Rating);
		}
	}

	public void ExitTweensDone() {
		ratingsRoot.IsVisible = false;
		ratingsRoot.IsInteractive = false;
	}
      void OnEnable()
      {
		GameEvents.changedLanguage += GetStrings;
      }
      void OnDisable()
      {
		GameEvents.changedLanguage -= GetStrings;
      }
}
