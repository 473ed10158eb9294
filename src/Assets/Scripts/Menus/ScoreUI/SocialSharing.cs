// The score screen's share glue: shares the screenshot taken at the player's death to Facebook or Twitter and returns from the GIF share sheet; with no native share sheet here it logs what it would share.
using UnityEngine;

public class SocialSharing : MonoBehaviour
{
	public dfControl gifButtonBlock;	// the GIF share button's cover: interactive only while the score screen is up
	public PlayerHealth playerHealth;	// keeps the death screenshot
	public string shareText = "Look at my score!";

	public void ShareScreenshotFB()
	{
		Share("Facebook");
	}

	public void ShareScreenshotTwitter()
	{
		Share("Twitter");
	}

	// Back in the game from the GIF share sheet: the score screen takes the focus again.
	public void GifOutFromShare()
	{
		DLog.Log("[SocialSharing] back from the GIF share sheet");
		if (gifButtonBlock != null)
			gifButtonBlock.IsInteractive = true;
		MenuState.RevertMenuState();
	}

	void Share(string network)
	{
		Texture2D shot = Screenshot();
		if (shot == null)
		{
			DLog.LogWarning("[SocialSharing] no screenshot to share to " + network);
			return;
		}
		DLog.Log("[SocialSharing] would share a " + shot.width + "x" + shot.height + " screenshot to " + network + ": \"" + shareText + "\"");
	}

	Texture2D Screenshot()
	{
		if (playerHealth == null)
		{
			GameObject player = GameObject.FindGameObjectWithTag("Player");
			if (player != null)
				playerHealth = player.GetComponent<PlayerHealth>();
		}
		return playerHealth != null ? playerHealth.snapshot : null;
	}
}
