/*
 * Runs the game-mode selection screen: three mode buttons (campaign, endless, advanced), a
 * background for each mode, and an unlock panel for locked modes. Start and GameReset read the
 * unlock flags from the unlock manager and skin each locked or unlocked button and background with
 * its own set of sprite names. ModeSelectIn and ModeSelectIn2 bring the screen in and preselect a
 * mode, and ModeMenuOut and ModeSelectOut2 take it out toward character select or the main menu.
 * Pressing a mode tweens out the old background and tweens in the new one, tracked in bgState,
 * then writes the choice to AppOptions and SPrefs; if the mode is locked, it opens the unlock
 * panel after a delay instead. The contButton flag keeps the continue button's in and out calls
 * paired, and PurchaseOut and UnlockTweensDone close the unlock panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class ModeMenu : MonoBehaviour {

	/// <summary>
	/// Seconds the locked-mode coroutines wait before the unlock panel and its cover appear.
	/// </summary>
	public float waitForLocked = 1.0f;

	public dfTweenVector3 scrollbarIn;
	public dfTweenVector3 scrollBarOut;

	public dfTweenVector3 btnBackTweenOut;

	public dfTweenFloat endlessIn;
	public dfTweenFloat endlessOut;

	public dfTweenFloat campaignIn;
	public dfTweenFloat campaignOut;

	public dfTweenFloat advancedIn;
	public dfTweenFloat advancedOut;

	public dfTweenFloat unlockIn;
	public dfTweenFloat unlockOut;

	public dfTweenFloat unlockCovIn;
	public dfTweenFloat unlockCovOut;

	public dfButton btnAdvanced;
	public dfButton btnEndless;
	public dfButton btnCampaign;
	public dfButton btnBack;
	public dfButton btnFwd;
	public dfButton unlockBuyBtn;

	public dfSprite btnAdvanSprite;
	public dfSprite btnEndSprite;
	public dfSprite btnCampSprite;
	public dfSprite unlockCov;

	public dfSprite mainBackground;

	public dfSprite endlessBackground;
	public dfSprite campaignBackground;
	public dfSprite advancedBackground;

	public dfLabel chooseLabel;
	public dfLabel modeLabel;
	public dfLabel campLabel;
	public dfLabel endlessLabel;
	public dfLabel advancedLabel;
	public dfLabel lockedLabel;
	public dfLabel endLockedLabel;
	public dfLabel buyHeaderLabel;
	public dfLabel unlockButtonLabel;

	public dfSprite rootSprite;
	public dfSprite scrollbar;
	public dfSprite unlockRoot;

	public string strAdvUnlockDown;
	public string strAdvUnlockUp;
	public string strAdvUnlockFocus;

	public string strEndUnlockDown;
	public string strEndUnlockFocus;
	public string strEndUnlockUp;

	public string endlessBW;
	public string endlessCol;

	public string advancedBW;
	public string advancedCol;

	public string strAdvLockDown;
	public string strAdvLockUp;
	public string strAdvLockFocus;

	public string strEndLockDown;
	public string strEndLockUp;
	public string strEndLockFocus;

	public MainMenuScript mmScript;

	public MainMenuSounds mmSounds;
	public StoreScript store;
	public StoreSounds storeSounds;
	public HUDIntro hud;
	public LogoRotateTweens mainMenu;
	public CharSelectMenu charMenu;
	public UnlockManager unlockMan;

	/// <summary>
	/// True while the continue button is shown. Each path that brings it in checks this first, and
	/// each path that takes it out clears it, so in and out calls stay paired.
	/// </summary>
	bool contButton = false;
	public dfTweenVector3 contButtonIn;
	public dfTweenVector3 contButtonOut;
	/// <summary>
	/// The numbers here do not match the other mode codes in this class: AppOptions.mode uses 1
	/// endless, 2 campaign, 3 advanced, while the DefaultMode pref and chosenMode use 1 campaign, 2
	/// endless, 3 advanced.
	/// </summary>
	public enum Background {Advanced = 1, Endless = 2, Campaign = 3};

	public GenericButtonPositions menuButtons;
	MainMenuSounds sounds;

	/// <summary>
	/// Read by ModeSelectOut2 to pick the next screen: character select when true, the main menu
	/// when false.
	/// </summary>
	public bool moveToControls = false;
	/// <summary>
	/// One-shot flag: ModeMenuOut plays the back-button out tween only when it is set, then clears
	/// it.
	/// </summary>
	public bool movingBack = false;

	int chosenMode;

	public bool cheatAdvancedUnlock = false;
	public bool cheatEndlessUnlock = false;

	bool advancedBackIn;

	internal bool advancedUnlocked = false, endlessUnlocked = false;

	/// <summary>
	/// The mode whose background is currently tweened in; the press handlers compare against it to
	/// pick which out tween to play.
	/// </summary>
	public Background bgState;
	/// <summary>
	/// Set when a locked-mode press brings in the HUD's top-right element, so PurchaseOut knows to
	/// take it away again.
	/// </summary>
	bool topRightIn = false;

	public dfSprite modeBtnRoot;
	public dfTweenVector3 modeBtnsIn;
	public dfTweenVector3 modeBtnsOut;

	Dictionary<int, string> textStrings;
	string retrievedText;
	/// <summary>
	/// Start must run while modeBtnRoot sits at its resting position, because the in and out tweens
	/// for the mode buttons are built from that position.
	/// </summary>
	void Start ()
	{
		advancedBackIn = false;
		chosenMode = 0;

		// Fills the mode labels from the dialog dictionary before anything is shown.
		GetStrings ();

		// The key must be present in rewardStorageKeys; IndexOf returns -1 otherwise, and indexing
		// localUnlocks with -1 throws.
		int index = System.Array.IndexOf(unlockMan.rewardStorageKeys, "AdvancedUnlock");

		DLog.Log ("Is advanced unlocked: " + unlockMan.localUnlocks [index]);
		DLog.Log ("Are we cheating the unlock " + cheatEndlessUnlock);

		// Unlocked modes get the colour background and the unlock sprite set; locked ones get the
		// black-and-white background and the lock sprite set. Either way the static sprite copies
		// the button's pressed sprite, so swapping between them looks seamless.
		if (unlockMan.localUnlocks[index] || cheatAdvancedUnlock) {
			advancedBackground.SpriteName = advancedCol;
			btnAdvanced.BackgroundSprite = strAdvUnlockUp;
			btnAdvanced.PressedSprite = strAdvUnlockDown;
			btnAdvanced.FocusSprite = strAdvUnlockFocus;
			btnAdvanSprite.SpriteName = strAdvUnlockDown;

			advancedUnlocked = true;
		} else {
			advancedBackground.SpriteName = advancedBW;
			btnAdvanced.BackgroundSprite = strAdvLockUp;
			btnAdvanced.PressedSprite = strAdvLockDown;
			btnAdvanced.FocusSprite = strAdvLockFocus;
			btnAdvanSprite.SpriteName = strAdvLockDown;

			advancedUnlocked = false;
		}

		index = System.Array.IndexOf(unlockMan.rewardStorageKeys, "EndlessUnlock");

		DLog.Log ("Is endless unlocked: " + unlockMan.localUnlocks [index]);
		DLog.Log ("Are we cheating the unlock " + cheatEndlessUnlock);

		if (unlockMan.localUnlocks[index] || cheatAdvancedUnlock) {
			endlessBackground.SpriteName = endlessCol;
			btnEndless.BackgroundSprite = strEndUnlockUp;
			btnEndless.PressedSprite = strEndUnlockDown;
			btnEndless.FocusSprite = strEndUnlockFocus;
			btnEndSprite.SpriteName = strEndUnlockDown;

			endlessUnlocked = true;
		} else {
			endlessBackground.SpriteName = endlessBW;
			btnEndless.BackgroundSprite = strEndLockUp;
			btnEndless.PressedSprite = strEndLockDown;
			btnEndless.FocusSprite = strEndLockFocus;
			btnEndSprite.SpriteName = strEndLockDown;

			endlessUnlocked = false;
		}

		movingBack = false;

		sounds = GameObject.FindGameObjectWithTag ("MMRoot").GetComponent<MainMenuSounds> ();

		// Every mode control starts hidden; ModeSelectIn and ModeSelectIn2 reveal them.
		btnAdvanced.IsVisible = false;
		btnAdvanSprite.IsVisible = false;
		btnCampaign.IsVisible = false;
		btnCampSprite.IsVisible = false;
		btnEndless.IsVisible = false;
		btnEndSprite.IsVisible = false;
		chooseLabel.IsVisible = false;
		modeLabel.IsVisible = false;
		lockedLabel.IsVisible = false;

		// The in tween ends at the resting position and starts half a screen height lower in y
		// (integer division, so a height of 1081 gives an offset of 540). The out tween runs the
		// same path in reverse.
		modeBtnsIn.EndValue = modeBtnRoot.Position;
		modeBtnsOut.StartValue = modeBtnRoot.Position;
		modeBtnsIn.StartValue = new Vector2 (modeBtnRoot.Position.x, modeBtnRoot.Position.y - Screen.height / 2);
		modeBtnsOut.EndValue = modeBtnsIn.StartValue;
	}

	/// <summary>
	/// Subscriptions are matched in OnDisable, so a disabled menu neither resets nor relabels
	/// itself.
	/// </summary>
	void OnEnable() {
		GameEvents.gameReset += GameReset;
		GameEvents.changedLanguage += GetStrings;
	}

	void OnDisable() {
		GameEvents.gameReset -= GameReset;
		GameEvents.changedLanguage -= GetStrings;
	}
	
	/// <summary>
	/// Looks up fixed keys in the dialog dictionary. If a key is missing, TryGetValue sets
	/// retrievedText to null, and that null is assigned to the label.
	/// </summary>
	void GetStrings() {

		textStrings = GameObject.FindGameObjectWithTag ("Dict").GetComponent<DialogContainer> ().dialog;

		textStrings.TryGetValue(3370, out retrievedText);
		campLabel.Text = retrievedText;

		textStrings.TryGetValue(3390, out retrievedText);
		advancedLabel.Text = retrievedText;

		textStrings.TryGetValue(3380, out retrievedText);
		endlessLabel.Text = retrievedText;

		textStrings.TryGetValue(6410, out retrievedText);
		unlockButtonLabel.Text = retrievedText;

		// A single lookup feeds both locked labels.
		textStrings.TryGetValue (1525, out retrievedText);
		lockedLabel.Text = retrievedText;
		endLockedLabel.Text = retrievedText;

	}

	/// <summary>
	/// Repeats Start's unlock check, skinning and hiding, but leaves the strings, the tween
	/// endpoints, contButton and topRightIn as they are.
	/// </summary>
	void GameReset() {
		advancedBackIn = false;
		chosenMode = 0;

		int index = System.Array.IndexOf(unlockMan.rewardStorageKeys, "AdvancedUnlock");

		if (unlockMan.localUnlocks[index] || cheatAdvancedUnlock) {
			advancedBackground.SpriteName = advancedCol;
			btnAdvanced.BackgroundSprite = strAdvUnlockUp;
			btnAdvanced.PressedSprite = strAdvUnlockDown;
			btnAdvanced.FocusSprite = strAdvUnlockFocus;
			btnAdvanSprite.SpriteName = strAdvUnlockDown;

			advancedUnlocked = true;
		} else {
			advancedBackground.SpriteName = advancedBW;
			btnAdvanced.BackgroundSprite = strAdvLockUp;
			btnAdvanced.PressedSprite = strAdvLockDown;
			btnAdvanced.FocusSprite = strAdvLockFocus;
			btnAdvanSprite.SpriteName = strAdvLockDown;

			advancedUnlocked = false;
		}

		index = System.Array.IndexOf(unlockMan.rewardStorageKeys, "EndlessUnlock");
		DLog.Log ("Is endless unlocked: " + unlockMan.localUnlocks [index]);
		DLog.Log ("Are we cheating the unlock " + cheatEndlessUnlock);
		if (unlockMan.localUnlocks[index] || cheatAdvancedUnlock) {
			endlessBackground.SpriteName = endlessCol;
			btnEndless.BackgroundSprite = strEndUnlockUp;
			btnEndless.PressedSprite = strEndUnlockDown;
			btnEndless.FocusSprite = strEndUnlockFocus;
			btnEndSprite.SpriteName = strEndUnlockDown;

			endlessUnlocked = true;
		} else {
			endlessBackground.SpriteName = endlessBW;
			btnEndless.BackgroundSprite = strEndLockUp;
			btnEndless.PressedSprite = strEndLockDown;
			btnEndless.FocusSprite = strEndLockFocus;
			btnEndSprite.SpriteName = strEndLockDown;

			endlessUnlocked = false;
		}

		movingBack = false;

		sounds = GameObject.FindGameObjectWithTag ("MMRoot").GetComponent<MainMenuSounds> ();

		btnAdvanced.IsVisible = false;
		btnAdvanSprite.IsVisible = false;
		btnCampaign.IsVisible = false;
		btnCampSprite.IsVisible = false;
		btnEndless.IsVisible = false;
		btnEndSprite.IsVisible = false;
		chooseLabel.IsVisible = false;
		modeLabel.IsVisible = false;
		lockedLabel.IsVisible = false;
	}

	/// <summary>
	/// Shows the static sprites rather than the live buttons while modeBtnsIn and scrollbarIn play;
	/// ModeSelectIn2 swaps the sprites for the buttons. Setting contButton to false here lets the
	/// next selection bring the continue button back in.
	/// </summary>
	public void ModeSelectIn() {

		mmScript.mmState = mainMenuState.mode;
		MenuState.UpdateMenuState (ActiveMenu.Mode);
		rootSprite.IsVisible = true;
		contButton = false;

		DLog.Log ("Moving mode menu");

		chooseLabel.IsVisible = true;
		modeLabel.IsVisible = true;
		btnAdvanSprite.IsVisible = true;
		btnCampSprite.IsVisible = true;
		btnEndSprite.IsVisible = true;
		scrollbar.IsVisible = true;

		modeBtnsIn.Play ();
		scrollbarIn.Play ();
	}

	/// <summary>
	/// Shows all three live buttons, then picks a mode to preselect. Campaign is chosen when no
	/// mode has been set, when controls is 1, or when enableBotStat is on; otherwise the stored
	/// AppOptions.mode decides.
	/// </summary>
	public void ModeSelectIn2() {

		btnAdvanSprite.IsVisible = false;
		btnCampSprite.IsVisible = false;
		btnEndSprite.IsVisible = false;

		btnAdvanced.IsVisible = btnCampaign.IsVisible = btnEndless.IsVisible = true;
		btnAdvanced.IsInteractive = btnCampaign.IsInteractive = btnEndless.IsInteractive = btnBack.IsInteractive = true;
		btnBack.Invalidate ();

		DLog.Log ("Mode set?: " + AppOptions.modeSet);
		if (!AppOptions.modeSet || AppOptions.controls == 1 || AppOptions.enableBotStat) {
			campaignBackground.IsVisible = true;
			campaignIn.Play ();

			bgState = Background.Campaign;
			PreviousSelection (btnCampaign, btnCampSprite);

			DLog.Log ("Calling increment bot event");
			if (AppOptions.enableBotStat) {
				store.events.BotWasIncremented (ActiveMenu.Mode);
			}

			if(!contButton) {
				contButtonIn.Play();
				contButton = true;
				mainMenu.events.ContinueAvailable(ActiveMenu.Mode);
			}

		} else {
			DLog.Log ("Mode : " + AppOptions.mode);
			// A mode value other than 1, 2 or 3 matches no case, so no background tweens in and
			// bgState keeps its old value.
			switch (AppOptions.mode) {
			case 1:
				endlessBackground.IsVisible = true;
				endlessIn.Play ();

				bgState = Background.Endless;
				PreviousSelection (btnEndless, btnEndSprite);
				break;

			case 2:
				campaignBackground.IsVisible = true;
				campaignIn.Play ();

				bgState = Background.Campaign;
				PreviousSelection (btnCampaign, btnCampSprite);
				break;

			case 3:
				advancedBackground.IsVisible = true;
				advancedIn.Play ();

				bgState = Background.Advanced;
				PreviousSelection (btnAdvanced, btnAdvanSprite);
				break;
			}

			if (!contButton) {
				contButtonIn.Play ();
				contButton = true;
				mainMenu.events.ContinueAvailable (ActiveMenu.Mode);
			}
		}
		// With controls set to 1, input is unblocked only at this point, after a selection has
		// been focused.
		if (AppOptions.controls == 1) {
			InControlInputAdapter.blockPresses = false;
			InControlInputAdapter.ignoreInput = false;
			DLog.Log ("block presses set to: " + InControlInputAdapter.blockPresses, Color.cyan);
		}

	} 
	
	public void MenuInTweenDone() {
		DLog.Log("Done with menu in tween in mode menu");
		InControlInputAdapter.blockPresses = false;
	}

	public void MenuOutTweenDone() {
		rootSprite.IsVisible = false;
		rootSprite.IsInteractive = false;
	}

	/// <summary>
	/// Marks the given mode as current. All three buttons are restored, then the chosen button is
	/// hidden and disabled and its static sprite is shown and focused, so the current mode cannot
	/// be pressed again.
	/// </summary>
	void PreviousSelection(dfButton selectedButton, dfSprite selectedSprite) {
		btnCampaign.IsVisible = true;
		btnCampaign.IsInteractive = true;
		btnCampSprite.IsVisible = false;
		btnEndless.IsVisible = true;
		btnEndless.IsInteractive = true;
		btnEndSprite.IsVisible = false;
		btnAdvanced.IsVisible = true;
		btnAdvanced.IsInteractive = true;
		btnAdvanSprite.IsVisible = false;

		selectedButton.IsVisible = false;
		selectedButton.IsInteractive = false;

		selectedSprite.IsVisible = true;
		selectedSprite.Focus ();

		if (!contButton) {
			contButton = true;
			menuButtons.ContButtonIn ();
			mainMenu.events.ContinueAvailable(ActiveMenu.Mode);
		}
	}

	/// <summary>
	/// Re-enables every mode button first, because a locked press may have left them
	/// non-interactive.
	/// </summary>
	public void CampaignPressed() {
		ButtonsInteractive ();
		DLog.Log("Chosen mode: " + chosenMode);
		MasterAudio.PlaySoundAndForget(mmSounds.soundButtonClickMajor);
		SPrefs.SetInt("DefaultMode", 1);

		// Only the previously shown background tweens out; when the current state is already
		// Campaign, nothing is played and campaignIn is not replayed.
		if(bgState == Background.Endless) {
			btnEndless.IsVisible = false;
			btnEndless.IsInteractive = false;
			btnEndSprite.IsVisible = true;

			endlessOut.Play();
		} else if(bgState == Background.Advanced) {
			btnAdvanced.IsVisible = true;
			btnAdvanced.IsInteractive = true;
			btnAdvanSprite.IsVisible = false;

			advancedOut.Play();

			advancedBackIn = false;
		}
			
		campaignBackground.IsVisible = true;
		if(bgState != Background.Campaign) {
			campaignIn.Play();
			bgState = Background.Campaign;
		}

		// Campaign is the only mode that sets AppOptions.endless to false; the endless and
		// advanced paths both set it to true.
		AppOptions.modeSet = true;
		AppOptions.mode = 2;

		chosenMode = 1;

		btnCampaign.IsVisible = false;
		btnCampaign.IsInteractive = false;
		btnCampSprite.IsVisible = true;
		if (AppOptions.controls == 1) {
			btnCampSprite.Focus();
		}
		// Leaves the endless button visible and pressable once campaign is current, whatever the
		// branch above set.
		btnEndless.IsVisible = true;
		btnEndless.IsInteractive = true;
		btnEndSprite.IsVisible = false;

		AppOptions.endless = false;

		if(!contButton) {
			contButton = true;
			menuButtons.ContButtonIn();
			mainMenu.events.ContinueAvailable(ActiveMenu.Mode);
		}

	}

	/// <summary>
	/// The previous background tweens out whether or not endless is unlocked, so the endless
	/// background comes in either way. For a locked mode it shows the black-and-white sprite.
	/// </summary>
	public void EndlessPressed() {

		DLog.Log("Chosen mode: " + chosenMode);
		MasterAudio.PlaySoundAndForget(mmSounds.soundButtonClickMajor);
		DLog.Log("Endless Unlocked? :" + endlessUnlocked);

		// Cleared on every endless press, locked or not.
		unlockMan.advancedMode = false;

		if (bgState == Background.Campaign) {
			btnCampaign.IsVisible = true;
			btnCampaign.IsInteractive = true;
			btnCampSprite.IsVisible = false;

			campaignOut.Play ();
		} else if (bgState == Background.Advanced) {
			btnAdvanced.IsVisible = true;
			btnAdvanced.IsInteractive = true;
			btnAdvanSprite.IsVisible = false;

			advancedOut.Play ();

			advancedBackIn = false;
		} 

		if(endlessUnlocked) {

			AppOptions.modeSet = true;
			AppOptions.mode = 1;

			AppOptions.endless = true;

			SPrefs.SetInt("DefaultMode", 2);

			chosenMode = 2;

			endLockedLabel.IsVisible = false;

			btnCampaign.IsVisible = true;
			btnCampaign.IsInteractive = true;
			btnCampSprite.IsVisible = false;
			btnEndless.IsVisible = false;
			btnEndless.IsInteractive = false;
			btnEndSprite.IsVisible = true;
			if (AppOptions.controls == 1) {
				btnEndSprite.Focus();
			}

			if(!contButton) {
				contButton = true;
				menuButtons.ContButtonIn();
				mainMenu.events.ContinueAvailable(ActiveMenu.Mode);
			}
		} else {

			// Locked path: disables the mode buttons, brings in the HUD's top-right element once,
			// and hides the continue button, since a locked mode cannot be continued.
			ButtonsNonInteractive();
			if(!topRightIn) {
				hud.gameObject.SetActive(true);
				topRightIn = true;
				hud.TopRightIn();
			}

			DLog.Log("Cont button? " + contButton);
			if(contButton) {
				contButton = false;
				menuButtons.ContButtonOut();
			}
		}

		endlessBackground.IsVisible = true;
		if(bgState != Background.Endless) {
			endlessIn.Play();
			bgState = Background.Endless;
		}

		// The unlock panel opens after waitForLocked seconds; the background tween above runs in
		// the meantime.
		if(!endlessUnlocked) {
			StartCoroutine(EndlessLocked());
		}

	}

	/// <summary>
	/// Has the same shape as EndlessPressed. When advanced is locked it also makes the HUD root
	/// visible and shows lockedLabel. advancedBackIn ends up true on both paths.
	/// </summary>
	public void AdvancedPressed() {

		DLog.Log("Chosen mode: " + chosenMode);
		MasterAudio.PlaySoundAndForget(mmSounds.soundButtonClickMajor);
		DLog.Log("Advanced Unlocked? :" + advancedUnlocked);

		if(advancedUnlocked) {

			unlockMan.advancedMode = true;

			AppOptions.modeSet = true;
			AppOptions.mode = 3;

			SPrefs.SetInt("DefaultMode", 3);

			lockedLabel.IsVisible = false;

			chosenMode = 3;

			advancedBackIn = true;

			AppOptions.endless = true;

			lockedLabel.IsVisible = false;

			btnCampaign.IsVisible = true;
			btnCampaign.IsInteractive = true;
			btnCampSprite.IsVisible = false;
			btnEndless.IsVisible = true;
			btnEndless.IsInteractive = true;
			btnEndSprite.IsVisible = false;
			btnAdvanced.IsVisible = false;
			btnAdvanced.IsInteractive = false;
				btnAdvanSprite.IsVisible = true;

			// These branches run after the block above, so the visibility they set for the
			// previous mode's button is the one that holds.
			if (bgState == Background.Endless) {
				btnEndless.IsVisible = true;
				btnEndless.IsInteractive = true;
				btnEndSprite.IsVisible = false;

				endlessOut.Play ();
			} else if (bgState == Background.Campaign) {
				btnCampaign.IsVisible = true;
				btnCampaign.IsInteractive = true;
				btnCampSprite.IsVisible = false;

				campaignOut.Play();
			}

			if (AppOptions.controls == 1) {
				DLog.Log("Focusing adv sprite");
				btnAdvanSprite.Focus ();
				// Logs the name of the control that actually took focus. This reads
				// dfGUIManager.ActiveControl, which must be non-null when controls is 1.
				DLog.Log("Focusing adv sprite? " + dfGUIManager.ActiveControl.name);
			}

			if(!contButton) {
				contButton = true;
				menuButtons.ContButtonIn();
				mainMenu.events.ContinueAvailable(ActiveMenu.Mode);
			}
		} else {
			ButtonsNonInteractive();
			if(!topRightIn) {
				hud.gameObject.SetActive(true);
				hud.hudRootVisible();
				topRightIn = true;
				hud.TopRightIn();
			}

			if (bgState == Background.Endless) {
				btnEndless.IsVisible = true;
				btnEndless.IsInteractive = true;
				btnEndSprite.IsVisible = false;

				endlessOut.Play ();
			} else if (bgState == Background.Campaign) {
				btnCampaign.IsVisible = true;
				btnCampaign.IsInteractive = true;
				btnCampSprite.IsVisible = false;

				campaignOut.Play();
			}

			lockedLabel.IsVisible = true;
			if(contButton) {
				contButton = false;
				menuButtons.ContButtonOut();
			}
		}

		advancedBackground.IsVisible = true;
		if(bgState != Background.Advanced) {
			advancedIn.Play();
			bgState = Background.Advanced;
		}
		advancedBackIn = true;

		if(!advancedUnlocked) {
			StartCoroutine(AdvancedLocked());
		}
	}

	/// <summary>
	/// Invalidate is called after each change so the controls redraw in their interactive state;
	/// ButtonsNonInteractive only clears the flags.
	/// </summary>
	void ButtonsInteractive() {
		btnCampaign.IsInteractive = true;
		btnCampSprite.IsInteractive = true;
		btnCampaign.Invalidate();
		btnCampSprite.Invalidate();
		btnEndless.IsInteractive = true;
		btnEndSprite.IsInteractive = true;
		btnEndless.Invalidate();
		btnEndSprite.Invalidate();
		btnAdvanced.IsInteractive = true;
		btnAdvanSprite.IsInteractive = true;
		btnAdvanced.Invalidate();
		btnAdvanSprite.Invalidate();
	}

	void ButtonsNonInteractive() {
		btnCampaign.IsInteractive = false;
		btnCampSprite.IsInteractive = false;
		btnEndless.IsInteractive = false;
		btnEndSprite.IsInteractive = false;
		btnAdvanced.IsInteractive = false;
		btnAdvanSprite.IsInteractive = false;
	}

    /// <summary>
    /// Runs before the wait: disables back and forward, switches the menu state to ModeUnlock,
    /// loads the advanced labels (true) and clears buyingEndlessMode, which tells the unlock
    /// manager which mode is being bought. After the wait it opens the panel.
    /// </summary>
    IEnumerator AdvancedLocked() {
        btnBack.IsInteractive = false;
        btnFwd.IsInteractive = false;
        btnBack.Invalidate();
        btnFwd.Invalidate();
        MenuState.UpdateMenuState(ActiveMenu.ModeUnlock);
        unlockMan.LoadModeUnlockLabels(true);
        unlockMan.buyingEndlessMode = false;
        yield return new WaitForSeconds(waitForLocked);

		unlockRoot.gameObject.SetActive(true);
		unlockCov.gameObject.SetActive(true);

		// Stacks the panel above its cover, and the cover above the back button. A back ZOrder of
		// 10 gives the cover 12 and the panel 14.
		unlockRoot.ZOrder = btnBack.ZOrder + 4;
		unlockCov.ZOrder = btnBack.ZOrder + 2;

		unlockCov.IsVisible = true;
		unlockCovIn.Play ();

		unlockRoot.IsVisible = true;
		unlockIn.Play();

		// With controls set to 1, the buy button takes focus so the unlock can be bought without a
		// pointer.
		if (AppOptions.controls == 1) {
			unlockBuyBtn.Focus();
			DLog.Log("Trying to focus buy button: " + dfGUIManager.ActiveControl);
		}
    }

	/// <summary>
	/// Same sequence as AdvancedLocked, but it loads the endless labels (false) and sets
	/// buyingEndlessMode to true.
	/// </summary>
	IEnumerator EndlessLocked() {
		btnBack.IsInteractive = false;
		btnFwd.IsInteractive = false;
		btnBack.Invalidate();
		btnFwd.Invalidate();
		MenuState.UpdateMenuState (ActiveMenu.ModeUnlock);
        unlockMan.LoadModeUnlockLabels(false);
        unlockMan.buyingEndlessMode = true;
        yield return new WaitForSeconds(waitForLocked);

		unlockRoot.gameObject.SetActive(true);
		unlockCov.gameObject.SetActive(true);

		unlockRoot.ZOrder = btnBack.ZOrder + 4;
		unlockCov.ZOrder = btnBack.ZOrder + 2;

        unlockCov.IsVisible = true;
		unlockCovIn.Play ();

		unlockRoot.IsVisible = true;
		unlockIn.Play();

		if (AppOptions.controls == 1) {
			unlockBuyBtn.Focus();
			DLog.Log("Trying to focus buy button: " + dfGUIManager.ActiveControl);
		}
	}

    /// <summary>
    /// Applies the unlocked look right away, records the unlock in memory, and writes 1 under the
    /// same storage key, so Start and GameReset read it as unlocked later. The panel itself is
    /// closed by PurchaseOut.
    /// </summary>
    public void AdvancedBought() {
		DLog.Log ("AdvancedBought in ModeMenu");
		advancedBackground.SpriteName = advancedCol;
		btnAdvanced.BackgroundSprite = strAdvUnlockUp;
		btnAdvanced.PressedSprite = strAdvUnlockDown;
		btnAdvanced.FocusSprite = strAdvUnlockFocus;

		btnAdvanSprite.SpriteName = strAdvUnlockDown;

		lockedLabel.IsVisible = false;

		advancedUnlocked = true;

		int index = System.Array.IndexOf(unlockMan.rewardStorageKeys, "AdvancedUnlock");
		unlockMan.localUnlocks[index] = true;
		GameStorage.SetValue(unlockMan.rewardStorageKeys[index], 1);
    }

    /// <summary>
    /// Endless counterpart of AdvancedBought; it writes 1 under the EndlessUnlock key.
    /// </summary>
    public void EndlessBought() {
		DLog.Log ("EndlessBought in ModeMenu");
		endlessBackground.SpriteName = endlessCol;
		btnEndless.BackgroundSprite = strEndUnlockUp;
		btnEndless.PressedSprite = strEndUnlockDown;
		btnEndless.FocusSprite = strEndUnlockFocus;

		btnEndSprite.SpriteName = strEndUnlockDown;

		endLockedLabel.IsVisible = false;

		endlessUnlocked = true;

		int index = System.Array.IndexOf(unlockMan.rewardStorageKeys, "EndlessUnlock");
		unlockMan.localUnlocks[index] = true;
		DLog.Log(string.Empty + unlockMan.rewardStorageKeys[index]);
		GameStorage.SetValue(unlockMan.rewardStorageKeys[index], 1);
    }

	/// <summary>
	/// Both branches disable the three mode buttons; only when the main menu is no longer in the
	/// mode state is the main background shown again.
	/// </summary>
	public void ModeMenuOut() {
        if (mmScript.mmState == mainMenuState.mode) {
            btnAdvanced.IsInteractive = false;
			btnCampaign.IsInteractive = false;
			btnEndless.IsInteractive = false;
        } else {
			mainBackground.IsVisible = true;
			btnAdvanced.IsInteractive = false;
			btnCampaign.IsInteractive = false;
			btnEndless.IsInteractive = false;
        }

        // Plays only the out tween that matches bgState; the other backgrounds are left as they
        // are.
        switch (bgState) {
			case Background.Advanced:
                advancedOut.Play();
                break;
			case Background.Campaign:
                campaignOut.Play();
                break;
			case Background.Endless:
                endlessOut.Play ();
                break;
        }

		DLog.Log ("Mode menu out function and moving back? " + movingBack);
		if (movingBack) {
			DLog.Log ("Moving mode menu out");
			movingBack = false;
			btnBackTweenOut.Play ();
		}

        // The mode buttons and the scrollbar always leave. The continue button leaves only if it
        // is shown, and contButton is cleared so the next entry can bring it back.
        modeBtnsOut.Play();

		DLog.Log ("ScrollbarOut playing");
		scrollBarOut.Play();

		if(contButton) {
			menuButtons.ContButtonOut();
			contButton = false;
		}
	}

	/// <summary>
	/// Hides every mode control, then hands off. The back button stays visible when moving on to
	/// character select; when returning, it and the root are hidden before the main menu comes
	/// back.
	/// </summary>
	public void ModeSelectOut2() {
		DLog.Log ("Mode select out 2");

        if(!moveToControls) { 
            btnBack.IsVisible = false;        
        }
            
		btnAdvanced.IsVisible = false;
		btnAdvanSprite.IsVisible = false;
		btnCampaign.IsVisible = false;
		btnCampSprite.IsVisible = false;
		btnEndless.IsVisible = false;
		btnEndSprite.IsVisible = false;
		chooseLabel.IsVisible = false;
		modeLabel.IsVisible = false;

		if (moveToControls) {
			DLog.Log ("Move to char here");
			charMenu.BringInCharSelect();
		} else {
			rootSprite.IsVisible = false;
			DLog.Log("Going back to main menu");
			mainMenu.ComingBack();
		}
	}

	/// <summary>
	/// Tween completion callbacks: each one hides its mode's background.
	/// </summary>
	public void CampaignTweenDone() {
		campaignBackground.IsVisible = false;
	}
	public void EndlessTweenDone() {
		endlessBackground.IsVisible = false;
	}
	public void AdvancedTweenDone() {
		advancedBackground.IsVisible = false;
	}

	/// <summary>
	/// Closes the unlock panel whether or not a purchase happened. It restores back and forward,
	/// returns the menu state to Mode, plays the back sound, takes away the HUD top-right element
	/// if a locked press brought it in, tells the store the IAP step is done, plays the panel and
	/// cover out tweens, and re-enables the mode buttons.
	/// </summary>
	public void PurchaseOut() {
		DLog.Log ("PurchaseOut in mode menu");
		btnBack.IsInteractive = true;
		btnFwd.IsInteractive = true;
		btnBack.Invalidate();
		btnFwd.Invalidate();
		MenuState.UpdateMenuState (ActiveMenu.Mode);
		MasterAudio.PlaySoundAndForget (sounds.soundMenuBack);

		if(topRightIn) {
			hud.gameObject.SetActive(true);
			topRightIn = false;
			StartCoroutine(hud.TopRightVis());
		}

		store.ModeIAPDone ();
		unlockCovOut.Play ();
		unlockOut.Play ();

		ButtonsInteractive ();
	}

	/// <summary>
	/// Called after the unlock out tweens. It hides the cover and panel, resets the unlock window,
	/// and has the store ready its buttons for the current menu state.
	/// </summary>
	public void UnlockTweensDone() {
		DLog.Log ("UnlockTweensDone() in mode menu");
		
		unlockCov.IsVisible = false;
		unlockCov.IsInteractive = false;

		unlockRoot.IsVisible = false;

		unlockMan.ResetUnlockWindow();

		store.events.ReadyButtons(MenuState.mState);
	}
}
