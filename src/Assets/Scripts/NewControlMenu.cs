/*
 * Runs a menu step where the player picks joystick, tilt or virtual pad controls, plus a tilt
 * calibration panel. Start hides every choice widget, caches the UI, sound and gameplay managers,
 * and loads localized text. ControlMenuIn shows the preview sprites, ControlMenuIn2 swaps them for
 * buttons and restores any stored choice, and ControlMenuOut2 hides everything and hands off to
 * the ability or character menu. Each choice is written both to SPrefs "DefaultControls" and to
 * AppOptions, then its description is typed into a label. Calibration spawns a pooled cover behind
 * the panel, runs PlayerControl's tilt calibration while a sprite animation loops, and Dismiss
 * releases the cover and clears GameplayManager.waitingForCalibration.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class NewControlMenu : MonoBehaviour {
    public dfSprite joystickSprite;
    public dfSprite tiltSprite;
    public dfSprite vpadSprite;
    public dfSprite scrollBar;
    public dfSprite calibBase;
    public dfSprite calibInProgress;
    public string calib1;
    public string calib2;
    public string calibDone;
    public string cablibBaseString;
    public dfButton joystickButton;
    public dfButton tiltButton;
    public dfButton vpadButton;
    public dfButton btnBack;
    public dfButton returnButton;
    public dfLabel chooseLabel;
    public dfLabel controlsLabel;
    public dfLabel labelVpad;
    public dfLabel labelTilt;
    public dfLabel labelJoystick;
    public dfTweenVector3 scrollBarIn;
    public dfTweenVector3 scrollBarOut;
    public dfTweenVector3 contButtonIn;
    public dfTweenVector3 contButtonOut;

    public MainMenuScript mainScript;
    public CharSelectMenu charSelect;
    public AbilityMenu abilityMenu;

    /// <summary>
    /// True while the continue button is tweened in; every path checks it so contButtonIn and
    /// contButtonOut only play when the state actually changes.
    /// </summary>
    bool contButton = false;
    PlayerControl pc;
    GameplayManager gm;

    //calib stuff
    public dfSprite calibPanel;
    public dfLabel calibHeader;
    public dfLabel calibDescription;
    public dfButton calibButton;
    public dfTweenFloat calibIn;
    public dfTweenFloat calibOut;
    public Transform fullCover;
    /// <summary>
    /// Pooled cover spawned by BringInCalibrate or TiltCalibration; Dismiss reads and despawns it,
    /// so one of those must run before a dismiss.
    /// </summary>
    private Transform coverInstance;
    /// <summary>
    /// Set by Calibrate for the whole calibration run; CalibVisual keeps animating while it is true
    /// and finishes the panel once it clears.
    /// </summary>
    bool calibrating = false;
    /// <summary>
    /// Set by Dismiss; once true, TiltCalibration no longer opens the panel.
    /// </summary>
    public bool calibrated = false;

    internal string controllerConnect;
    internal string controllerDisconnect;
    private MainMenuSounds sounds;
    private dfGUIManager manager;
    private float textScale;
    /// <summary>
    /// Text scale captured by TestScale before shrinking; zero means nothing has been captured yet.
    /// </summary>
    private float origTextScale;
    private dfLabel lastLabel;

    #region Sounds
    [SoundGroupAttribute]
    public string soundCalibrateLoop;
    [SoundGroupAttribute]
    public string soundCalibrateDone;

    public dfTweenFloat buttonIn;
    public dfTweenFloat buttonOut;
    public dfTweenFloat returnBtnIn;
    public dfTweenFloat returnBtnOut;

    internal bool controlMenuUp = false;
    #endregion

    /// <summary>
    /// Int-keyed text table taken from the DialogContainer on the "Dict"-tagged object; it is
    /// reloaded whenever the language changes.
    /// </summary>
    private Dictionary<int, string> textStrings;
    /// <summary>
    /// Shared out-target for every lookup; TryGetValue sets it to null on a missing key, so that
    /// label receives null text.
    /// </summary>
    private string retrievedText;

    /// <summary>
    /// Setup runs before GetStrings, so the widgets are already hidden when their text is filled
    /// in; the player lookup comes last and is only needed by Calibrate.
    /// </summary>
    private void Start()
    {
        // The calibration base sprite name is taken from the scene here, overwriting any inspector
        // value.
        cablibBaseString = calibBase.SpriteName;
        manager = GameObject.FindGameObjectWithTag("UIManager").GetComponent<dfGUIManager>();
        sounds = GameObject.FindGameObjectWithTag("MMRoot").GetComponent<MainMenuSounds>();
        gm = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<GameplayManager>();
        Setup();
        GetStrings();

        pc = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControl>();
    }

    /// <summary>
    /// Also subscribed to GameEvents.changedLanguage in OnEnable, so the calibration texts, return
    /// button text and controller messages are refreshed after a language switch.
    /// </summary>
    void GetStrings()
    {
        textStrings = GameObject.FindGameObjectWithTag("Dict").GetComponent<DialogContainer>().dialog;
        textStrings.TryGetValue(2400, out retrievedText);
        calibHeader.Text = retrievedText;
        textStrings.TryGetValue(2410, out retrievedText);
        calibDescription.Text = retrievedText;
        textStrings.TryGetValue(2420, out retrievedText);
        calibButton.Text = retrievedText;
        textStrings.TryGetValue(1960, out retrievedText);
        returnButton.Text = retrievedText;

        textStrings.TryGetValue(2860, out retrievedText);
        controllerConnect = retrievedText;
        textStrings.TryGetValue(2870, out retrievedText);
        controllerDisconnect = retrievedText;
    }

    /// <summary>
    /// Start state: the three choice buttons are hidden and non-interactive, every label is hidden,
    /// and only the calibration base sprite is visible.
    /// </summary>
    private void Setup()
    {
        // hide buttons, labels, sprites
        joystickSprite.IsVisible = false;
        tiltSprite.IsVisible = false;
        vpadSprite.IsVisible = false;

        joystickButton.IsVisible = false;
        tiltButton.IsVisible = false;
        vpadButton.IsVisible = false;

        joystickButton.IsInteractive = false;
        tiltButton.IsInteractive = false;
        vpadButton.IsInteractive = false;



        chooseLabel.IsVisible = false;
        controlsLabel.IsVisible = false;
        labelJoystick.IsVisible = false;
        labelTilt.IsVisible = false;
        labelVpad.IsVisible = false;

        // calibration
        returnButton.IsInteractive = false;
        returnButton.IsVisible = false;
        calibBase.IsVisible = true;
        calibInProgress.IsVisible = false;

    }

    //FOR THE QUESTIONS PART
    public void ControlMenuIn()
    {
        controlMenuUp = true;
        DLog.Log("Control menu in called");
        joystickSprite.IsVisible = true;
        tiltSprite.IsVisible = true;
        vpadSprite.IsVisible = true;

        scrollBar.IsVisible = true;

        chooseLabel.IsVisible = true;
        controlsLabel.IsVisible = true;

        scrollBarIn.Play();
        
    }
    // FOR THE CHOICES PART
    public void ControlMenuIn2()
    {
        joystickSprite.IsVisible = false;
        tiltSprite.IsVisible = false;
        vpadSprite.IsVisible = false;

        joystickButton.IsVisible = true;

        // With no controller, the joystick button is shown but put in the Disabled state; its
        // IsInteractive is left at whatever an earlier call set.
        if (!CheckForController())
        {
            joystickButton.State = dfButton.ButtonState.Disabled;
                } else
                {
                    joystickButton.IsInteractive = true;
                }
        
        tiltButton.IsVisible = true;
        vpadButton.IsVisible = true;

        tiltButton.IsInteractive = true;
        vpadButton.IsInteractive = true;
        btnBack.IsInteractive = true;
        btnBack.Invalidate();

        // AppOptions.controls uses 1 for joystick, 2 for tilt and 3 for vpad; values outside these
        // leave every button plain.
        if (AppOptions.controlsSet)
        {
            switch (AppOptions.controls)
            {
                case (1):
                    // If the saved choice is joystick but no controller is present, the vpad is
                    // shown as selected while AppOptions.controls stays 1.
                    if (CheckForController())
                    {
                        PreviousSelection(joystickButton, joystickSprite, labelJoystick);
                    } else
                    {
                        PreviousSelection(vpadButton, vpadSprite, labelVpad);
                    }
                        break;

                case (2):
                    PreviousSelection(tiltButton, tiltSprite, labelTilt);
                    break;
                case (3):
                    PreviousSelection(vpadButton, vpadSprite, labelVpad);
                    break;
            }
            // The continue button appears as soon as a saved choice exists, without a new press.
            if (!contButton)
            {
                contButtonIn.Play();
                contButton = true;
            }
        }
    }

    /// <summary>
    /// Only plays the out tweens; hiding the widgets and the hand-off are done separately by
    /// ControlMenuOut2.
    /// </summary>
    public void ControlMenuOut()
    {
        StartCoroutine(ControlMenuOutCoro());        
    }

    public void ControlMenuOut2()
    {
        controlMenuUp = false;
        joystickSprite.IsVisible = false;
        tiltSprite.IsVisible = false;
        vpadSprite.IsVisible = false;

        joystickButton.IsVisible = false;
        tiltButton.IsVisible = false;
        vpadButton.IsVisible = false;
        joystickButton.IsInteractive = false;
        tiltButton.IsInteractive = false;
        vpadButton.IsInteractive = false;

        chooseLabel.IsVisible = false;
        controlsLabel.IsVisible = false;

        // The direction flag decides the next menu: forward goes to the ability menu, otherwise
        // back to character select.
        if (LogoRotateTweens.bGoingForward)
        {
            mainScript.mmState = mainMenuState.ability;
            abilityMenu.BringInAbilities();
        } else
        {
            mainScript.mmState = mainMenuState.gender;
            charSelect.BringInCharSelect();
        }
    }

    /// <summary>
    /// Starts both out tweens and returns after one frame; the tweens carry on by themselves.
    /// </summary>
    IEnumerator ControlMenuOutCoro()
    {
        scrollBarOut.Play();

        if (contButton)
        {
            contButtonOut.Play();
            contButton = false;
        }

        yield return null;
    }

    /// <summary>
    /// SPrefs and AppOptions use different codes: joystick is 0 and 1, tilt is 1 and 2, vpad is 2
    /// and 3.
    /// </summary>
    public void OnJoystickPress()
    {
        MasterAudio.PlaySoundAndForget(sounds.soundButtonClickMajor);
        SPrefs.SetInt("DefaultControls", 0);
        AppOptions.controlsSet = true;
        AppOptions.controls = 1;
        // The chosen option's button is replaced by its sprite, and the other two go back to
        // visible, clickable buttons.
        joystickButton.IsVisible = false;
        joystickButton.IsInteractive = false;
        joystickSprite.IsVisible = true;
        vpadButton.IsVisible = true;
        vpadButton.IsInteractive = true;
        vpadSprite.IsVisible = false;
        tiltButton.IsVisible = true;
        tiltButton.IsInteractive = true;
        tiltSprite.IsVisible = false;

        if (!contButton)
        {
            contButtonIn.Play();
            contButton = true;
        }

        JoystickLabel();

    }

    /// <summary>
    /// Hides the other two descriptions, clears this label and types the joystick text into it.
    /// </summary>
    private void JoystickLabel()
    {
        labelVpad.IsVisible = false;
        labelTilt.IsVisible = false;
        textStrings.TryGetValue(3230, out retrievedText);
        string textToType = retrievedText;

        labelJoystick.Text = string.Empty;
        labelJoystick.IsVisible = true;
        StartCoroutine(Typewriter(textToType, labelJoystick));
    }

    public void OnTiltPress()
    {
        MasterAudio.PlaySoundAndForget(sounds.soundButtonClickMajor);
        SPrefs.SetInt("DefaultControls", 1);
        AppOptions.controlsSet = true;
        AppOptions.controls = 2;

        tiltButton.IsVisible = false;
        tiltButton.IsInteractive = false;
        tiltSprite.IsVisible = true;
        joystickButton.IsVisible = true;

        joystickButton.IsInteractive = true;
        joystickSprite.IsVisible = false;
        vpadButton.IsVisible = true;
        vpadButton.IsInteractive = true;
        vpadSprite.IsVisible = false;

        // Of the three press handlers, only the tilt path hides the calibration return button.
        returnButton.IsVisible = false;
        returnButton.IsInteractive = false;
        if (!contButton)
        {
            contButtonIn.Play();
            contButton = true;
        }

        TiltLabel();

    }

    /// <summary>
    /// Same pattern as JoystickLabel, using the tilt description key.
    /// </summary>
    private void TiltLabel()
    {
        labelVpad.IsVisible = false;
        labelJoystick.IsVisible = false;
        textStrings.TryGetValue(3220, out retrievedText);
        string textToType = retrievedText;

        labelTilt.Text = string.Empty;
        labelTilt.IsVisible = true;
        StartCoroutine(Typewriter(textToType, labelTilt));
    }

    public void OnVpadPress()
    {
        MasterAudio.PlaySoundAndForget(sounds.soundButtonClickMajor);
        SPrefs.SetInt("DefaultControls", 2);
        AppOptions.controlsSet = true;
        AppOptions.controls = 3;
        vpadButton.IsVisible = false;
        vpadButton.IsInteractive = false;
        vpadSprite.IsVisible = true;
        tiltButton.IsVisible = true;
        tiltButton.IsInteractive = true;
        tiltSprite.IsVisible = false;
        joystickButton.IsVisible = true;
        joystickButton.IsInteractive = true;
        joystickSprite.IsVisible = false;
        if (!contButton)
        {
            contButtonIn.Play();
            contButton = true;
        }

        VpadLabel();
    }
    /// <summary>
    /// Same pattern as JoystickLabel, using the vpad description key; the same key is used for
    /// labelVpad in PreviousSelection.
    /// </summary>
    private void VpadLabel()
    {
        labelTilt.IsVisible = false;
        labelJoystick.IsVisible = false;
        textStrings.TryGetValue(1330, out retrievedText);
        string textToType = retrievedText;

        labelVpad.Text = string.Empty;
        labelVpad.IsVisible = true;
        StartCoroutine(Typewriter(textToType, labelVpad));
    }
    
    /// <summary>
    /// Restores a saved choice without animation: all three buttons are first made selectable, then
    /// the given one is swapped for its sprite. All three labels receive their full text at once
    /// and only the selected label is shown.
    /// </summary>
    private void PreviousSelection(dfButton selectedButton, dfSprite selectedSprite, dfLabel selectedLabel)
    {
        tiltButton.IsVisible = true;
        tiltButton.IsInteractive = true;
        tiltSprite.IsVisible = false;
        joystickButton.IsVisible = true;
        joystickButton.IsInteractive = true;
        joystickSprite.IsVisible = false;
        vpadButton.IsVisible = true;
        vpadButton.IsInteractive = true;
        vpadSprite.IsVisible = false;

        // Set everything to proper setup
        selectedButton.IsVisible = false;
        selectedButton.IsInteractive = false;
        selectedSprite.IsVisible = true;

        textStrings.TryGetValue(1330, out retrievedText); 
        labelVpad.Text = retrievedText;
        textStrings.TryGetValue(3220, out retrievedText); 
        labelTilt.Text = retrievedText;
        textStrings.TryGetValue(3230, out retrievedText); 
        labelJoystick.Text = retrievedText;

        labelTilt.IsVisible = false;
        labelJoystick.IsVisible = false;
        labelVpad.IsVisible = false;
          selectedLabel.IsVisible = true;
        DLog.Log("Label " + selectedLabel.name + " is visible " + selectedLabel.IsVisible);
    }

    /// <summary>
    /// The panel goes to ZOrder 100 and the cover to 99, so the cover sits directly behind the
    /// panel. Dismiss later plays the cover's second dfTweenFloat, so the cover prefab must carry
    /// at least two.
    /// </summary>
    public void BringInCalibrate()
    {
        calibPanel.ZOrder = 100;
        calibPanel.IsInteractive = true;
        calibPanel.Opacity = 0;
        calibIn.Play();
        calibPanel.IsVisible = true;
        Transform parent = GameObject.FindGameObjectWithTag("UIManager").transform;
        coverInstance = PoolBoss.Spawn(fullCover, transform.position, Quaternion.identity, parent);
        dfSprite s = coverInstance.GetComponent<dfSprite>();
        s.IsVisible = true;
        s.ZOrder = calibPanel.ZOrder - 1;
        dfTweenFloat[] floats = s.GetComponents<dfTweenFloat>();
        floats[0].Play();
    }

    public void DismissCalibrate()
    {
        MasterAudio.PlaySoundAndForget(sounds.soundButtonClickMinor);
        StartCoroutine(Dismiss());
    }

    /// <summary>
    /// calibrated is set immediately, and the despawn, hide and gameplay release wait 0.75 seconds
    /// so the out tweens can play first.
    /// </summary>
    IEnumerator Dismiss()
    {
        DLog.Log("Dismiss calibration coroutine");
        dfSprite coverSprite = coverInstance.GetComponent<dfSprite>();
        dfTweenFloat[] floats = coverSprite.GetComponents<dfTweenFloat>();
        floats[1].Play();
        calibOut.Play();
        calibPanel.IsInteractive = false;

        calibrated = true;

        // WaitForSeconds runs on scaled time, unlike the realtimeSinceStartup loops below, so it
        // does not elapse while Time.timeScale is zero.
        yield return new WaitForSeconds(0.75f);
        PoolBoss.Despawn(coverInstance);
        calibPanel.IsVisible = false;
        gm.waitingForCalibration = false;
    }

    public void StartCalibrate()
    {
        MasterAudio.PlaySoundAndForget(sounds.soundButtonClickMajor);
        StartCoroutine(Calibrate());
    }

    public void ReturnButton()
    {
        MasterAudio.PlaySoundAndForget(sounds.soundButtonClickMinor);
        DismissCalibrate();
    }

    /// <summary>
    /// Opens the same panel and cover as BringInCalibrate, but first puts the base sprite back in
    /// place of the progress sprite, and does nothing once calibration has been dismissed.
    /// </summary>
    public void TiltCalibration()
    {
        if (!calibrated)
        {
        
        calibInProgress.IsVisible = false;
        calibBase.IsVisible = true;
        
        calibPanel.IsInteractive = true;
        calibPanel.Opacity = 0;
        calibPanel.ZOrder = 100;
        calibIn.Play();
        calibPanel.IsVisible = true;
        Transform parent = GameObject.FindGameObjectWithTag("UIManager").transform;
        coverInstance = PoolBoss.Spawn(fullCover, transform.position, Quaternion.identity, parent);
        dfSprite s = coverInstance.GetComponent<dfSprite>();
        s.IsVisible = true;
        s.ZOrder = calibPanel.ZOrder - 1;
        dfTweenFloat[] floats = s.GetComponents<dfTweenFloat>();
        floats[0].Play();
        }
    }

    /// <summary>
    /// Disables the calibrate button and starts CalibVisual alongside. It then waits for
    /// PlayerControl's calibration to finish plus two real seconds before clearing calibrating,
    /// which lets CalibVisual end its loop.
    /// </summary>
    IEnumerator Calibrate()
    {
        calibButton.IsInteractive = false;
        buttonOut.Play();

        calibrating = true;
        StartCoroutine(CalibVisual());
        DLog.Log("Calibrate called in NewControlMenu");

        yield return StartCoroutine(pc.TiltCalibration());

        // realtimeSinceStartup ignores Time.timeScale, so this pause still runs while the game is
        // paused.
        float delayEndTime = Time.realtimeSinceStartup + 2;
        while (Time.realtimeSinceStartup < delayEndTime)
        {
            yield return null;
        }
        // Gives some space for audio to end

        calibrating = false;

        

    }

    /// <summary>
    /// Alternates the progress sprite between calib2 and calib1 every 0.2 real seconds until
    /// calibrating clears. It then swaps in the done sprite and sound, waits half a second, shows
    /// the extra done text and brings in the return button.
    /// </summary>
    IEnumerator CalibVisual()
    {
        calibInProgress.SpriteName = calib1;

        calibBase.IsVisible = false;
        calibInProgress.IsVisible = true;
        MasterAudio.PlaySoundAndForget(soundCalibrateLoop);
        textStrings.TryGetValue(2450, out retrievedText);
        string doneExtraText = retrievedText;
        int i = 1;
        while (calibrating)
        {
            switch (i)
            {
                case 1:
                    calibInProgress.SpriteName = calib2;
                    break;
                case 2:
                    calibInProgress.SpriteName = calib1;
                    break;
            }
            // i cycles 1 to 2 and back: at 1 it sets calib2 and becomes 2; at 2 it sets calib1 and
            // becomes 3, which resets it to 1.
            i++;
            if (i == 3)
            {
                i = 1;
            }

            float delayEndTime = Time.realtimeSinceStartup + 0.2f;
            while (Time.realtimeSinceStartup < delayEndTime)
            {
                yield return null;
            }
        }

        // The looping sound is stopped by group name before the done sound plays.
        MasterAudio.StopAllOfSound(soundCalibrateLoop);
        MasterAudio.PlaySoundAndForget(soundCalibrateDone);
        calibDescription.Text = string.Empty;
        calibInProgress.SpriteName = calibDone;

        float delayEndTime2 = Time.realtimeSinceStartup + 0.5f;
        while (Time.realtimeSinceStartup < delayEndTime2)
        {
            yield return null;
        }

        calibDescription.Text = doneExtraText;
        textStrings.TryGetValue(1960, out retrievedText);
        returnButton.IsInteractive = true;
        returnButton.IsVisible = true;
        returnBtnIn.Play();

    }

    /// <summary>
    /// A controller forces the joystick choice and disables the tilt and vpad buttons; unlike
    /// OnJoystickPress, no description is typed.
    /// </summary>
    public void ControllerConnected()
    {
        MasterAudio.PlaySoundAndForget(sounds.controllerSound);
        joystickButton.IsVisible = false;
        joystickButton.IsInteractive = false;
        joystickSprite.IsVisible = true;
        SPrefs.SetInt("DefaultControls", 0);
        AppOptions.controlsSet = true;
        AppOptions.controls = 1;
        vpadButton.State = dfButton.ButtonState.Disabled;
        vpadButton.IsInteractive = false;

        tiltButton.State = dfButton.ButtonState.Disabled;
        tiltButton.IsInteractive = false;
        if (!contButton)
        {
            contButtonIn.Play();
            contButton = true;
        }
    }

    /// <summary>
    /// Re-enables tilt and vpad and disables joystick. It then re-applies the stored choice: 0
    /// (joystick) and 2 both become a vpad press, which also rewrites the key as 2, while 1 becomes
    /// a tilt press. Without the key, nothing is selected.
    /// </summary>
    public void ControllerDisconnected()
    {
        MasterAudio.PlaySoundAndForget(sounds.controllerSound);
        joystickButton.IsVisible = true;
        joystickButton.IsInteractive = false;
        joystickButton.State = dfButton.ButtonState.Disabled;
        joystickSprite.IsVisible = false;
        vpadButton.State = dfButton.ButtonState.Default;
        tiltButton.State = dfButton.ButtonState.Default;
        vpadButton.IsInteractive = true;
        tiltButton.IsInteractive = true;

        if (SPrefs.HasKey("DefaultControls"))
        {
            int holdsControl = SPrefs.GetInt("DefaultControls");

            switch (holdsControl)
            {
                case (0):
                case (2):
                    OnVpadPress();
                    break;
                case (1):
                    OnTiltPress();
                    break;
            }
        }
    }


    /// <summary>
    /// Shrinks the label's TextScale so the text fits its size, rounded down to a whole font pixel
    /// size. Example: FontSize 20, scale 1, text 300 wide in a 200-wide label gives 0.667, then
    /// floor(13.3)=13, so the TextScale becomes 0.65.
    /// </summary>
    public IEnumerator TestScale(string text, dfLabel dialog)
    {
        // reset original scale if this is a new dialog or scale changed via code
        if ((origTextScale == 0) || (dialog != lastLabel))
        {
            // store scale and offset
            origTextScale = dialog.TextScale;
        }
        else
        {
            // otherwise reset label scale
            dialog.TextScale = origTextScale;
        }

        // The label is hidden while the full text is set and measured.
        dialog.IsVisible = false;
        dialog.Text = text;
        using (var renderer = dialog.obtainRenderer(false))
        {
            Vector2 size = renderer.MeasureString(text).RoundToInt();
            Vector2 max = new Vector2(size.x, size.y);

            // A scale of zero means the text already fits, and the label's scale is left
            // unchanged.
            float scale = 0;
            if (max.x > dialog.Size.x)
            {
                scale = dialog.Size.x / max.x;
            }

            if (max.y > dialog.Size.y)
            {
                scale = dialog.Size.y / max.y;
            }

            if (scale != 0)
            {
                // Flooring the resulting pixel size keeps the glyphs at an integer font size.
                int fSS = Mathf.FloorToInt(dialog.Font.FontSize * dialog.TextScale * scale);
                scale = (float)fSS / (dialog.Font.FontSize * dialog.TextScale);
                dialog.TextScale = dialog.TextScale * scale;
            }
        }

        DLog.Log("Final text scale: " + dialog.TextScale);
        textScale = dialog.TextScale;
        // The label is left empty and visible at the fitted scale with automatic scaling off, so
        // appending letters later does not change the size.
        dialog.Text = string.Empty;
        dialog.TextScaleMode = dfTextScaleMode.None;
        dialog.IsVisible = true;
        dialog.TextScale = textScale;
        yield return null;
    }

    /// <summary>
    /// Waits for TestScale to fit the full text, then appends one character every 0.01 seconds of
    /// scaled time.
    /// </summary>
    IEnumerator Typewriter(string text, dfLabel label)
    {
        yield return StartCoroutine(TestScale(text, label));
        foreach (char letter in text)
        {
            label.Text += letter;
            yield return new WaitForSeconds(0.01f);
        }
        yield return null;
    }

    /// <summary>
    /// Only the first joystick name is checked; an empty first name counts as no controller, even
    /// if more entries follow.
    /// </summary>
    public bool CheckForController()
    {
        string[] joysticks = Input.GetJoystickNames();

        if (joysticks.Length > 0)
        {
            if (joysticks[0] != string.Empty)
            {
                DLog.Log("Controllers detected length: " + joysticks.Length);
                foreach(string s in joysticks)
                {
                    DLog.Log("Controller: " + s);
                }
                return true;
            }
            else
            {
                DLog.Log("Just kidding there's no controller");
                return false;
            }
        }
        else
        {
            DLog.Log("No controllers detected");
            return false;
        }
    }

    /// <summary>
    /// OnEnable and OnDisable are paired so a disabled menu stops receiving language changes.
    /// </summary>
    void OnEnable()
    {
        GameEvents.changedLanguage += this.GetStrings;
    }
    void OnDisable()
    {
        GameEvents.changedLanguage -= this.GetStrings;
    }
}
