using UnityEngine;
using System.Collections;
using InControl;

public class SpecialAbilityUI : MonoBehaviour {

	public int ChecksPerSecond = 4;		// how often energy reload is checked when waiting
	public dfSprite abilityMeter;			// reference to the actual energy meter 
	public dfSprite touchBlocker;			// reference to small invisible sprite that covers the ability toggle button when an ability is active

	public dfButton abilityButton;		        // the ability button
	public dfButton buttonShot;				    // button for powershot
	public dfButton buttonBolt;				    // button for  blot
	public dfButton buttonBomb;			        // button for bomb
	public dfButton buttonTeleport;		        // button for teleport
	public dfButton buttonDash;		            // button for dash
	public dfButton buttonBlock;		        // button for block
	public dfButton[] buttons;                  // all buttons (nothing is destroyed -- just hidden)

	public PlayerControl pc;			        // playercontroller, set when the game begins (equipped ability also needs to be read frmo playercontroller)
	
	private string spriteName;			        // the current abilities sprite name as stored in build settings (should match in sprite in FrameUI - abilityButton)
	private string originalSpriteName;	        // used to snap back to the original state after the ability has been used up
	private bool abilityDisabled;		        // gives hooks into the playercontroller to handle other instances of abilities

	TouchStickControl touchStick;
    void Start()
	{
        touchBlocker.enabled = false;
        pc = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControl>();       
        touchStick = GameObject.FindGameObjectWithTag("TouchStick").GetComponent<TouchStickControl>();
        if (AppOptions.RestartingMainMenu)
        {
            ChangeDisplay();
        }
        }

    public void ChangeDisplay ()
    {
        switch (AppOptions.playerSpecial)
        {
            case 1: abilityButton = buttonBlock; break;
            case 2: abilityButton = buttonBolt; break;
            case 3: abilityButton = buttonShot; break;
            case 4: abilityButton = buttonBomb; break;
            case 5: abilityButton = buttonDash; break;
            case 6: abilityButton = buttonTeleport; break;
        }
        foreach(dfButton b in buttons)
        {
            if(b != abilityButton)
            {
                b.gameObject.SetActive(false);
            }
            else
            {
                b.gameObject.SetActive(true);
            }
        }
        
        touchStick.ability1 = abilityButton;
    }


    // check for energy bar reloading when reenabling subscribe to troutine  
    void OnEnable()
	{
        GameEvents.abilityChangeEvent += HandleAbilityChange;
        GameEvents.gameStart += TestChangeAbility;
        StartCoroutine("CheckForAbility");
    }

    void TestChangeAbility(int level)
    {
        HandleAbilityChange(AppOptions.playerSpecial);
    }

    void OnDisable()
	{
        GameEvents.abilityChangeEvent -= HandleAbilityChange;
        GameEvents.gameStart -= TestChangeAbility;
    }

    void HandleAbilityChange(int number)
    {
        DLog.Log("SpecialAbilityUI.cs handling ability change");
        StopCoroutine("CheckForAbility");

        switch (AppOptions.playerSpecial)
        {
            case 1: abilityButton = buttonBlock; break;
            case 2: abilityButton = buttonBolt; break;
            case 3: abilityButton = buttonShot; break;
            case 4: abilityButton = buttonBomb; break;
            case 5: abilityButton = buttonDash; break;
            case 6: abilityButton = buttonTeleport; break;
        }
        foreach (dfButton b in buttons)
        {
            if (b != abilityButton)
            {
                b.gameObject.SetActive(false);
            }
            else
            {
                b.gameObject.SetActive(true);
            }
        }
        touchStick.ability1 = abilityButton;
        StartCoroutine("CheckForAbility");
    }
    IEnumerator CheckForAbility()
    {          
        
        while (pc == null || abilityButton == null)
        {
            yield return null;
        }

        float timer = pc.abilityEnableTimer;
        
        while (timer > 0.0f)
            {
                if (abilityButton.State != dfButton.ButtonState.Disabled)
                {
                    abilityButton.State = dfButton.ButtonState.Disabled;                   
                }
                
                timer -= Time.deltaTime;
                abilityMeter.FillAmount = 1 - (timer / pc.abilityEnableTimer);               
                yield return null;
            }

        pc.specialAvailable = true;
        abilityDisabled = false;
        touchBlocker.enabled = false;
        abilityButton.State = dfButton.ButtonState.Default;
    }
	
	// disables the ability button and starts its reload, unless the ability
	// is already disabled
	public void AbilityToggle()
	{
		if (abilityDisabled == false)
		{
            touchBlocker.enabled = true;
			abilityDisabled = true;
			abilityButton.State = dfButton.ButtonState.Disabled;
			StartCoroutine("CheckForAbility");
		}
	}
}
