// The in-game HUD's entrances and exits: slides its groups (top left, top right, ability button, item slots) on and off screen with DOTween and keeps where the top-right group is (trHUDs).
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class HUDIntro : MonoBehaviour
{
	public dfControl hudRoot;		// the HUD's root sprite; the main menu fades it to 0
	public dfControl topLeft;		// hearts and score
	public dfControl topRight;		// coins, quests and pause; also shown over the menus
	public dfControl ability;		// the special ability button
	public dfControl items;			// the item slots
	public float moveTime = 0.5f;
	public float offScreen = 400f;	// how far past the screen edge a group waits when it is out
	public bool tutorial;			// set by the tutorial's exit: after this outro the HUD is switched off
	public trHUDstate trHUDs;		// where the top-right group is

	private const string tweenId = "HUD";
	private Vector3 topLeftPos, topRightPos, abilityPos, itemsPos;	// on-screen places, taken from the scene
	private bool placesTaken;

	void Awake()
	{
		TakePlaces();
		PutAllOut();
	}

	void TakePlaces()
	{
		if (placesTaken)
			return;
		placesTaken = true;
		if (topLeft != null) topLeftPos = topLeft.Position;
		if (topRight != null) topRightPos = topRight.Position;
		if (ability != null) abilityPos = ability.Position;
		if (items != null) itemsPos = items.Position;
	}

	// Top groups wait above the screen, bottom groups below it (Daikon Forge's y grows upwards).
	Vector3 OutPos(Vector3 inPos, bool top)
	{
		return inPos + new Vector3(0f, top ? offScreen : -offScreen, 0f);
	}

	void PutAllOut()
	{
		DOTween.Kill(tweenId);
		Place(topLeft, OutPos(topLeftPos, true), false);
		Place(topRight, OutPos(topRightPos, true), false);
		Place(ability, OutPos(abilityPos, false), false);
		Place(items, OutPos(itemsPos, false), false);
		trHUDs = trHUDstate.offscreen;
	}

	static void Place(dfControl c, Vector3 pos, bool visible)
	{
		if (c == null)
			return;
		c.Position = pos;
		c.IsVisible = visible;
	}

	static Tweener Move(dfControl c, Vector3 to, float time)
	{
		c.IsVisible = true;
		return DOTween.To(() => c.Position, x => c.Position = x, to, time).SetId(tweenId);
	}

	void MoveIn(dfControl c, Vector3 inPos)
	{
		if (c != null)
			Move(c, inPos, moveTime);
	}

	void MoveOut(dfControl c, Vector3 outPos)
	{
		if (c != null)
			Move(c, outPos, moveTime).OnComplete(() => c.IsVisible = false);
	}

	public void hudRootVisible()
	{
		if (hudRoot == null)
			return;
		hudRoot.IsVisible = true;
		hudRoot.Opacity = 1f;
	}

	// Start of play (also a restart, through ResetHUDTweens): the whole HUD comes in and the menu state is InGame.
	public void EnableHUD()
	{
		DLog.Log("HUD intro");
		MenuState.UpdateMenuState(ActiveMenu.InGame);	// a run is on: the back key pauses it
		gameObject.SetActive(true);
		TakePlaces();
		hudRootVisible();
		MoveIn(topLeft, topLeftPos);
		MoveIn(ability, abilityPos);
		MoveIn(items, itemsPos);
		TopRightIn();
	}

	// A restart: leftover HUD tweens are dropped, every group goes back out, then the intro plays again.
	public void ResetHUDTweens()
	{
		DLog.Log("HUD tweens reset");
		TakePlaces();
		PutAllOut();
		EnableHUD();
	}

	// Back to the main menu: the HUD is out of the way at once.
	public void GameResetHUD()
	{
		TakePlaces();
		PutAllOut();
	}

	public void TopRightIn()
	{
		if (topRight == null)
			return;
		TakePlaces();
		trHUDs = trHUDstate.movingin;
		Move(topRight, topRightPos, moveTime).OnComplete(() => trHUDs = trHUDstate.onscreen);
	}

	// The top-right group leaves and is hidden; a caller may wait for this coroutine.
	public IEnumerator TopRightVis()
	{
		if (topRight == null)
			yield break;
		TakePlaces();
		trHUDs = trHUDstate.movingout;
		Move(topRight, OutPos(topRightPos, true), moveTime).OnComplete(TopRightGone);
		while (trHUDs == trHUDstate.movingout)
			yield return null;
	}

	void TopRightGone()
	{
		topRight.IsVisible = false;
		trHUDs = trHUDstate.offscreen;
	}

	// The tutorial shows the HUD piece by piece.
	public void AbilityIn()
	{
		gameObject.SetActive(true);
		TakePlaces();
		hudRootVisible();
		MoveIn(ability, abilityPos);
	}

	public void ItemsIn()
	{
		gameObject.SetActive(true);
		TakePlaces();
		hudRootVisible();
		MoveIn(items, itemsPos);
	}

	// Death or the tutorial's exit: every group leaves.
	public void HUDOutro()
	{
		DLog.Log("HUD outro");
		TakePlaces();
		MoveOut(topLeft, OutPos(topLeftPos, true));
		MoveOut(ability, OutPos(abilityPos, false));
		MoveOut(items, OutPos(itemsPos, false));
		if (topRight != null)
		{
			trHUDs = trHUDstate.movingout;
			Move(topRight, OutPos(topRightPos, true), moveTime).OnComplete(OutroDone);
		}
		else
		{
			OutroDone();
		}
	}

	void OutroDone()
	{
		if (topRight != null)
			topRight.IsVisible = false;
		trHUDs = trHUDstate.offscreen;
		if (tutorial)
		{
			tutorial = false;
			gameObject.SetActive(false);
		}
	}
}
