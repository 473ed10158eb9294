using UnityEngine;

public class AndroidButtonChange : MonoBehaviour
{
    public ControlNavigation scoresCN;
    public ControlNavigation premiumCN;
    public ControlNavigation gqCN;
    public dfControl GoogleQuests;
    public dfControl fastPlay;
    // Use this for initialization
    void Start ()
    {
        scoresCN.SelectOnRight = GoogleQuests;
        premiumCN.SelectOnUp = GoogleQuests;
        if (DKUnityIAP.hasPremium)
        {
            handlePremiumBought();
        }
    }
	
    private void OnEnable()
    {
        GameEvents.boughtPremium += new GameEvents.PremiumBought(this.handlePremiumBought);
    }

    private void handlePremiumBought()
    {
        DLog.Log("Changing button order because of premium", Color.cyan);
        gqCN.SelectOnDown = fastPlay;
        scoresCN.SelectOnDown = fastPlay;
    }
}
