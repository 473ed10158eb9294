using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class OptionsMenu : MonoBehaviour
{
		//timer for mute
		private float muteTimer = 2f;
		
		//declare the IAP class
		public DKUnityIAP iapClass;
		
		//declare GameEvents
		public GameEvents events;
		
		//declare score button
		public dfButton scoreButton;
		
		//UI restore text
		public dfLabel restoreLabel;
		
		//declare options root sprite
		public dfSprite optionsRootSprite;
		
		//declare credits root sprite
		public dfSprite creditsRootSprite;
		
		//main cover for opacity tint over gameplay
		public dfSprite mainCover;

    //dropdown for languages
    public dfDropdown langDropdown;

    //strings for dropdown
    string englishStr;
    string frenchStr;
    string spanishStr;
    string germanStr;
    string italianStr;
    string portStr;
    string russianStr;
    string chineseStr;
		
		//save default restore position so it can be changed in later editor versions
		Vector3 restorePos;

    // Start strings
    public dfLabel headerLabel;
    public dfLabel sensLabel;
    public dfLabel musicLabel;
    public dfLabel soundLabel;
    public dfLabel skipTutLabel;
    public dfLabel langLabel;
    public dfLabel creditsLabel;
    public dfLabel recordGifsLabel;
		
		//declare the credits button for enable/disable
		public dfButton creditsBtn;
		
		//declare the exit button for disable/enable
		public dfButton exitBtn;
		
		//declare restore purchases for position change
		public dfButton restorePs;
		
		//declare scrollpanel for resizing in Mac
		public dfScrollPanel scrollPanel;
		
		//declare the main menu out tween
		public dfTweenFloat mainMenuOut;
		
		//declare main menu in tween
		public dfTweenFloat mainMenuIn;
		
		//declare app options
		private AppOptions options;
		
		//declare playercontrol for position resetting
		PlayerControl pc;
		
		//declare logo tweens
		public LogoRotateTweens lrt;
		
		//declare credits cover for resizing in Mac
		public dfSprite creditsCover;
		
		//declare skip tutorial checkbox for true/false
		public dfCheckbox skipTutorial;

		// skip IAP for 2.3.7
		public dfCheckbox skipIAP;

    // declare record gif checkbox
    public dfCheckbox recordGifs;

		// declare spin clockwise checkbox for 2.3.7
		public dfCheckbox spinClockwise;
		
		//declare sens slider for player
		public dfSlider sensSlider;
		
		//declare music slider for audio
		public dfSlider musicSlider;
		
		//declare sound slider for audio
		public dfSlider soundSlider;
		
		//declare credits menu for exit transitions
		public CreditsMenu credits;
		
		//declare check for purchases finished for coroutine gating
		private bool restoreFinished;
		
		//declare script for MenuSounds
		MainMenuSounds sounds;
		
		//declare mute amount
		bool mute;
		
		//declare the ability menu for changing button on restore transactions
		public AbilityMenu abilityMenu;
		
		//declare the coindoubler script for restore transactions
		public CoinDoublerScript cds;
		
		//fixing draw order for in control
		public dfSprite langFocus;
		public dfSprite controlFocus;
		public dfSprite musicFocus;
		public dfSprite fxFocus;
		public dfSprite tutorialFocus;
		public dfSprite recordFocus;
		
		public Transform cover;
		
		public dfTweenFloat optionsOut; 
		
		public Transform optionsMenu;

    #region Changes for MIDI
		
		//audio clip for playing audio restore
		[SoundGroupAttribute]
		public string restoreLoop;
		
		[SoundGroupAttribute]
		public string restoreDone;
		
		[SoundGroupAttribute]
		public string sampleSound;
    #endregion



    //add a dictionary for strings
    Dictionary<int, string> textStrings;

    //add a string for utilizing the strings dictionary
    string retrievedText;

    void Awake()
    {
        mute = true;
        StartCoroutine(MuteTimer());
    }

    IEnumerator MuteTimer()
    {
        while(muteTimer > 0)
        {
            muteTimer -= Time.deltaTime;
            yield return null;
        }

        mute = false;
    }

    //grab options, etc
    void Start()
		{
      DLog.Log("VolumeTest: Start slider values- Music: " + musicSlider.Value + " Sound: " + soundSlider.Value);
      //save restore position for later
      restorePos = restorePs.Position;
			restoreFinished = false;
			sounds = GameObject.FindGameObjectWithTag("MMRoot").GetComponent<MainMenuSounds>();

      GetStrings();
			
			//grab app options
			options = GameObject.FindGameObjectWithTag("Options").GetComponent<AppOptions>();
			
			//grab player control
			pc = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControl>();
			
			//sensitivity setup
            if(SPrefs.HasKey("Sensitivity"))
            {
                
				sensSlider.Value = SPrefs.GetFloat("Sensitivity");
				SensChange();
				DLog.Log("Sensitivity in player prefs: " + SPrefs.GetFloat("Sensitivity") + " Slider val: " + sensSlider.Value);
                
            }
			else
			{
				SensChange();
			}
			
			//skip tutorial setup
			if (SPrefs.HasKey("SkipTutorial") || AppOptions.TutorialSkip == true )
            {
			  if (SPrefs.GetInt("SkipTutorial") == 1 || AppOptions.TutorialSkip == true)
			  {
			  	//set the skip tutorial to checked
                skipTutorial.IsChecked = true;
			  }
			}
			
			   #region options for 2.3.7
        // get gif sharing from player pref
        DLog.Log("Do I have a gif recording key? " + SPrefs.HasKey("RecordGifs"));
        DLog.Log("Here's what's in that gif key: " + SPrefs.GetInt("RecordGifs", 0));
        if (SPrefs.HasKey("RecordGifs"))
            {
			if (SPrefs.GetInt("RecordGifs") == 1)
				{
                DLog.Log("Gif setup: Setting gif recording on");
				//set the recordgifs checkbox to checked
				recordGifs.IsChecked = true;

				//set the option to gifs recording
				AppOptions.gifSharingStat = true;
				}
			else
				{
                DLog.Log("Gif setup: Setting gif recording off");
				recordGifs.IsChecked = false;
				//set the option to off for gifs recording
				AppOptions.gifSharingStat = false;
				}
			}
		else
			{
			//by default, set to record gifs to on
			DLog.Log("Gif setup: Setting gif recording on by default");
			SPrefs.SetInt("RecordGifs", 1);
			recordGifs.IsChecked = true;
			AppOptions.gifSharingStat = true;
			}

            string defaultLang = GameStorage.GetValue("DefaultLanguage", string.Empty);
            if (defaultLang != null)
            {
                switch (defaultLang)
                {
                    case "":
                        langDropdown.SelectedIndex = 0;
                        break;

                    case "English":
                        langDropdown.SelectedIndex = 0;
                        break;

                    case "Spanish":
                        langDropdown.SelectedIndex = 1;
                        break;

                    case "French":
                        langDropdown.SelectedIndex = 2;
                        break;

                    case "German":
                        langDropdown.SelectedIndex = 4;
                        break;

                    case "Italian":
                        langDropdown.SelectedIndex = 3;
                        break;

                    case "Portuguese":
                        langDropdown.SelectedIndex = 5;
                        break;

                    case "Russian":
                        langDropdown.SelectedIndex = 6;
                        break;

                    case "Chinese":
                        langDropdown.SelectedIndex = 7;
                        break;
                }
            }
        #endregion
		}

        void GetStrings()
        {
            //get the strings
            textStrings = GameObject.FindGameObjectWithTag("Dict").GetComponent<DialogContainer>().dialog;


            // options header label
            textStrings.TryGetValue(2460, out retrievedText);
            // change the menu text
            headerLabel.Text = retrievedText;

            // sensitivity label
            textStrings.TryGetValue(2470, out retrievedText);
            // change the sens label
            sensLabel.Text = retrievedText;
            DLog.Log("Options menu language test- " + retrievedText);

            // music volume label
            textStrings.TryGetValue(2480, out retrievedText);
            // change the music label
            musicLabel.Text = retrievedText;

            // sfx volume label
            textStrings.TryGetValue(2490, out retrievedText);
            // change the sfx label
            soundLabel.Text = retrievedText;

            // skip tutorial label
            textStrings.TryGetValue(2500, out retrievedText);
            // change the skip tutorial label
            skipTutLabel.Text = retrievedText;

            // record gifs label
            textStrings.TryGetValue(2501, out retrievedText);
            DLog.Log("Options menu record gif string: " + retrievedText);
            // change record gif label
            recordGifsLabel.Text = retrievedText;

            // credits label
            textStrings.TryGetValue(2520, out retrievedText);
            // change the credits label
            creditsLabel.Text = retrievedText;

            // grabbing restore at "restore purchases" label
            textStrings.TryGetValue(3030, out retrievedText);
            restoreLabel.Text = retrievedText;

            // display label
            textStrings.TryGetValue(7700, out retrievedText);
            langLabel.Text = retrievedText;

            // strings to load into dropdown
            // english
            textStrings.TryGetValue(7710, out retrievedText);
            englishStr = retrievedText;

            // spanish
            textStrings.TryGetValue(7720, out retrievedText);
            spanishStr = retrievedText;

            // french
            textStrings.TryGetValue(7730, out retrievedText);
            frenchStr = retrievedText;

            // german
            textStrings.TryGetValue(7740, out retrievedText);
            germanStr = retrievedText;

            // portuguese
            textStrings.TryGetValue(7760, out retrievedText);
            portStr = retrievedText;

            // russian
            textStrings.TryGetValue(7770, out retrievedText);
            russianStr = retrievedText;

            // chinese
            textStrings.TryGetValue(7780, out retrievedText);
            chineseStr = retrievedText;
					
						// italian
						textStrings.TryGetValue(7900, out retrievedText);
						italianStr = retrievedText;
					

            // setup dropdown
            string[] langSelections = new string[8] { englishStr, spanishStr, frenchStr, italianStr, germanStr, portStr, russianStr, chineseStr };

            langDropdown.Items = langSelections;
        }
		
		//disable the buttons that can't be used while in a game session
		public void Initialize()
		{
            if (GameplayManager.inGame == true)
            {
                //disable the credits button
                creditsBtn.IsInteractive = false;
                creditsBtn.IsVisible = false;
                restorePs.Anchor = dfAnchorStyle.CenterHorizontal;
            }
            else
            {
                //enable the credits button
                creditsBtn.IsInteractive = true;
                creditsBtn.IsVisible = true;
                restorePs.Anchor = dfAnchorStyle.Left;
                restorePs.Position = restorePos;
            }
		}
		
		public void SensChange()
		{
			//set player sensitivity to sens slider value
			pc.sensitivityMult = (sensSlider.Value/100);
			DLog.Log("sens slider value: " + sensSlider.Value);
		}
		
		public void TutorialChange()
		{
			//if the button is checked
			if (skipTutorial.IsChecked == true)
			{
				DLog.Log("Tutorial skip setting to true");
				//set a tutorial played true
				SPrefs.SetInt("PlayedTutorial", 1);
				
				AppOptions.TutorialSkip = true;

        SPrefs.SetInt("SkipTutorial", 1);
			}
			else
			{
				DLog.Log("Tutorial skip setting to false");
				//clear tutorial played
                SPrefs.DeleteKey("PlayedTutorial");
				AppOptions.TutorialSkip = false;

        SPrefs.SetInt("SkipTutorial", 0);
			}
		}

    public void RecordGifsChange()
    {
        if (recordGifs.IsChecked == true)
        {
            DLog.Log("Turning on gif recording");
            SPrefs.SetInt("RecordGifs", 1);
            AppOptions.gifSharingStat = true;
        }
        else
        {
            DLog.Log("Turning off gif recording");
            SPrefs.SetInt("RecordGifs", 0);
            AppOptions.gifSharingStat = false;
        }

    }
		
		#region options for 2.3.7
		public void RotateChange()
		{
			//if the button is checked
			if (spinClockwise.IsChecked == true)
			{
				//set spin clockwise true
				AppOptions.spinClockwise = true;
			}
			else
			{
				//set spin clockwise false
				AppOptions.spinClockwise = false;
			}
		}
		#endregion
		//music volume changed
		public void MusicChange()
		{
      MasterAudio.PlaylistMasterVolume = (musicSlider.Value / 100f);
		}
		
		//sound volume changed
		public void SoundChange()
		{
            MasterAudio.SetBusVolumeByName("ENMNorm", (soundSlider.Value / 100f));
            MasterAudio.SetBusVolumeByName("ENMDeath", (soundSlider.Value / 100f));
            MasterAudio.SetBusVolumeByName("Player", (soundSlider.Value / 100f));
            MasterAudio.SetBusVolumeByName("SFX", (soundSlider.Value / 100f));
            MasterAudio.SetBusVolumeByName("Menus", (soundSlider.Value / 100f));
            MasterAudio.SetBusVolumeByName("Boss", (soundSlider.Value / 100f));
            MasterAudio.SetBusVolumeByName("DeathSounds", (soundSlider.Value / 100f));
            MasterAudio.SetBusVolumeByName("Cash", (soundSlider.Value / 100f));
		}
		
		//credits button
		public void CreditsButton()
		{
			//play button sound
			MasterAudio.PlaySoundAndForget(sounds.soundButtonClickMajor);
			
			//hide the options icon
			lrt.HideOptions();
			
			//reveal the credits root sprite
			mainMenuOut.Play();
			
			creditsRootSprite.IsVisible = true;
			creditsRootSprite.Opacity = 1;
			
			//resizing in Mac
			scrollPanel.Height = Screen.height/2;
			creditsCover.Width = scrollPanel.Width;
			creditsCover.Height = scrollPanel.Height;
			creditsCover.IsInteractive = true;
			creditsRootSprite.ZOrder = scoreButton.ZOrder+2;
			
			//check cover zorder
			DLog.Log("Cover zorder: " + creditsCover.ZOrder + " Root: " + creditsRootSprite.ZOrder );
			
			//play credits tween
      if (AppOptions.controls != 1)
      {
          credits.StartCredits();
      }
      else
      {
          credits.HitCredits();
      }
		
			//ready buttons
			events.ReadyButtons(ActiveMenu.Credits);
		}
		
		//restore purchases
		public void RestorePurchases()
		{
			//play select sound
			MasterAudio.PlaySoundAndForget(sounds.soundButtonClickMajor);
			
			iapClass.OnRestoreRequest();
			StartCoroutine(RestorePurchase());
		}
		
		//wait for purchases to come in
		private IEnumerator RestorePurchase()
		{
			//play audio for restoring
			MasterAudio.PlaySoundAndForget(restoreLoop);
			
			//start a timer for user error recovery
			float timer = 0;
			
			//check gate for timer OR restore finished
			while (!DKUnityIAP.restoreFinished)
			{
				//increment timer
				timer += Time.deltaTime;
				
				//start the loop
				restoreLabel.Text = ". . .";
				yield return new WaitForSeconds(0.25f);
				timer += 0.5f;
				restoreLabel.Text = ".";
				yield return new WaitForSeconds(0.25f);
				timer += 0.5f;
				restoreLabel.Text = ". .";
				yield return new WaitForSeconds(0.25f);
			
				//debug logging
				timer += 0.5f;
				DLog.Log ("timer: " + timer);
				DLog.Log("" + (timer <= 10));
				
				if (timer >= 10)
				{
					break;
				}
			}
			
			//stop audio
			MasterAudio.StopAllOfSound(restoreLoop);
			//play end audio
			MasterAudio.PlaySoundAndForget(restoreDone);
			
			DKUnityIAP.restoreFinished = false;

            //reset the restore label
            textStrings.TryGetValue(3020, out retrievedText);
		    restoreLabel.Text = retrievedText;

            //finish the restore
            RestoreTransactionsFinished(true);
		}

		public void PlaySample()
		{
            if (mute == false)
            {
                MasterAudio.PlaySoundAndForget(sampleSound);
            }
		}
		
		//exit credits overlay
		public void ExitCredits()
		{
			//play button sound
			MasterAudio.PlaySoundAndForget(sounds.soundMenuBack);
			
			//unhide the icon
			lrt.UnhideOptions();
			
			//reveal the main menu sprite
			mainMenuIn.Play();
			DLog.LogWarning("main menu tween name " + mainMenuIn.TweenName);
			
			//play credits exit tween
			credits.ExitCredits();
		}
		
		//hide the root sprite credits
		public void ExitCreditsTweensDone()
		{
			StartCoroutine(DisableCredits());
		}
		
		private IEnumerator DisableCredits()
		{
			//ready buttons
			events.ReadyButtons(ActiveMenu.Options);
			yield return new WaitForSeconds(1f);
			//disable the root sprite
			creditsRootSprite.IsVisible = false;
			creditsRootSprite.IsInteractive = false;
		}
		
		//exit menu button
		public void ExitButton()
		{
			//set player prefs
			DLog.Log("Setting player prefs");
			SPrefs.SetFloat("SoundVol", soundSlider.Value/100);
			SPrefs.SetFloat("MusicVol", musicSlider.Value/100);
			SPrefs.SetFloat("Sensitivity", sensSlider.Value);
			
			DLog.Log("Player pref music vol: " + SPrefs.GetFloat("MusicVol"));
			
			//play button sound
			MasterAudio.PlaySoundAndForget(sounds.soundMenuBack);
			
			//disable options button after tween is over
			StartCoroutine(DisableOptions());
		}
		
		private IEnumerator DisableOptions()
		{
			//get the cover tweens
			dfTweenFloat[] covertweens = cover.GetComponents<dfTweenFloat>();
			
			//reveal the cover tweens
			covertweens[1].Play();
			
			//reveal the options tweens
			optionsOut.Play();
			
			//wait for a long time
			yield return new WaitForSeconds(0.6f);
			
			//disable the options tweens and sprite
			dfSprite opSprite = optionsMenu.GetComponent<dfSprite>();
			opSprite.IsVisible = false;
			opSprite.IsInteractive = false;
			opSprite.IsEnabled = false;
			
			PoolBoss.Despawn(cover);
		}
		
		//wait for restore transactions to be done
		public void RestoreTransactionsFinished(bool result)
		{
			//play restore done audio
			MasterAudio.PlaySoundAndForget(sounds.soundMenuConfirm);
			
			//set finished to TRUE
			restoreFinished = true;
			
			//if has premium, change button appearance
			if (DKUnityIAP.hasPremium == true)
			{
				abilityMenu.BoughtPremium();
			}
			
			//if has coin doubler, change button
			if (DKUnityIAP.hasCoinDoubler == true )
			{
				cds.Purchased();
			}
			
			DLog.Log("result of restore transactions: " + result);
		}

    private void OnEnable()
    {
        GameEvents.changedLanguage += GetStrings;
    }

    private void OnDisable()
    {
        GameEvents.changedLanguage -= GetStrings;

    }

    public void ChangeLanguage()
    {
        DLog.Log("Dropdown value: " + langDropdown.SelectedIndex);
        GameObject.FindGameObjectWithTag("Dict").GetComponent<DialogContainer>().ChangeLanguage(langDropdown.SelectedIndex);
    }

    #region fixing Z-depth with controller input
    public void FocusLanguage()
    {
        if (AppOptions.controls == 1)
        {
            langFocus.IsVisible = true;
            controlFocus.IsVisible = false;
            musicFocus.IsVisible = false;
            fxFocus.IsVisible = false;
            tutorialFocus.IsVisible = false;
            recordFocus.IsVisible = false;
        }
    }
		
		public void FocusLostLanguage()
    {
        if (AppOptions.controls == 1)
        {
            langFocus.IsVisible = false;
            controlFocus.IsVisible = false;
            musicFocus.IsVisible = false;
            fxFocus.IsVisible = false;
            tutorialFocus.IsVisible = false;
            recordFocus.IsVisible = false;
        }
    }
		
		public void FocusControl()
    {
        if (AppOptions.controls == 1)
        {
            langFocus.IsVisible = false;
            controlFocus.IsVisible = true;
            musicFocus.IsVisible = false;
            fxFocus.IsVisible = false;
            tutorialFocus.IsVisible = false;
            recordFocus.IsVisible = false;
        }
    }
		
		public void FocusMusic()
    {
        if (AppOptions.controls == 1)
        {
            langFocus.IsVisible = false;
            controlFocus.IsVisible = false;
            musicFocus.IsVisible = true;
            fxFocus.IsVisible = false;
            tutorialFocus.IsVisible = false;
            recordFocus.IsVisible = false;
        }
    }
		
		public void FocusFX()
    {
        if (AppOptions.controls == 1)
        {
            langFocus.IsVisible = false;
            controlFocus.IsVisible = false;
            musicFocus.IsVisible = false;
            fxFocus.IsVisible = true;
            tutorialFocus.IsVisible = false;
            recordFocus.IsVisible = false;
        }
    }
		
		public void FocusTutorial()
    {
        if (AppOptions.controls == 1)
        {
            langFocus.IsVisible = false;
            controlFocus.IsVisible = false;
            musicFocus.IsVisible = false;
            fxFocus.IsVisible = false;
            recordFocus.IsVisible = false;
            tutorialFocus.IsVisible = true;
        }
    }
		public void FocusRecord()
    {
        if (AppOptions.controls == 1)
        {
            langFocus.IsVisible = false;
            controlFocus.IsVisible = false;
            musicFocus.IsVisible = false;
            fxFocus.IsVisible = false;
            tutorialFocus.IsVisible = false;
            recordFocus.IsVisible = true;
        }
    }
		
		
		#region clearing out highlights
		public void ClearHighlights()
    {
            langFocus.IsVisible = false;
            controlFocus.IsVisible = false;
            musicFocus.IsVisible = false;
            fxFocus.IsVisible = false;
            tutorialFocus.IsVisible = false;
            recordFocus.IsVisible = false;
    }
    #endregion
		#endregion
		
		#region options tween callbacks
		public void OptionsOutDone()
		{
			//if in control, set back the parent focus
			if (AppOptions.controls == 1)
			{
				MenuState.RevertMenuState();
			}
		}
		
		public void OptionsInDone()
		{
            //bool for tracking what we incremented so we can roll back
            bool musicIncrement = false;
            bool soundIncrement = false;

            // log slider values
            DLog.Log("options in done: VolumeTest: Start slider values- Music: " + musicSlider.Value + " Sound: " + soundSlider.Value);


            // set a value first, so we can reset it to what the player pref actually is
            if (musicSlider.Value > 0)
            {
                musicIncrement = true;
                musicSlider.Value = musicSlider.Value - 1f;
            }

            if (soundSlider.Value > 0)
            {
                soundIncrement = true;
                soundSlider.Value = soundSlider.Value - 1f;
            }

            // invalidate for slider edits
            musicSlider.Invalidate();
            soundSlider.Invalidate();

            // roll back to starting values
            if (musicIncrement == true)
            {
                musicSlider.Value = musicSlider.Value + 1f;
            }

            if (soundIncrement == true)
            {
                soundSlider.Value = soundSlider.Value + 1f;
            }




			//take in presses because it just finished navigating forward
			if (AppOptions.controls == 1)
			{
				InControlInputAdapter.blockPresses = false;
			}
		}
		#endregion
}
