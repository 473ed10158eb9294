/*
 * Makes a label blink by hiding it and showing it again every flashTime seconds while the object
 * stays active, restarting on each pool spawn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoinFlash : MonoBehaviour {

    public float flashTime;
    public dfLabel label;

    void OnSpawned()
    {
        StartCoroutine(Flash());
    }

    IEnumerator Flash()
    {
        while(gameObject.activeSelf)
        {
            yield return new WaitForSeconds(flashTime);
            label.IsVisible = false;
            yield return new WaitForSeconds(flashTime);
            label.IsVisible = true;
        }
    }
}
