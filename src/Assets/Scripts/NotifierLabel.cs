/*
 * Shows floating feedback for coin pickups and for a running score combo on the GUI layer. Gold
 * pickups each spawn a pooled label near this object, sized by the amount. Score changes add up in
 * scoreValue while a countdown coroutine runs. Each new score restarts the countdown, and the
 * combo label grows through small, metal and red tiers as the total rises. The position events
 * only store a world position in target, so they must arrive before the score event, or the combo
 * label appears at the previous spot. Tweens tagged "Score" are completed or killed together when
 * a combo is refreshed or ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class NotifierLabel : MonoBehaviour {


    public Transform notifierGold;
    public Transform notifierScore;
    dfLabel notifierAmount;
    public dfGUIManager manager;
    Camera mainCamera;
    Vector3 position;
    dfLabel notificationLabel;
    public Vector3 offset;
    /// <summary>
    /// comboTimer counts down the combo window each frame; comboTimerSave keeps the full length (3
    /// seconds by default) so the countdown can be restored.
    /// </summary>
    public float comboTimerSave, comboTimer = 3f;
    int scoreValue;
    /// <summary>
    /// Combo tier from 0 to 4; it only rises during a combo, since totals below the first threshold
    /// leave it unchanged, and it drops back to 0 only when the countdown ends.
    /// </summary>
    int labelState;
    public dfLabel labelSmall, labelMetal, labelRed;
    public int adjustAmount = 150;
    public dfTweenFloat smallIn, smallOut;
    public dfTweenFloat metalOut, redOut;
    dfTweenGroup labelTweens;



    //Localizing system
    Dictionary<int, string> textStrings;
    string retrievedText;

    Transform notifierClone;
    public GameObject notifierGO;
    bool timerRunning;

    public float shakeAmount;

    dfTweenFloat opacOut;

    public dfLabel rootLabel;

    GameplayManager gm;
    bool positionChanged;
    Vector3 labelPos, labelPos2;
    bool checkingForPos;

    Vector3 target;

    //Coin doubler indicator
    public dfLabel x2small;
    public dfLabel x2medium;
    public dfLabel x2large;

    //combo quest stuff
    public QuestCompletionListener qcl;


    public float yOffset;
    Transform twoXtransform;

    void OnEnable()
    {
        // Every subscription here is undone in OnDisable, so the static events do not keep calling
        // a disabled instance.
        GameEvents.monsterScore += HandleMonsterScore;
        GameEvents.bossKillEvent += HandleBossKill;
        GameEvents.objBroken += HandleObjBroken;
        GameEvents.scoreChanged += HandleScoreChange;
        GameEvents.currencyChanged += HandleCoinChange;
        GameEvents.trapKilledEvent += HandleTrapKill;
        GameEvents.trophyGainedEvent += HandleTrophyGain;
        GameEvents.changedLanguage += GetStrings;
    }

    void OnDisable()
    {
        GameEvents.monsterScore -= HandleMonsterScore;
        GameEvents.bossKillEvent -= HandleBossKill;
        GameEvents.objBroken -= HandleObjBroken;
        GameEvents.scoreChanged -= HandleScoreChange;
        GameEvents.currencyChanged -= HandleCoinChange;
        GameEvents.trapKilledEvent -= HandleTrapKill;
        GameEvents.trophyGainedEvent -= HandleTrophyGain;
        GameEvents.changedLanguage -= GetStrings;

    }

    //Get text strings for chosen language
    void Start () {
        target = Vector3.zero;
        gm = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<GameplayManager>();
        timerRunning = false;
        labelSmall.IsVisible = false;
        labelMetal.IsVisible = false;
        labelRed.IsVisible = false;
        // Copies the inspector window length before any countdown changes comboTimer.
        comboTimerSave = comboTimer;
        mainCamera = Camera.main;
        GetStrings();
        manager = GameObject.FindGameObjectWithTag("UIManager").GetComponent<dfGUIManager>();

        labelSmall.IsVisible = false;
        labelRed.IsVisible = false;
        labelMetal.IsVisible = false;
        labelState = 0;
        opacOut = notifierGO.GetComponent<dfTweenFloat>();
        labelPos = rootLabel.Position;
        // The root label's position shifted by adjustAmount on y; for example, y 400 with the
        // default 150 gives 250.
        labelPos2 = new Vector3(rootLabel.Position.x, rootLabel.Position.y - adjustAmount, rootLabel.Position.z);
	}

    void GetStrings()
    {
        // Runs at start and on each language change, so later text lookups use the chosen
        // language.
        textStrings = GameObject.FindGameObjectWithTag("Dict").GetComponent<DialogContainer>().dialog;
    }

    public void HandleScoreChange(int score)
    {
        // The first score of a combo starts the countdown; a score during a running combo sets it
        // back to the full window, extending the combo.
        if (!timerRunning)
        {
            StartCoroutine(ComboTimerCoro());
        }
        else
        {
            comboTimer = comboTimerSave;
        }
        ScoreNotifier(score);
    }

    public void HandleCoinChange(int num)
    {
        GoldNotifier(num);
    }

    void HandleMonsterScore(int num, Vector3 pos)
    {
        // Only stores where the next combo label should appear; ScoreNotifier reads target when
        // the score event follows.
        target = pos;
    }

    void HandleTrophyGain(Vector3 pos)
    {
        target = pos;
    }

    void HandleBossKill(int num, Vector3 pos)
    {
        target = pos;
    }

    void HandleObjBroken(int num, Vector3 pos)
    {
        target = pos;
    }

    void HandleTrapKill(int num, Vector3 pos)
    {
        target = pos;
    }

    void GoldNotifier(int num)
    {
        DLog.Log("Gold notifier");
        notifierClone = PoolBoss.SpawnInPool(notifierGold, manager.transform.position, Quaternion.identity);
        notifierClone.parent = manager.transform;
        notificationLabel = notifierClone.GetComponent<dfLabel>();

        //Turn all off
        var sLabelA = notifierClone.GetComponentsInChildren<dfLabel>();
        for(int i = 0; i < sLabelA.Length; i++)
        {
            sLabelA[i].IsVisible = false;
        }

        // Amounts 10 and 20 use the small label, 30 and 50 the medium and 100 the large; any other
        // amount shows no size label, only the root text.
        switch (num)
        {
            case 10:
            case 20:
                var tempLabel = notifierClone.Find("SmallLabel").GetComponent<dfLabel>();
                tempLabel.Text = "+" + num.ToString();
                if (CoinDoublerScript.engaged)
                {
                    DLog.Log("Coin doubler engaged!");
                    twoXtransform = tempLabel.transform.GetChild(0);
                    // The first child of the size label is the doubler indicator; From makes it
                    // start at 1.1 times its scale and shrink back over 0.35 seconds.
                    twoXtransform.DOScale(twoXtransform.localScale * 1.1f, 0.35f).From();
                    twoXtransform.GetComponent<dfLabel>().IsVisible = true;
                    
                }
                tempLabel.IsVisible = true;
                break;
            case 30:
            case 50:
                tempLabel = notifierClone.Find("MedLabel").GetComponent<dfLabel>();
                tempLabel.Text = "+" + num.ToString();
                if (CoinDoublerScript.engaged)
                {
                    DLog.Log("Coin doubler engaged!");
                    twoXtransform = tempLabel.transform.GetChild(0);
                    twoXtransform.DOScale(twoXtransform.localScale * 1.1f, 0.35f).From();
                    twoXtransform.GetComponent<dfLabel>().IsVisible = true;
                }
                tempLabel.IsVisible = true;
                break;
            case 100:
                tempLabel = notifierClone.Find("LargeLabel").GetComponent<dfLabel>();
                tempLabel.Text = "+" + num.ToString();
                if (CoinDoublerScript.engaged)
                {
                    DLog.Log("Coin doubler engaged!");
                    twoXtransform = tempLabel.transform.GetChild(0);
                    twoXtransform.DOScale(twoXtransform.localScale * 1.1f, 0.35f).From();
                    twoXtransform.GetComponent<dfLabel>().IsVisible = true;
                }
                tempLabel.IsVisible = true;
                break;
        }

        
        // Converts this object's world position plus offset to screen space and then to GUI
        // coordinates.
        position = manager.ScreenToGui(mainCamera.WorldToScreenPoint(transform.position + offset));
        notificationLabel.RelativePosition = position;
        // If the key is missing, TryGetValue sets retrievedText to null.
        textStrings.TryGetValue(1830, out retrievedText);
        notificationLabel.Text = retrievedText;
        notificationLabel.IsVisible = true;
        notificationLabel.gameObject.GetComponent<dfTweenGroup>().Play();
    }

    void ScoreNotifier(int score)
    {
        // Completes the previous combo's fade, shake and shrink tweens so the new number starts
        // from full opacity and normal scale.
        DOTween.Complete("Score");
        rootLabel.Opacity = 1f;
        rootLabel.transform.localScale = Vector3.one;
        //reset all labels
        labelRed.IsVisible = false;
        labelMetal.IsVisible = false;
        labelSmall.IsVisible = false;

        // scoreValue is the total for the current combo; the countdown coroutine sets it back to
        // 0.
        scoreValue += score;
        if (!AppOptions.endless)
        {
            // Campaign thresholds: for example, a total of 650 falls in the 600 to 999 band and
            // gives tier 2, the metal label.
            if (scoreValue > 300 && scoreValue <= 599)
            {
                labelState = 1;
            }
            else if (scoreValue > 599 && scoreValue <= 999)
            {
                labelState = 2;
            }
            else if (scoreValue > 999 && scoreValue <= 1499)
            {
                labelState = 3;
            }
            else if (scoreValue > 1499 && scoreValue <= 2999)
            {
                labelState = 4;
            }
            else if (scoreValue > 2999)
            {
                labelState = 4;
                // Passing 2999 in one combo keeps the top tier and also marks the campaign combo
                // quest done.
                qcl.comboQuestCampaignDone = true;
            }
        }
        else
        {
            // Endless mode uses small totals; a total of 5 falls in the 5 to 6 band and gives tier
            // 3.
            if (scoreValue > 1 && scoreValue <= 2)
            {
                labelState = 1;
            }
            else if (scoreValue > 2 && scoreValue <= 4)
            {
                labelState = 2;
            }
            else if (scoreValue > 4 && scoreValue <= 6)
            {
                labelState = 3;
            }
            else if (scoreValue > 6 && scoreValue <= 9)
            {
                labelState = 4;
            }
            else if (scoreValue > 9)
            {
                labelState = 4;
                qcl.comboQuestEndlessDone = true;
            }
        }

        switch (labelState)
        {
            // Tiers 0 and 1 use the small label and tier 1 enlarges it to 1.3; tiers 2 and 3 use
            // the metal label, and tier 4 the red. Each fades to zero over the full combo window.
            case 0:
                labelSmall.Text = scoreValue.ToString();
                labelSmall.Opacity = 1f;
                labelSmall.IsVisible = true;
                    
                    DOTween.To(() => labelSmall.Opacity, x => labelSmall.Opacity = x, 0f, comboTimerSave).SetId("Score");
                
                break;
            case 1:
                labelSmall.Text = scoreValue.ToString();
                labelSmall.Opacity = 1f;
                labelSmall.transform.localScale = new Vector3(1.3f, 1.3f, 1f);
                labelSmall.IsVisible = true;
                DOTween.To(() => labelSmall.Opacity, x => labelSmall.Opacity = x, 0f, comboTimerSave).SetId("Score");
                break;
            case 2:
                // Undoes the 1.3 enlargement from tier 1 before the small label is swapped for the
                // metal one.
                labelSmall.transform.localScale = Vector3.one;
                labelMetal.Text = scoreValue.ToString();
                labelMetal.Opacity = 1f;
                labelMetal.IsVisible = true;
                labelSmall.IsVisible = false;

                DOTween.To(() => labelMetal.Opacity, x => labelMetal.Opacity = x, 0f, comboTimerSave).SetId("Score");
                break;
            case 3:
                labelMetal.Text = scoreValue.ToString();
                labelMetal.Opacity = 1f;
                labelMetal.transform.localScale = new Vector3(1.3f, 1.3f, 1f);
                labelMetal.IsVisible = true;
                DOTween.To(() => labelMetal.Opacity, x => labelMetal.Opacity = x, 0f, comboTimerSave).SetId("Score");
                break;
            case 4:
                // Undoes the tier 3 enlargement of the metal label before the red label takes
                // over.
                labelMetal.transform.localScale = Vector3.one;
                labelRed.Text = scoreValue.ToString();
                labelRed.Opacity = 1f;
                labelRed.IsVisible = true;
                labelMetal.IsVisible = false;
                DOTween.To(() => labelRed.Opacity, x => labelRed.Opacity = x, 0f, comboTimerSave).SetId("Score");
                break;
        }

        // Places the combo label at the last position reported by a monster, boss, object, trap or
        // trophy event.
        position = manager.ScreenToGui(mainCamera.WorldToScreenPoint(target + offset));
        rootLabel.RelativePosition = position;
        // A short vertical shake of shakeAmount; when it ends, ShakeComplete starts the shrink,
        // tagged "Score" so the next score or the end of the combo can stop it.
        notifierGO.transform.DOShakePosition(0.20f, new Vector3(0, shakeAmount, 0), 5, 60, false, true).SetId("Score").OnComplete(ShakeComplete);
    }

    void OpacOut(float val)
    {
        labelSmall.Opacity = val;
    }

    void ShakeComplete()
    {
        // Shrinks the notifier to a quarter of its size over 90 percent of the window, so it is
        // nearly gone when the combo ends; with 3 seconds this takes 2.7 seconds.
        DOTween.To(() => notifierGO.transform.localScale, x => notifierGO.transform.localScale = x, new Vector3(0.25f, 0.25f, 1), (comboTimerSave *0.9f)).SetId("Score");
    }

    void SizeDown(float val)
    {
        notifierGO.transform.localScale = new Vector3(val, val, 1f);
    }

    IEnumerator ComboTimerCoro()
    {
        timerRunning = true;
        
        // Counts down by frame time, so it ends on the first frame after comboTimer goes below
        // zero, about 180 frames at 60 frames per second for 3 seconds.
        while (comboTimer >= 0)
        {
            comboTimer -= Time.deltaTime;
            yield return null;
        }

        yield return null;
        // Resets the whole combo so the next score starts a new one at tier 0.
        comboTimer = comboTimerSave;
        scoreValue = 0;
        labelSmall.IsVisible = false;
        labelMetal.IsVisible = false;
        labelRed.IsVisible = false;
        labelState = 0;
        // Kill stops the "Score" tweens where they are without running them to their end values,
        // so opacity and scale are set back by hand just below.
        DOTween.Kill("Score");
        rootLabel.Opacity = 1f;
        rootLabel.transform.localScale = Vector3.one;
        // Cleared last, so a score event after this point starts a new countdown.
        timerRunning = false;
        checkingForPos = false;
    }

    IEnumerator AvoidLabels()
    {
        while (checkingForPos)
        {
            if (gm.levelLabelUp || gm.swarmLabelUp)
            {
                LabelPosSwitch();
            } else if (!gm.levelLabelUp && !gm.swarmLabelUp)
            {
                LabelPosSwitch();
            }

            yield return null;
        }
    }

    void LabelPosSwitch() {
    }
}
