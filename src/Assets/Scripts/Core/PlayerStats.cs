/*
 * Tracks coins: AddCoins adds to the stored dk_coins total, signals GameEvents, adds to the static
 * session counter and logs an earn-virtual-currency analytics event.
 */
using UnityEngine;
using Firebase.Analytics;

public class PlayerStats : MonoBehaviour
{
    public GameEvents events;
    public static int sessionGold;
    public static int spentSessionGold;

    void Start()
    {
        sessionGold = 0;
        spentSessionGold = 0;
    }

    public void AddCoins(int value)
    {
        // A negative value lowers the stored total.
        int newValue = SPrefs.GetInt("dk_coins") + value;
        SPrefs.SetInt("dk_coins", newValue);
        events.CurrencyChangedNoUpdate();
        sessionGold += value;

        FirebaseAnalytics.LogEvent(
                FirebaseAnalytics.EventEarnVirtualCurrency, new Parameter[] {
                new Parameter(FirebaseAnalytics.ParameterVirtualCurrencyName, "coins"),
                new Parameter(FirebaseAnalytics.ParameterValue, value),
                });
    }
}
