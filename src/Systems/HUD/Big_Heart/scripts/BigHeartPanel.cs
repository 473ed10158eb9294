/*
 * Fills a HUD heart in quarters as big-heart pickups arrive. The slot comes from the player's
 * heart count: 3 hearts fill heart4, 4 fill heart5 and 5 fill heart6. Each pickup moves
 * bigHeartCount to the next quarter sprite. On the fourth pickup, the player gains a heart and the
 * count resets, and reaching six hearts reports to the achievement manager. With six or more
 * hearts, a pickup is passed on as a heart pickup worth 2 instead.
 */
using UnityEngine;


using DarkTonic.MasterAudio;

public class BigHeartPanel : MonoBehaviour {

	public dfSprite heart4;

	public dfSprite heart5;

	public dfSprite heart6;

	private dfSprite currentHeart;

	public dfSprite bigHeart;

	public PlayerHealth ph;

	private int heartIndexToAdd;

	private int bigHeartCount;

	public GameEvents events;

	public AchievementManager am;

	[SoundGroup]
	public string heartGainSound;

	void OnEnable() {

		GameEvents.pickupBigHeart += HandleBigHeart;
		GameEvents.gameReset += HandleGameReset;

	}

	void OnDisable() {

		GameEvents.pickupBigHeart -= HandleBigHeart;

	}

	void HandleGameReset() {

		bigHeartCount = 0;

	}

	public void HandleBigHeart (int quant) {

		heartIndexToAdd = ph.enabledHearts.Length + 1;

		if (heartIndexToAdd < 7) {

			switch (heartIndexToAdd) {

			case 4:
			
				currentHeart = heart4;

				break;

			case 5:
			
				currentHeart = heart5;
				
				break;

			case 6:
			
				currentHeart = heart6;
				
				break;

			default:

				break;
			
			}


			bigHeartCount++;

			switch (bigHeartCount) {
			
			case 1:

				currentHeart.SpriteName = "gui_hud_heart_1";
					
				break;

			case 2:
			
				currentHeart.SpriteName = "gui_hud_heart_2";
					
				break;

			case 3:
			
				currentHeart.SpriteName = "gui_hud_heart_3";

				break;

			case 4:
			
				currentHeart.SpriteName = "gui_hud_heart_4";

				break;

			default:

				break;

			}

			if(bigHeartCount >= 4 && ph.enabledHearts.Length < 6){

				DLog.Log("Hit 4");
			
				MasterAudio.PlaySoundAndForget(heartGainSound);

				ph.HealthAdd();

				bigHeartCount = 0;

				if(ph.enabledHearts.Length == 6){

					am.FullHearts();

				}


			}

		} else {

			events.PickedUpHeart(2);

		}


	}
}
