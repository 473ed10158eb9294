/*
 * Spins a menu logo about Z every frame unless lockRotation is set, and drives its intro and
 * transition moves. StartMenu, unless the main menu is skipped, waits delayTime and then grows the
 * parent from zero with an elastic ease before showing the background. MainMoveOut centres the
 * object, locks the spin and straightens it; MainMoveIn returns it to the saved spot and resumes
 * spinning. The gameStart event and restartObject both lock rotation.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class RotateTween : MonoBehaviour {
    public float mmAmplitude = 1.7f;
    public float mmPeriod = 1.0f;

    public float delayTime;
    public float rotationAmount;
    public float rotationTime;
    public float rotateSpeed = 10;
    public GameObject parent;
    public dfSprite logoBackground;

    public bool tweenDone = false;
    public int constantRotSpeed;
    Vector3 backgroundOrigPos;
    Vector3 origLocalPos;
    private bool velocityZero;
    public bool lockRotation = false;
    public dfSprite whiteCover;
    public dfTweenFloat whiteIn;
    public bool restartObject = false;
	// Use this for initialization

	void Start() {
        if (restartObject)
        {
            lockRotation = true;
        }
        
        backgroundOrigPos = logoBackground.Position;
    }

    void OnEnable()
    {
        GameEvents.gameStart += this.HandleGameStarted;
    }

    void HandleGameStarted(int level)
    {
        DLog.Log("Game starting event in rotate tween", Color.magenta);
        lockRotation = true;
    }

    public void StartMenu () {
        DLog.Log("StartMenu called in rotation tween.cs");
        if (!AppOptions.skipMainMenuStatic) {
            tweenDone = false;
            logoBackground.IsVisible = false;
            StartCoroutine(RotationTween());

        }
	}

    public void StartMenuRestart()
    {
        lockRotation = false;
        tweenDone = false;
        logoBackground.Position = backgroundOrigPos;
        logoBackground.IsVisible = true;
    }	

    void Update () {
        if (!lockRotation)
        {
            // Speed is constantRotSpeed times rotateSpeed degrees per second; for example, 2 × 10
            // gives 20 degrees per second at any frame rate.
            transform.Rotate(0, 0, constantRotSpeed * rotateSpeed * Time.deltaTime);
        }
    }

    IEnumerator RotationTween()
    {
        yield return new WaitForSeconds(delayTime);
        // From() makes zero the starting scale, so the parent grows to its current scale over
        // rotationTime.
        parent.transform.DOScale(Vector3.zero, rotationTime).From().SetEase(Ease.OutElastic, mmAmplitude, mmPeriod); // Elastic bounce out zoomy thign

        logoBackground.IsVisible = true;
    }

 

    public void GrowAndFadeOut()
    {
        whiteCover.Opacity = 0;
        whiteCover.IsVisible = true;
        whiteIn.Play();
    }

    public void MainMoveOut()
    {
        StartCoroutine(MoveToChar());
    }

    IEnumerator MoveToChar()
    {
        DLog.Log("Move to char 1");
        // MoveToChar2 returns the object to the position saved here, so MainMoveIn should follow a
        // MainMoveOut.
        origLocalPos = transform.localPosition;
        transform.DOLocalMove(Vector3.zero, 0.25f);
        yield return new WaitForSeconds(0.25f);

        lockRotation = true;
        tweenDone = false;

        iTween.RotateTo(this.gameObject, Vector3.zero, 0.15f);
    }

    public void MainMoveIn()
    {
        StartCoroutine(MoveToChar2());
    }

    IEnumerator MoveToChar2()
    {
        DLog.Log("Move to char 2");

        iTween.MoveTo(this.gameObject, iTween.Hash("position", origLocalPos, "time", 0.5f, "islocal", true));

        yield return new WaitForSeconds(0.5f);
        // Spinning resumes only after the 0.5-second move has finished.
        lockRotation = false;
        tweenDone = true;
    }
}
