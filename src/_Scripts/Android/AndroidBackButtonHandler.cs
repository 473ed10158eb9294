using UnityEngine;

/// <summary>
/// This class is used for mapping the Android back button to the proper buttons for each screen.
/// It's kind of like the same thing ControlNavigation does, but it's specifically for handling the
/// Android back button.
/// It doesn't handle button functionality itself,
/// it delegates the handling to the various controllers.
/// </summary>
public class AndroidBackButtonHandler : MonoBehaviour
{
    public dfButton optionsExit;
    public dfButton creditsExit;
    public dfButton modeExit;
    public dfButton characterExit;
    public dfButton controlsExit;
    public dfButton abilityExit;
    public dfButton scoreExit;
    public dfButton pauseButton;
    public dfButton scoreEndExit;
    public dfButton modeUnlockExit;
    public dfButton notEnoughCoinsExit;
    public dfButton abilityUnlockExit;
    public dfButton teleUnlockExit;
    public dfButton levelSelectExit;
    public dfButton goldStoreExit;
    public dfButton goldStoreConfirmExit;
    public dfButton itemStoreExit;
    public dfButton itemStoreNotEnoughExit;
    public dfButton questsPresentExit;
    public dfButton coinDoubleExit;
    public dfButton questSkipExit;
    public dfButton gifShareExit;
    public dfButton pauseConfirmExit;
    public dfButton pauseExit;
    public dfButton pauseQuestsExit;
    public dfButton showingAdExit;
    public dfButton endAdExit;
    public dfButton deathIAPExit;
    public dfButton deathNotEnoughExit;
    public dfButton ratingExit;
    public dfButton premiumUpsellExit;
    public dfButton noAdAvailableExit;
    public dfButton notificationGiftExit;

    private void Start()
    {
        DLog.Log("AndroidBackButton: " + goldStoreExit.GetComponent<dfEventBinding>().DataSource.MemberName);
    }

    private void OnEnable()
    {
        GameEvents.popupClosed += new GameEvents.ClosePopup(this.handlePopupClosed);
    }

    private void OnDisable()
    {
        GameEvents.popupClosed -= new GameEvents.ClosePopup(this.handlePopupClosed);
    }

    private void handlePopupClosed(ActiveMenu am)
    {
        DLog.Log("Detected event for am: " + am);
        switch (am)
        {
            case ActiveMenu.Ability:
                if (abilityExit.GetComponent<dfEventBinding>().DataSource.MemberName == "Click")
                {
                    abilityExit.OnClick(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                else
                {
                    abilityExit.OnMouseDown(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                break;
            case ActiveMenu.AbilityUnlock:
                if (abilityUnlockExit.GetComponent<dfEventBinding>().DataSource.MemberName == "Click")
                {
                    abilityUnlockExit.OnClick(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                else
                {
                    abilityUnlockExit.OnMouseDown(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                break;
            case ActiveMenu.Character:
                if (characterExit.GetComponent<dfEventBinding>().DataSource.MemberName == "Click")
                {
                    characterExit.OnClick(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                else
                {
                    characterExit.OnMouseDown(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                break;
            case ActiveMenu.CoinDouble:
                if (coinDoubleExit.GetComponent<dfEventBinding>().DataSource.MemberName == "Click")
                {
                    coinDoubleExit.OnClick(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                else
                {
                    coinDoubleExit.OnMouseDown(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                break;
            case ActiveMenu.Controls:
                if (controlsExit.GetComponent<dfEventBinding>().DataSource.MemberName == "Click")
                {
                    controlsExit.OnClick(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                else
                {
                    controlsExit.OnMouseDown(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                break;
            case ActiveMenu.Credits:
                if (creditsExit.GetComponent<dfEventBinding>().DataSource.MemberName == "Click")
                {
                    creditsExit.OnClick(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                else
                {
                    creditsExit.OnMouseDown(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                break;
            case ActiveMenu.DeathIAP:
                if (deathIAPExit.GetComponent<dfEventBinding>().DataSource.MemberName == "Click")
                {
                    deathIAPExit.OnClick(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                else
                {
                    deathIAPExit.OnMouseDown(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                break;
            case ActiveMenu.DeathNotEnough:
                if (deathNotEnoughExit.GetComponent<dfEventBinding>().DataSource.MemberName == "Click")
                {
                    deathNotEnoughExit.OnClick(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                else
                {
                    deathNotEnoughExit.OnMouseDown(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                break;
            case ActiveMenu.EndAd:
                if (endAdExit.GetComponent<dfEventBinding>().DataSource.MemberName == "Click")
                {
                    endAdExit.OnClick(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                else
                {
                    endAdExit.OnMouseDown(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                break;
            case ActiveMenu.GifShare:
                if (gifShareExit.GetComponent<dfEventBinding>().DataSource.MemberName == "Click")
                {
                    gifShareExit.OnClick(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                else
                {
                    gifShareExit.OnMouseDown(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                break;
            case ActiveMenu.GoldStore:
                DLog.Log("Trying to send events to gold store exit");
                if (goldStoreExit.GetComponent<dfEventBinding>().DataSource.MemberName == "Click")
                {
                    DLog.Log("Using click");
                    goldStoreExit.OnClick(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                else
                {
                    DLog.Log("Using mouse down");
                    goldStoreExit.OnMouseDown(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                break;
            case ActiveMenu.GoldStoreConfirm:
                break;
            case ActiveMenu.InGame:
                if (pauseButton.GetComponent<dfEventBinding>().DataSource.MemberName == "Click")
                {
                    pauseButton.OnClick(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                else
                {
                    pauseButton.OnMouseDown(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                break;
            case ActiveMenu.ItemStore:
                if (itemStoreExit.GetComponent<dfEventBinding>().DataSource.MemberName == "Click")
                {
                    itemStoreExit.OnClick(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                else
                {
                    itemStoreExit.OnMouseDown(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                break;
            case ActiveMenu.ItemStoreNotEnough:
                if (itemStoreNotEnoughExit.GetComponent<dfEventBinding>().DataSource.MemberName == "Click")
                {
                    itemStoreNotEnoughExit.OnClick(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                else
                {
                    itemStoreNotEnoughExit.OnMouseDown(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                break;
            case ActiveMenu.LevelSelect:
                if (levelSelectExit.GetComponent<dfEventBinding>().DataSource.MemberName == "Click")
                {
                    levelSelectExit.OnClick(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                else
                {
                    levelSelectExit.OnMouseDown(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                break;
            case ActiveMenu.MainMenu:
                Application.Quit();
                break;
            case ActiveMenu.Mode:
                if (modeExit.GetComponent<dfEventBinding>().DataSource.MemberName == "Click")
                {
                    modeExit.OnClick(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                else
                {
                    modeExit.OnMouseDown(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                break;
            case ActiveMenu.ModeUnlock:
                if (modeUnlockExit.GetComponent<dfEventBinding>().DataSource.MemberName == "Click")
                {
                    modeUnlockExit.OnClick(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                else
                {
                    modeUnlockExit.OnMouseDown(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                break;
            case ActiveMenu.NoAdAvailable:
                if (noAdAvailableExit.GetComponent<dfEventBinding>().DataSource.MemberName == "Click")
                {
                    noAdAvailableExit.OnClick(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                else
                {
                    noAdAvailableExit.OnMouseDown(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                break;
            case ActiveMenu.NotEnoughCoins:
                if (notEnoughCoinsExit.GetComponent<dfEventBinding>().DataSource.MemberName == "Click")
                {
                    notEnoughCoinsExit.OnClick(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                else
                {
                    notEnoughCoinsExit.OnMouseDown(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                break;
            case ActiveMenu.NotificationGift:
                if (notificationGiftExit.GetComponent<dfEventBinding>().DataSource.MemberName == "Click")
                {
                    notificationGiftExit.OnClick(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                else
                {
                    notificationGiftExit.OnMouseDown(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                break;
            case ActiveMenu.Options:
                if (optionsExit.GetComponent<dfEventBinding>().DataSource.MemberName == "Click")
                {
                    optionsExit.OnClick(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                else
                {
                    optionsExit.OnMouseDown(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                break;
            case ActiveMenu.Pause:
                if (pauseExit.GetComponent<dfEventBinding>().DataSource.MemberName == "Click")
                {
                    pauseExit.OnClick(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                else
                {
                    pauseExit.OnMouseDown(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                break;
            case ActiveMenu.PauseConfirm:
                if (pauseConfirmExit.GetComponent<dfEventBinding>().DataSource.MemberName == "Click")
                {
                    pauseConfirmExit.OnClick(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                else
                {
                    pauseConfirmExit.OnMouseDown(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                break;
            case ActiveMenu.PauseQuests:
                if (pauseQuestsExit.GetComponent<dfEventBinding>().DataSource.MemberName == "Click")
                {
                    pauseQuestsExit.OnClick(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                else
                {
                    pauseQuestsExit.OnMouseDown(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                break;
            case ActiveMenu.PremiumUpsell:
                if (premiumUpsellExit.GetComponent<dfEventBinding>().DataSource.MemberName == "Click")
                {
                    premiumUpsellExit.OnClick(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                else
                {
                    premiumUpsellExit.OnMouseDown(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                break;
            case ActiveMenu.QuestSkip:
                if (questSkipExit.GetComponent<dfEventBinding>().DataSource.MemberName == "Click")
                {
                    questSkipExit.OnClick(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                else
                {
                    questSkipExit.OnMouseDown(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                break;
            case ActiveMenu.QuestsPresent:
                if (questsPresentExit.GetComponent<dfEventBinding>().DataSource.MemberName == "Click")
                {
                    questsPresentExit.OnClick(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                else
                {
                    questsPresentExit.OnMouseDown(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                break;
            case ActiveMenu.Rating:
                if (ratingExit.GetComponent<dfEventBinding>().DataSource.MemberName == "Click")
                {
                    ratingExit.OnClick(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                else
                {
                    ratingExit.OnMouseDown(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                break;
            case ActiveMenu.Score:
                if (scoreExit.GetComponent<dfEventBinding>().DataSource.MemberName == "Click")
                {
                    scoreExit.OnClick(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                else
                {
                    scoreExit.OnMouseDown(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                break;
            case ActiveMenu.ScoreEnd:
                if (scoreEndExit.GetComponent<dfEventBinding>().DataSource.MemberName == "Click")
                {
                    scoreEndExit.OnClick(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                else
                {
                    scoreEndExit.OnMouseDown(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                break;
            case ActiveMenu.ShowingAd:
                break;
            case ActiveMenu.TeleUnlock:
                if (teleUnlockExit.GetComponent<dfEventBinding>().DataSource.MemberName == "Click")
                {
                    teleUnlockExit.OnClick(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                else
                {
                    teleUnlockExit.OnMouseDown(new dfMouseEventArgs(this.GetComponent<dfControl>()));
                }
                break;
            default:
                break;
        }
    }
	
}
