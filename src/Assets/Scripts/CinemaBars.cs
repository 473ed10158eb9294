/*
 * Drives two letterbox bars. A delayed setup stores each bar's resting position as the end of its
 * slide-in tween, sets start points off-screen and hides both bars. MoveIn shows them at full
 * opacity and plays the slide-in tweens, and MoveOut plays the separate float tweens.
 * MoveOutTweensDone or Disable then hide both bars. MoveIn relies on SetupTarget having filled the
 * tween endpoints first.
 */
using System.Collections;
using UnityEngine;

public class CinemaBars : MonoBehaviour
{
    public dfSprite topBar;
    public dfSprite bottomBar;
    private Vector3 topBarPos;
    private Vector3 bottomBarPos;

    public dfTweenFloat topBarOut;
    public dfTweenFloat bottomBarOut;
    public dfTweenVector3 topBarIn;
    public dfTweenVector3 bottomBarIn;
    private GameplayManager gm;

    private void Start()
    {
        gm = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<GameplayManager>();
        DLog.Log("Screen height = " + Screen.height);
        StartCoroutine(SetupTarget());        
    }

    IEnumerator SetupTarget()
    {
        // The bars are measured and positioned only after this 0.3 second wait, not on the first
        // frame.
        yield return new WaitForSeconds(0.3f);
        topBar.Width = Screen.width + 200;
        bottomBar.Width = Screen.width + 200;
        topBarPos = topBar.Position; //reset position
        bottomBarPos = bottomBar.Position; //reset position
        DLog.Log("Top bar pos: " + topBar.Position);
        topBarIn.EndValue = topBarPos;
        bottomBarIn.EndValue = bottomBarPos;
        // The start point sits above half the screen height by four bar heights: a 720-pixel
        // screen and a 20-pixel bar give 360 + 80 = 440, and the bottom bar mirrors this at -440.
        topBarIn.StartValue = new Vector3(topBar.Position.x, Screen.height / 2 + (topBar.Height * 4), topBar.Position.z);
        bottomBarIn.StartValue = new Vector3(bottomBar.Position.x, -(Screen.height / 2) - (bottomBar.Height * 4), bottomBar.Position.z);
        topBar.gameObject.SetActive(false);
        bottomBar.gameObject.SetActive(false);        
    }

    public void MoveIn()
    {
        DLog.Log("Moving in cinema bars");
        topBar.gameObject.SetActive(true);
        bottomBar.gameObject.SetActive(true);
        topBar.Opacity = 1f;
        bottomBar.Opacity = 1f;

        topBarIn.Play();
        bottomBarIn.Play();
    }

    public void MoveOut()
    {
        topBarOut.Play();
        bottomBarOut.Play();
    }

    public void MoveOutTweensDone()
    {
        topBar.gameObject.SetActive(false);
        bottomBar.gameObject.SetActive(false);
    }

    public void Disable()
    {
        topBar.gameObject.SetActive(false);
        bottomBar.gameObject.SetActive(false);
    }
}
