/*
 * Switches AIPathing movement on or off and mirrors that state in IsPathfinding.
 */
using UnityEngine;

[System.Serializable]
[RequireComponent(typeof(AIPathing))]
public class PathFindMod : MonoBehaviour
{

    public AIPathing aiPathing;
    public bool IsPathfinding;

    public void StartPathing()
    {
        aiPathing.canMove = true;
        IsPathfinding = true;
    }

    public void StopPathing()
    {
        aiPathing.canMove = false;
        IsPathfinding = false;
    }
}
