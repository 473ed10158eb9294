/*
 * Level-select menu with four areas (forest, town, dungeon, throne), each with a background
 * sprite, a button, a pressed sprite and a monster prefab spawned from the pool at a spawn point.
 * LevelSelectIn waits waitTime, hides the ability menu, shows the root sprite and reselects the
 * area saved under "DefaultLevel" (1–4), or forest if none is saved. Each Button method first
 * clears the area named by bState through SwitchMenuState, then shows its own area, spawns its
 * monster and types its name into levelLabel. CommitChanges turns levelNum into the saved setting
 * and the spawner's start values; LevelSelectOut removes the monsters and tweens the menu away.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class LevelSelectMenu : MonoBehaviour
{
    [Header("General")]
    public float offset = 0f;
    /// <summary>
    /// Area currently shown; SwitchMenuState reads it, so it must be replaced only after that call.
    /// </summary>
    public backState bState;
    public AbilityMenu abilityMenu;
    /// <summary>
    /// Set true when the menu opens and false when LevelSelectOut runs.
    /// </summary>
    public bool inMenu;
    public dfTweenVector3 menuIn;
    public dfTweenVector3 menuOut;
    public dfLabel levelLabel;
    public dfLabel scrollSelectLabel;
    public dfLabel scrollLevelLabel;
    public dfSprite rootSprite;
    public dfSprite buttonRootSprite;

    //Private
    private int levelNum;

    private string forestLvl;
    private string townLvl;
    private string dungeonLvl;
    private string throneLvl;
    private string selectStr;
    private string levelStr;

    [Header("Back")]
    public dfSprite backForest;
    public dfSprite backDungeon;
    public dfSprite backTown;
    public dfSprite backThrone;

    [Header("Buttons")]
    public dfSprite btnForestPress;
    public dfSprite btnTownPress;
    public dfSprite btnDungeonPress;
    public dfSprite btnThronePress;

    public dfButton btnForest;
    public dfButton btnTown;
    public dfButton btnDungeon;
    public dfButton btnThrone;

    [Header("Continue/Back/Select/Spawn Helper")]
    bool contButton;
    public dfTweenVector3 contButtonIn;
    public dfTweenVector3 contButtonOut;

    public int forestNum;
    public int townNum;
    public int dungeonNum;
    public int throneNum;

    public Transform forestSpawn;
    public Transform townSpawn;
    public Transform dungeonSpawn;
    public Transform throneSpawn;

    public Transform forestMonster;
    public Transform townMonster;
    public Transform dungeonMonster;
    public Transform throneMonster;

    private Transform spawnedForest;
    private Transform spawnedTown;
    private Transform spawnedDungeon;
    private Transform spawnedThrone;

    /// <summary>
    /// Captured in Start before the root is shifted away, so it holds the on-screen position.
    /// </summary>
    private Vector3 rootSpritePos;
    private Vector3 buttonRootBasePos;

    private EnemySpawner spawner;
    private MainMenuSounds sounds;

    private float textScale;
    private float origTextScale;
    private dfLabel lastLabel;

    private Dictionary<int, string> textStrings;
    private string retrievedText;

    void Start()
    {
        // Both positions are captured before the shift below.
        rootSpritePos = rootSprite.Position;
        buttonRootBasePos = buttonRootSprite.Position;

        sounds = GameObject.FindGameObjectWithTag("MMRoot").GetComponent<MainMenuSounds>();
        spawner = GameObject.FindGameObjectWithTag("Spawner").GetComponent<EnemySpawner>();

        GetStrings();

        backForest.IsVisible = false;
        backTown.IsVisible = false;
        backDungeon.IsVisible = false;
        backThrone.IsVisible = false;

        btnDungeonPress.IsVisible = false;
        btnForestPress.IsVisible = false;
        btnTownPress.IsVisible = false;
        btnThronePress.IsVisible = false;

        rootSprite.IsVisible = false;
        rootSprite.IsInteractive = false;
        // Moves the root a full screen height along y so it starts out of view, e.g. 1080 units on
        // a 1080-pixel screen; LevelSelectInCoro restores rootSpritePos.
        rootSprite.Position -= new Vector3(0.0f, Screen.height, 0.0f);
    }

    void GetStrings()
    {
        // TryGetValue writes null to retrievedText for a missing key, so that string becomes null.
        textStrings = GameObject.FindGameObjectWithTag("Dict").GetComponent<DialogContainer>().dialog;

        textStrings.TryGetValue(2821, out retrievedText);
        forestLvl = retrievedText;

        textStrings.TryGetValue(2831, out retrievedText);
        townLvl = retrievedText;

        textStrings.TryGetValue(2841, out retrievedText);
        dungeonLvl = retrievedText;

        textStrings.TryGetValue(2851, out retrievedText);
        throneLvl = retrievedText;

        textStrings.TryGetValue(1860, out retrievedText);
        selectStr = retrievedText;

        textStrings.TryGetValue(3341, out retrievedText);
        levelStr = retrievedText;
    }

    public float waitTime = 0.5f;

    public void LevelSelectIn()
    {
        StartCoroutine(LevelSelectInCoro());
    }

    IEnumerator LevelSelectInCoro()
    {
        // Delay before the menu appears, in seconds.
        yield return new WaitForSeconds(waitTime);

        if (abilityMenu.UICharIntro.activeSelf)
        {

            abilityMenu.UICharIntro.SetActive(false);
        }

        abilityMenu.DisableRendering();
        scrollLevelLabel.IsVisible = true;
        scrollSelectLabel.IsVisible = true;


        // Uses the strings last loaded by GetStrings, so a language change shows up the next time
        // the menu opens.
        scrollSelectLabel.Text = selectStr;
        scrollLevelLabel.Text = levelStr;

        abilityMenu.scrollBarIn.Play();

        inMenu = true;
        // Keeps the spawner from engaging while the menu is open; LevelSelectOut sets it back to
        // true.
        EnemySpawner.okToEngage = false;
        bState = backState.forest;
        // Lets the first selection below play the continue in tween.
        contButton = false;

        DLog.Log("Moving mode menu");
        rootSprite.IsVisible = true;
        rootSprite.IsInteractive = true;
        rootSprite.Opacity = 1f;
        rootSprite.Position = rootSpritePos;


        // A stored value other than 1–4 matches no case, so no Button method runs and no area is
        // selected.
        if (SPrefs.HasKey("DefaultLevel"))
        {
            switch (SPrefs.GetInt("DefaultLevel"))
            {
                case 1:
                    ButtonForest();
                    break;

                case 2:
                    ButtonTown();
                    break;

                case 3:
                    ButtonDungeon();
                    break;

                case 4:
                    ButtonThrone();
                    break;
            }
        }
        else
        {
            // MenuState is updated only on this path; the saved-level path leaves it unchanged.
            MenuState.UpdateMenuState(ActiveMenu.LevelSelect, null);

            ButtonForest();
        }

        //======================Tween=====================

        DOTween.To(() => backForest.Opacity, x => backForest.Opacity = x, 1f, 0.5f).OnComplete(LsmInDone);
        // From() makes the tween run from offset above the current position back to it, e.g.
        // offset 50 and y 200 start at 250 and end at 200.
        DOTween.To(() => buttonRootSprite.Position, x => buttonRootSprite.Position = x, new Vector3(buttonRootSprite.Position.x, buttonRootSprite.Position.y + offset, buttonRootSprite.Position.z), 0.5f).From();
    }

    /// <summary>
    /// Plays the continue in tween only if no selection has already played it, then reports the bot
    /// stat when enabled.
    /// </summary>
    void LsmInDone()
    {
        if (!contButton)
		{
			contButtonIn.Play();
			contButton = true;
		}

        if (AppOptions.enableBotStat)
        {
            DLog.Log("trying to call bot was incremented");
            GameObject.FindGameObjectWithTag("Scripts2").GetComponent<GameEvents>().BotWasIncremented(ActiveMenu.LevelSelect);
        }
    }


    void SpawnInitialSlime()
    {
        // Focus is moved to the forest button only when AppOptions.controls is 1.
        if (AppOptions.controls == 1)
        {
            MenuState.UpdateMenuState(ActiveMenu.LevelSelect, null);

            btnForest.Focus();
        }

        spawnedForest = PoolBoss.SpawnInPool(forestMonster, forestSpawn.position, Quaternion.identity);

        if (!contButton)
        {
            contButtonIn.Play();
            contButton = true;
        }
    }

    /// <summary>
    /// Hides the root and returns it to its captured position immediately, with no tween.
    /// </summary>
    public void ClearMenuRendering()
    {
        DLog.Log("Clearing level select");

        rootSprite.IsVisible = false;
        rootSprite.IsInteractive = false;
        rootSprite.Position = rootSpritePos;
    }

    /// <summary>
    /// Fades out the background of the area in bState over 0.3 s and removes its monster if that
    /// monster is still active. The forest monster is damaged by 5 instead of having Die called.
    /// </summary>
    void SwitchMenuState()
    {
        switch (bState)
        {
            case backState.dungeon:
                DOTween.To(() => backDungeon.Opacity, x => backDungeon.Opacity = x, 0f, 0.3f);

                if (spawnedDungeon != null && spawnedDungeon.gameObject.activeSelf)
                {           
                    spawnedDungeon.GetComponent<GargoyleDieState>().Die();
                }
                break;

            case backState.forest:
                DOTween.To(() => backForest.Opacity, x => backForest.Opacity = x, 0f, 0.3f);

                if (spawnedForest != null && spawnedForest.gameObject.activeSelf)
                {
                    spawnedForest.GetComponent<HealthScript>().Damage(5);
                }
                break;

            case backState.throne:
                DOTween.To(() => backThrone.Opacity, x => backThrone.Opacity = x, 0f, 0.3f);

                if (spawnedThrone != null && spawnedThrone.gameObject.activeSelf)
                {
                    spawnedThrone.GetComponent<TeleportingWizardDieState>().Die();
                }
                break;

            case backState.town:
                DOTween.To(() => backTown.Opacity, x => backTown.Opacity = x, 0f, 0.3f);

                if (spawnedTown != null && spawnedTown.gameObject.activeSelf)
                {
                    spawnedTown.GetComponent<KnightDieState>().Die();
                }
                break;
        }
    }

    /// <summary>
    /// Removes every area's monster that is still active, regardless of bState.
    /// </summary>
    public void KillAllLevelMonsters()
    {
        if (spawnedDungeon != null && spawnedDungeon.gameObject.activeSelf)
        {
            spawnedDungeon.GetComponent<GargoyleDieState>().Die();
        }

        if (spawnedForest != null && spawnedForest.gameObject.activeSelf)
        {
            spawnedForest.GetComponent<HealthScript>().Damage(5);
        }

        if (spawnedThrone != null && spawnedThrone.gameObject.activeSelf)
        {
            spawnedThrone.GetComponent<TeleportingWizardDieState>().Die();
        }

        if (spawnedTown != null && spawnedTown.gameObject.activeSelf)
        {
            spawnedTown.GetComponent<KnightDieState>().Die();
        }
    }

    public void LevelSelectOut()
    {
        SwitchMenuState();
        KillAllLevelMonsters();

        ////////////////////

        inMenu = false;
        // The continue button slides out even if it never slid in during this visit.
        contButtonOut.Play();
        EnemySpawner.okToEngage = true;

        ////////////////////

        DOTween.To(() => backForest.Opacity, x => backForest.Opacity = x, 0f, 0.5f);

        // Moves the button root to the base plus four offsets, e.g. offset 50 gives 200 above the
        // base; MenuOutTweenDone then snaps it back.
        DOTween.To(() => buttonRootSprite.Position, x => buttonRootSprite.Position = x, new Vector3(buttonRootBasePos.x, buttonRootBasePos.y + (offset * 4), buttonRootBasePos.z), 0.5f).OnComplete(MenuOutTweenDone);
    }

    #region Buttons

    //======================Back Scrolls======================

    public void ButtonForest()
    {
        // Must come before bState changes so the previous area is faded and its monster removed.
        // Pressing the same area again also fades it out, then shows it again with a new monster.
        SwitchMenuState();
        bState = backState.forest;

        backForest.IsVisible = true;
        // Opacity is reset to 0 so the fade below always starts from transparent.
        backForest.Opacity = 0f;

        DOTween.To(() => backForest.Opacity, x => backForest.Opacity = x, 1f, 0.3f);

        spawnedForest = PoolBoss.SpawnInPool(forestMonster, forestSpawn.position, Quaternion.identity);


        LockDownSelection(btnForest, btnForestPress);

        DLog.Log("FOrest hit");
        MasterAudio.PlaySoundAndForget(sounds.soundButtonClickMajor);

        levelNum = 0;

        // Cancels a Typewriter still running from an earlier selection, so only the newest name is
        // typed.
        StopAllCoroutines();
        StartCoroutine(Typewriter(forestLvl));

        if (AppOptions.controls == 1)
        {
            btnForestPress.Focus();
        }

        DLog.Log("Cont button: " + contButton);

        // Only the first selection after the menu opens plays the continue in tween.
        if (!contButton)
        {
            contButtonIn.Play();
            contButton = true;
        }
    }

    public void ButtonTown()
    {
        // Town, dungeon and throne follow the same order as ButtonForest: clear the old area, then
        // show, spawn, lock the selection and type the name.
        SwitchMenuState();

        bState = backState.town;
        backTown.IsVisible = true;
        backTown.Opacity = 0f;

        DOTween.To(() => backTown.Opacity, x => backTown.Opacity = x, 1f, 0.3f);

        spawnedTown = PoolBoss.SpawnInPool(townMonster, townSpawn.position, Quaternion.identity);

        LockDownSelection(btnTown, btnTownPress);
        MasterAudio.PlaySoundAndForget(sounds.soundButtonClickMajor);

        levelNum = 1;

        StopAllCoroutines();
        StartCoroutine(Typewriter(townLvl));

        if (AppOptions.controls == 1)
        {
            btnTownPress.Focus();

            // Logs whichever control holds focus after the call above.
            DLog.Log("Active control: " + dfGUIManager.ActiveControl.name);
        }

        if (!contButton)
        {
            contButtonIn.Play();
            contButton = true;
        }     
    }

    public void ButtonDungeon()
    {
        SwitchMenuState();

        bState = backState.dungeon;
        backDungeon.IsVisible = true;
        backDungeon.Opacity = 0f;

        // Here the monster is spawned before the fade starts; this order makes no difference to
        // the result.
        spawnedDungeon = PoolBoss.SpawnInPool(dungeonMonster, dungeonSpawn.position, Quaternion.identity);
        DOTween.To(() => backDungeon.Opacity, x => backDungeon.Opacity = x, 1f, 0.3f);

  



        LockDownSelection(btnDungeon, btnDungeonPress);
        MasterAudio.PlaySoundAndForget(sounds.soundButtonClickMajor);

        levelNum = 2;

        StopAllCoroutines();
        StartCoroutine(Typewriter(dungeonLvl));

        if (AppOptions.controls == 1)
        {
            btnDungeonPress.Focus();
        }

        if (!contButton)
        {
            contButtonIn.Play();
            contButton = true;
        }
    }

    public void ButtonThrone()
    {
        SwitchMenuState();

        bState = backState.throne;
        backThrone.IsVisible = true;
        backThrone.Opacity = 0f;

        spawnedThrone = PoolBoss.SpawnInPool(throneMonster, throneSpawn.position, Quaternion.identity);
        DOTween.To(() => backThrone.Opacity, x => backThrone.Opacity = x, 1f, 0.3f);

 

        LockDownSelection(btnThrone, btnThronePress);
        MasterAudio.PlaySoundAndForget(sounds.soundButtonClickMajor);

        // Index 3 makes CommitChanges save DefaultLevel 4 and use throneNum.
        levelNum = 3;

        StopAllCoroutines();
        StartCoroutine(Typewriter(throneLvl));

        if (AppOptions.controls == 1)
        {
            btnThronePress.Focus();
        }

        if (!contButton)
        {
            contButtonIn.Play();
            contButton = true;
        }
    }

    #endregion

    /// <summary>
    /// Shows forest as pressed, like LockDownSelection(btnForest, btnForestPress), but without
    /// resetting the other buttons.
    /// </summary>
    public void MenuInTweenDone()
    {
        btnForestPress.IsVisible = true;
        btnForest.IsVisible = false;
        btnForest.IsInteractive = false;

    }

    public void MenuOutTweenDone()
    {
        // Resets the root to its base so the next From tween starts from the base position.
        buttonRootSprite.Position = buttonRootBasePos;
        rootSprite.IsVisible = false;
        rootSprite.IsInteractive = false;
    }

    #region Final Selection

    public void CommitChanges()
    {
        DLog.Log("Committing level changes", Color.cyan);

        // Stores levelNum plus one and uses that same number as worldToStartWith, e.g. town (1)
        // saves DefaultLevel 2 and starts world 2. Every area except forest also sets
        // TutorialSkip; forest leaves it unchanged.
        switch (levelNum)
        {
            case 0:
                SPrefs.SetInt("DefaultLevel", 1);

                spawner.levelNumber = forestNum;
                spawner.worldToStartWith = 1;

                break;

            case 1:
                SPrefs.SetInt("DefaultLevel", 2);

                spawner.levelNumber = townNum;
                spawner.worldToStartWith = 2;
                AppOptions.TutorialSkip = true;

                break;

            case 2:
                SPrefs.SetInt("DefaultLevel", 3);

                spawner.levelNumber = dungeonNum;
                spawner.worldToStartWith = 3;
                AppOptions.TutorialSkip = true;

                break;

            case 3:
                SPrefs.SetInt("DefaultLevel", 4);

                spawner.levelNumber = throneNum;
                spawner.worldToStartWith = 4;
                AppOptions.TutorialSkip = true;

                break;
        }
    }

    #endregion

    #region Tooltips/Text Scale
    public IEnumerator TestScale(string text, dfLabel dialog)
    {
        // The label's scale is recorded when none is stored yet or the label differs from
        // lastLabel. Otherwise the label is reset to the stored scale so reductions from earlier
        // texts don't build up.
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

        using (var renderer = dialog.obtainRenderer())
        {
            var textExtents = renderer.MeasureString(text).RoundToInt();
            var textSize = new Vector2(textExtents.x, textExtents.y);
            float scaleRatio = 0;

            // If the text is too wide, the width ratio is used. If it is also too tall, the height
            // ratio overwrites it, so only the height fit is kept.
            if (textSize.x > dialog.Size.x)
            {
                scaleRatio = dialog.Size.x / textSize.x;
            }

            if (textSize.y > dialog.Size.y)
            {
                scaleRatio = dialog.Size.y / textSize.y;
            }

            if (scaleRatio != 0)
            {
                // Rounds the scaled size down to a whole font size and rebuilds the ratio from it,
                // e.g. FontSize 32, scale 1, ratio 0.8: 25.6 becomes 25, so the new scale is 25/32
                // = 0.78125.
                var scaledFontSize = Mathf.FloorToInt(dialog.Font.FontSize * dialog.TextScale * scaleRatio);
                scaleRatio = (float)scaledFontSize / (dialog.Font.FontSize * dialog.TextScale);
                dialog.TextScale = dialog.TextScale * scaleRatio;
            }
        }

        textScale = dialog.TextScale;

        // Text is cleared so Typewriter can type it in. Scale mode None stops the label from
        // recomputing its scale, and the scale is applied again afterwards.
        dialog.Text = string.Empty;
        dialog.TextScaleMode = dfTextScaleMode.None;
        dialog.IsVisible = true;
        dialog.TextScale = textScale;

        yield return null;
    }

    IEnumerator Typewriter(string text)
    {
        // Waits until the label scale is fitted to the full text before typing it.
        yield return StartCoroutine(TestScale(text, levelLabel));

        levelLabel.Text = string.Empty;

        foreach (char c in text)
        {
            levelLabel.Text += c;
            // Appends one character every 0.01 s, so a 20-character name takes at least 0.2 s.
            yield return new WaitForSeconds(0.01f);
        }

        yield return null;
    }

    #endregion

    #region Locking Selection Helpers

    /// <summary>
    /// Shows only the chosen pressed sprite and re-enables every button, then hides and disables
    /// the chosen button so its pressed sprite stands in its place. The chosen button must be
    /// disabled after the bulk enable, or it would be turned back on.
    /// </summary>
    void LockDownSelection(dfButton btn, dfSprite sprite)
    {
        //lockdown all
        btnForestPress.IsVisible = false;
        btnDungeonPress.IsVisible = false;
        btnTownPress.IsVisible = false;
        btnThronePress.IsVisible = false;

        //activate
        sprite.IsVisible = true;

        btnForest.IsVisible = true;
        btnTown.IsVisible = true;
        btnDungeon.IsVisible = true;
        btnThrone.IsVisible = true;

        btnForest.IsInteractive = true;
        btnTown.IsInteractive = true;
        btnDungeon.IsInteractive = true;
        btnThrone.IsInteractive = true;

        //Lock down buttons
        btn.IsVisible = false;
        btn.IsInteractive = false;
    }

    #endregion

    void OnEnable() {
        // Strings are reloaded on a language change; the handler is removed in OnDisable so a
        // disabled menu no longer receives the event.
        GameEvents.changedLanguage += GetStrings;
    }

    void OnDisable() {
        GameEvents.changedLanguage -= GetStrings;
    }
}
