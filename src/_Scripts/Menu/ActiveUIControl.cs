using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This class is designed to work specifically with the ControlNavigation class to deal with disabling and enabling
/// gameobjects as a way to optimize
/// </summary>
public class ActiveUIControl : MonoBehaviour
{
    public List<GameObject> toDisableOnGameStart;
    public List<GameObject> toEnableForPause;
    public List<GameObject> gameOverObjects;
    public List<GameObject> gameplayObjects;
    public List<GameObject> goldStoreObjects;
    public List<GameObject> gameStoreObjects;
    public List<GameObject> mainMenuObjects;
    public List<GameObject> restartObjs;
    public GameObject specialCaseRestart;
    public bool restarting;

    public void OnMainEnable()
    {
        //Disable all other controls to make this fast
        if (AppOptions.disableMenusOptStat)
        {
            OnGoldStoreDisable();
            OnGameStoreDisable();
            OnScoreDisable();
            DisableGameplayUI();

            DLog.Log("OnMainEnable", Color.magenta);
            //Activate main menu objects
            for (int i = 0; i < mainMenuObjects.Count; i++)
            {
                mainMenuObjects[i].SetActive(true);
            }
        }
    }

    public void OnMainEnableRestart()
    {
        if (AppOptions.disableMenusOptStat)
        {
            DLog.Log("OnMainEnableRestart", Color.magenta);
            //Activate main menu objects
            for (int i = 0; i < mainMenuObjects.Count; i++)
            {
                mainMenuObjects[i].SetActive(true);
            }
        }
    }

    public void OnMainDisable()
    {
        if (AppOptions.disableMenusOptStat)
        {
            DLog.Log("OnMainDisable", Color.magenta);
            for (int i = 0; i < mainMenuObjects.Count; i++)
            {
                mainMenuObjects[i].SetActive(false);
            }
        }
    }

    public void EnableGameplayUI()
    {
        if (AppOptions.disableMenusOptStat)
        {
            DLog.Log("EnableGameplayUI and restarting? " + restarting, Color.magenta);
            for (int i = 0; i < toDisableOnGameStart.Count; i++)
            {
                if (!restarting)
                {
                    toDisableOnGameStart[i].SetActive(false);
                }
                else
                {
                    DLog.Log("In the restarting loop with i: " + i);
                    //Check to see if its that special case to see if we don't want to disable it
                    if (i != 26)
                    {
                        toDisableOnGameStart[i].SetActive(false);
                    }
                    else
                    {
                        DLog.Log("Not disabling special case: " + toDisableOnGameStart[i].name, Color.magenta);
                    }
                }
            }
            restarting = false;

            for (int i = 0; i < gameplayObjects.Count; i++)
            {
                //Check for null just in case- this happens if the null is included in the array for the sake of keeping down some clutter
                if (gameplayObjects[i] != null)
                {
                    gameplayObjects[i].SetActive(true);
                }
            }
        }
    }

    public void DisableGameplayUI()
    {
        if (AppOptions.disableMenusOptStat)
        {
            DLog.Log("DisableGameplayUI", Color.magenta);
            for (int i = 0; i < gameplayObjects.Count; i++)
            {
                if (gameplayObjects[i] != null)
                {
                    gameplayObjects[i].SetActive(false);
                }
            }
        }
    }

    public void OnScoreEnable()
    {
        if (AppOptions.disableMenusOptStat)
        {
            DLog.Log("OnScoreEnable", Color.magenta);
            for (int i = 0; i < gameOverObjects.Count; i++)
            {
                gameOverObjects[i].SetActive(true);
            }
        }

    }

    public void OnScoreDisable()
    {
        if (AppOptions.disableMenusOptStat)
        {
            DLog.Log("OnScoreDisable", Color.magenta);
            for (int i = 0; i < gameOverObjects.Count; i++)
            {
                gameOverObjects[i].SetActive(false);
            }
        }

    }

    public void OnPauseEnable()
    {
        if (AppOptions.disableMenusOptStat)
        {
            DLog.Log("OnPauseEnable", Color.magenta);
            for (int i = 0; i < toEnableForPause.Count; i++)
            {
                toEnableForPause[i].SetActive(true);
            }
        }

    }

    public void OnPauseDisable()
    {
        if (AppOptions.disableMenusOptStat)
        {
            DLog.Log("OnPauseDisable", Color.magenta);
            for (int i = 0; i < toEnableForPause.Count; i++)
            {
                toEnableForPause[i].SetActive(false);
            }
        }
    }

    public void OnGoldStoreEnable()
    {
        if (AppOptions.disableMenusOptStat)
        {
            DLog.Log("OnGoldStoreEnable", Color.magenta);
            for (int i = 0; i < goldStoreObjects.Count; i++)
            {
                goldStoreObjects[i].SetActive(true);
            }
        }
    }

    public void OnGoldStoreDisable()
    {
        if (AppOptions.disableMenusOptStat)
        {
            DLog.Log("OnGoldStoreDisable", Color.magenta);
            for (int i = 0; i < goldStoreObjects.Count; i++)
            {
                goldStoreObjects[i].SetActive(false);
            }
        }
    }

    public void OnGameStoreEnable()
    {
        if (AppOptions.disableMenusOptStat)
        {
            DLog.Log("OnGameStoreEnable", Color.magenta);
            for (int i = 0; i < gameStoreObjects.Count; i++)
            {
                gameStoreObjects[i].SetActive(true);
            }
        }
    }

    public void OnGameStoreDisable()
    {
        if (AppOptions.disableMenusOptStat)
        {
            DLog.Log("OnGameStoreDisable", Color.magenta);
            for (int i = 0; i < gameStoreObjects.Count; i++)
            {
                gameStoreObjects[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Special case to re-enable needed UI objects for pause restart
    /// </summary>
    public void OnGameRestart()
    {
        if (AppOptions.disableMenusOptStat)
        {
            DLog.Log("OnGameRestart", Color.magenta);
            for (int i = 0; i < restartObjs.Count; i++)
            {
                restartObjs[i].SetActive(true);
            }
            //Special case
            for (int i = 0; i < gameplayObjects.Count; i++)
            {
                //Check for null just in case- this happens if the null is included in the array for the sake of keeping down some clutter
                if (gameplayObjects[i] != null)
                {
                    gameplayObjects[i].SetActive(true);
                }
            }
        }
    }
}
