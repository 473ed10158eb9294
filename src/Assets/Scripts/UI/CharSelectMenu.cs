/*
 * Runs the main-menu steps for picking a character, picking a control scheme and calibrating tilt,
 * and handles the back and continue buttons that the mode, ability and level menus share. Most
 * steps come in two halves: one method starts the slide and fade tweens, and a public "Part2" or
 * "2" method finishes the change, choosing what to do from mmScript.mmState. Each choice is
 * written to static AppOptions fields and saved under the SPrefs keys DefaultGender and
 * DefaultControls, so a later visit can preselect it. The contButton flag records whether the
 * continue button is already shown, so each screen tweens it in only once. Label text comes from a
 * shared localized dictionary, is reloaded when the language changes, and is typed out one letter
 * at a time after the label's text scale is shrunk to fit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using System;
using DG.Tweening;
using DG.Tweening.Core;

public class CharSelectMenu : MonoBehaviour
{
    public ActiveUIControl am;
    /// <summary>
    /// When true, Dismiss clears it and then calls am.OnMainDisable after the calibration panel
    /// closes. Nothing in this class sets it to true.
    /// </summary>
    internal bool mmEnabledForCalib;
    /// <summary>
    /// Last scale chosen by TestScale; it is kept only long enough to reapply it after auto-scaling
    /// is switched off.
    /// </summary>
    float textScale;
    /// <summary>
    /// Scale captured from a label before any shrinking, so a later fit of the same label can start
    /// again from the unshrunk value. Zero means nothing has been captured yet.
    /// </summary>
    float origTextScale;
    //
    // menu item tweens
    //
    public dfTweenPlayableBase touchAnim;
    public dfTweenPlayableBase tiltAnim;
    public dfTweenPlayableBase joyAnim;
    dfLabel lastLabel;

    //
    // sprites
    //
    public dfButton btnBack;
    public dfButton btnContinue;
    public dfButton maleButton;
    public dfButton femaleButton;
    public dfSprite charSelectMain;
    public dfSprite scrollBarSprite;
    public dfSprite maleSprite;
    public dfSprite femaleSprite;

    public dfSprite maleBackground;
    public dfSprite femaleBackground;
    public dfSprite mainBackground;

    public dfSprite maleAnim;
    public dfSprite femaleAnim;

    public dfLabel chooseLabel;
    public dfLabel knightLabel;

    public dfLabel modeChooseLabel;
    public dfLabel modeLabel;
    public dfLabel calibLabel;
    public dfLabel returnLabel;

    Vector3 backButtonOrigPos;
    Vector3 contButtonOrigPos;

    public dfTweenVector3 btnBackTweenIn;
    public dfTweenVector3 btnContTweenIn;
    public dfTweenVector3 btnBackTweenOut;
    public dfTweenVector3 btnContTweenOut;
    public dfTweenVector3 scrollBarIn;
    public dfTweenVector3 scrollBarOut;
    /// <summary>
    /// Only the Length of these four tweens is used, as the duration of the DOTween opacity fades
    /// in MalePress and FemalePress. The out tweens are also played directly by BackgroundsOut and
    /// CharSelectOut.
    /// </summary>
    public dfTweenFloat maleIn;
    public dfTweenFloat maleOut;
    public dfTweenFloat femaleIn;
    public dfTweenFloat femaleOut;

    /// <summary>
    /// True once the continue button has been tweened in on the current screen. Every path that
    /// shows the button checks it first so the in-tween is not replayed, and every path that hides
    /// the button clears it.
    /// </summary>
    bool contButton = false;

    public LogoRotateTweens mainMenu;
    public MainMenuScript mmScript;
    public ModeMenu modeMenu;
    public GenericButtonPositions menuButtons;
    public AbilityMenu abilityMenu;
    public GameplayManager manager;
    /// <summary>
    /// Set only by OnContButtonHit on the gender screen, and cleared by the back button.
    /// CharSelectOut2 reads it to decide whether the controls screen opens next.
    /// </summary>
    public bool moveToControls;

    /// <summary>
    /// Tracks which character background is faded in. MalePress and FemalePress each clear the
    /// other flag, so at most one is true, and the out paths fade only the one that is showing.
    /// </summary>
    bool bMaleVisible = false;
    bool bFemaleVisible = false;
    public GameEvents events;
    public SpecialAbilityUI abilityUI;
    public LevelSelectMenu lsm;

    MainMenuSounds sounds;

    // *******************Controls Menu stuff*******************

    public dfSprite whiteCover;
    public dfSprite mainMenuRoot;
    public dfTweenFloat whiteIn;
    public dfTweenFloat whiteOut;

    public dfSprite joystickSprite;
    public dfSprite tiltSprite;
    public dfSprite vpadSprite;
    public dfSprite scrollBar;


    public dfSprite calibBase;
    public dfSprite calibInProgress;
    /// <summary>
    /// Sprite names that CalibVisual alternates between while calibrating; calibDone is shown once
    /// it finishes.
    /// </summary>
    public string calib1;
    public string calib2;
    public string calibDone;
    /// <summary>
    /// Filled in Awake with calibBase's sprite name at startup.
    /// </summary>
    public string cablibBaseString;

    public dfLabel noControllerLabel;

    public dfButton joystickButton;
    public dfButton tiltButton;
    public dfButton vpadButton;
    public dfButton returnButton;

    public dfSprite joyDisabledSprite;
    public dfSprite tiltDisabledSprite;
    public dfSprite vpadDisabledSprite;

    public dfLabel controlsLabel;

    public dfTweenVector3 contButtonIn;
    public dfTweenVector3 contButtonOut;


    public MainMenuScript mainScript;
    /// <summary>
    /// ControlMenuOut2 calls BringInCharSelect on this reference rather than on its own instance.
    /// </summary>
    public CharSelectMenu charSelect;

    PlayerControl pc;
    GameplayManager gm;
    /// <summary>
    /// When true, CharSelectOut2 goes to the ability menu. It is checked before moveToControls, so
    /// it wins if both are set.
    /// </summary>
    public bool moveToAbilities;

    public dfSprite calibPanel;
    public dfLabel calibHeader;
    public dfLabel calibDescription;
    public dfButton calibButton;

    public dfTweenFloat calibIn;
    public dfTweenFloat calibOut;
    public Transform fullCover;
    /// <summary>
    /// Pooled full-screen cover spawned by TiltCalibration or BringInCalibrate. It is stored here
    /// so that Dismiss can fade out and despawn the same instance, which means one of those two
    /// must run before Dismiss.
    /// </summary>
    Transform coverInstance;

    /// <summary>
    /// True only while Calibrate runs; the animation loop in CalibVisual keeps going for as long as
    /// it stays set.
    /// </summary>
    bool calibrating = false;
    /// <summary>
    /// Set only by Dismiss. Once true, TiltCalibration does nothing, and the controls screen's
    /// continue button no longer opens the calibration panel for tilt.
    /// </summary>
    public bool calibrated = false;

    // Controller connection stuff
    internal string controllerConnect;
    /// <summary>
    /// Both strings are loaded in GetStrings and are not used inside this class.
    /// </summary>
    internal string controllerDisconnect;


    /// <summary>
    /// Set when the character or control buttons come in, and cleared when they go out.
    /// </summary>
    internal bool controlMenuUp;

    // *************General tweening stuff*********
    public dfTweenFloat buttonIn;
    public dfTweenFloat buttonOut;

    public dfTweenFloat returnBtnIn;
    public dfTweenFloat returnBtnOut;

    public GameObject femaleSpriteGO;
    public GameObject maleSpriteGO;

    public GameObject backBtnBlocker;

    /// <summary>
    /// buttonInitialDelay is the pause before the first character button grows, buttonDelayTime is
    /// the gap between the two buttons, and buttonScaleUpTime is how long each scale tween lasts.
    /// </summary>
    public float buttonInitialDelay;
    public float buttonDelayTime;
    public float buttonScaleUpTime;
    public dfLabel maleLabel;
    public dfLabel femaleLabel;

    public dfSprite charButtonsRoot;

    public dfTweenVector3 charButtonsIn;
    public dfTweenVector3 charButtonsOut;

    public dfTweenVector3 ctrlButtonsIn;
    public dfTweenVector3 ctrlButtonsOut;

    public dfSprite controlButtonsRoot;
    public dfSprite controlBanner;
    public dfSprite ctrlVpadSprite;
    public dfSprite ctrlTiltSprite;
    public dfSprite ctrlJoySprite;

    public dfTweenFloat vpadIn;
    public dfTweenFloat vpadOut;
    public dfTweenFloat tiltIn;
    public dfTweenFloat tiltOut;

    public dfTweenFloat joyIn;
    public dfTweenFloat joyOut;

    public dfSprite ctrlTextBanner;
    public dfSprite twirlCover;
    public dfLabel ctrlTextLabel;

    public dfTweenFloat bannerIn;
    public dfTweenFloat bannerOut;

    public dfTweenFloat twirlCoverIn;
    public dfTweenFloat twirlCoverOut;

    // *************General sounds***************
    [SoundGroupAttribute]
    public string soundCalibrateLoop;
    [SoundGroupAttribute]
    public string soundCalibrateDone;

    /// <summary>
    /// Reference to the dictionary held by the object tagged "Dict", keyed by integer text IDs.
    /// retrievedText is the out-parameter reused by every lookup; a missing key sets it to null.
    /// </summary>
    Dictionary<int, string> textStrings;
    string retrievedText;

    /// <summary>
    /// Caches the sound, manager and player components by tag, then hides or resets every widget so
    /// a restarted game opens with the character screen closed. The character backgrounds stay
    /// visible at opacity 0, so that later opacity fades are enough to show them. GetStrings must
    /// fill textStrings before any of the label or typewriter methods run.
    /// </summary>
    void Awake()
    {
        ctrlTextLabel.Text = string.Empty; // needs to be empty for text mesh pro (happens globally on other labels for some reason)
        moveToAbilities = false;
        sounds = GameObject.FindGameObjectWithTag("MMRoot").GetComponent<MainMenuSounds>();
        // Keeps the idle calibration sprite name captured before any calibration changes
        // calibInProgress.
        cablibBaseString = calibBase.SpriteName;

        // Looks up by tag at runtime, so the scene must contain objects tagged "MMRoot" and
        // "Scripts2" or GetComponent is called on null.
        sounds = GameObject.FindGameObjectWithTag("MMRoot").GetComponent<MainMenuSounds>();
        gm = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<GameplayManager>();

        twirlCover.IsVisible = false; // needs to be invisible to start

        // **********Reset the necessary objects upon restarting the game
        maleLabel.Text = string.Empty;
        femaleLabel.Text = string.Empty;

        charSelectMain.IsVisible = false;

        btnBack.IsVisible = false;
        btnBack.IsInteractive = false;

        btnContinue.IsInteractive = false;
        btnContinue.IsVisible = false;

        scrollBarSprite.IsVisible = false;

        maleButton.IsVisible = false;
        femaleButton.IsVisible = false;

        femaleSpriteGO.GetComponent<dfSprite>().IsVisible = false;
        maleSpriteGO.GetComponent<dfSprite>().IsVisible = false;

        chooseLabel.IsVisible = true;
        knightLabel.IsVisible = true;

        maleAnim.IsVisible = false;
        femaleAnim.IsVisible = false;

        // Visible but fully transparent, because MalePress and FemalePress show a background only
        // by tweening its Opacity to 1.
        maleBackground.IsVisible = true;
        maleBackground.Opacity = 0;

        noControllerLabel.IsVisible = false;

        femaleBackground.IsVisible = true;
        femaleBackground.Opacity = 0;

        whiteCover.IsVisible = false;

        // Setup reads the sprites' current positions as their on-screen positions, so it has to
        // run before any in or out tween moves them.
        Setup();

        GetStrings();
        // The component found here is what Calibrate waits on through pc.TiltCalibration.
        pc = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControl>();
    }

    /// <summary>
    /// Fills the fixed labels and the two controller messages from the localized dictionary.
    /// OnEnable subscribes it to GameEvents.changedLanguage, so it runs again whenever the language
    /// changes. A missing key leaves the label's text null.
    /// </summary>
    void GetStrings()
    {
        textStrings = GameObject.FindGameObjectWithTag("Dict").GetComponent<DialogContainer>().dialog;
        textStrings.TryGetValue(2400, out retrievedText);
        calibHeader.Text = retrievedText;

        textStrings.TryGetValue(2410, out retrievedText);
        calibDescription.Text = retrievedText;

        textStrings.TryGetValue(2420, out retrievedText);
        calibLabel.Text = retrievedText;

        textStrings.TryGetValue(1960, out retrievedText);
        returnLabel.Text = retrievedText;

        textStrings.TryGetValue(2860, out retrievedText);
        controllerConnect = retrievedText;
        textStrings.TryGetValue(2870, out retrievedText);
        controllerDisconnect = retrievedText;

        textStrings.TryGetValue(1860, out retrievedText);
        modeChooseLabel.Text = retrievedText;

        textStrings.TryGetValue(3360, out retrievedText);
        modeLabel.Text = retrievedText;

        textStrings.TryGetValue(2871, out retrievedText);
        noControllerLabel.Text = retrievedText;
    }

    /// <summary>
    /// Hides the control widgets and builds the start and end points of the slide tweens from where
    /// each root sits in the layout. Each in/out pair mirrors the other: out starts where in ends
    /// and ends where in starts.
    /// </summary>
    private void Setup()
    {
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

        returnButton.IsInteractive = false;
        returnButton.IsVisible = false;

        calibBase.IsVisible = true;
        calibInProgress.IsVisible = false;

        scrollBarSprite.IsVisible = false;

        ctrlTextBanner.IsVisible = false;

        ctrlVpadSprite.IsVisible = false;
        ctrlJoySprite.IsVisible = false;
        ctrlTiltSprite.IsVisible = false;

        scrollBarIn.EndValue = (Vector3)scrollBarSprite.Position;
        // Starts the scrollbar far off screen. For example, with Screen.height 1080 and a
        // scrollbar at y 100, the start y is 100 + (1080 - 100) * 2 = 2060.
        scrollBarIn.StartValue = new Vector2(scrollBarSprite.Position.x, scrollBarSprite.Position.y + ((Screen.height - scrollBarSprite.Position.y) * 2));
        scrollBarOut.EndValue = scrollBarIn.StartValue;
        scrollBarOut.StartValue = (Vector3)scrollBarSprite.Position;

        charButtonsIn.EndValue = charButtonsRoot.Position;
        charButtonsOut.StartValue = charButtonsRoot.Position;

        // Screen.height / 2 is integer division, so 1081 gives 540. With a root at y -600 the
        // start y is -1140, half a screen away from its resting place.
        charButtonsIn.StartValue = new Vector3(charButtonsRoot.Position.x, charButtonsRoot.Position.y - (Screen.height / 2), 0);
        charButtonsOut.EndValue = charButtonsIn.StartValue;                      

        ctrlButtonsIn.EndValue = controlButtonsRoot.Position;
        ctrlButtonsOut.StartValue = controlButtonsRoot.Position;

        ctrlButtonsIn.StartValue = new Vector3(controlButtonsRoot.Position.x, controlButtonsRoot.Position.y - (Screen.height / 2), 0);
        ctrlButtonsOut.EndValue = ctrlButtonsIn.StartValue;
    }

    /// <summary>
    /// Public entry point for the character screen; the work is done in the CharSelectIn coroutine.
    /// </summary>
    public void BringInCharSelect()
    {
        DLog.Log("BringInCharSelect1");
        StartCoroutine(CharSelectIn());
    }

    /// <summary>
    /// Switches the menu state to gender and shows the frame and headings, while hiding the control
    /// icons left over from the controls screen. It then starts the staggered pop-in of the two
    /// character buttons alongside the button and scrollbar slides. The buttons become interactive
    /// later, in BringInCharSelectPart2 and in the iTween callbacks.
    /// </summary>
    IEnumerator CharSelectIn()
    {
        mmScript.mmState = mainMenuState.gender;
        MenuState.UpdateMenuState(ActiveMenu.Character);

        charSelectMain.IsVisible = true;
        scrollBarSprite.IsVisible = true;
        chooseLabel.IsVisible = true;
        knightLabel.IsVisible = true;

        controlMenuUp = true;
        DLog.Log("Control menu in called");
        scrollBar.IsVisible = true;
        joystickSprite.IsVisible = false;
        tiltSprite.IsVisible = false;
        vpadSprite.IsVisible = false;
        tiltSprite.IsInteractive = false;
        vpadSprite.IsInteractive = false;
        joystickSprite.IsInteractive = false;
        femaleSprite.IsVisible = false;
        maleSprite.IsVisible = false;
        // Scale 2 is the resting size that VisibleMale and VisibleFemale restore. ButtonTweens
        // briefly sets 1.2 while growing the sprites from zero.
        maleSpriteGO.transform.localScale = Vector3.one * 2;
        femaleSpriteGO.transform.localScale = Vector3.one * 2;

        DLog.Log("Calling button tweens");
        StartCoroutine(ButtonTweens());

        charButtonsIn.Play();
        scrollBarIn.Play();
        yield return null;
    }



    /// <summary>
    /// Second half of a screen change, called from outside the class. It re-enables the back button
    /// and lowers its blocker, then finishes whichever screen mmState names. In the ability state
    /// it only invalidates the back button so that it redraws.
    /// </summary>
    public void BringInCharSelectPart2()
    {
        btnBack.IsInteractive = true;
        backBtnBlocker.SetActive(false);
        DLog.Log("Bring in char select part 2 - changes based on state");
        DLog.Log("State is: " + mmScript.mmState);

        if (mmScript.mmState == mainMenuState.gender)
        {
            CharSelectIn2();
        }
        else if (mmScript.mmState == mainMenuState.controls)
        {
            ControlMenuIn2();
        }
        else if (mmScript.mmState == mainMenuState.mode)
        {
            // Leaving the character view for the mode menu fades out whichever character
            // background is still showing.
            BackgroundsOut();
            modeMenu.ModeSelectIn2();
        }
        else if (mmScript.mmState == mainMenuState.ability)
        {
            btnBack.Invalidate();
        }
    }

    /// <summary>
    /// Plays the out tween only for the background that is showing and clears its flag, so a second
    /// call does nothing.
    /// </summary>
    void BackgroundsOut()
    {
        if (bFemaleVisible == true)
        {
            femaleOut.Play();
            femaleAnim.IsVisible = false;
            bFemaleVisible = false;
        }
        if (bMaleVisible == true)
        {
            maleOut.Play();
            maleAnim.IsVisible = false;
            bMaleVisible = false;
        }
    }

    /// <summary>
    /// Preselects the saved character: key absent or 0 selects male, and any other value selects
    /// female. The press method also shows the continue button, because it sets bGenderSet before
    /// its own contButton check.
    /// </summary>
    void CharSelectIn2()
    {
        DLog.Log("Char select in 2");
        int defaultGender = 0;
        if (SPrefs.HasKey("DefaultGender"))
        {
            defaultGender = SPrefs.GetInt("DefaultGender");
        }
        DLog.Log("default gen: " + defaultGender);

        if (defaultGender == 0)
        {
            MalePress();
        }
        else
        {
            FemalePress();
        }

        if (contButton == false && AppOptions.bGenderSet == true)
        {
            contButtonIn.Play();
            contButton = true;
        }
    }

    /// <summary>
    /// Button handler: deletes the RestartGender key if it exists, plays the click and applies the
    /// male choice. CharSelectIn2 calls MalePress directly, which skips the sound and the key
    /// removal.
    /// </summary>
    public void OnButtonMaleHit()
    {
        DLog.Log("Male button hit");
        if (SPrefs.HasKey("RestartGender"))
        {
            SPrefs.DeleteKey("RestartGender");
        }
        MasterAudio.PlaySoundAndForget(sounds.soundButtonClickMajor);
        MalePress();
    }
    /// <summary>
    /// Applies the male choice: it stores it in AppOptions and in SPrefs (0), raises GenderChanged,
    /// crossfades the backgrounds, and swaps the widgets so that the chosen side shows its static
    /// sprite while the other side shows its clickable button. It also types out the description
    /// and shows the continue button once. Only this path reports BotWasIncremented.
    /// </summary>
    void MalePress()
    {
        AppOptions.bGlobalIsMale = true;
        AppOptions.bGenderSet = true;
        SPrefs.SetInt("DefaultGender", 0);
        DLog.Log("Calling events from male button hit");
        events.GenderChanged(0);

        if (bFemaleVisible == true)
        {
            // The fade length is taken from the inspector tween's Length, so changing that tween
            // also changes this DOTween fade.
            DOTween.To(() => femaleBackground.Opacity, x => femaleBackground.Opacity = x, 0, femaleOut.Length);
            femaleAnim.IsVisible = false;
            bFemaleVisible = false;
        }

        maleBackground.IsVisible = true;
        DOTween.To(() => maleBackground.Opacity, x => maleBackground.Opacity = x, 1, maleIn.Length);
        bMaleVisible = true;
        maleAnim.IsVisible = true;

        maleButton.IsInteractive = false;
        maleButton.IsVisible = false;
        maleSpriteGO.transform.localScale = Vector3.one * 2;
        maleSprite.IsVisible = true;
        femaleButton.IsVisible = true;
        femaleButton.IsInteractive = true;
        femaleSprite.IsVisible = false;

        MaleLabel();

        // The analytics in OnContButtonHit map controls 1 to joystick, 2 to tilt and 3 to vpad. So
        // focus moves to the sprite only under the joystick scheme, where controller navigation
        // needs a focused control.
        if (AppOptions.controls == 1)
        {
            maleSprite.Focus();
        }

        if (AppOptions.enableBotStat == true)
        {
            events.BotWasIncremented(ActiveMenu.Character);
        }
        if (contButton == false && AppOptions.bGenderSet == true)
        {
            contButton = true;
            menuButtons.ContButtonIn();
            events.ContinueAvailable(ActiveMenu.Character);
        }
    }

    /// <summary>
    /// Hides the other description, then types this one into an emptied label. Opacity goes back to
    /// 1 because CharSelectOut fades the label to 0.
    /// </summary>
    void MaleLabel()
    {
        femaleLabel.IsVisible = false;
        textStrings.TryGetValue(1851, out retrievedText);
        string textString = retrievedText;

        maleLabel.Text = string.Empty;
        maleLabel.IsVisible = true;
        maleLabel.Opacity = 1;
        StartCoroutine(Typewriter(textString, maleLabel));
    }

    public void OnButtonFemaleHit()
    {
        DLog.Log("Female button hit");
        if (SPrefs.HasKey("RestartGender"))
        {
            SPrefs.DeleteKey("RestartGender");
        }
        MasterAudio.PlaySoundAndForget(sounds.soundButtonClickMajor);
        FemalePress();
    }

    /// <summary>
    /// Mirror of MalePress for the female choice, saving 1 under DefaultGender; unlike the male
    /// path it does not report BotWasIncremented.
    /// </summary>
    void FemalePress()
    {
        AppOptions.bGlobalIsMale = false;
        AppOptions.bGenderSet = true;
        SPrefs.SetInt("DefaultGender", 1);
        DLog.Log("Calling events from female button hit");
        events.GenderChanged(1);

        if (bMaleVisible == true)
        {
            DOTween.To(() => maleBackground.Opacity, x => maleBackground.Opacity = x, 0, maleOut.Length);
            maleAnim.IsVisible = false;
            bMaleVisible = false;
        }

        femaleBackground.IsVisible = true;
        DOTween.To(() => femaleBackground.Opacity, x => femaleBackground.Opacity = x, 1, femaleIn.Length);
        femaleAnim.IsVisible = true;
        bFemaleVisible = true;

        maleButton.IsInteractive = true;
        maleButton.IsVisible = true;
        maleSprite.IsVisible = false;
        femaleButton.IsVisible = false;
        femaleButton.IsInteractive = false;
        femaleSpriteGO.transform.localScale = Vector3.one * 2;
        femaleSprite.IsVisible = true;

        FemaleLabel();

        if (AppOptions.controls == 1)
        {
            femaleSprite.Focus();
        }

        if (contButton == false && AppOptions.bGenderSet == true)
        {
            contButton = true;
            menuButtons.ContButtonIn();
            events.ContinueAvailable(ActiveMenu.Character);
        }
    }

    /// <summary>
    /// Same as MaleLabel but for the female description and label.
    /// </summary>
    void FemaleLabel()
    {
        maleLabel.IsVisible = false;
        textStrings.TryGetValue(1852, out retrievedText);
        string textString = retrievedText;


        femaleLabel.Text = string.Empty;
        femaleLabel.IsVisible = true;
        femaleLabel.Opacity = 1;
        StartCoroutine(Typewriter(textString, femaleLabel));
    }

    /// <summary>
    /// Grows the two character sprites one after the other: female after buttonInitialDelay, then
    /// male after buttonDelayTime, each with a pop-in sound. The last wait only delays the end of
    /// the coroutine.
    /// </summary>
    IEnumerator ButtonTweens()
    {
        DLog.Log("Tweening up");
        yield return new WaitForSeconds(buttonInitialDelay);

        // the trick is to only have the object visible once tweening begins
        femaleSpriteGO.transform.localScale = new Vector3(1.2f, 1.2f, 1f);

        // ScaleFrom jumps the object to the given scale (zero) and animates back to its current
        // scale (1.2). Setting 1.2 first makes that the size it grows to. The oncomplete name is
        // looked up as a string on this game object, so renaming VisibleFemale silently stops the
        // callback.
        iTween.ScaleFrom(
            femaleSpriteGO, iTween.Hash(
            "scale", Vector3.zero,
            "time", buttonScaleUpTime,
            "oncompletetarget", gameObject,
            "oncomplete", "VisibleFemale"
        ));
        MasterAudio.PlaySoundAndForget(sounds.soundMenuTweenUp);
        // The sprite is shown only after the tween has set its scale to zero, so it never flashes
        // at full size.
        femaleSprite.IsVisible = true;

        yield return new WaitForSeconds(buttonDelayTime);

        maleSpriteGO.transform.localScale = new Vector3(1.2f, 1.2f, 1f);

        iTween.ScaleFrom(
            maleSpriteGO, iTween.Hash(
            "scale", Vector3.zero,
            "time", buttonScaleUpTime,
            "oncompletetarget", gameObject,
            "oncomplete", "VisibleMale"
            ));
        MasterAudio.PlaySoundAndForget(sounds.soundMenuTweenUp);
        maleSprite.IsVisible = true;

        yield return new WaitForSeconds(buttonDelayTime);
    }

    /// <summary>
    /// iTween completion callback. It swaps the static sprite for the clickable button unless male
    /// is the current choice. For example, with no choice yet, or with female chosen, the button
    /// appears; with male chosen the sprite stays. In every case the scale goes back to 2.
    /// </summary>
    void VisibleMale()
    {
        if (AppOptions.bGenderSet == false)
        {
            maleButton.IsVisible = true;
            maleButton.IsInteractive = true;
            maleSprite.IsVisible = false;
        }
        else if (AppOptions.bGlobalIsMale == false)
        {
            maleButton.IsVisible = true;
            maleButton.IsInteractive = true;
            maleSprite.IsVisible = false;
        }

        maleSpriteGO.transform.localScale = Vector3.one * 2f;
    }


    /// <summary>
    /// Mirror of VisibleMale: the button appears unless female is the current choice.
    /// </summary>
    void VisibleFemale()
    {
        if (AppOptions.bGenderSet == false)
        {
            femaleButton.IsVisible = true;
            femaleButton.IsInteractive = true;
            femaleSprite.IsVisible = false;
        }
        else if (AppOptions.bGlobalIsMale == true)
        {
            femaleButton.IsVisible = true;
            femaleButton.IsInteractive = true;
            femaleSprite.IsVisible = false;
        }

        femaleSpriteGO.transform.localScale = Vector3.one * 2f;
    }

    /// <summary>
    /// Shows the static sprite in place of the button, so the object that ButtonUntweens shrinks is
    /// the sprite and cannot be clicked while it shrinks.
    /// </summary>
    void InvisibleMale()
    {
        maleButton.IsVisible = false;
        maleButton.IsInteractive = false;
        maleSprite.IsVisible = true;
    }

    void InvisibleFemale()
    {
        femaleButton.IsVisible = false;
        femaleButton.IsInteractive = false;
        femaleSprite.IsVisible = true;
    }

    /// <summary>
    /// Shrinks the male sprite, waits buttonDelayTime, then shrinks the female one. CharSelectOut2
    /// yields on this coroutine, so both waits finish before the next screen opens.
    /// </summary>
    IEnumerator ButtonUntweens()
    {
        DLog.Log("Untweens in CharSelectMenu");

        InvisibleMale();
        MasterAudio.PlaySoundAndForget(sounds.soundMenuTweenDown);
        iTween.ScaleTo(
            maleSpriteGO, iTween.Hash(
            "scale", Vector3.zero,
            "time", buttonScaleUpTime
            ));
        yield return new WaitForSeconds(buttonDelayTime);

        InvisibleFemale();
        MasterAudio.PlaySoundAndForget(sounds.soundMenuTweenDown);
        iTween.ScaleTo(
            femaleSpriteGO, iTween.Hash(
            "scale", Vector3.zero,
            "time", buttonScaleUpTime
            ));
        yield return new WaitForSeconds(buttonDelayTime);
    }


    /// <summary>
    /// Moves back one screen. It sets the shared direction flags on LogoRotateTweens, which
    /// ControlMenuOut2 reads, and turns on the blocker so the button cannot fire twice; the blocker
    /// stays on until a Part2 or BackButtonInteractive turns it off. On the gender screen, clearing
    /// both move flags makes CharSelectOut2 fall through to the mode menu.
    /// </summary>
    public void OnBackButtonHit()
    {
        DLog.Log("Menu mode is: " + mmScript.mmState);
        MasterAudio.PlaySoundAndForget(sounds.soundMenuBack);

        LogoRotateTweens.bGoingBack = true;
        LogoRotateTweens.bGoingForward = false;
        abilityMenu.contButton = false;

        backBtnBlocker.SetActive(true);

        if (mmScript.mmState == mainMenuState.mode)
        {
            DLog.Log("Mode menu back button function");
            modeMenu.movingBack = true;
            modeMenu.moveToControls = false;   

            modeMenu.ModeMenuOut();
        }
        else if (mmScript.mmState == mainMenuState.gender)
        {
            DLog.Log("Char select out");
            //actually goes backward for graphic transition reasons
            moveToAbilities = false;
            modeMenu.moveToControls = false;
            CharSelectOut();
        }
        else if (mmScript.mmState == mainMenuState.controls)
        {
            //actually goes backward for graphic transition reasons
            moveToAbilities = false;
            moveToControls = false;
            ControlMenuOut();
        }
        else if (mmScript.mmState == mainMenuState.ability)
        {
            // false is passed on the back path; OnContButtonHit passes true when moving forward.
            abilityMenu.AbilitiesOut(false);
        }
        else if (mmScript.mmState == mainMenuState.level)
        {
            // if the level menu is up
            mmScript.mmState = mainMenuState.ability;
            MenuState.UpdateMenuState(ActiveMenu.Ability);
            lsm.LevelSelectOut();
            abilityMenu.BringInAbilities();
        }
    }

    /// <summary>
    /// Lowers the blocker, re-enables the back button and forces a redraw, so a changed
    /// interactivity shows at once.
    /// </summary>
    public void BackButtonInteractive()
    {
        backBtnBlocker.SetActive(false);
        btnBack.IsInteractive = true;
        btnBack.Invalidate();
    }
    /// <summary>
    /// Only forces every GUI manager to refresh; it does not change any button state.
    /// </summary>
    public void ContButtonInteractive()
    {
        dfGUIManager.RefreshAll();
    }

    /// <summary>
    /// Moves forward one screen depending on mmState. Each step sends its choice to both analytics
    /// services before starting the transition. The controls step asks for tilt calibration before
    /// leaving, if it is needed. The ability and level steps either hand over to the next menu or
    /// start the game.
    /// </summary>
    public void OnContButtonHit()
    {
        DLog.Log("State on cont button hit: " + mmScript.mmState);
        LogoRotateTweens.bGoingForward = true;
        LogoRotateTweens.bGoingBack = false;
        if (mmScript.mmState == mainMenuState.gender)
        {
            if (AppOptions.bGlobalIsMale == true)
            {
                UnityEngine.Analytics.Analytics.CustomEvent("GenderChosen", new Dictionary<string, object>
                {
                    {"Gendered", "Male" }
                });
                Firebase.Analytics.FirebaseAnalytics.LogEvent("char_choice", Firebase.Analytics.FirebaseAnalytics.ParameterCharacter, "male");
            }
            else
            {
                UnityEngine.Analytics.Analytics.CustomEvent("GenderChosen", new Dictionary<string, object>
                {
                    {"Gendered", "Female" }
                });
                Firebase.Analytics.FirebaseAnalytics.LogEvent("char_choice", Firebase.Analytics.FirebaseAnalytics.ParameterCharacter, "female");
            }
            MasterAudio.PlaySoundAndForget(sounds.soundMenuConfirm);
            // With moveToControls true and moveToAbilities false, CharSelectOut2 will open the
            // controls screen after the character buttons shrink away.
            moveToControls = true;
            moveToAbilities = false;

            CharSelectOut();
        }
        else if (mmScript.mmState == mainMenuState.mode)
        {
            MasterAudio.PlaySoundAndForget(sounds.soundMenuConfirm);
            modeMenu.moveToControls = true;
            modeMenu.ModeMenuOut();
        }
        else if (mmScript.mmState == mainMenuState.controls)
        {
            if (AppOptions.controls == 3)
            {
                UnityEngine.Analytics.Analytics.CustomEvent("ControlsSelected", new Dictionary<string, object>
                {
                    {"Controlled", "Vpad" }
                });
                Firebase.Analytics.FirebaseAnalytics.LogEvent("control_select", "controls", "vpad");
            }
            else if (AppOptions.controls == 1)
            {
                UnityEngine.Analytics.Analytics.CustomEvent("ControlsSelected", new Dictionary<string, object>
                {
                    {"Controlled", "Joystick" }
                });
                Firebase.Analytics.FirebaseAnalytics.LogEvent("control_select", "controls", "joystick");
            }
            else if (AppOptions.controls == 2)
            {
                UnityEngine.Analytics.Analytics.CustomEvent("ControlsSelected", new Dictionary<string, object>
                {
                    {"Controlled", "Tilt" }
                });
                Firebase.Analytics.FirebaseAnalytics.LogEvent("control_select", "controls", "tilt");
            }
            MasterAudio.PlaySoundAndForget(sounds.soundMenuConfirm);
            moveToControls = false;
            moveToAbilities = true;

            // The tilt scheme (2) before any calibration opens the calibration panel and leaves
            // only once Dismiss sets calibrated. Any other scheme, or a second tilt visit, leaves
            // at once.
            if (AppOptions.controls == 2 && calibrated == false)
            {
                DLog.Log("Start Coroutine TiltCalibrate");
                StartCoroutine(TiltCalibrate());
            }
            else
            {
                ControlMenuOut();
            }
        }
        else if (mmScript.mmState == mainMenuState.ability)
        {
            // The Block ability (1) is sent only to Unity Analytics; the others are also sent to
            // Firebase.
            if (AppOptions.playerSpecial == 1)
            {
                UnityEngine.Analytics.Analytics.CustomEvent("AbilitySelected", new Dictionary<string, object>
                {
                    {"Abilitied", "Block" }
                });
            }
            else if (AppOptions.playerSpecial == 2)
            {
                UnityEngine.Analytics.Analytics.CustomEvent("AbilitySelected", new Dictionary<string, object>
                {
                    {"Abilitied", "Bolt" }
                });
                Firebase.Analytics.FirebaseAnalytics.LogEvent("first_ability", "ability", "bolt");
            }
            else if (AppOptions.playerSpecial == 3)
            {
                UnityEngine.Analytics.Analytics.CustomEvent("AbilitySelected", new Dictionary<string, object>
                {
                    {"Abilitied", "Shot" }
                });
                Firebase.Analytics.FirebaseAnalytics.LogEvent("first_ability", "ability", "shot");
            }
            else if (AppOptions.playerSpecial == 4)
            {
                UnityEngine.Analytics.Analytics.CustomEvent("AbilitySelected", new Dictionary<string, object>
                {
                    {"Abilitied", "Bomb" }
                });
                Firebase.Analytics.FirebaseAnalytics.LogEvent("first_ability", "ability", "bomb");
            }
            else if (AppOptions.playerSpecial == 5)
            {
                UnityEngine.Analytics.Analytics.CustomEvent("AbilitySelected", new Dictionary<string, object>
                {
                    {"Abilitied", "Dash" }
                });
                Firebase.Analytics.FirebaseAnalytics.LogEvent("first_ability", "ability", "dash");
            }
            else if (AppOptions.playerSpecial == 6)
            {
                UnityEngine.Analytics.Analytics.CustomEvent("AbilitySelected", new Dictionary<string, object>
                {
                    {"Abilitied", "Teleport" }
                });
                Firebase.Analytics.FirebaseAnalytics.LogEvent("first_ability", "ability", "teleport");
            }

            // Premium or endless mode starts the game from the ability screen. Otherwise the
            // continue button is hidden and contButton cleared, so the next screen can show it
            // again.
            if (DKUnityIAP.hasPremium || AppOptions.endless)
            {
                DLog.Log("Should be fading otu");
                // Stops all running iTween animations before the game starts.
                iTween.Stop();
                // so that the game will go through the start confirmation menu next time
                SPrefs.SetInt("DefaultsSet", 1);
                abilityUI.ChangeDisplay();
                MasterAudio.PlaySoundAndForget(sounds.soundGameStart);
                manager.reset = false;
                abilityMenu.AbilitiesOut(true);
            }
            else
            {
                MasterAudio.PlaySoundAndForget(sounds.soundMenuConfirm);
                menuButtons.ContButtonOut();
                contButton = false;
                abilityMenu.AbilitiesOut(true);
            }

        }
        else if (mmScript.mmState == mainMenuState.level)
        {
            // Leaves level select and starts the game straight away, after saving the level
            // choices and marking defaults as set.
            lsm.LevelSelectOut();
            iTween.Stop();
            // so that the game will go through the start confirmation menu next time
            SPrefs.SetInt("DefaultsSet", 1);
            // commit changes here
            lsm.CommitChanges();
            abilityUI.ChangeDisplay();
            MasterAudio.PlaySoundAndForget(sounds.soundGameStart);
            manager.reset = false;
            manager.StartGame();
        }
    }

    /// <summary>
    /// Opens the calibration panel, then checks calibrated once per frame. It stays suspended until
    /// Dismiss sets the flag, and only then plays the confirm sound and leaves the controls screen.
    /// </summary>
    IEnumerator TiltCalibrate()
    {
        DLog.Log("Calibration coroutine");
        TiltCalibration();

        while (!calibrated)
        {
            yield return null;
        }

        MasterAudio.PlaySoundAndForget(sounds.soundMenuConfirm);

        ControlMenuOut();
    }

    /// <summary>
    /// Starts leaving the character screen: it disables both character buttons, fades out whichever
    /// description is visible over 0.5 s, plays the out tween for the visible background, and
    /// slides the buttons and scrollbar off. The else-if chains mean at most one label and one
    /// background are faded.
    /// </summary>
    void CharSelectOut()
    {
        if (mmScript.mmState == mainMenuState.gender)
        {
            maleButton.IsInteractive = false;
            femaleButton.IsInteractive = false;
            femaleButton.IsInteractive = false;
        }
        else
        {
            mainBackground.IsVisible = true;
            maleButton.IsInteractive = false;
            femaleButton.IsInteractive = false;
        }

        DLog.Log("Char select out movetocontrols: " + moveToControls);


        if (maleLabel.IsVisible == true)
        {
            DOTween.To(() => maleLabel.Opacity, x => maleLabel.Opacity = x, 0, 0.5f);
        }
        else if (femaleLabel.IsVisible == true)
        {
            DOTween.To(() => femaleLabel.Opacity, x => femaleLabel.Opacity = x, 0, 0.5f);
        }

        if (bMaleVisible == true)
        {
            maleOut.Play();
            bMaleVisible = false;
        }
        else if (bFemaleVisible == true)
        {
            femaleOut.Play();
            bFemaleVisible = false;
        }

        if (moveToControls == false || moveToAbilities == true)
        {
            DLog.Log("bMaleVisible: " + bMaleVisible + " Female: " + bFemaleVisible);
        }
        // CharSelectOutPart2 is where the exit finishes, once these tweens are done.
        charButtonsOut.Play();

        scrollBarOut.Play();

        // Hides the continue button only if this screen showed it, and clears the flag so the next
        // screen tweens it in again.
        if (contButton == true)
        {
            menuButtons.ContButtonOut();
            contButton = false;
        }
    }

    /// <summary>
    /// Second half of a screen exit, called from outside the class and dispatched on mmState. The
    /// ability case runs only when abilityMenu.restarting and gm.startingGame are both false. It
    /// returns to the controls screen by setting the state and calling ControlMenuIn.
    /// </summary>
    public void CharSelectOutPart2()
    {
        if (mmScript.mmState == mainMenuState.mode)
        {
            modeMenu.ModeSelectOut2();
        }
        else if (mmScript.mmState == mainMenuState.gender)
        {
            DLog.Log("Char select out part 2");
            StartCoroutine(CharSelectOut2());
        }
        else if (mmScript.mmState == mainMenuState.controls)
        {
            ControlMenuOut2();
        }
        else if (mmScript.mmState == mainMenuState.ability && abilityMenu.restarting == false && gm.startingGame == false)
        {
            // default case
            DLog.Log("Char select out part 2 - bring in gender");
            mmScript.mmState = mainMenuState.controls;
            MenuState.UpdateMenuState(ActiveMenu.Controls);
            ControlMenuIn();
        }
        else if (mmScript.mmState == mainMenuState.level)
        {
            // gets called when shifting back from knights/abilities
            // to levelselect
            DLog.Log("Level state");
            lsm.LevelSelectIn();
        }
    }

    /// <summary>
    /// Waits for both character sprites to shrink, hides the remaining character and control
    /// widgets, then opens the next screen. Priority is abilities, then controls, then the mode
    /// menu. For example, Back on the gender screen clears both flags and ends at ModeSelectIn.
    /// </summary>
    IEnumerator CharSelectOut2()
    {
        yield return StartCoroutine(ButtonUntweens());
        scrollBarSprite.IsVisible = false;

        chooseLabel.IsVisible = false;
        knightLabel.IsVisible = false;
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


        if (moveToAbilities)
        {
            DLog.Log("MoveToAbilities true branch in CharSelectMenu.cs");
            scrollBarSprite.IsVisible = true;
            mainScript.mmState = mainMenuState.controls;
            abilityMenu.BringInAbilities();
        }
        else if (moveToControls)
        {
            DLog.Log("Moving to controls");
            ControlMenuIn();
        }
        else
        {
            modeMenu.ModeSelectIn();
        }
    }

    /// <summary>
    /// First half of showing the controls screen. It sets the state, shows the large scheme icons,
    /// the banner and the twirl cover, and slides the buttons and scrollbar in. ControlMenuIn2
    /// later hides these icons and puts clickable buttons in their place.
    /// </summary>
    public void ControlMenuIn()
    {
        mmScript.mmState = mainMenuState.controls;
        MenuState.UpdateMenuState(ActiveMenu.Controls);
        controlMenuUp = true;
        DLog.Log("Control menu in called");
        joystickSprite.IsVisible = true;
        tiltSprite.IsVisible = true;
        vpadSprite.IsVisible = true;
        scrollBar.IsVisible = true;
        chooseLabel.IsVisible = true;
        controlsLabel.IsVisible = true;

        //=====================================
        ctrlTextBanner.IsVisible = true;
        twirlCover.IsVisible = true;
        // The twirl cover is hidden again by OnTwirlCoverTweenDone once twirlCoverOut finishes.
        twirlCoverIn.Play();
        bannerIn.Play();
        ctrlButtonsIn.Play();
        //=====================================

        scrollBarIn.Play();
    }

    /// <summary>
    /// Second half of the controls screen. It first lays out the buttons from whether a controller
    /// is present. With none, the joystick becomes a disabled sprite that shows a message when
    /// pressed, while tilt and vpad are selectable. With a controller, only the joystick button is
    /// live and tilt and vpad show disabled sprites. It then preselects a scheme.
    /// </summary>
    public void ControlMenuIn2()
    {
        DLog.Log("ControlMenuIn2");
        joystickSprite.IsVisible = false;
        tiltSprite.IsVisible = false;
        vpadSprite.IsVisible = false;

        if (AppOptions.enableBotStat == true)
        {
            events.BotWasIncremented(ActiveMenu.Controls);
        }

        joystickButton.IsVisible = true;

        if (CheckForController() == false)
        {
            DLog.Log("No controller found in ControlMenuIn2");
            // disable joystick and make invisible
            joystickButton.IsVisible = false;
            joystickButton.IsInteractive = false;
            joyDisabledSprite.IsVisible = true;
            joyDisabledSprite.IsInteractive = true;
            joyDisabledSprite.Invalidate();


            tiltButton.IsVisible = true;
            vpadButton.IsVisible = true;
            tiltButton.IsInteractive = true;
            vpadButton.IsInteractive = true;

            tiltDisabledSprite.IsVisible = false;
            vpadDisabledSprite.IsVisible = false;
        }
        else
        {
            DLog.Log("Controller found in ControlMenuIn2");
            joystickButton.IsInteractive = true;
            joystickButton.IsVisible = true;

            joyDisabledSprite.IsVisible = false;
            joyDisabledSprite.IsInteractive = false;
            joyDisabledSprite.Invalidate();
            joystickButton.Invalidate();

            tiltButton.IsVisible = false;
            tiltButton.IsInteractive = false;

            vpadButton.IsVisible = false;
            vpadButton.IsInteractive = false;

            tiltDisabledSprite.IsVisible = true;
            vpadDisabledSprite.IsVisible = true;
        }

        backBtnBlocker.SetActive(false);
        btnBack.IsInteractive = true;
        btnBack.Invalidate();

        DLog.Log("HasKey DefaultControls? " + SPrefs.HasKey("DefaultControls"));
        // Two numbering schemes meet here: SPrefs DefaultControls uses 0 joystick, 1 tilt, 2 vpad,
        // as written by the press methods, while AppOptions.controls uses 1 joystick, 2 tilt, 3
        // vpad. For example, saved 0 with no controller falls back to vpad.
        if (SPrefs.HasKey("DefaultControls"))
        {
            DLog.Log("DefaultControls found: " + SPrefs.GetInt("DefaultControls"));

            switch (SPrefs.GetInt("DefaultControls"))
            {
                case 0:
                    if (CheckForController() == true)
                    {
                        PreviousSelection(joystickButton, joystickSprite, ctrlTextLabel);
                        JoyPressDefault();
                    }
                    else
                    {
                        PreviousSelection(vpadButton, vpadSprite, ctrlTextLabel);
                        vpadPressDefault();
                    }
                    break;
                case 1:
                    PreviousSelection(tiltButton, tiltSprite, ctrlTextLabel);
                    TiltPressDefault();
                    break;
                case 2:
                    PreviousSelection(vpadButton, vpadSprite, ctrlTextLabel);
                    vpadPressDefault();
                    break;
            }

            // Only bGenderSet and contButton can differ here, because every branch above calls a
            // press method that has already set controlsSet.
            if (contButton == false && AppOptions.bGenderSet == true && AppOptions.controlsSet == true)
            {
                contButtonIn.Play();
                contButton = true;
            }
        }
        else if (AppOptions.controlsSet == true)
        {
            DLog.Log("DefaultControls not found");
            switch (AppOptions.controls)
            {
                case 1:
                    if (CheckForController() == true)
                    {
                        PreviousSelection(joystickButton, joystickSprite, ctrlTextLabel);
                        JoyPressDefault();
                    }
                    else
                    {
                        PreviousSelection(vpadButton, vpadSprite, ctrlTextLabel);
                        vpadPressDefault();
                    }
                    break;
                case 2:
                    PreviousSelection(tiltButton, tiltSprite, ctrlTextLabel);
                    TiltPressDefault();
                    break;
                case 3:
                    PreviousSelection(vpadButton, vpadSprite, ctrlTextLabel);
                    vpadPressDefault();
                    break;
            }

            if (contButton == false && AppOptions.bGenderSet == true && AppOptions.controlsSet == true)
            {
                contButtonIn.Play();
                contButton = true;
            }
        }
        else
        {
            // First visit with nothing chosen: a controller selects joystick, otherwise vpad. The
            // press method itself brings in the continue button.
            if (CheckForController() == true)
            {
                JoyPressDefault();
            }
            else
            {
                vpadPressDefault();
            }
        }
    }

    public void ControlMenuOut()
    {
        StartCoroutine(ControlMenuOutCoro());
    }

    /// <summary>
    /// Finishes leaving the controls screen. LogoRotateTweens.bGoingForward decides the next
    /// screen: abilities when moving forward, otherwise back to the character screen.
    /// </summary>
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

        if (LogoRotateTweens.bGoingForward == true)
        {
            mainScript.mmState = mainMenuState.ability;
            abilityMenu.BringInAbilities();
        }
        else
        {
            // default case
            DLog.Log("ControlMenuOut2 - BringInCharSelect");
            mainScript.mmState = mainMenuState.gender;
            charSelect.BringInCharSelect();
        }
    }

    /// <summary>
    /// Slides the control buttons and scrollbar out and fades the twirl cover. It fades the large
    /// icon of the current scheme only if that icon is visible; its tween-done callback then hides
    /// it. It also hides the continue button if it is up.
    /// </summary>
    IEnumerator ControlMenuOutCoro()
    {
        ctrlButtonsOut.Play();
        scrollBarOut.Play();

        //=========================
        twirlCoverOut.Play();


        switch (AppOptions.controls)
        {
            case 1:
                if (ctrlJoySprite.IsVisible == true)
                {
                    joyOut.Play();
                }
                break;
            case 2:
                if (ctrlTiltSprite.IsVisible == true)
                {
                    tiltOut.Play();
                }
                break;
            case 3:
                if (ctrlVpadSprite.IsVisible == true)
                {
                    vpadOut.Play();
                }
                break;
        }
        //=========================

        if (contButton == true)
        {
            contButtonOut.Play();
            contButton = false;
        }
        yield return null;
    }

    //CONTROLS STUFF ===================================================
    public void OnJoystickPress()
    {
        MasterAudio.PlaySoundAndForget(sounds.soundButtonClickMajor);
        JoyPressDefault();
    }

    /// <summary>
    /// Types the joystick description into the shared control text label, clearing the label first.
    /// </summary>
    void JoystickLabel()
    {
        textStrings.TryGetValue(3230, out retrievedText);
        string textString = retrievedText;

        ctrlTextLabel.Text = string.Empty;
        StartCoroutine(Typewriter(textString, ctrlTextLabel));
    }

    /// <summary>
    /// Selects the joystick scheme: it saves 0, fades out the previous scheme's large icon and
    /// fades in the joystick one. It makes the joystick sprite the focused selection and turns tilt
    /// and vpad into disabled sprites, so with a controller they cannot be picked from here. It
    /// then shows the continue button once and types the description.
    /// </summary>
    void JoyPressDefault()
    {
        SPrefs.SetInt("DefaultControls", 0);
        AppOptions.controlsSet = true;

        // This reads the previous scheme, so it must come before AppOptions.controls is set to 1
        // below. If the order were swapped, the old icon would never fade out.
        switch (AppOptions.controls)
        {
            case 2:
                if (ctrlTiltSprite.IsVisible == true)
                {
                    tiltOut.Play();
                }
                break;
            case 3:
                if (ctrlVpadSprite.IsVisible == true)
                {
                    vpadOut.Play();
                }
                break;
        }

        ctrlJoySprite.IsVisible = true;
        joyIn.Play();

        AppOptions.controls = 1;
        joystickButton.IsVisible = false;
        joystickButton.IsInteractive = false;
        joystickSprite.IsVisible = true;
        joystickSprite.IsInteractive = true;
        // The sprite is focused directly so that controller navigation starts on the current
        // choice.
        joystickSprite.CanFocus = true;

        vpadButton.IsVisible = false;
        vpadButton.IsInteractive = false;
        vpadSprite.IsVisible = false;
        vpadDisabledSprite.IsVisible = true;

        tiltButton.IsVisible = false;
        tiltButton.IsInteractive = false;
        tiltSprite.IsVisible = false;
        tiltDisabledSprite.IsVisible = true;

        DLog.Log("Active control before joystick focus: " + dfGUIManager.ActiveControl.name, Color.cyan);
        joystickSprite.Focus();
        DLog.Log("Active control after joystick focus: " + dfGUIManager.ActiveControl.name, Color.cyan);

        if (contButton == false && AppOptions.bGenderSet == true && AppOptions.controlsSet == true)
        {
            contButtonIn.Play();
            contButton = true;
        }
        joyAnim.Play();
        JoystickLabel();
    }

    /// <summary>
    /// Shows the "no controller" message when the greyed joystick is pressed. Interactivity is
    /// restored by JoyDisabledCoro.
    /// </summary>
    public void OnJoyDisabledPress()
    {
        joyDisabledSprite.IsInteractive = false; // reenable when the fade out has finished - see method call next
        noControllerLabel.IsVisible = true;
        DOTween.To(() => noControllerLabel.Opacity, x => noControllerLabel.Opacity = x, 1, .3f);

        StartCoroutine(JoyDisabledCoro());
    }

    /// <summary>
    /// Holds the message for 2 s, fades it out over 0.3 s, then makes the sprite pressable again,
    /// about 2.3 s after the press.
    /// </summary>
    IEnumerator JoyDisabledCoro()
    {
        yield return new WaitForSeconds(2f);
        DOTween.To(() => noControllerLabel.Opacity, x => noControllerLabel.Opacity = x, 0, .3f);
        yield return new WaitForSeconds(.3f);
        joyDisabledSprite.IsInteractive = true;
        joyDisabledSprite.Invalidate();

    }
    /// <summary>
    /// Button handler: plays the click, then selects tilt.
    /// </summary>
    public void OnTiltPress()
    {
        MasterAudio.PlaySoundAndForget(sounds.soundButtonClickMajor);
        TiltPressDefault();
    }

    /// <summary>
    /// Types the tilt description into the shared control text label.
    /// </summary>
    void TiltLabel()
    {
        textStrings.TryGetValue(3220, out retrievedText);
        string textString = retrievedText;

        ctrlTextLabel.Text = string.Empty;
        StartCoroutine(Typewriter(textString, ctrlTextLabel));
    }

    /// <summary>
    /// Selects tilt: it saves 1, swaps in the tilt icon and sprite, and makes the other schemes
    /// selectable. The joystick is offered only when a controller is present, otherwise its
    /// disabled sprite is shown. It also hides the calibration return button.
    /// </summary>
    void TiltPressDefault()
    {
        SPrefs.SetInt("DefaultControls", 1);
        DLog.Log("Setting Defaultcontrols to 1");
        AppOptions.controlsSet = true;

        switch (AppOptions.controls)
        {
            case 1:
                if (ctrlJoySprite.IsVisible == true)
                {
                    joyOut.Play();
                }
                break;
            case 3:
                if (ctrlVpadSprite.IsVisible == true)
                {
                    vpadOut.Play();
                }
                break;
        }

        ctrlTiltSprite.IsVisible = true;
        tiltIn.Play();

        AppOptions.controls = 2;
        tiltButton.IsVisible = false;
        tiltButton.IsInteractive = false;
        tiltSprite.IsVisible = true;

        if (CheckForController() == true)
        {
            joystickButton.IsVisible = true;
            joystickButton.IsInteractive = true;
            joystickSprite.IsVisible = false;
        }
        else
        {
            joystickButton.IsVisible = false;
            joystickButton.IsInteractive = false;
            joyDisabledSprite.IsVisible = true;
            joyDisabledSprite.IsInteractive = true;
            joyDisabledSprite.Invalidate();
        }

        vpadButton.IsVisible = true;
        vpadButton.IsInteractive = true;
        vpadSprite.IsVisible = false;
        returnButton.IsVisible = false;
        returnButton.IsInteractive = false;

        if (contButton == false && AppOptions.bGenderSet == true && AppOptions.controlsSet == true)
        {
            contButtonIn.Play();
            contButton = true;
        }
        tiltAnim.Play();
        TiltLabel();
    }

    /// <summary>
    /// Button handler: plays the click, then selects vpad. ControllerDisconnected also calls it to
    /// switch schemes.
    /// </summary>
    public void OnVpadPress()
    {
        MasterAudio.PlaySoundAndForget(sounds.soundButtonClickMajor);
        vpadPressDefault();
    }

    /// <summary>
    /// Selects vpad: it saves 2, swaps in the vpad icon and sprite, and makes tilt selectable. The
    /// joystick is offered only when a controller is present.
    /// </summary>
    void vpadPressDefault()
    {
        SPrefs.SetInt("DefaultControls", 2);
        AppOptions.controlsSet = true;

        switch (AppOptions.controls)
        {
            case 1:
                if (ctrlJoySprite.IsVisible == true)
                {
                    joyOut.Play();
                }
                break;
            case 2:
                if (ctrlTiltSprite.IsVisible == true)
                {
                    tiltOut.Play();
                }
                break;
        }

        ctrlVpadSprite.IsVisible = true;
        vpadIn.Play();

        AppOptions.controls = 3;

        vpadButton.IsVisible = false;
        vpadButton.IsInteractive = false;
        vpadSprite.IsVisible = true;

        tiltButton.IsVisible = true;
        tiltButton.IsInteractive = true;
        tiltSprite.IsVisible = false;

        if (CheckForController() == true)
        {
            joystickButton.IsVisible = true;
            joystickButton.IsInteractive = true;
            joystickSprite.IsVisible = false;
        }
        else
        {
            joystickButton.IsVisible = false;
            joystickButton.IsInteractive = false;
            joyDisabledSprite.IsVisible = true;
            joyDisabledSprite.IsInteractive = true;
            joyDisabledSprite.Invalidate();
        }

        DLog.Log("Hit vpad button and contbutton = " + contButton);

        if (contButton == false && AppOptions.bGenderSet == true && AppOptions.controlsSet == true)
        {
            contButtonIn.Play();
            contButton = true;
        }

        touchAnim.Play();
        VpadLabel();
    }

    /// <summary>
    /// Types the vpad description into the shared control text label.
    /// </summary>
    void VpadLabel()
    {
        textStrings.TryGetValue(1330, out retrievedText);
        string textString = retrievedText;

        ctrlTextLabel.Text = string.Empty;
        StartCoroutine(Typewriter(textString, ctrlTextLabel));
    }

    /// <summary>
    /// Resets tilt, vpad and, when a controller is present, joystick to clickable buttons, then
    /// marks the given button as the chosen one by showing its sprite and also shows the given
    /// label. The press method called straight after it sets the final layout.
    /// </summary>
    void PreviousSelection(dfButton selectedButton, dfSprite selectedSprite, dfLabel selectedLabel)
    {
        tiltButton.IsVisible = true;
        tiltButton.IsInteractive = true;
        tiltSprite.IsVisible = false;

        if (CheckForController() == true)
        {
            joystickButton.IsVisible = true;
            joystickButton.IsInteractive = true;
            joystickSprite.IsVisible = false;
        }
        else
        {
            joystickButton.IsVisible = false;
            joystickButton.IsInteractive = false;
            joyDisabledSprite.IsVisible = true;
            joyDisabledSprite.IsInteractive = true;
            joyDisabledSprite.Invalidate();
        }

        vpadButton.IsVisible = true;
        vpadButton.IsInteractive = true;
        vpadSprite.IsVisible = false;

        selectedButton.IsVisible = false;
        selectedButton.IsInteractive = false;
        selectedSprite.IsVisible = true;

        selectedLabel.IsVisible = true;

        DLog.Log("Label " + selectedLabel.name + " is visible " + selectedLabel.IsVisible);
    }

    /// <summary>
    /// Shows the calibration panel above other widgets at ZOrder 100, fading it in from opacity 0.
    /// It spawns a full-screen cover from the pool under the "UIManager" object, one step lower so
    /// it sits behind the panel. The cover prefab's first dfTweenFloat fades it in and Dismiss
    /// plays the second, so their order on the prefab matters.
    /// </summary>
    public void BringInCalibrate()
    {
        calibPanel.gameObject.SetActive(true);
        DLog.Log("BringInCalibrate");


        calibPanel.ZOrder = 100;
        calibPanel.IsInteractive = true;
        calibPanel.Opacity = 0;
        calibIn.Play();

        calibPanel.IsVisible = true;

        Transform uiManager = GameObject.FindGameObjectWithTag("UIManager").transform;
        coverInstance = PoolBoss.Spawn(fullCover, transform.position, Quaternion.identity, uiManager);

        dfSprite coverSprite = coverInstance.GetComponent<dfSprite>();
        coverSprite.IsVisible = true;
        coverSprite.ZOrder = calibPanel.ZOrder - 1;
        dfTweenFloat[] floats = coverSprite.GetComponents<dfTweenFloat>();
        floats[0].Play();


    }

    /// <summary>
    /// Plays the minor click and starts closing the panel.
    /// </summary>
    public void DismissCalibrate()
    {
        MasterAudio.PlaySoundAndForget(sounds.soundButtonClickMinor);
        StartCoroutine(Dismiss());
    }

    /// <summary>
    /// Closes calibration: it fades out the cover and the panel, and makes the panel
    /// non-interactive. It waits 0.75 s of real time, which still passes when Time.timeScale is 0.
    /// It then marks calibration done, despawns the cover, hides and deactivates the panel, and
    /// clears gm.waitingForCalibration.
    /// </summary>
    IEnumerator Dismiss()
    {
        DLog.Log("Dismiss calibration coroutine");
        dfSprite coverSprite = coverInstance.GetComponent<dfSprite>();
        dfTweenFloat[] floats = coverSprite.GetComponents<dfTweenFloat>();
        floats[1].Play();

        calibOut.Play();
        calibPanel.IsInteractive = false;

        float delayEndTime = Time.realtimeSinceStartup + 0.75f;
        while (Time.realtimeSinceStartup < delayEndTime)
        {
            yield return null;
        }

        calibrated = true;
        DLog.Log("Dismiss() Calibrated? " + calibrated);

        // Despawning returns the cover to the pool. A later TiltCalibration or BringInCalibrate
        // spawns a fresh one into coverInstance.
        PoolBoss.Despawn(coverInstance);

        calibPanel.IsVisible = false;
        gm.waitingForCalibration = false;
        calibPanel.gameObject.SetActive(false);
        if (mmEnabledForCalib)
        {
            mmEnabledForCalib = false;
            am.OnMainDisable();
        }

    }

    /// <summary>
    /// Button handler for starting calibration with a click sound; CalibrateButton starts the same
    /// coroutine silently.
    /// </summary>
    public void StartCalibrate()
    {
        MasterAudio.PlaySoundAndForget(sounds.soundButtonClickMajor);
        StartCoroutine(Calibrate());
    }

    /// <summary>
    /// Plays the minor click and then DismissCalibrate, which plays its own.
    /// </summary>
    public void ReturnButton()
    {
        MasterAudio.PlaySoundAndForget(sounds.soundButtonClickMinor);
        DismissCalibrate();
    }

    /// <summary>
    /// Same panel-and-cover setup as BringInCalibrate, but it first puts back the idle calibration
    /// sprite and does nothing once calibrated is true.
    /// </summary>
    public void TiltCalibration()
    {
        if (calibrated == false)
        {
            calibInProgress.IsVisible = false;
            calibBase.IsVisible = true;

            calibPanel.IsInteractive = true;
            calibPanel.Opacity = 0;
            calibPanel.ZOrder = 100;

            calibIn.Play();

            calibPanel.IsVisible = true;

            Transform uiManager = GameObject.FindGameObjectWithTag("UIManager").transform;
            coverInstance = PoolBoss.Spawn(fullCover, transform.position, Quaternion.identity, uiManager);

            dfSprite coverSprite = coverInstance.GetComponent<dfSprite>();
            coverSprite.IsVisible = true;
            coverSprite.ZOrder = calibPanel.ZOrder - 1;
            dfTweenFloat[] floats = coverSprite.GetComponents<dfTweenFloat>();
            floats[0].Play();
        }
    }

    public void CalibrateButton()
    {
        StartCoroutine(Calibrate());
    }

    /// <summary>
    /// Disables the button, then starts the progress animation by setting calibrating. It waits for
    /// pc.TiltCalibration to finish and then two more seconds of real time. Clearing calibrating
    /// ends the loop in CalibVisual; the calibrated flag is set later, by Dismiss.
    /// </summary>
    IEnumerator Calibrate()
    {
        calibButton.IsInteractive = false;
        buttonOut.Play();
        calibrating = true;
        StartCoroutine(CalibVisual());
        DLog.Log("Calibrate called in CharSelectMenu");

        yield return StartCoroutine(pc.TiltCalibration());

        float delayEndTime = Time.realtimeSinceStartup + 2f;
        while (Time.realtimeSinceStartup < delayEndTime)
        {
            yield return null;
        }

        calibrating = false;
    }

    /// <summary>
    /// Plays the looping sound and flips the progress sprite every 0.2 s of real time while
    /// calibrating is set. Afterwards it stops the loop, shows the done sprite and the done sound,
    /// blanks the description for 0.5 s, then shows the extra text and brings in the return button.
    /// </summary>
    IEnumerator CalibVisual()
    {
        calibInProgress.SpriteName = calib1;
        calibBase.IsVisible = false;
        calibInProgress.IsVisible = true;

        MasterAudio.PlaySoundAndForget(soundCalibrateLoop);

        textStrings.TryGetValue(2450, out retrievedText);
        string doneExtraText = retrievedText;
        // i cycles 1 to 2 to 1. On i = 1 calib2 is shown and i becomes 2; on i = 2 calib1 is shown
        // and i goes to 3, which resets to 1. So the sprites alternate calib2, calib1, calib2 and
        // so on.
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
            i++;
            if (i == 3)
            {
                i = 1;
            }
            float delayEndTime = Time.realtimeSinceStartup + .2f;
            while (Time.realtimeSinceStartup < delayEndTime)
            {
                yield return null;
            }
        }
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

        // The value looked up here is not used afterwards.
        textStrings.TryGetValue(1960, out retrievedText);

        returnButton.IsInteractive = true;
        returnButton.IsVisible = true;
        returnBtnIn.Play();
    }

    /// <summary>
    /// Switches to joystick when a controller connects. It saves 0, sets AppOptions.controls to 1
    /// and disables the vpad and tilt buttons through their State. Unlike JoyPressDefault it plays
    /// no icon tweens and types no label.
    /// </summary>
    public void ControllerConnected()
    {
        MasterAudio.PlaySoundAndForget(sounds.controllerSound);

        joystickButton.IsVisible = false;
        joystickButton.IsInteractive = false;
        joystickSprite.IsVisible = true;
        // 
        SPrefs.SetInt("DefaultControls", 0);
        AppOptions.controlsSet = true;
        //
        AppOptions.controls = 1;
        //
        vpadButton.State = dfButton.ButtonState.Disabled;
        vpadButton.IsInteractive = false;

        tiltButton.State = dfButton.ButtonState.Disabled;
        tiltButton.IsInteractive = false;
        if (contButton == false && AppOptions.bGenderSet == true && AppOptions.controlsSet == true)
        {
            contButtonIn.Play();
            contButton = true;
        }
    }

    /// <summary>
    /// Falls back when the controller goes away. The joystick button is left visible but disabled,
    /// and tilt and vpad are enabled again. A saved tilt preference (1) selects tilt, while a saved
    /// 0 or 2 selects vpad, which plays the click sound too.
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
            switch (SPrefs.GetInt("DefaultControls"))
            {
                case 0:
                    OnVpadPress();
                    break;
                case 1:
                    OnTiltPress();
                    break;
                case 2:
                    OnVpadPress();
                    break;
            }
        }
    }
    /// <summary>
    /// Shrinks a label's text scale so the text fits its size. Nothing is shown while it measures:
    /// the label is hidden, the text is set and measured, then cleared again. Typewriter refills
    /// the text one letter at a time.
    /// </summary>
    public IEnumerator TestScale(string text, dfLabel dialog)
    {
        if (origTextScale == 0 || dialog != lastLabel)
        {
            origTextScale = dialog.TextScale;
        }
        else
        {
            dialog.TextScale = origTextScale;
        }

        dialog.IsVisible = false;
        dialog.Text = text;
        
        using (var renderer = dialog.obtainRenderer(minimalBuild: false))
        {
            var textSize = renderer.MeasureString(text).RoundToInt();
            var actualTextSize = new Vector2(textSize.x, textSize.y);
            var scaling = 0f;

            // If the text is too wide, the width ratio is used. If it is too tall, the height
            // ratio replaces it, so when both overflow the height ratio is the one applied.
            if (actualTextSize.x > dialog.Size.x)
            {
                scaling = dialog.Size.x / actualTextSize.x;
            }

            if (actualTextSize.y > dialog.Size.y)
            {
                scaling = dialog.Size.y / actualTextSize.y;
            }

            if (scaling != 0)
            {
                // Rounds the font size down to a whole number. For example, FontSize 32, TextScale
                // 1 and scaling 0.8 give floor(25.6) = 25, so scaling becomes 25 / 32 = 0.78125
                // and that becomes the new TextScale.
                var textSizeCalc = Mathf.FloorToInt(dialog.Font.FontSize * dialog.TextScale * scaling);
                scaling = (textSizeCalc) / (dialog.Font.FontSize * dialog.TextScale);
                dialog.TextScale = dialog.TextScale * scaling;
            }
        }

        DLog.Log("Final text scale: " + dialog.TextScale);
        textScale = dialog.TextScale;
        dialog.Text = string.Empty;
        dialog.TextScaleMode = dfTextScaleMode.None; // to stop em scaling auto when I deliberately set textScale wrong
        dialog.IsVisible = true;
        dialog.TextScale = textScale;

        yield return null;
    }

    /// <summary>
    /// Fits the text first with TestScale, then appends one character per wait. WaitForSeconds uses
    /// scaled time and resumes at the earliest on the next frame, so at 60 fps this is about one
    /// letter per frame. The text must not be null, since ToCharArray is called on it.
    /// </summary>
    IEnumerator Typewriter(string text, dfLabel label)
    {
        yield return StartCoroutine(TestScale(text, label));

        var letters = text.ToCharArray();

        foreach (char letter in letters)
        {
            label.Text = label.Text + letter;
            yield return new WaitForSeconds(.01f);
        }
        yield return null;
    }

    /// <summary>
    /// Uses Unity's joystick name list and looks only at the first entry. An empty first name
    /// counts as no controller, even if later names are not empty.
    /// </summary>
    public bool CheckForController()
    {
        bool bJoystick;
        string[] names = Input.GetJoystickNames();
        if (names.Length > 0)
        {
            if (names[0] != string.Empty)
            {
                DLog.Log("Controllers detected length: " + names.Length);
                foreach (string t in names) DLog.Log("Controller: " + t);
                bJoystick = true;
            }
            else
            {
                DLog.Log("Just kidding there's no controller");
                bJoystick = false;
            }
        }
        else
        {
            DLog.Log("No controllers detected");
            bJoystick = false;
        }
        return bJoystick;
    }


    /// <summary>
    /// Called when a large scheme icon finishes fading out. Hiding it here is what makes the
    /// IsVisible checks before later out tweens skip icons that have already gone.
    /// </summary>
    public void OnVpadTweenDone()
    {
        ctrlVpadSprite.IsVisible = false;
    }

    public void OnTiltTweenDone()
    {
        ctrlTiltSprite.IsVisible = false;
    }

    public void OnJoyTweenDone()
    {
        ctrlJoySprite.IsVisible = false;
    }

    /// <summary>
    /// Hides the twirl cover when its out tween completes, so it no longer covers the menu.
    /// </summary>
    public void OnTwirlCoverTweenDone()
    {
        twirlCover.IsVisible = false;
    }

    /// <summary>
    /// Subscribes to the static language event so the labels are reloaded. OnDisable removes the
    /// handler, so the static event does not keep calling a disabled or destroyed menu.
    /// </summary>
    private void OnEnable()
    {
        GameEvents.changedLanguage += GetStrings;
    }

    private void OnDisable()
    {
        GameEvents.changedLanguage -= GetStrings;
    }
}
