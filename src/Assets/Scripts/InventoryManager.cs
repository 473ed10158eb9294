/*
 * Manages a two-slot potion inventory and the HUD flights that bring picked-up potions and hearts
 * to their on-screen targets. AcquirePotion flies an icon to a slot target and, on arrival, raises
 * a gain event chosen by the potion id. The Handle methods subscribed to the gain events call
 * AddItem with fixed keys 1 to 6, which stores the key in heldItems and shows its sprite. Pressing
 * a slot button hands the key to the power-up manager and empties the slot, except key 6, which
 * stays until Resurrect's effect coroutine clears it. Death disables both buttons, and a game
 * reset re-enables them and empties everything.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;
using DarkTonic.MasterAudio;

public class InventoryManager : MonoBehaviour
{
    /// <summary>
    /// Static, so every instance and other scripts read the same two slots: 0 means empty and 1 to
    /// 6 are item keys. The array is reallocated in Start.
    /// </summary>
    public static int[] heldItems;
    /// <summary>
    /// Slot reservations made by CheckForSlot, kept apart from heldItems; they are cleared when a
    /// slot is used, when Resurrect's coroutine empties a slot, or on reset.
    /// </summary>
    public bool[] occupiedSlot;
    public List<Transform> spawnedPotionsList;
    public List<Transform> spawnedHeartsList;
    public dfSprite inventoryItem1;
    public dfSprite inventoryItem2;
    public PowerUpManager pum;
    public PlayerHealth ph;
    public Dictionary<int, string> itemsDict;
    public bool availableSlot;
    public Transform resurrectFX;
    GameEvents events;
    public dfButton button1;
    public dfButton button2;
    public dfGUIManager manager;
    public float yVarianceMax;
    public Transform potionFX;
    public Transform potionFXnoUI;

    string[] iconsDict;
    Transform motionTarget;
    public Transform spawnedPotionUI;
    public Transform spawnedHeartUI;
    Transform spawned;
    /// <summary>
    /// Potion id 0 to 5 that PickupAtDestinationPotion reads to choose which gain event to raise.
    /// </summary>
    int potionID;

    public float btnChangeTime = 0.3f;
    private int itemPickup = -1;
    public float travelTime = 0.5f;

	// Use this for initialization
	void Start () 
    {
        spawnedPotionsList = new List<Transform>();
		events = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<GameEvents>();
        heldItems = new int[2];
        occupiedSlot = new bool[2];
        itemsDict = new Dictionary<int, string>();
        heldItems[0] = 0;
        heldItems[1] = 0;
        availableSlot = true;

        // Sprite for each inventory key, with 0 meaning an empty slot and keys 1 to 6 being the
        // values AddItem stores.
        itemsDict[0] = "transparent";
        itemsDict[1] = "gui_potions_40x44_0010";
        itemsDict[2] = "gui_potions_40x44_0008";
        itemsDict[3] = "gui_potions_40x44_0007";
        itemsDict[4] = "gui_potions_40x44_0006";
        itemsDict[5] = "gui_potions_40x44_0011";
        itemsDict[6] = "gui_potions_40x44_0009";

        // Sprites for the flying icons, indexed by potion id 0 to 5.
        iconsDict = new string[6];

        iconsDict[0] = "gui_potions_40x44_0001";
        iconsDict[1] = "gui_potions_40x44_0005";
        iconsDict[2] = "gui_potions_40x44_0000";
        iconsDict[3] = "gui_potions_40x44_0003";
        iconsDict[4] = "gui_potions_40x44_0002";
        iconsDict[5] = "gui_potions_40x44_0004";
        
	}

    void OnEnable()
    {
        GameEvents.spinGained += HandleEventManagerspinGained;
        GameEvents.reachGained += HandleReachGained;
        GameEvents.invulnGained += HandleInvulnGain;
        GameEvents.mayhemGained += HandleMayhemGain;
        GameEvents.healthPotionGained += HandleHealthPotion;
        GameEvents.resPotionGained += HandleResPotion;
        GameEvents.itemGained += HandleItemGain;
        GameEvents.gameReset += GameReset;
        GameEvents.deathEvent += HandledeathEvent;
    }

    void OnDisable()
    {
        GameEvents.spinGained -= HandleEventManagerspinGained;
        GameEvents.reachGained -= HandleReachGained;
        GameEvents.invulnGained -= HandleInvulnGain;
        GameEvents.mayhemGained -= HandleMayhemGain;
        GameEvents.healthPotionGained -= HandleHealthPotion;
        GameEvents.resPotionGained -= HandleResPotion;
        GameEvents.itemGained -= HandleItemGain;
        GameEvents.gameReset -= GameReset;
        GameEvents.deathEvent -= HandledeathEvent;
    }

    void HandledeathEvent()
    {
        button1.IsInteractive = false;
        button2.IsInteractive = false;
    }

    void GameReset()
    {
        // Restores the buttons disabled on death and empties both slots, their sprites and their
        // reservations.
        button1.IsInteractive = true;
        button2.IsInteractive = true;
        heldItems[0] = 0;
        inventoryItem1.SpriteName = "transparent";
        heldItems[1] = 0;
        inventoryItem2.SpriteName = "transparent";
        availableSlot = true;
        occupiedSlot[0] = false;
        occupiedSlot[1] = false;
    }

    public void OnPressItem1()
    {
        // Does nothing for an empty slot, a dead player or during mayhem.
        if (heldItems[0] != 0 && !PlayerHealth.playerIsDead && !MayhemTest.inMayhem)
        {
            PoolBoss.SpawnInPool(potionFX, inventoryItem1.transform.position, Quaternion.identity);

            pum.ReceiveButtonPress(heldItems[0]);

            // Key 6 stays in the slot after the press; Resurrect and its KillFX coroutine clear it
            // later.
            if (heldItems[0] != 6)
            {
                events.ItemUsed(1);
                heldItems[0] = 0;
                availableSlot = true;
                occupiedSlot[0] = false;
                inventoryItem1.SpriteName = "transparent";
            }
        }
    }

    public void OnPressItem2()
    {
        if (heldItems[1] != 0 && !PlayerHealth.playerIsDead && !MayhemTest.inMayhem)
        {

            PoolBoss.SpawnInPool(potionFX, inventoryItem2.transform.position, Quaternion.identity);

            pum.ReceiveButtonPress(heldItems[1]);
            if (heldItems[1] != 6)
            {
				events.ItemUsed(1);
				heldItems[1] = 0;
                availableSlot = true;
                occupiedSlot[1] = false;
                inventoryItem2.SpriteName = "transparent";
            }
        }
    }

    public void Resurrect()
    {
        Transform spawning = PoolBoss.SpawnInPool(resurrectFX, transform.position, Quaternion.identity);

        // The effect is placed on slot 1 if that slot holds key 6, otherwise on slot 2.
        if(heldItems[0] == 6)
        {
            spawning.position = inventoryItem1.transform.position;
        }
        else
        {
            spawning.position = inventoryItem2.transform.position;
        }

        StartCoroutine(KillFX(spawning, 1));
    }

    IEnumerator KillFX(Transform spawnEffect, float timer)
    {
        // Changing out Unity's Time.time with another for slow motions
        var endTime = Time.realtimeSinceStartup + timer;
        while (Time.realtimeSinceStartup < endTime)
           yield return null;

        GameObject fx = spawnEffect.gameObject;
        ParticleSystem fx_ps = fx.GetComponent<ParticleSystem> ();

        if (fx_ps != null)
            fx.GetComponent<ParticleSystem>().enableEmission = false;

        ParticleSystem[] ps = fx.GetComponentsInChildren<ParticleSystem>();

        for(int i = 0;i<ps.Length;i++)
        {
            ps[i].enableEmission = false;
        }

        // The slot is chosen again after the first wait, by the same rule as Resurrect, so slot 1
        // is cleared whenever it still holds key 6 at that moment.
        if (heldItems[0] == 6)
        {
            heldItems[0] = 0;
            occupiedSlot[0] = false;
            inventoryItem1.SpriteName = "transparent";
        }
        else
        {
            heldItems[1] = 0;
            occupiedSlot[1] = false;
            inventoryItem2.SpriteName = "transparent";
        }

        availableSlot = true;


        // A second real-time second lets the already emitted particles fade before the effect goes
        // back to the pool.
        endTime = Time.realtimeSinceStartup + 1f;
        while (Time.realtimeSinceStartup < endTime)
            yield return null;

        PoolBoss.Despawn(spawnEffect);

    }

    public void HandleMayhemGain(int quant)
    {
        AddItem(1);
    }
    public void HandleReachGained(int quant)
    {
        AddItem(2);
    }
    public void HandleEventManagerspinGained(int quant)
    {
        AddItem(3);
    }
    public void HandleInvulnGain(int quant)
    {
        AddItem(4);
    }
    public void HandleHealthPotion(int quant)
    {
        AddItem(5);
    }
    public void HandleResPotion(int quant)
    {
        // When both slots already hold key 6, another one sets pum.doubleRes instead of being
        // stored.
        if (heldItems[0] == 6 && heldItems[1] == 6)
        {
            pum.doubleRes = true;
        }
        else
            AddItem(6);
    }

	public void HandleItemGain(int quant)
	{
		DLog.Log("Inventorymanager handling item gain");
		AddItem(quant);
	}

    public void AddItem(int key)
    {
        string imageName = string.Empty;
        // Fills slot 1 first, then slot 2; if both already hold items, the key is dropped. A key
        // missing from itemsDict is still stored, but the slot sprite stays unchanged.
        if (heldItems[0] == 0)
        {
            DLog.Log("Item 1 Empty");
            heldItems[0] = key;

            if (heldItems[1] != 0)
                availableSlot = false;

            DLog.Log("Item Pickup: " + key);
            if(itemsDict.TryGetValue(key, out imageName))
                inventoryItem1.SpriteName = imageName;

        }

        else if (heldItems[1] == 0)
        {
            DLog.Log("Item 2 Empty");
            heldItems[1] = key;

            if (heldItems[1] != 0)
                availableSlot = false;

            if (itemsDict.TryGetValue(key, out imageName))
                inventoryItem2.SpriteName = imageName;
        }
    }

    public bool CheckForSlot()
    {
        // Reserves the first free slot and returns true, or returns false when both are reserved.
        // For example, with slot 1 reserved and slot 2 free, it marks slot 2 and returns true.
        if (occupiedSlot[0] && occupiedSlot[1])
        {
            return false;
        }
        else if (!occupiedSlot[0] && occupiedSlot[1])
        {
            occupiedSlot[0] = true;
            return true;
        }
        else if (occupiedSlot[0] && !occupiedSlot[1])
        {
            occupiedSlot[1] = true;
            return true;
        }
        else if (!occupiedSlot[0] && !occupiedSlot[1])
        {
            occupiedSlot[0] = true;
            return true;
        }
        else
            return true;
    }

    public void AddQuestItem(int key)
    {
        string imageName = string.Empty;
        // Unlike AddItem, when slot 1 is taken the key goes into slot 2 even if slot 2 already
        // holds an item, replacing it.
        if (heldItems[0] == 0)
        {
            DLog.Log("Item 1 Empty");
            heldItems[0] = key;

            if (heldItems[1] != 0)
                availableSlot = false;

            DLog.Log("Item Pickup: " + key);
            if (itemsDict.TryGetValue(key, out imageName))
                inventoryItem1.SpriteName = imageName;

        }

        else
        {
            DLog.Log("Item 2 Empty");
            heldItems[1] = key;

            if (heldItems[1] != 0)
                availableSlot = false;

            if (itemsDict.TryGetValue(key, out imageName))
                inventoryItem2.SpriteName = imageName;
        }
    }

    public void ReplaceItem(int slot, int key)
    {
        string imageName = string.Empty;

        // Writes the slot unconditionally and leaves availableSlot and occupiedSlot alone. Slot 0
        // updates the first sprite and any other value updates the second.
        heldItems[slot] = key;

        if (itemsDict.TryGetValue(key, out imageName))
        {
            if (slot == 0)
                inventoryItem1.SpriteName = imageName;
            else
                inventoryItem2.SpriteName = imageName;
        }
    }

    public void AcquirePotion(int id, Transform location)
    {
        DLog.Log("Acquiring potion", Color.cyan);
        potionID = id;
        // The flight heads for the first slot's target when that slot is empty, otherwise for the
        // second.
        if (heldItems[0] == 0)
        {
            motionTarget = GameObject.FindGameObjectWithTag("InvTarg1").transform;
        }

        else
        {
            motionTarget = GameObject.FindGameObjectWithTag("InvTarg2").transform;
        }

        dfSprite target = motionTarget.GetComponent<dfSprite>();

        // Converts the pickup's world position to screen and then GUI coordinates, so the icon
        // starts where the potion was.
        Vector3 screenPos = (Vector3)manager.ScreenToGui((Vector2)Camera.main.WorldToScreenPoint(location.position));

        spawned = PoolBoss.SpawnInPool(spawnedPotionUI, transform.position, Quaternion.identity);
        spawnedPotionsList.Add(spawned);
        PoolBoss.SpawnInPool(potionFXnoUI, ph.transform.position, Quaternion.identity);
        dfSprite ui = spawned.gameObject.GetComponent<dfSprite>();
        ui.SpriteName = iconsDict[id];
        ui.RelativePosition = screenPos;
        ui.ZOrder = 99;

        Vector3[] vec3Path = new Vector3[2];

        // The arc's middle point lies a random 33 to 66 percent of the way toward the target. For
        // example, icon at x 0, target at x 10 and a factor of 0.5 give x 5; that point is then
        // raised by a random y offset.
        Vector3 start = ui.transform.position - (ui.transform.position - target.transform.position) * Random.Range(0.33f, 0.66f);

        yVarianceMax = Random.Range(0f, yVarianceMax);
        vec3Path[0] = new Vector3(start.x, start.y + yVarianceMax, start.z);
        vec3Path[1] = target.transform.position;
        
        // The completion sets potionID from the captured id again, because a later AcquirePotion
        // call may have overwritten the field while this tween was running.
        ui.transform.DOLocalPath(vec3Path, travelTime, PathType.CatmullRom, PathMode.Ignore, 10, Color.green).OnComplete(() => { potionID = id; PickupAtDestinationPotion(); });
    }

    public void AcquireHeart(Transform location)
    {
        DLog.Log("Acquiring heart", Color.cyan);
        // The target depends on how many hearts the player has enabled; for any length other than
        // 3, 4 or 5, motionTarget keeps whatever it held before.
        switch (ph.enabledHearts.Length)
        {
            case 3:
                    motionTarget = GameObject.FindGameObjectWithTag("HeartTarg1").transform;
                    break;
            case 4:
                    motionTarget = GameObject.FindGameObjectWithTag("HeartTarg2").transform;
                    break;
            case 5:
                    motionTarget = GameObject.FindGameObjectWithTag("HeartTarg3").transform;
                    break;
        }

        dfSprite target = motionTarget.GetComponent<dfSprite>();

        Vector3 screenPos = (Vector3)manager.ScreenToGui(Camera.main.WorldToScreenPoint(location.position));

        spawned = PoolBoss.SpawnInPool(spawnedHeartUI, transform.position, Quaternion.identity);
        spawnedHeartsList.Add(spawned);
        PoolBoss.SpawnInPool(potionFX, spawned.position, Quaternion.identity);

        dfSprite ui = spawned.gameObject.GetComponent<dfSprite>();
        ui.RelativePosition = screenPos;
        ui.ZOrder = 99;

        Vector3[] vec3Path = new Vector3[2];

        Vector3 start = ui.transform.position - (ui.transform.position - target.transform.position) * Random.Range(0.33f, 0.66f);

        yVarianceMax = Random.Range(0f, yVarianceMax);
        vec3Path[0] = new Vector3(start.x, start.y + yVarianceMax, start.z);
        vec3Path[1] = target.transform.position;

        ui.transform.DOLocalPath(vec3Path, travelTime, PathType.CatmullRom, PathMode.Ignore, 10, Color.green).OnComplete(PickupAtDestinationHeart);
    }

    void PickupAtDestinationHeart()
    {
        MasterAudio.PlaySoundAndForget("Item - Heart Collect 02");
        DLog.Log("PickupAtDestination()");
        events.PickedUpBigHeart(1);

        PoolBoss.SpawnInPool(potionFX, spawned.position, Quaternion.identity);
        // Removes the oldest flying heart; all flights share travelTime, so they arrive in the
        // order they started.
        PoolBoss.Despawn(spawnedHeartsList[0]);
        spawnedHeartsList.RemoveAt(0);
    }

    void PickupAtDestinationPotion()
    {
        MasterAudio.PlaySoundAndForget("Item - Potion Collect 01");
        DLog.Log("PickupAtDestination()");

        // Chooses the gain event by potion id 0 to 5; any other id raises nothing, but the icon is
        // still despawned.
        switch(potionID)
        {
            case 0:     events.MayhemGain(1);                       break;
            case 1:     events.ReachGain(1);                        break;
            case 2:     events.SpinGain(1);                         break;
            case 3:     events.InvulnerableGain(1);                 break;
            case 4:     events.GainedHealthPotion(1);               break;
            case 5:     events.GainedResPotion(1);                  break;
        }

        PoolBoss.SpawnInPool(potionFX, spawned.position, Quaternion.identity);
        // As with hearts, the oldest potion icon is the one despawned.
        PoolBoss.Despawn(spawnedPotionsList[0]);
        spawnedPotionsList.RemoveAt(0);
    }

    public void DemoItem(int itemID)
    {
        // Empties both slots, after which AddItem places the item in slot 1; occupiedSlot
        // reservations are left as they were.
        heldItems[0] = 0;
        inventoryItem1.SpriteName = "transparent";
        heldItems[1] = 0;
        inventoryItem2.SpriteName = "transparent";
        availableSlot = true;

        AddItem(itemID);
    }

}
