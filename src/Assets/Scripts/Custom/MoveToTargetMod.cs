/*
 * While moving, points the Rigidbody2D straight at targetMod.target at moveSpeed, refreshing the
 * velocity updatesPerSecond times a second.
 */
using UnityEngine;
using System.Collections;

public class MoveToTargetMod : MonoBehaviour {

    public TargetMod targetMod;
    
    public float moveSpeed = 1.0f;
    public float updatesPerSecond = 10;
    public bool isMoving;

    private float timeToWait;
    internal new Rigidbody2D rigidbody2D;
    // Use this for initialization
    void Awake () {
        rigidbody2D = GetComponent<Rigidbody2D>();
        timeToWait = 1.0f / updatesPerSecond;
    }

    public void StartMoving()
    {
        isMoving = true;
        StartCoroutine("Move");
    }

    public void StopMoving()
    {
        isMoving = false;
        // Stopping only ends the coroutine; the Rigidbody2D keeps its last velocity.
        StopCoroutine("Move");
    }

    IEnumerator Move()
    {
        while(isMoving)
        {
            // Normalizing makes the speed equal moveSpeed at any distance; between refreshes the
            // body coasts on this velocity.
            rigidbody2D.velocity = (targetMod.target.position - this.transform.position).normalized * moveSpeed;

            yield return new WaitForSeconds(timeToWait);
        }
        yield return null;
    }
}
