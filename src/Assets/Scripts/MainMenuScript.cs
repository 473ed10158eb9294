/*
 * Prepares the menu scene: Start makes linear easing the iTween default, and MenuIntro stops
 * camera tracking, parks the camera at the origin, shows the character and hides the HUD, or, when
 * the menu is skipped, raises GenderChanged(1) and hides the menu root.
 */
using UnityEngine;

public class MainMenuScript : MonoBehaviour {

	public mainMenuState mmState;
	public static bool Restart;
	public static bool FasterRestart;
	public Transform character;

	public GameEvents events;
	public Transform[] cameraPoints;

	public Transform mainCamera;

	public dfSprite mainMenuRoot;

	public dfSprite HUD;
	public dfSprite settingsGroup;



	void Start()
	{

		iTween.Init(this.gameObject);

		iTween.Defaults.easeType = iTween.EaseType.linear;

	}
	

	public void MenuIntro() {

		mainCamera.GetComponent<FollowCamera>().tracking = false;

		mainCamera.position = new Vector3 (0, 0, -10);

		character.gameObject.SetActive (true);

		HUD.Opacity = 0;

		if (AppOptions.skipMainMenuStatic) {

			DLog.Log ("Calling events from main menu script");
			events.GenderChanged(1);
			mainMenuRoot.IsVisible = false;

		}
	}
}
