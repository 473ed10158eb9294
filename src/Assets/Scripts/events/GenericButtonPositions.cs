/*
 * Slides a back button and a continue button between their laid-out positions and points two
 * button heights away, using four dfTweenVector3 tweens. Setup runs once at the end of the first
 * frame and sets each out tween's end and in tween's start to that off-screen point.
 * SetUpMainMenuButtons then records the laid-out positions, moves both buttons onto their start
 * points and points every tween between the two, guarded by positionsSet so this happens once. The
 * remaining methods just toggle visibility and play the tweens.
 */
using UnityEngine;
using System.Collections;

public class GenericButtonPositions : MonoBehaviour
{
    public dfButton btnBack;
    public dfButton btnContinue;

    Vector3 backButtonOrigPos;
    Vector3 contButtonOrigPos;

    public dfTweenVector3 btnBackTweenIn;
    public dfTweenVector3 btnContTweenIn;
    public dfTweenVector3 btnBackTweenOut;
    public dfTweenVector3 btnContTweenOut;

    bool positionsSet;

    void Start()
    {
        StartCoroutine(Setup());
    }


    IEnumerator Setup()
    {
        // Positions are read only after the first frame has rendered.
        yield return new WaitForEndOfFrame();

        btnContinue.ZOrder = btnBack.ZOrder;

        //=====Continue=====

        btnContTweenOut.EndValue = new Vector2(btnContinue.Position.x, btnContinue.Position.y - btnContinue.Height * 2);
        btnContTweenIn.StartValue = btnContTweenOut.EndValue;

        //=====Back=====

        btnBackTweenOut.EndValue = new Vector2(btnBack.Position.x, btnBack.Position.y + btnBack.Height * 2);
        btnBackTweenIn.StartValue = btnBackTweenOut.EndValue;
    }

    public void SetUpMainMenuButtons()
    {
        // Later calls skip this block and only replay the back in tween.
        if (!positionsSet)
        {
            backButtonOrigPos = new Vector3(btnBack.Position.x, btnBack.Position.y, 0);
            contButtonOrigPos = new Vector3(btnContinue.Position.x, btnContinue.Position.y, 0);

            //======Back Up======
            btnBack.Position = new Vector3(btnBackTweenIn.StartValue.x, btnBackTweenIn.StartValue.y, 0);

            btnBackTweenIn.EndValue = backButtonOrigPos;

            btnBackTweenOut.StartValue = backButtonOrigPos;
            btnBackTweenOut.EndValue = btnBackTweenIn.StartValue;

            //======Play======
            btnContinue.Position = new Vector3(btnContTweenIn.StartValue.x, btnContTweenIn.StartValue.y, 0);

            btnContTweenIn.EndValue = contButtonOrigPos;

            btnContTweenOut.StartValue = contButtonOrigPos;
            btnContTweenOut.EndValue = btnContTweenIn.StartValue;

            positionsSet = true;
        }

        btnBack.IsVisible = true;
        btnBackTweenIn.Play();
    }

    public void ContButtonIn()
    {
        btnContinue.IsInteractive = true;
        btnContinue.IsVisible = true;
        btnContTweenIn.Play();
    }

    public void ContButtonOut()
    {
        btnContTweenOut.Play();
    }

    public void ContOutTweenDone()
    {
        btnContinue.IsInteractive = true;
        btnContinue.IsVisible = true;
    }

    public void PlayBackTween()
    {
        btnBack.IsVisible = true;
        btnBackTweenIn.Play();
    }
}
