/*
 * Runs the credits screen. Label texts are looked up by number in the shared dialog dictionary at
 * start and again on each language change. StartCredits hides the scrollbar and exit button, fades
 * in, and tweens the scroll value to creditsScrollAmt over 15 seconds. HitCredits stops that named
 * tween and gives control back, while ExitCredits only starts the fade-out.
 */
using System.Collections.Generic;
using UnityEngine;

public class CreditsMenu : MonoBehaviour
{
    //labels
    public dfLabel designLabel, artLabel, audioLabel, progLabel, thanksLabel, packagesLabel, devLabel, ncLabel;
    public dfTweenFloat opacIn, opacOut;
    public dfScrollbar scroll;
    public int creditsScrollAmt = 1010;
    public dfButton exitBtn;
    private Dictionary<int, string> textStrings;
    private string retrievedText;
    public OptionsMenu options;

    private void Start()
    {        
        GetStrings();
    }

    void GetStrings()
    {
        // When a key is missing, TryGetValue sets retrievedText to null, so that label gets a null
        // text.
        textStrings = GameObject.FindGameObjectWithTag("Dict").GetComponent<DialogContainer>().dialog;
        //design
        textStrings.TryGetValue(2880, out retrievedText);
        designLabel.Text = retrievedText;
        //art
        textStrings.TryGetValue(2890, out retrievedText);
        artLabel.Text = retrievedText;
        //audio
        textStrings.TryGetValue(2900, out retrievedText);
        audioLabel.Text = retrievedText;
        //programming
        textStrings.TryGetValue(2910, out retrievedText);
        progLabel.Text = retrievedText;
        //thanks
        textStrings.TryGetValue(2920, out retrievedText);
        thanksLabel.Text = retrievedText;
        //game dev
        textStrings.TryGetValue(2941, out retrievedText);
        devLabel.Text = retrievedText;
        //no complaints
        textStrings.TryGetValue(2942, out retrievedText);
        ncLabel.Text = retrievedText;
        //special thanks
        textStrings.TryGetValue(2930, out retrievedText);
        packagesLabel.Text = retrievedText;
    }

    void OnEnable()
    {
        // Labels refresh on a language change only while this menu is enabled.
        GameEvents.changedLanguage += GetStrings;
    }

    void OnDisable()
    {
        GameEvents.changedLanguage -= GetStrings;        
    }

    public void StartCredits()
    {
        scroll.IsVisible = false;
        exitBtn.IsVisible = false;
        opacIn.Play();
        // The tween is named so HitCredits can stop exactly this one, and each update passes the
        // current value to AutoScroll on this object.
        iTween.ValueTo(gameObject, iTween.Hash("from", scroll.Value, "to", creditsScrollAmt, "time", 15f, "onupdatetarget", gameObject, "onupdate", "AutoScroll", "name", "CreditScroll"));
    }

    public void AutoScroll(float value)
    {
        scroll.Value = value;
    }

    public void HitCredits()
    {
        iTween.StopByName("CreditScroll");
        scroll.IsVisible = true;
        exitBtn.IsVisible = true;
        // Stops the options menu's credits cover from taking input once the scroll is handed back.
        options.creditsCover.IsInteractive = false;
    }

    public void ExitCredits()
    {
        opacOut.Play(); //animator calls the close options menu method
    }
}
