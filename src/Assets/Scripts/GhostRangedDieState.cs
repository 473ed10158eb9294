/*
 * The ranged ghost's die state. Entering tips the sprite pivot to 270° about z and turns the whole
 * GameObject off two seconds later; Execute does nothing.
 */
using UnityEngine;

public class GhostRangedDieState : MonoBehaviour, AIState 
{   
    private bool stateActive;

    public Transform spritePivot;

    internal Transform transform;

    public int stateID { get { return (int)StateType.Die; } }

    /*
     * Monobehaviour methods
     */

     private void Awake()
     {
         transform = GetComponent<Transform>();
     }

    /*
    * AIState methods
    */

    public void Enter()
    {
        stateActive = true;

        Die();
    }

    public void Execute()
    {
        // Do Nothing.          
    }

    public void Exit()
    {
        stateActive = false;
    }

    private void Die()
    {
        spritePivot.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 270f));

        // Invoke looks the method up by name, so Deactivate must keep exactly this name.
        Invoke("Deactivate", 2f);
    }

    private void Deactivate()
    {
        gameObject.SetActive(false);
    }
}
