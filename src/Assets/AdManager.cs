/*
 * Shows Heyzap interstitial and rewarded video ads and the result banner that follows a rewarded
 * video. Awake starts the SDK. Start registers one event listener per ad type, fetches a rewarded
 * video and loads the localized texts. ShowIncentivizedAd either plays a cached video or goes
 * straight to result 2. The rewarded listener records completion in shouldReward and, on hide,
 * calls ResultPanelIn with 1 or 3. ResultPanelIn routes the result by the resAd, cdsAd and questAd
 * flags, and AdResultsSequence and TouchDetect animate the banner in and out. The static
 * incAdAvailable and adPause flags are shared with other classes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Heyzap;
using UnityEngine.Analytics;
using Firebase.Analytics;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class AdManager : MonoBehaviour {

	/// <summary>
	/// When set, AdMediation opens the Heyzap mediation test suite before the first interstitial
	/// fetch.
	/// </summary>
	public bool testSuite;
	/// <summary>
	/// Time scale saved when an interstitial shows, because the show handler sets it to 0; the hide
	/// handler restores it.
	/// </summary>
	float originalTimeScale;
	public bool showingAd;
	/// <summary>
	/// Set by the incentivized result events and read on hide to pick result 1 or 3; only Awake
	/// resets it.
	/// </summary>
	bool shouldReward;
	/// <summary>
	/// Becomes true on "available" and false on hide, failed and fetch_failed; ShowIncentivizedAd
	/// plays a video only while it is true.
	/// </summary>
	public static bool incAdAvailable;
	public static bool incAdFetchFailed;
	public dfSprite resultPanel;
	public dfSprite fullScreenCover;
	public dfLabel labelDidNotComplete, labelNotAvailable, labelSuccess1, labelSuccess2;
    string rewardTerm;
	public dfTweenFloat resultIn, resultOut;
	StoreScript store;
	CoinDoublerScript cds;
	public bool coinDouble;
	public UnlockManager unlockMan;
	public PlayerHealth ph;
	/// <summary>
	/// Choose what ResultPanelIn does with a result; when none is set, the plain coin reward path
	/// runs.
	/// </summary>
	public bool resAd, cdsAd, questAd;
	/// <summary>
	/// Recorded by ResultPanelIn so that the end of AdResultsSequence hides the cover only if it
	/// was hidden before.
	/// </summary>
	bool fullScreenCoverWasVisible;

	/// <summary>
	/// Coins granted on the plain reward path; the same number also appears in the reward text
	/// built by GetStrings.
	/// </summary>
	public int incentReward = 1000;
	/// <summary>
	/// Extra seconds, in real time, before AdResultsSequence fades the banner out.
	/// </summary>
	public float waitTime = 3;
	public string fireworksSound = "Lich Fireball 07 B Echo";
	public string scrollSound = "GUI Logo Back In";

	public dfSprite bannerSprite;
	public dfLabel headerLabel, bodyLabel;
	public Transform fwPrefab;
	public Transform[] fwPos;

	string didNotCompleteStr, sorryStr, thankYouStr, noAvailStr, awardedStr;

	/// <summary>
	/// Cover z order saved by AdResultsSequence before it moves the cover under the banner; the
	/// sequence end and TouchDetect restore it.
	/// </summary>
	int originalZOrder;
	/// <summary>
	/// This class only ever clears adPause: in Awake and when an interstitial hides or fails.
	/// </summary>
	public static bool adPause = false;
	public dfButton joystickBtn;
	public bool fromNotEnoughCoins;

	/// <summary>
	/// Both tagged objects must exist when this component awakes, or GetComponent is called on null
	/// and throws.
	/// </summary>
	void Awake(){
		DLog.Log("Awaking ad manager");
		store = GameObject.FindGameObjectWithTag ("StoreUI").GetComponent<StoreScript> ();
		cds = GameObject.FindGameObjectWithTag ("Scripts2").GetComponent<CoinDoublerScript> ();
		HeyzapAds.Start ("YOUR_HEYZAP_PUBLISHER_ID", 0);
		incAdAvailable = false;
		adPause = false;
		bannerSprite.IsVisible = false;
		fullScreenCover.IsVisible = false;
		shouldReward = false;
		joystickBtn.IsVisible = false;
		showingAd = false;
	}

	/// <summary>
	/// The handlers are removed in OnDisable, so a disabled manager gets no language or popup
	/// events.
	/// </summary>
	void OnEnable(){
		GameEvents.changedLanguage += GetStrings;
		GameEvents.popupClosed += HandlePopupClose;
	}

	void OnDisable(){
		GameEvents.changedLanguage -= GetStrings;
		GameEvents.popupClosed -= HandlePopupClose;
	}

	private Dictionary<int, string> textStrings;
	private string retrievedText;

	/// <summary>
	/// Missing keys leave retrievedText null. A null text becomes an empty string inside the
	/// concatenations and stays null where it is stored directly.
	/// </summary>
	void GetStrings(){
		textStrings = GameObject.FindGameObjectWithTag("Dict").GetComponent<DialogContainer>().dialog;

		textStrings.TryGetValue(3050, out retrievedText);
		didNotCompleteStr = retrievedText;

		textStrings.TryGetValue(3060, out retrievedText);
		noAvailStr = retrievedText;

		textStrings.TryGetValue(3070, out retrievedText);
		// With incentReward 1000, rewardTerm is a newline, then "1000 ", then the localized
		// currency word; awardedStr appends this to text 3040.
		rewardTerm = "\n" + incentReward.ToString() + " " + retrievedText;

		textStrings.TryGetValue(3040, out retrievedText);
		awardedStr = retrievedText + rewardTerm;

		textStrings.TryGetValue(2940, out retrievedText);
		thankYouStr = retrievedText;

		textStrings.TryGetValue(1930, out retrievedText);
		sorryStr = retrievedText;
	}

	/// <summary>
	/// WaitForSeconds counts scaled time, so this delay stalls while Time.timeScale is 0.
	/// </summary>
	IEnumerator AdMediation(){
		yield return new WaitForSeconds (5f);
		if (testSuite) {
			HeyzapAds.ShowMediationTestSuite ();
		}
		HZInterstitialAd.Fetch ();
	}

	/// <summary>
	/// The argument is ignored; input is re-enabled only when the global menu state is EndAd.
	/// </summary>
	void HandlePopupClose(ActiveMenu am){
		if(MenuState.mState == ActiveMenu.EndAd){
			DLog.Log("Close ad functions here");
			InControlInputAdapter.ignoreInput = false;
		}

	}

	void Start () {

		FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);

		DLog.Log ("Starting ad manager");

		StartCoroutine (AdMediation());

		// A failed interstitial unmutes audio and clears adPause but leaves the time scale
		// untouched.
		HZInterstitialAd.AdDisplayListener interAdListener = delegate(string adState, string adTag)
		{
			if (adState.Equals("show"))
			{
				originalTimeScale = Time.timeScale;
				Time.timeScale = 0;
				System.GC.Collect ();
				MasterAudio.MuteEverything();
			}
			if (adState.Equals("hide"))
			{
				DLog.Log ("Ad hide");
				MasterAudio.UnmuteEverything();
				Time.timeScale = originalTimeScale;
                adPause = false;
			}
			if (adState.Equals("click"))
			{
			}
			if (adState.Equals("failed"))
			{
				MasterAudio.UnmuteEverything();
                adPause = false;
			}
			if (adState.Equals("available"))
			{
				//  Ad successfully loaded.
			}
			if (adState.Equals("fetch_failed"))
			{
				//  Ad request failed.
			}
			if (adState.Equals("audio_starting"))
			{
				//  About to play audio. Good time to pause audio/sfx
			}
			if (adState.Equals("audio_finished"))
			{
				//  Audio finished playing. Good time to resume audio/sfx
			}
		};
		// Hide reads shouldReward, so a result event must arrive before hide for the video to
		// count as complete.
		HZIncentivizedAd.AdDisplayListener adListener = delegate(string adState, string adTag)
		{
			if (adState.Equals("show"))
			{
				DLog.Log ("Showing ad");
				MasterAudio.MuteEverything();
			}
			if (adState.Equals("hide"))
			{
				DLog.Log ("Hiding ad");
				MasterAudio.UnmuteEverything();
				incAdAvailable = false;
				// Refetches straight away; incAdAvailable stays false until the next "available"
				// event.
				HZIncentivizedAd.Fetch();
				// A completed quest video unlocks the time quest; an incomplete one only clears
				// the ability manager's waiting flag.
				if(questAd && shouldReward){
					unlockMan.UnlockTimeQuest();
				}
				else if(questAd){
					unlockMan.abilityM.waitingForAd = false;
				}
				ResultPanelIn(shouldReward ? 1 : 3);
			}
			if (adState.Equals("click"))
			{
                
			}
			if (adState.Equals("failed"))
			{
				DLog.Log ("Ad failed");
				MasterAudio.UnmuteEverything();
				incAdAvailable = false;
				HZIncentivizedAd.Fetch();
			}
			if (adState.Equals("available"))
			{
				incAdAvailable = true;
			}
			if (adState.Equals("fetch_failed"))
			{
				//  Ad request failed.
				incAdFetchFailed = true;
				incAdAvailable = false;
			}
			if (adState.Equals("incentivized_result_complete"))
			{
				//  The user has watched the entire video and should be given a reward.
				DLog.Log ("Inc ad complete!");
				shouldReward = true;
			}
			if (adState.Equals("incentivized_result_incomplete"))
			{
				//  The user did not watch the entire video and should not be given a reward.
				DLog.Log ("Inc ad INcomplete!");
				shouldReward = false;
			}
		};
		
		// Listeners are set before the first fetch so that its outcome updates incAdAvailable.
		HZInterstitialAd.SetDisplayListener(interAdListener);
		HZIncentivizedAd.SetDisplayListener(adListener);

		DLog.Log ("Fetching ad");
		HZIncentivizedAd.Fetch ();
		// Loaded here as well as on language change, so the texts exist before the first result.
		GetStrings ();

		DLog.Log ("Done with ad manager startup");
	}

	/// <summary>
	/// Result ids are 1 (watched), 2 (no video available) and 3 (closed early). Case 1 logs
	/// analytics and then revives, enables the coin doubler, or runs the banner; quest videos get
	/// no banner. Cases 2 and 3 always run the banner, whatever the flags.
	/// </summary>
	public void ResultPanelIn(int id){

		fullScreenCover.gameObject.SetActive (true);
		resultPanel.gameObject.SetActive (true);

		if (fullScreenCover.IsVisible) {
			DLog.Log ("fullscreencover was visible already");
			fullScreenCoverWasVisible = true;
		} else {
			DLog.Log ("fullscreencover was not visible already");
			fullScreenCoverWasVisible = false;
		}

		switch (id){
			case 1:
			if (resAd) {
				Analytics.CustomEvent ("ResAd", new Dictionary<string, object> ());
				Parameter[] resParameters =
				{
					new Parameter(FirebaseAnalytics.ParameterItemId, "deathIAP"),
					new Parameter (FirebaseAnalytics.ParameterVirtualCurrencyName, "coins"),
					new Parameter(FirebaseAnalytics.ParameterValue, 0L)
				};
				// Logs the revive as a Firebase spend of 0 coins.
				FirebaseAnalytics.LogEvent (FirebaseAnalytics.EventSpendVirtualCurrency, resParameters);
			} else {
				Analytics.CustomEvent ("IncentAd", new Dictionary<string, object> ());
				FirebaseAnalytics.LogEvent ("IncentAdAccepted");
			}

				DLog.Log ("Result panel in case 1 and resAd: " + resAd);
				if (resAd) {
				DLog.Log ("ResAd in ResultPanelIn");
					// Marks the revive as granted through PlayerHealth's static flags and closes
					// the store's death offer.
					PlayerHealth.IAPres = true;
					PlayerHealth.waitingForIAP = false;
					store.DeathIAPOut ();
				} else if (cdsAd) {
				DLog.Log ("CDSad in ResultPanelIn");
					cds.TempEnable ();
					cds.OfferOut ();
				} else if(!questAd) {
					DLog.Log ("!questAd in ResultPanelIn");
										StartCoroutine (AdResultsSequence (1));
				}
				break;

			case 2:
						StartCoroutine (AdResultsSequence (2));
				break;

			case 3:

						StartCoroutine (AdResultsSequence (3));

				break;
		}


		if (!resAd && !cdsAd && !questAd) {
			
			// Panel at 100 and cover at 99 keep the cover directly beneath the panel.
			resultPanel.ZOrder = 100;
			fullScreenCover.ZOrder = resultPanel.ZOrder - 1;

			DLog.Log ("Marking cover as visible 1");
			fullScreenCover.IsVisible = true;
			fullScreenCover.IsInteractive = true;

			if (id == 1) {
				// A stored balance of 250 becomes 1250 with the default reward; listeners are then
				// told the currency changed.
				SPrefs.SetInt ("dk_coins", SPrefs.GetInt ("dk_coins") + incentReward);
				GameObject.FindGameObjectWithTag ("Scripts2").GetComponent<GameEvents> ().CurrencyChangedNoUpdate ();
			}
			resultPanel.enabled = true;
			resultIn.Play ();
		} else {
			// Every special flow ends with cdsAd cleared and input re-enabled.
			cdsAd = false;
			resAd = resAd && id == 3;	// a revive video closed early may be watched again
			InControlInputAdapter.ignoreInput = false;
		}
		// questAd is cleared on every call, so each quest video must set it again.
		questAd = false;
	}

	/// <summary>
	/// With controller input (controls == 1), the sequence shows and focuses the joystick button so
	/// the banner can be dismissed; otherwise that button is hidden.
	/// </summary>
	IEnumerator AdResultsSequence(int id)
	{
		if (AppOptions.controls == 1) {
			joystickBtn.IsVisible = true;
			joystickBtn.Position = new Vector3 (joystickBtn.Position.x, -170f, joystickBtn.Position.z);
			GameObject.FindGameObjectWithTag ("Scripts2").GetComponent<GameEvents> ().ReadyButtons (ActiveMenu.EndAd);
			InControlInputAdapter.ignoreInput = false;
		} else {
			joystickBtn.IsVisible = false;
		}

		switch (id){
		case 1:
			headerLabel.Text = thankYouStr;
			bodyLabel.Text = awardedStr;
			break;
		case 2:
			headerLabel.Text = sorryStr;
			bodyLabel.Text = noAvailStr;
			break;
		case 3:
			headerLabel.Text = sorryStr;
			bodyLabel.Text = didNotCompleteStr;
			break;
		}

		originalZOrder = fullScreenCover.ZOrder;
		fullScreenCover.ZOrder = bannerSprite.ZOrder-1;
		if (!StoreScript.storeActive) {
			fullScreenCover.Opacity = 0f;
		}

		if (!StoreScript.storeActive) {
			// Fades the cover from 0 to 0.8 only when the store is closed; an open store keeps its
			// own cover opacity.
			DOTween.To(()=> fullScreenCover.Opacity, x=> fullScreenCover.Opacity = x, .8f, .3f);
		}

		bannerSprite.IsVisible = false;
		headerLabel.IsVisible = false;
		bodyLabel.IsVisible = false;

		bannerSprite.Size = new Vector2 (60, 75);
		
		bannerSprite.Opacity = 1;
		bannerSprite.IsVisible = true;
		
		// Widens the banner from 60 to 288 over 0.5 s while keeping its height of 75.
		DOTween.To(()=> bannerSprite.Size, x=> bannerSprite.Size = x, new Vector2 (288, bannerSprite.Size.y), .5f);

		MasterAudio.PlaySoundAndForget (scrollSound);

		// Real-time waits keep the sequence running even while an interstitial holds
		// Time.timeScale at 0.
		var endingTime = Time.realtimeSinceStartup + .5f;
		while (Time.realtimeSinceStartup < endingTime){
			yield return null;
		}
		
		headerLabel.IsVisible = true;
		bodyLabel.IsVisible = true;

		// Integer Random.Range excludes its upper bound, so rand is 0 or 1, and it decides which
		// firework position fires first, 0.3 s apart; fireworks play only for result 1.
		int rand = Random.Range (0, 2);
		if (rand == 0 && id == 1) {
			PoolBoss.SpawnInPool (fwPrefab, fwPos [0].position, Quaternion.identity);
			MasterAudio.PlaySoundAndForget (fireworksSound);
			endingTime = Time.realtimeSinceStartup + .3f;
			while (Time.realtimeSinceStartup < endingTime) {
				yield return null;
			}
			PoolBoss.SpawnInPool (fwPrefab, fwPos [1].position, Quaternion.identity);
			MasterAudio.PlaySoundAndForget (fireworksSound);
		} else if (id == 1) {
			PoolBoss.SpawnInPool (fwPrefab, fwPos [1].position, Quaternion.identity);
			MasterAudio.PlaySoundAndForget (fireworksSound);
			endingTime = Time.realtimeSinceStartup + .3f;
			while (Time.realtimeSinceStartup < endingTime) {
				yield return null;
			}
			PoolBoss.SpawnInPool (fwPrefab, fwPos [0].position, Quaternion.identity);
			MasterAudio.PlaySoundAndForget (fireworksSound);
		}
		DLog.Log ("Item name should be coming in");
		DOTween.To (()=> headerLabel.Opacity, x=> headerLabel.Opacity = x, 1f, .3f);
		DOTween.To (()=> bodyLabel.Opacity, x=> bodyLabel.Opacity = x, 1f, .3f);

		if(AppOptions.controls == 1){
			DLog.Log ("Active control: " + dfGUIManager.ActiveControl.name);
			joystickBtn.Focus();
			DLog.Log ("Active control: " + dfGUIManager.ActiveControl.name);
			DLog.Log ("Joystick btn interactive? " + joystickBtn.IsInteractive + " CanFocus? " + joystickBtn.CanFocus);
		}
		showingAd = false;

		// TouchDetect stops all coroutines; if it runs during this wait, the steps below never run
		// and TouchDetect does the fade itself.
		yield return new WaitForSeconds (99f);
//		THIS IS WHERE AD PANEL TWEEN OUT BEGINS //
		endingTime = Time.realtimeSinceStartup + waitTime;
		while (Time.realtimeSinceStartup < endingTime){
			yield return null;
		}
		DOTween.To (()=> headerLabel.Opacity, x=> headerLabel.Opacity = x, 0f, .3f);
		DOTween.To (()=> bodyLabel.Opacity, x=> bodyLabel.Opacity = x, 0f, .3f);
		DOTween.To (()=> bannerSprite.Opacity, x=> bannerSprite.Opacity = x, 0f, .3f);
		fullScreenCover.ZOrder = originalZOrder;
		// Restores the cover's earlier hidden state, as recorded by ResultPanelIn.
		if (!fullScreenCoverWasVisible) {
			fullScreenCover.IsVisible = false;
		}
	}

	/// <summary>
	/// Hides the banner and the result panel; the cover stays up while the store is active.
	/// </summary>
	void AdResultOutDone(){
		bannerSprite.IsVisible = false;
		if (!StoreScript.storeActive) {
			fullScreenCover.IsVisible = false;
			fullScreenCover.gameObject.SetActive (false);
		}
		resultPanel.gameObject.SetActive (false);
	}

	/// <summary>
	/// Plays the panel's out tween; the cover is hidden only when the store is closed.
	/// </summary>
	public void ResultPanelOut() {
		if (!StoreScript.storeActive) {
			fullScreenCover.IsVisible = false;
			fullScreenCover.IsVisible = false;
			fullScreenCover.IsInteractive = false;
		}
		resultOut.Play ();
	}

	public void ResultOutTweenDone(){
		resultPanel.enabled = false;
	}
		
	/// <summary>
	/// Controller input is blocked while the video plays. Callers set the routing flags before
	/// calling; with no cached video, result 2 is shown at once.
	/// </summary>
	public void ShowIncentivizedAd(){
		if (AppOptions.controls == 1) {
			InControlInputAdapter.ignoreInput = true;
		}
		if (incAdAvailable) {
			HZIncentivizedAd.Show ();
		} else {
			ResultPanelIn (2);
		}
	}

	/// <summary>
	/// Dismisses the banner. StopAllCoroutines ends AdResultsSequence, and also AdMediation if it
	/// is still waiting. Labels and banner fade over 0.3 s, and the cover fades only when the store
	/// is closed.
	/// </summary>
	public void TouchDetect(){
		if (AppOptions.controls == 1) {
			InControlInputAdapter.ignoreInput = true;
		}
		StopAllCoroutines ();
		DOTween.To (()=> headerLabel.Opacity, x=> headerLabel.Opacity = x, 0f, .3f);
		DOTween.To (()=> bodyLabel.Opacity, x=> bodyLabel.Opacity = x, 0f, .3f);
		DOTween.To (()=> bannerSprite.Opacity, x=> bannerSprite.Opacity = x, 0f, .3f);
		if (!StoreScript.storeActive) {
			DLog.Log ("Full screen cover tween out",Color.green);
			DOTween.To (() => fullScreenCover.Opacity, x => fullScreenCover.Opacity = x, 0f, .3f).OnComplete (FullScreenCoverOutDone);
		}
		fullScreenCover.ZOrder = originalZOrder;

		// Returns the menu to the state before the ad result.
		MenuState.RevertMenuState ();

		// When the video was offered from the store's not-enough-coins prompt, controller focus
		// goes back to that prompt's video button.
		if (fromNotEnoughCoins) {
			fromNotEnoughCoins = false;
			if (AppOptions.controls == 1) {
				store.notEnoughCoinsVidBtn.Focus ();
				InControlInputAdapter.ignoreInput = false;
			}
		}
	}

	/// <summary>
	/// Runs when the cover fade completes; controller input resumes only once the cover is gone.
	/// </summary>
	void FullScreenCoverOutDone(){
		DLog.Log ("FullScreenCoverOutDone in admanager.cs");
		if (AppOptions.controls == 1) {
			InControlInputAdapter.ignoreInput = false;
		}
		fullScreenCover.IsVisible = false;
	}

}
