/*
 * Shows the saved coin count from the dk_coins key in a label, and Awake seeds that key with 0 if
 * it is absent. The label is set on enable, on start and whenever currencyChangedNoUpdate fires.
 * currencyChanged is subscribed but its handler does nothing.
 */
using UnityEngine;

public class CurrencyDisplay : MonoBehaviour
{
    public PlayerStats ps;
    public dfLabel display;
    public dfLabel altDisplay;

    private void Awake()
    {
        if (!SPrefs.HasKey("dk_coins"))
        {
            SPrefs.SetInt("dk_coins", 0); //creates new entry            
        }
    }

    void OnEnable()
    {
        GameEvents.currencyChanged += HandleCurrencyChange;
        GameEvents.currencyChangedNoUpdate += HandleCurrencyChangeNoUpdate;
        display.Text = SPrefs.GetInt("dk_coins").ToString();
    }

    void OnDisable()
    {
        GameEvents.currencyChanged -= HandleCurrencyChange;
        GameEvents.currencyChangedNoUpdate -= HandleCurrencyChangeNoUpdate;
    }

    void Start()
    {
        display.Text = SPrefs.GetInt("dk_coins").ToString();
    }

    void HandleCurrencyChange(int num)
    {
    }

    void HandleCurrencyChangeNoUpdate()
    {
        DLog.Log("Updating currency noupdate. new amount should be: " + SPrefs.GetInt("dk_coins"));
        display.Text = SPrefs.GetInt("dk_coins").ToString();
        // The second label is refreshed only while its own object is active.
        if (altDisplay.gameObject.activeSelf)
        {
            altDisplay.Text = SPrefs.GetInt("dk_coins").ToString();
        }
    }
}
