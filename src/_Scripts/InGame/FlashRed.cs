/*
 * Tints a sprite object with named iTween tweens. BlinkRed flashes it light red and back, while
 * the death flash loops a red ping-pong until it is paused or stopped. targetObj keeps the last
 * sprite for later calls and for pool respawns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlashRed : MonoBehaviour
{
    public bool aboutToDie;
    public bool flashing;
    public bool checkForDeath;

    GameObject targetObj;

    void OnSpawned()
    {
        StopAllCoroutines();
        if (targetObj != null)
        {
            // On respawn from the pool, any running coroutine is stopped and the last sprite fades
            // back to white over 0.3s.
            iTween.ColorTo(targetObj, iTween.Hash("color", Color.white, "time", 0.3f, "includechildren", false));
        }
    }

    public void BlinkRed(GameObject spriteObj)
    {
        targetObj = spriteObj;
        // On completion iTween calls FlashRedBack on this object, which waits 0.1s and then fades
        // back, so one blink lasts about 0.7s.
        iTween.ColorTo(spriteObj, iTween.Hash("color", new Color(1f, 0.5f, 0.5f, 1f), "time", 0.3f,  "includechildren", false, "oncompletetarget", gameObject, "oncomplete", "FlashRedBack", "name", "FlashRed"));
    }

    public void FlashRedBack()
    {
        StartCoroutine(FlashBack());
    }

    private IEnumerator FlashBack()
    {
        yield return new WaitForSeconds(0.1f);
        iTween.ColorTo(targetObj, iTween.Hash("color", Color.white, "time", 0.3f, "includechildren", false, "name", "FlashRedBack"));
    }

    private void DeathFlash(GameObject spriteObj)
    {
        iTween.StopByName(spriteObj, "FlashRed");
        iTween.StopByName(spriteObj, "FlashRedBack");
        // The blink tweens are stopped and the colour is snapped to white first, so they cannot
        // overwrite the looping flash.
        spriteObj.GetComponent<SpriteRenderer>().color = Color.white;
        targetObj = spriteObj;
        StartCoroutine(DeathPingPong());
    }

    private IEnumerator DeathPingPong()
    {
        iTween.ColorTo(targetObj, iTween.Hash("color", Color.white, "time", 0.1f, "looptype", iTween.LoopType.pingPong, "name", "RepeatFlash", "includechildren", false));
        yield return new WaitForSeconds(0.2f);
        // Both loops share the name RepeatFlash, so PauseFlashing and StopAll end either one.
        iTween.ColorTo(targetObj, iTween.Hash("color", new Color(1f, 0.5f, 0.5f, 1f), "time", 0.3f, "looptype", iTween.LoopType.pingPong, "name", "RepeatFlash", "includechildren", false));
    }

    public void RepeatFlashing(GameObject target)
    {
        aboutToDie = true;
        DeathFlash(target);
    }

    public void PauseFlashing(GameObject target)
    {
        iTween.StopByName(target, "RepeatFlash");
    }

    public void ResumeFlashing(GameObject target)
    {
        DeathFlash(target);
    }

    public void StopAll()
    {
        StopAllCoroutines();
        iTween.StopByName("RepeatFlash");
    }
}
