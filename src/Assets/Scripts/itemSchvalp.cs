/*
 * Runs the coin-doubler offer popup and owns the static engaged flag that CoinPickup checks to
 * double collected coins. engaged is set from DKUnityIAP.hasCoinDoubler at Start, by Purchased, or
 * by TempEnable, whose grant is marked temporary and cleared on the next game reset.
 * OfferSingleDoubler decides whether to show the offer, OfferIn and OfferOut animate the panel in
 * and out, and WatchAd hands off to the AdManager. The text is loaded from a shared dictionary at
 * Start and reloaded on every language change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine.Purchasing;

public class CoinDoublerScript : MonoBehaviour {

    public dfButton skipButtonTop;
    public dfButton skipButtonBtm;
    public dfButton skipButtonLeft;
    public dfButton skipButtonRight;

    /// <summary>
    /// Chance from 0 to 1 that an eligible offer is shown; 0.33 means about one in three.
    /// </summary>
    public float randChance = 0.33f;
    /// <summary>
    /// True only while engaged comes from TempEnable rather than from a purchase.
    /// </summary>
    public static bool temporary;
    public static bool engaged;

    /// <summary>
    /// When this is set, the next OfferSingleDoubler call returns false and clears it, which skips
    /// one offer.
    /// </summary>
    public bool lastGameDoubled;

    public bool offerVisible;

    public dfSprite exitHolder;
    public dfButton exitBtn;

    public dfButton videoBtn;

    public AdManager adMan;

    public dfSlicedSprite headBanner;
    /// <summary>
    /// Captured in Start and restored before each showing and after closing.
    /// </summary>
    Vector2 iconSize;
    public dfSprite icon;

    /// ANIMATION ///

    public dfPanel offerBackground;

    public dfTweenFloat offerIn;
    public dfTweenFloat offerOut;
    public dfTweenFloat headerLabelIn;
    public dfTweenVector2 doublerIconUp;

    public dfLabel watchVidLabel;
    public dfLabel headerLabel;
    public dfLabel descriptionLabel;

    public UnlockManager unlockMan;

    [SoundGroupAttribute()]
    public string windowOpen;

    [SoundGroupAttribute()]
    public string windowClose;

    [SoundGroupAttribute()]
    public string doublerGet;

    /// <summary>
    /// The full-screen skip buttons stay inert and the panel stays hidden until OfferIn.
    /// </summary>
    void Start () {
        skipButtonBtm.IsInteractive = false;
        skipButtonLeft.IsInteractive = false;
        skipButtonRight.IsInteractive = false;
        skipButtonTop.IsInteractive = false;

        iconSize = icon.Size;

        exitHolder.IsVisible = false;
        offerBackground.IsVisible = false;
        offerBackground.IsInteractive = false;
        offerBackground.IsEnabled = false;

        GetStrings();

        if(DKUnityIAP.hasCoinDoubler)
        {
            DLog.Log("Has coing doubler in CDS");
            engaged = true;
        }
        else
        {
            DLog.Log("Does NOT have coing doubler in CDS");
            engaged = false;
        }
    }
    
    Dictionary<int, string> textStrings;
    string retrievedText;

    /// <summary>
    /// Reads the texts for keys 736, 6300 and 6310 from the DialogContainer on the object tagged
    /// "Dict"; a missing key leaves retrievedText null, so that label gets null text.
    /// </summary>
    void GetStrings()
    {
        textStrings = GameObject.FindGameObjectWithTag("Dict").GetComponent<DialogContainer>().dialog;

        textStrings.TryGetValue(736, out retrievedText);
        watchVidLabel.Text = retrievedText;

        textStrings.TryGetValue(6300, out retrievedText);
        headerLabel.Text = retrievedText;

        textStrings.TryGetValue(6310, out retrievedText);
        descriptionLabel.Text = retrievedText;
    }

    /// <summary>
    /// Returns false at once if the doubler is already engaged or lastGameDoubled is set. Otherwise
    /// it needs a verified connection and a roll within randChance: with 0.33, a roll of 0.2 shows
    /// the offer and a roll of 0.5 does not.
    /// </summary>
    public bool OfferSingleDoubler()
    {
        if (engaged || lastGameDoubled)
        {
            lastGameDoubled = false;
            DLog.Log("Returning false for CDS because engaged or last game");
            return false;
        }

        bool canShow = InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.NetVerified;
        
        if (UnityEngine.Random.Range(0.0f, 1.0f) <= randChance && canShow)
        {
            DLog.Log("Returning true for CDS");
            return true;
        }
        DLog.Log("Returning false for CDS because rand");
        return false;
    }
    private void OnEnable()
    {
        GameEvents.gameReset += HandlegameReset;
        GameEvents.changedLanguage += GetStrings;
    }
    private void OnDisable()
    {
        GameEvents.gameReset -= HandlegameReset;
        GameEvents.changedLanguage  -= GetStrings;
    }
    void HandlegameReset()
    {
        // Only a temporary grant is withdrawn; a purchased doubler stays engaged.
        if(temporary)
        {
            temporary = false;
            engaged = false;
        }
    }
    

	public void Purchased() {
		DKUnityIAP.hasCoinDoubler = true;
		engaged = true;
	}

    /// <summary>
    /// Stretches the four skip buttons along the screen edges, shows the panel and fades the exit
    /// holder from 0 to 1 over the length of the offerIn tween.
    /// </summary>
    public void OfferIn()
    {
        MenuState.UpdateMenuState(ActiveMenu.CoinDouble, null);
        skipButtonBtm.IsInteractive = true;
        skipButtonLeft.IsInteractive = true;
        skipButtonRight.IsInteractive = true;
        skipButtonTop.IsInteractive = true;

        skipButtonBtm.Width = Screen.width;
        skipButtonLeft.Height = Screen.height;
        skipButtonRight.Height = Screen.height;
        skipButtonTop.Width = Screen.width;


        MasterAudio.PlaySoundAndForget(windowOpen);
        StartCoroutine(OfferHeaderIn());

        offerVisible = true;
        offerBackground.IsEnabled = true;
        offerBackground.IsVisible = true;
        offerBackground.IsInteractive = true;
        icon.Size = iconSize;
        exitHolder.IsVisible = true;
        exitHolder.Opacity = 0;
        offerIn.Play();
        exitBtn.IsInteractive = true;

        DOTween.To(() => exitHolder.Opacity, x => exitHolder.Opacity = x, 1, offerIn.Length);
    }

    /// <summary>
    /// After one frame, the banner widens from 50 to 320 over 0.3 seconds, and only then is the
    /// header label revealed.
    /// </summary>
    IEnumerator OfferHeaderIn()
    {
        headBanner.Width = 50;
        headerLabel.IsVisible = false;
        yield return null;

        DOTween.To(() => headBanner.Width, x => headBanner.Width = x, 320, .30f)
            .OnComplete(HeaderLabelIn);
    }
    void HeaderLabelIn()
    {
        // A controls value of 1 is the stick setting in AppOptions, so the video button gets focus
        // for controller input.
        if (AppOptions.controls == 1)
        {
            InControlInputAdapter.blockPresses = false;
            videoBtn.Focus();
        }
        if(AppOptions.enableBotStat)
        {
            unlockMan.store.events.BotWasIncremented(ActiveMenu.CoinDouble);
        }
        headerLabel.IsVisible = true;
        headerLabelIn.Play();
    }

    /// <summary>
    /// Plays the doubler-icon animation and its sound when the doubler is engaged, and the close
    /// sound otherwise, then starts the unlocks-out sequence with fromCDS set.
    /// </summary>
    public void OfferOut()
    {
        skipButtonBtm.IsInteractive = false;
        skipButtonLeft.IsInteractive = false;
        skipButtonRight.IsInteractive = false;
        skipButtonTop.IsInteractive = false;
        if (engaged)
        {
            doublerIconUp.Play();
            MasterAudio.PlaySoundAndForget(doublerGet);
        }
        else
        {
            MasterAudio.PlaySoundAndForget(windowClose);
        }
        unlockMan.fromCDS = true;
        unlockMan.StartUnlocksOut();

        offerVisible = false;
        offerBackground.IsInteractive = false;
        offerOut.Play();

        // This fade reuses offerIn.Length; the panel is hidden and disabled only in
        // OfferOutTweensDone, once the fade completes.
        DOTween.To(() => exitHolder.Opacity, x => exitHolder.Opacity = x, 0, offerIn.Length)
                .OnComplete(OfferOutTweensDone);
    }

    public void OfferOutTweensDone()
    {
        exitBtn.IsInteractive = false;
            exitHolder.IsVisible = false;
            icon.Size = iconSize;
            icon.Opacity = 1;
            offerBackground.IsVisible = false;
            offerBackground.IsEnabled = false;
    }

    public void TempEnable()
    {
        DLog.Log("Enabling CDS", Color.yellow);
        temporary = true;
        engaged = true;
    }

    public void WatchAd()
    {
        adMan.cdsAd = true;
        adMan.ShowIncentivizedAd();
    }
}
