/*
 * Drives the camera behind the main menu: a coroutine fades out, often swaps in another level,
 * jumps the camera to a random in-bounds spot and drifts it toward a camera point, then fades in.
 * StartMCP begins it unless the menu is skipped, and Stop or OnDisable ends it.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class MenuCameraPosition : MonoBehaviour 
{
	Vector3 camPos;
	Vector3 targetCamPos;

	public WizardTeleportArea area;
	public float waitSecs = 4;

	private Transform mainCamera;
	public Transform[] cameraPoints;

	public bool bCameraIntro = false;
	public Transform boundsTester;
	private bool safePos = false;
	private FollowCamera follow;
	internal bool fadingOut = false;
	private TileFadeOut changeLevel;
	private int currentLevel = 0;
	private bool testingLevel = false;

	bool firstTime = true;
	// Use this for initialization
	void Start () 
	{
		mainCamera = Camera.main.transform;
		follow = Camera.main.GetComponent<FollowCamera>();
		area = GameObject.FindGameObjectWithTag("GameField").GetComponent<WizardTeleportArea>();

	}

	public void StartMCP()
	{
		DLog.Log ("Am I starting MCP?");
		if (AppOptions.skipMainMenuStatic == false) {
			DLog.Log ("Yes I am");
			bCameraIntro = true;
			StartCoroutine ("CameraPosition");
				}
	}

	void OnDisable()
	{
		StopCoroutine ("CameraPosition");

	}
	
	void FindRandomPosition()
	{
		int emergency = 0;
		if (area == null) {
			area = GameObject.FindGameObjectWithTag ("GameField").GetComponent<WizardTeleportArea>();
		}
		if (follow == null) {
			follow = Camera.main.gameObject.GetComponent<FollowCamera>();
		}
		targetCamPos = camPos;
		int aintinfinite = 10;
		// aintinfinite starts at 10, forcing one pass; afterwards the loop repeats only while the
		// target is within 0.1 of the start, which the 1-unit check below already rules out.
		while (Vector3.Distance (camPos, targetCamPos) < 0.1f || aintinfinite <= 10) {
			aintinfinite++;
			while (safePos == false) {
				camPos.x = Random.Range (area.teleportArea.xMin, area.teleportArea.xMax);
				camPos.y = Random.Range (area.teleportArea.yMin, area.teleportArea.yMax);
				camPos.z = -10;
 
				safePos = true;
 
				if (camPos.x > follow.xMax || camPos.x < follow.xMin || camPos.y > follow.yMax || camPos.y < follow.yMin) {
					safePos = false;
				}
            }
			safePos = false;
			Camera.main.transform.position = camPos;
			
			while (safePos == false) {

				targetCamPos = cameraPoints[Random.Range(0,cameraPoints.Length)].position;

				// Keeps the target at least 1 unit from the start; cameraPoints must be non-empty
				// or the index throws.
				while(Vector3.Distance(camPos, targetCamPos) < 1) {

					targetCamPos = cameraPoints[Random.Range(0,cameraPoints.Length)].position;
				}

				safePos = true;


				if (targetCamPos.x > follow.xMax || targetCamPos.x < follow.xMin || targetCamPos.y > follow.yMax || targetCamPos.y < follow.yMin) {
					// After 11 out-of-bounds rejections the last target is accepted, so this loop
					// always ends.
					if (emergency <= 10) {
						safePos = false;
						emergency++;
					}
				}

			}
		}
		// The 10-second drift covers the fade-in and eight-second hold in CameraPosition.
		iTween.MoveTo(Camera.main.gameObject,iTween.Hash("position",targetCamPos,"time",10,"easetype",iTween.EaseType.linear));
	}

	IEnumerator CameraPosition()
	{
		iTween.Init(this.gameObject);
		FindRandomPosition ();
		iTween.CameraFadeAdd();
		while (bCameraIntro) {
			// The first pass just waits waitSecs; later passes fade to black over 1 second, with
			// fadingOut marking that for Stop.
			if (firstTime == false) {
				if (bCameraIntro == false) {
					yield break;
				}
				fadingOut = true;
				iTween.CameraFadeTo (iTween.Hash ("name", "CameraFade1", "amount", 1, "time", 1));
				yield return new WaitForSeconds (1.5f);
					
			} else {
				yield return new WaitForSeconds (waitSecs);
			}


			if (firstTime == false) {
				iTween.StopByName("CameraFade1");
			}
	
			if (bCameraIntro == false) {
				yield break;
			}
			if (firstTime == false) {
					// Integer Random.Range excludes the upper bound, giving 1 to 3, so two passes
					// in three change level.
					int rand = Random.Range (1, 4);

					if (rand > 1) {
						ChangeLevel ();
						
						yield return new WaitForSeconds (0.1f);
						
						FindRandomPosition ();
					} else {
						FindRandomPosition ();
					}

			}


			firstTime = false;
			fadingOut = false;
			iTween.CameraFadeTo(iTween.Hash("Name","CameraFade2","amount",0,"time",1));
			// Waits in one-second steps so clearing bCameraIntro ends the loop within about a
			// second.
			for (int i = 0; i < 8; i++) {
				if (bCameraIntro == false) {
					yield break;
				} else {
					yield return new WaitForSeconds (1);
				}
			}
			if (bCameraIntro == false) {
				yield return null;
			}
		}
	}
	public void ChangeLevel()
	{
		// Picks 1 to 4, different from the current level; currentLevel starts at 0, so the first
		// pick always stands.
		int lvlRNG = Random.Range (1,5);

		while (lvlRNG == currentLevel)
		{
			lvlRNG = Random.Range(1,5);
		}
		currentLevel = lvlRNG;

		changeLevel = GameObject.FindGameObjectWithTag ("Scripts2").GetComponent<TileFadeOut>();

		changeLevel.ResetLevel (lvlRNG);

		// Re-fetched so later positions sample whichever object holds the tag after the reset.
		area = GameObject.FindGameObjectWithTag ("GameField").GetComponent<WizardTeleportArea>();

	}

	public void Stop()
	{
		StopAllCoroutines ();
		bCameraIntro = false;
		// Clears a screen left dark when stopped between a fade-out and the next fade-in.
		if (fadingOut == true) {
			fadingOut = false;

			iTween.StopByName("CameraFade1");
			iTween.CameraFadeDestroy();
		}
	}

}
