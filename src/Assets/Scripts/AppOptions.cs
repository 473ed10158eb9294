/*
 * Persistent singleton that, in Awake, copies its inspector toggles into static fields that other
 * scripts read, such as controls and enableBotStat. It also sets up the main-menu skip state and
 * picks the game language. The language comes from a stored "DefaultLanguage" value via
 * GameStorage and falls back to the device language when nothing is stored. Start can then grant
 * premium or gold after a one-second delay, raising GameEvents notifications and, for gold, a
 * Firebase earn-currency event. Most settings come in pairs: the inspector edits the instance
 * field, and the rest of the game reads the static copy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TapticPlugin;
using InControl;
using UnityEngine.Analytics;
using DG.Tweening;
using UnityEngine.Purchasing;
using Firebase.Analytics;

public class AppOptions : MonoBehaviour
{
    /// <summary>
    /// Awake passes the int startingAbility, not a value of this enum, to AbilityChanged.
    /// </summary>
    public enum playerAbility
    {
        Block,
        Shot,
        Bolt,
        Bomb,
        Dash,
        Telefrag
    }

    /// <summary>
    /// Awake calls this on the menu-skip path and both grant coroutines call it, so it must be
    /// assigned whenever those paths can run.
    /// </summary>
    public GameEvents events;

    /// <summary>
    /// Being static, this survives scene reloads; when it is true, Awake takes the same path as
    /// skipMainMenu.
    /// </summary>
    public static bool RestartingMainMenu = false;
	public static bool doubleTouchKill = false;
	public bool killWithTouch = false;

    public static gameLanguage gLanguage;
    public gameLanguage gLang;

    public static bool enableBotStat = false;
    public bool enableBot = false;

    //Sets the 'god mode' for testing
    public static bool isGodMode = false;
    public bool godMode = false;

    public static bool ppResMode = false;
    public bool bppResMode = false;

    //Sets the 'mute' mode
    public static bool soundSwitch = false;
    public bool switchSound = false;

    //Sets the 'mute' music mode
    public static bool musicSwitch = false;
    public bool switchMusic = false;

    //Sets the character 'sex' for animations etc.
    public static bool bGlobalIsMale;
    public bool bIsMale = true;

    //Lets the menu know the gender has been set
    public static bool bGenderSet = false;

    public static bool spinClockwise = true;
	public bool changeSpinDirection = true;

    public bool clearSPrefs = false;
	public int goldAmount = 0;
	public bool havePremium = false;
    public static bool hasPremium;

    //Controls whether or not in game offers (gif, item offers, item continues) show up
    public bool gifSharing;
    public static bool gifSharingStat;

    //Checks to see if the player has ever reached game ned
    public static bool hasFinishedGame;

    //Stores the player ability number
    public static int playerSpecial;

    //Stores the number of times played this game
    public static int timesPlayed;

    //Set in hard editor to enable skip to game for testing
    public bool skipMainMenu = false;

    public bool skipTutorial;

    public static bool TutorialSkip;

    public bool retentionNotifications = false;
    public static bool retNotes;

    public static bool hijackWorld;
    public bool forceStartingWorld;

    public static bool showMainMenuTxt;
    public bool showMenuText = false;

    //Used for 'demo' trailers and showcases
    public static bool demoMode;
    public bool demoModeOn;

    //Used for trailers and showcases to set the player ability
    //and skip the main menu entirely.
    public static bool disableMenusOptStat;
    public bool disableMenusOpt;

    public playerAbility currentAbility;
    public static bool bAbilitySet;
    /// <summary>
    /// On the menu-skip path this value is stored in playerSpecial and sent through AbilityChanged.
    /// </summary>
    public int startingAbility = 2;

    /// <summary>
    /// Awake maps these values to the numbers in controls, and those numbers do not follow
    /// declaration order.
    /// </summary>
    public enum switchControl {Mouse,Touch,Tilt,Stick}

    /// <summary>
    /// Stick is 1, Tilt 2, Touch 3 and Mouse 4; other scripts compare against these numbers, for
    /// example 1 for stick navigation.
    /// </summary>
    public static int controls;
    public static bool controlsSet;

    public static int mode;
    public static bool modeSet;

    public switchControl currentControls;

    public static AppOptions Instance { get; private set; }

    public static bool skipMainMenuStatic;


    //Used to shortened the intro displayed, but keep all intro related animations
    internal bool skipInGameIntro;
    /// <summary>
    /// Only the menu-skip path in Awake checks this; there it is cleared and skipMainMenu is turned
    /// off on this instance.
    /// </summary>
    internal bool tryAgainPressed;

    //Defines 'endless mode' setting and used in 'MayhemTest'
    public static bool endless;
    public bool endlessMode;

    public static bool advanced;
    public bool advancedMode;

    public static bool isRandomized;
    public bool randomStats;

    void Awake()
    {
        // A second copy, such as one created when the scene loads again, destroys itself and
        // returns before touching any static, so the first instance's inspector values stay in
        // force.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);

        if (retentionNotifications) { retNotes = true; }
        else { retNotes = false; }

        if (enableBot) { enableBotStat = true; }
        else { enableBotStat = false; }

        // Skipping the menu counts as another play in timesPlayed and flags MainMenuScript to
        // restart; the normal path zeroes the count instead.
        if (skipMainMenu || RestartingMainMenu)
        {
            playerSpecial = startingAbility;
            events.AbilityChanged(startingAbility);
            timesPlayed += 1;
            skipMainMenuStatic = true;
            MainMenuScript.Restart = true;
        if (tryAgainPressed)
            {
                tryAgainPressed = false;
                skipMainMenu = false;
            }
        }
        else
        {
            timesPlayed = 0;
            skipMainMenuStatic = false;
            MainMenuScript.Restart = false;
        }

        if (gifSharing)
        {
            gifSharingStat = true;
        }
        else { gifSharingStat = false; }

        if(disableMenusOpt)
        {
            disableMenusOptStat = true;
        }
        else { disableMenusOptStat = false; }

        if(demoModeOn)
        {
            demoMode = true;
        }
        else { demoMode = false; }

        if(showMenuText)
        {
            showMainMenuTxt = true;
        }
        else { showMainMenuTxt = false; }

        if (killWithTouch)
        {
            doubleTouchKill = true;
        }
        else { doubleTouchKill = false; }

        if(forceStartingWorld)
        {
            hijackWorld = true;
        }
        else { hijackWorld = false; }

        if (skipInGameIntro) { MainMenuScript.FasterRestart = true; }
        else { MainMenuScript.FasterRestart = false; }

        // Unlike most toggles here, endless and isRandomized are only ever set to true, so a false
        // inspector value leaves the static as it was.
        if (endlessMode)
        {
            endless = true;
        }
        if (randomStats)
        {
            isRandomized = true;
        }
        if (bppResMode) { ppResMode = true; }
        else { ppResMode = false; }

        if (skipTutorial) { TutorialSkip = true; }
        else { TutorialSkip = false; }

        if (changeSpinDirection == false) { spinClockwise = false; }
        else { spinClockwise = true; }

        if (godMode) { isGodMode = true; }
        else { isGodMode = false; }

        // This only sets bGlobalIsMale when bIsMale is true; with bIsMale off, the static keeps
        // its previous value.
        if (bIsMale) { bGlobalIsMale = true; }

        // Every enum value has a case, so controls is always assigned here.
        switch (currentControls)
        {
            case switchControl.Stick: controls = 1; break;
            case switchControl.Mouse: controls = 4; break;
            case switchControl.Tilt: controls = 2; break;
            case switchControl.Touch: controls = 3; break;
        }


        // The clear runs before the stored language is read below.
        if (clearSPrefs)
        {
            DLog.Log("Vol2: DeleteAll player prefs");
            SPrefs.DeleteAll();
        }

        // The inspector language is applied first and is then overridden by the stored setting
        // when one matches.
        DLog.Log("Glang: " + gLang.ToString());
        gLanguage = gLang;

        // GameStorage returns the "" default when no language is stored, which selects the device
        // language; a stored string that matches no case leaves the inspector language in place.
        string ActiveGLang = GameStorage.GetValue("DefaultLanguage", "");
        if (ActiveGLang != null)
        {
            switch (ActiveGLang)
            {
                // Each case sets both the instance field and the static field so the two stay
                // equal.
                case "": gLang = GetSystemLanguage(); gLanguage = GetSystemLanguage(); break;
                case "English": gLang = gameLanguage.english; gLanguage = gameLanguage.english; break;
                case "Spanish": gLang = gameLanguage.spanish; gLanguage = gameLanguage.spanish; break;
                case "French": gLang = gameLanguage.french; gLanguage = gameLanguage.french; break;
                case "German": gLang = gameLanguage.german; gLanguage = gameLanguage.german; break;
                case "Italian": gLang = gameLanguage.italian; gLanguage = gameLanguage.italian; break;
                case "Portuguese": gLang = gameLanguage.portuguese; gLanguage = gameLanguage.portuguese; break;
                case "Russian": gLang = gameLanguage.russian; gLanguage = gameLanguage.russian; break;
                case "Chinese": gLang = gameLanguage.chinese; gLanguage = gameLanguage.chinese; break;
            }
        }
        DLog.Log("gLang: " + gLang.ToString() + " gLanguage: " + gLanguage.ToString());
    }

    /// <summary>
    /// Maps the device language to a supported game language: both Chinese variants give chinese,
    /// and anything else, for example Japanese, falls back to english.
    /// </summary>
    private gameLanguage GetSystemLanguage()
    {
        switch(Application.systemLanguage)
        {
            case SystemLanguage.English: return (gameLanguage.english);
            case SystemLanguage.Spanish: return (gameLanguage.spanish);
            case SystemLanguage.French: return (gameLanguage.french);
            case SystemLanguage.German: return (gameLanguage.german);
            case SystemLanguage.Portuguese: return (gameLanguage.portuguese);
            case SystemLanguage.Italian: return (gameLanguage.italian);
            case SystemLanguage.Russian: return (gameLanguage.russian);
            case SystemLanguage.ChineseTraditional: return (gameLanguage.chinese);
            case SystemLanguage.ChineseSimplified: return (gameLanguage.chinese);
            default: return (gameLanguage.english);
        }
    }

	/// <summary>
	/// The grants only run when havePremium is set or goldAmount is nonzero.
	/// </summary>
	private void Start() {
		if(havePremium) {
			StartCoroutine(GivePremium());
		}
		if(goldAmount != 0) {
			StartCoroutine(GiveGold());
		}
	}

	/// <summary>
	/// The one-second WaitForSeconds delay uses scaled time; BoughtPremium is raised even if
	/// premium was already owned.
	/// </summary>
	private IEnumerator GivePremium() {
		yield return new WaitForSeconds(1f);
		if (!DKUnityIAP.hasPremium) {
			DKUnityIAP.hasPremium = true;
		}
        events.BoughtPremium();
	}

	/// <summary>
	/// Adds goldAmount to the stored "dk_coins" total, so with 100 stored and goldAmount 50 it
	/// writes 150. Start only tests for nonzero, so a negative amount subtracts.
	/// </summary>
	private IEnumerator GiveGold() {
		yield return new WaitForSeconds(1f);
		SPrefs.SetInt("dk_coins", SPrefs.GetInt("dk_coins") + goldAmount);
		events.CurrencyChangedNoUpdate();

        // Logs the grant as an earn-virtual-currency event, with "coins" as the currency name and
        // the granted amount as the value.
        Firebase.Analytics.FirebaseAnalytics.LogEvent(
            Firebase.Analytics.FirebaseAnalytics.EventEarnVirtualCurrency,
            new Parameter[] {
                new Parameter(
                    Firebase.Analytics.FirebaseAnalytics.ParameterVirtualCurrencyName,
                    "coins"),
                new Parameter(
                    Firebase.Analytics.FirebaseAnalytics.ParameterValue,
                    goldAmount),
                });
    }
}
