// The HUD's level counter: shows the current level's number and, when asked, announces the new level (or a swarm) for a few seconds.
using System.Collections;
using UnityEngine;

public class LevelLabel : MonoBehaviour
{
	public dfLabel levelLabel;		// the number in the HUD; the score screen reads it back
	public dfLabel announceLabel;	// the banner across the middle of the screen
	public string levelText = "Level";
	public string swarmText = "Swarm!";
	public float announceTime = 2f;

	private GameplayManager gm;
	private bool announcing, announcingSwarm;

	// level: the number to show; swarm: the level is a swarm; announce: put up the banner as well.
	public void UpdateLevel(int level, bool swarm, bool announce)
	{
		levelLabel.Text = level.ToString();
		DLog.Log("Level label: " + level + (swarm ? " (swarm)" : "") + (announce ? ", announced" : ""));
		if (!announce || announceLabel == null)
			return;
		if (!gameObject.activeInHierarchy)
			return;
		StopAllCoroutines();
		if (announcing)
			SetUp(announcingSwarm, false);
		StartCoroutine(Announce(swarm ? swarmText : levelText + " " + level, swarm));
	}

	IEnumerator Announce(string text, bool swarm)
	{
		if (gm == null)
		{
			GameObject scripts = GameObject.FindGameObjectWithTag("Scripts2");
			if (scripts != null)
				gm = scripts.GetComponent<GameplayManager>();
		}
		announceLabel.Text = text;
		announceLabel.Opacity = 1f;
		announceLabel.IsVisible = true;
		announcing = true;
		announcingSwarm = swarm;
		SetUp(swarm, true);
		yield return new WaitForSeconds(announceTime);
		announceLabel.IsVisible = false;
		SetUp(swarm, false);
		announcing = false;
	}

	// Other HUD labels (NotifierLabel) keep clear of the banner while it is up.
	void SetUp(bool swarm, bool up)
	{
		if (gm == null)
			return;
		if (swarm)
			gm.swarmLabelUp = up;
		else
			gm.levelLabelUp = up;
	}
}
