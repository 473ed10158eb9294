/*
 * Keeps currentXP between 0 and maxXP as XP is lost or gained.
 */
using UnityEngine;


[System.Serializable]
public class XPMod : MonoBehaviour
{
    public int currentXP;
    public int maxXP;
    public int level;
    public int maxLevel;
    
    public void LoseXP(int xpLost)
    {
        currentXP = xpLost > currentXP ? 0 : currentXP -= xpLost;
    }
    public void GainXP(int xpGained)
    {
        // With maxXP 100 and 95 current, gaining 10 gives 100.
        currentXP = xpGained > (maxXP - currentXP) ? maxXP : currentXP += xpGained;
    }
}
