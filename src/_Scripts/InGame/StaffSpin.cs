/*
 * StartSpin launches the object in a random direction at throwDist units per second and spins it
 * at rotateSpeed degrees per second. It reapplies both every frame until the coroutine stops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StaffSpin : MonoBehaviour {

    public bool spinning;
    public float rotateSpeed = 10f;
    public int throwDist = 5;
    public float throwTime = 1f;

    public void StartSpin()
    {
        StartCoroutine(SpinStaff());
    }

    private IEnumerator SpinStaff()
    {
        Vector2 dir = Random.insideUnitCircle;
        dir = dir.normalized * throwDist;
        DLog.Log("" + dir);
        while (true)
        {
            GetComponent<Rigidbody2D>().velocity = dir;
            transform.Rotate(0, 0, rotateSpeed * Time.deltaTime);
            yield return null;
        }
    }
    
}
