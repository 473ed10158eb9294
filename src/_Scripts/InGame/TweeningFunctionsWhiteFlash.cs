/*
 * SecondFlash waits waitTime seconds, then uses DOTween to fade thisSprite's opacity from its
 * current value to 0 over whiteFlashTimeDown seconds. UpdateOpacity sets the opacity directly.
 */
using UnityEngine;
using System.Collections;

public class TweeningFunctionsWhiteFlash : MonoBehaviour {

    public dfSprite thisSprite;

    public float whiteFlashTimeDown;
    public float waitTime;

    void UpdateOpacity(float opacValue)
    {
        thisSprite.Opacity = opacValue;
    }

    public void SecondFlash()
    {
        StartCoroutine(SecondFlashCoro());
    }

    private IEnumerator SecondFlashCoro()
    {
        yield return new WaitForSeconds(waitTime);
        DG.Tweening.DOTween.To(() =>
        {
            return thisSprite.Opacity;
        }, x =>
        {
            thisSprite.Opacity = x;
        }, 0, whiteFlashTimeDown);
    }

}
