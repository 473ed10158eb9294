/*
 * Turns gamepad input from InControl into focus moves and clicks on df GUI menu controls, and
 * routes the Escape key to a back, pause or popup-close action chosen by MenuState.mState. Update
 * runs each frame. While player controls are off and AppOptions.controls is 1, it reads the active
 * device and sends at most one direction to KeyDown or one press to OnClick per frame. Unscaled
 * timers throttle both, so a held stick or button does not fire every frame. KeyDown moves focus
 * along each control's ControlNavigation links, tries fallback links when focus does not change,
 * and tweens the store scroll panels with DOTween. Two coroutines clear the blocked and
 * ignoreInput flags after a real-time delay.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using InControl;
using DG.Tweening;

public class InControlInputAdapter : MonoBehaviour {
	/// <summary>
	/// Minimum seconds of unscaled time between accepted presses. OnClick only acts once
	/// buttonTimer has reached this value.
	/// </summary>
	public float clickTimeout = 0.4f;
	/// <summary>
	/// Minimum seconds between accepted direction steps. At 0.1 a held stick moves focus at most
	/// about ten times per second.
	/// </summary>
	public float moveTimeout = 0.1f;
	/// <summary>
	/// Set by an accepted click or a gameplay pause, and cleared by BlockFastChange one real second
	/// later. While it is set, a held button cannot trigger again.
	/// </summary>
	private bool blocked = false;
	/// <summary>
	/// While true, OnClick and KeyDown both do nothing. It is public static, so any code can
	/// suspend menu input.
	/// </summary>
	public static bool blockPresses = false;
	/// <summary>
	/// While true, Update skips menu navigation. It is set after Action2 or LeftTrigger and cleared
	/// by IgnoreFastChange half a second later.
	/// </summary>
	public static bool ignoreInput = false;
	public PlayerControl pc;
	public pauseButton pauseButton;
	public GameEvents events;
	private bool canPressAgain = false;
	/// <summary>
	/// Threshold a direction axis must reach to count as a step. With 0.5, X of 0.6 counts as
	/// right, while X of 0.3 with Y of -0.7 counts as down.
	/// </summary>
	public float deadzone = 0.5f;
	private int frameCount = 0;
	private dfControl activeControl;

	/// <summary>
	/// Unscaled seconds since the last accepted direction step. Update adds to it and KeyDown
	/// resets it to zero.
	/// </summary>
	private float timer = 0;
	/// <summary>
	/// Unscaled seconds since the last accepted click. Update adds to it and OnClick resets it to
	/// zero.
	/// </summary>
	private float buttonTimer = 0;
	public bool FocusOnStart;
	public bool FocusOnMouseEnter;
	public dfButton mmBackButton;
    public dfButton scoreBackButton;
	public dfScrollPanel goldStoreScroll;
    public dfScrollPanel itemStoreScroll;
	WaitForSeconds wfs = new WaitForSeconds (1f);
	/// <summary>
	/// Cached wait objects can be yielded repeatedly without allocating a new one on each wait.
	/// </summary>
	WaitForSeconds wfs2 = new WaitForSeconds (0.1f);
	/// <summary>
	/// The InControl active device, refreshed on each frame in which menu navigation runs.
	/// </summary>
	private InputDevice device;

	/// <summary>
	/// Accepts a press only when clickTimeout has passed and neither block flag is set. Setting
	/// blocked and starting BlockFastChange means a button held through the timeout still cannot
	/// click again within one real second.
	/// </summary>
	void OnClick () {
		if (buttonTimer >= clickTimeout && !blockPresses && !blocked) { 
			blocked = true;
			StartCoroutine (BlockFastChange ());
			buttonTimer = 0f;
			DLog.Log ("Active control name: " + dfGUIManager.ActiveControl.gameObject.name);
			// Chooses the event by control type. Listboxes get a mouse-down, controls whose
			// ControlNavigation has useOnClick get OnClick, and all others get a mouse-down. Any
			// non-listbox active control is expected to carry a ControlNavigation, because
			// useOnClick is read from it.
			if(dfGUIManager.ActiveControl is dfListbox) {
				DLog.Log ("Listbox detected");
				dfGUIManager.ActiveControl.gameObject.GetComponent<dfControl> ().OnMouseDown (new dfMouseEventArgs (dfGUIManager.ActiveControl));
			} else if (dfGUIManager.ActiveControl.gameObject.GetComponent<ControlNavigation> ().useOnClick) {
				DLog.Log ("Clicked!", Color.green);
				dfGUIManager.ActiveControl.gameObject.GetComponent<dfControl> ().OnClick (new dfMouseEventArgs (dfGUIManager.ActiveControl));
			} else {
				DLog.Log ("Calling mouse down");
				dfGUIManager.ActiveControl.gameObject.GetComponent<dfControl> ().OnMouseDown (new dfMouseEventArgs (dfGUIManager.ActiveControl));
			}
		}
	}

	/// <summary>
	/// Handles one direction step per moveTimeout. The timer resets only when a step is accepted,
	/// so a held stick repeats at that interval. The method reads dfGUIManager.ActiveControl
	/// throughout and expects it to be set.
	/// </summary>
	void KeyDown(KeyCode kc) {
		if (timer >= moveTimeout && !blockPresses) {
			timer = 0f;
			if (dfGUIManager.ActiveControl.gameObject != null) {
				DLog.Log ("KeyDown with active controL: " + dfGUIManager.ActiveControl.gameObject.name);
			} else {
				DLog.Log ("KeyDown with null active control object");
			}
			switch (kc) {
			case KeyCode.LeftArrow:
				// Listboxes ignore left and right here. Sliders get the key forwarded, so their
				// value changes instead of focus moving.
				if(dfGUIManager.ActiveControl is dfListbox) {
					DLog.Log ("Listbox detected");
				} else if (dfGUIManager.ActiveControl is dfSlider) {
					dfGUIManager.ActiveControl.gameObject.GetComponent<dfSlider> ().OnKeyDown (new dfKeyEventArgs (dfGUIManager.ActiveControl, KeyCode.LeftArrow, false, false, false));
				} else {
					DLog.Log ("Looking for CN component");
					ControlNavigation cn = dfGUIManager.ActiveControl.gameObject.GetComponent<ControlNavigation> ();
					if (cn != null) {
						// Remembered so later steps can tell whether Focus actually moved. A
						// target that does not take focus leaves ActiveControl unchanged.
						dfControl startActive = dfGUIManager.ActiveControl;
						DLog.Log("Found cn component on: " + dfGUIManager.ActiveControl.name);
						// Multi-buttons ask PickMenuLeft for a target, retry with the third flag
						// set and then the fourth flag set, and each retry runs only if focus is
						// still on the starting control.
						if (cn.isMultiBtn) {
							DLog.Log ("Multibtn");
							MultiMenuButton.PickMenuLeft (MenuState.mState, cn.isCont, false, false).Focus ();
							DLog.Log ("Active: " + dfGUIManager.ActiveControl.name);
							if (dfGUIManager.ActiveControl == startActive) {
								DLog.Log("Trying first multibtn selection");
								DLog.Log ("Returning: " + MultiMenuButton.PickMenuLeft (MenuState.mState, cn.isCont, true, false).name);
								MultiMenuButton.PickMenuLeft (MenuState.mState, cn.isCont, true, false).Focus ();
								if (dfGUIManager.ActiveControl == startActive) {
									DLog.Log("Trying 2nd multibtn selection");
									DLog.Log ("Returning: " + MultiMenuButton.PickMenuLeft (MenuState.mState, cn.isCont, false, true).name);
									MultiMenuButton.PickMenuLeft (MenuState.mState, cn.isCont, false, true).Focus ();
								}
							}
						} else if (cn.SelectOnLeft != null) {
							// Each Focus call is wrapped, so a null or failing target is logged
							// and the remaining steps still run.
							DLog.Log ("Left Arrow, selecting: " + cn.SelectOnLeft.name, Color.magenta);
							try {
								cn.SelectOnLeft.Focus ();
							} catch (System.Exception ex) {
								DLog.Log ("Exception: " + ex);
							}

							// left scroll to top exit menu
							if (MenuState.mState == ActiveMenu.ItemStore) {
								// In the item store, when the newly focused control is not the
								// exit, gold, video or premium button, the panel snaps back to the
								// top over 0.2 seconds. CompleteAll first finishes running tweens
								// so the new one starts from a settled position. The
								// "scrollupexit" id stops a second snap from starting while one is
								// running.
								if (!DOTween.IsTweening ("scrollupexit", false) && dfGUIManager.ActiveControl.name != "StoreButton-Exit" && dfGUIManager.ActiveControl.name != "Button-GetMoreGold" && dfGUIManager.ActiveControl.name != "Button-VideoAds" && dfGUIManager.ActiveControl.name != "PremiumGetButton") {
									DOTween.CompleteAll (false);
									if (itemStoreScroll.ScrollPosition.y != 0) {
										DOTween.To (() => itemStoreScroll.ScrollPosition, x => itemStoreScroll.ScrollPosition = x, new Vector2 (0, 0), 0.2f).SetOptions (AxisConstraint.Y, true).SetId ("scrollupexit");
									}
								}
							} else if (MenuState.mState == ActiveMenu.GoldStore && !DOTween.IsTweening ("scrollupexit", false) && dfGUIManager.ActiveControl.name != "Button-Exit") {
								// Same snap-to-top for the gold store, where only the exit button
								// is excluded.
								DOTween.CompleteAll (false);
								if (goldStoreScroll.ScrollPosition.y != 0) {
									DOTween.To (() => goldStoreScroll.ScrollPosition, x => goldStoreScroll.ScrollPosition = x, new Vector2 (0, 0), 0.2f).SetOptions (AxisConstraint.Y, true).SetId ("scrollupexit");
								}
							}

							// Falls back to SelectOnLeftState2 and then SelectOnLeftState3, each
							// only while focus still has not moved. An extra link is therefore
							// used only when every earlier one failed to take focus.
							if (dfGUIManager.ActiveControl == startActive) {
								try {
									cn.SelectOnLeftState2.Focus ();
								} catch (System.Exception ex) {
									DLog.Log ("Exception: " + ex);
								}
							}

							if (dfGUIManager.ActiveControl == startActive) {
								try {
									cn.SelectOnLeftState3.Focus ();
								} catch (System.Exception ex) {
									DLog.Log ("Exception: " + ex);
								}
							}
						} else if (!cn.ignoreNull) {
							// A missing link is logged as an error unless ignoreNull marks it as
							// expected for this control.
							DLog.LogError ("SelectOnLeft is null for " + dfGUIManager.ActiveControl.name);
						}
					} else {
						DLog.LogError ("No control nav component found on " + dfGUIManager.ActiveControl.name);
					}
				}
				break;
			// Right mirrors left. PickMenuRight takes a single retry flag, and there is a fourth
			// fallback link, SelectOnRightState4.
			case KeyCode.RightArrow:
				if(dfGUIManager.ActiveControl is dfListbox) {
					DLog.Log ("Listbox detected");
				} else if (dfGUIManager.ActiveControl is dfSlider) {
					dfGUIManager.ActiveControl.gameObject.GetComponent<dfSlider> ().OnKeyDown (new dfKeyEventArgs (dfGUIManager.ActiveControl, KeyCode.RightArrow, false, false, false));
				} else {
					ControlNavigation cn = dfGUIManager.ActiveControl.gameObject.GetComponent<ControlNavigation> ();
					if (cn != null) {
						dfControl startActive = dfGUIManager.ActiveControl;
						// The second pick, with the flag set, runs only when the first left focus
						// on the starting control.
						if (cn.isMultiBtn) {
							MultiMenuButton.PickMenuRight (MenuState.mState, cn.isCont, false).Focus ();
							if (dfGUIManager.ActiveControl == startActive) {
								MultiMenuButton.PickMenuRight (MenuState.mState, cn.isCont, true).Focus ();
							}
						} else if (cn.SelectOnRight != null) {
							DLog.Log ("Right Arrow, selecting: " + cn.SelectOnRight.name, Color.magenta);
							try {
								cn.SelectOnRight.Focus ();
							} catch (System.Exception ex) {
								DLog.Log ("Exception: " + ex);
							}

							// scroll to top ui
							if (MenuState.mState == ActiveMenu.ItemStore) {
								if (!DOTween.IsTweening ("scrollupexit", false) && dfGUIManager.ActiveControl.name != "StoreButton-Exit" && dfGUIManager.ActiveControl.name != "Button-GetMoreGold" && dfGUIManager.ActiveControl.name != "Button-VideoAds" && dfGUIManager.ActiveControl.name != "PremiumGetButton") {
									DOTween.CompleteAll (false);
									if (itemStoreScroll.ScrollPosition.y != 0) {
										DOTween.To (() => itemStoreScroll.ScrollPosition, x => itemStoreScroll.ScrollPosition = x, new Vector2 (0, 0), 0.2f).SetOptions (AxisConstraint.Y, true).SetId ("scrollupexit");
									}
								}
							} else if (MenuState.mState == ActiveMenu.GoldStore && !DOTween.IsTweening ("scrollupexit", false) && dfGUIManager.ActiveControl.name != "Button-Exit") {
								DOTween.CompleteAll (false);
								if (goldStoreScroll.ScrollPosition.y != 0) {
									DOTween.To (() => goldStoreScroll.ScrollPosition, x => goldStoreScroll.ScrollPosition = x, new Vector2 (0, 0), 0.2f).SetOptions (AxisConstraint.Y, true).SetId ("scrollupexit");
								}
							}

							// Fallback links run in order and stop as soon as focus leaves the
							// starting control.
							if (dfGUIManager.ActiveControl == startActive) {
								DLog.Log ("Right Arrow, selecting state 2: " + cn.SelectOnRight.name, Color.cyan);
								try {
									cn.SelectOnRightState2.Focus ();
								} catch (System.Exception ex) {
									DLog.Log ("Exception: " + ex);
								}
							}

							if (dfGUIManager.ActiveControl == startActive) {
								DLog.Log ("Right Arrow, selecting state 3: " + cn.SelectOnRight.name, Color.green);
								try {
									cn.SelectOnRightState3.Focus ();
								} catch (System.Exception ex) {
									DLog.Log ("Exception: " + ex);
								}
							}

							// Last fallback for the right direction. If it also fails, focus stays
							// put and nothing further happens.
							if (dfGUIManager.ActiveControl == startActive) {
								DLog.Log ("Right Arrow, selecting state 4: " + cn.SelectOnRight.name, Color.green);
								try {
									cn.SelectOnRightState4.Focus ();
								} catch (System.Exception ex) {
									DLog.Log ("Exception: " + ex);
								}
							}
						} else if (!cn.ignoreNull) {	
							DLog.LogError ("SelectOnRight null for " + dfGUIManager.ActiveControl.name);
						}
					} else {
						DLog.LogError ("No control nav component found on " + dfGUIManager.ActiveControl.name);
					}
				}
				break;
			case KeyCode.UpArrow:
				DLog.Log ("Menu state in up arrow: " + MenuState.mState.ToString (), Color.cyan);
				// In the stores, Up both scrolls the panel and moves focus. A press that arrives
				// while a "scrollup" tween is running is ignored entirely, though the step still
				// reset the timer.
				if (MenuState.mState == ActiveMenu.ItemStore) {
					if (!DOTween.IsTweening ("scrollup", false)) {
						// Scrolls up 210 units only when y is at least 158 and the focused control
						// is not one of the fixed header buttons. Example: at y 368 the tween
						// targets 158, while at y 100 only focus moves.
						if (itemStoreScroll.ScrollPosition.y >= 158 && dfGUIManager.ActiveControl.name != "StoreButton-Exit" && dfGUIManager.ActiveControl.name != "Button-GetMoreGold" && dfGUIManager.ActiveControl.name != "Button-VideoAds" && dfGUIManager.ActiveControl.name != "PremiumGetButton") {
							DOTween.To (() => itemStoreScroll.ScrollPosition, x => itemStoreScroll.ScrollPosition = x, new Vector2 (itemStoreScroll.ScrollPosition.x, itemStoreScroll.ScrollPosition.y - 210), 0.2f).SetOptions (AxisConstraint.Y, true).SetId ("scrollup");
						}
						if (dfGUIManager.ActiveControl.gameObject.GetComponent<ControlNavigation> ().SelectOnUp != null) {
							dfGUIManager.ActiveControl.gameObject.GetComponent<ControlNavigation> ().SelectOnUp.Focus ();
						}
					}
				} else if (MenuState.mState == ActiveMenu.GoldStore || MenuState.mState == ActiveMenu.GoldStoreConfirm) {
					// In the gold store, Up does nothing in the confirm state, on the exit button,
					// or while scrolling.
					if (!DOTween.IsTweening ("scrollup", false) && dfGUIManager.ActiveControl.name != "Button-Exit" && MenuState.mState != ActiveMenu.GoldStoreConfirm) {
						// Example: at y 412 the tween targets 202, while at y 201 focus moves
						// without scrolling.
						if (goldStoreScroll.ScrollPosition.y >= 202) {
							DOTween.To (() => goldStoreScroll.ScrollPosition, x => goldStoreScroll.ScrollPosition = x, new Vector2 (goldStoreScroll.ScrollPosition.x, goldStoreScroll.ScrollPosition.y - 210), 0.2f).SetOptions (AxisConstraint.Y, true).SetId ("scrollup");
						}
						if (dfGUIManager.ActiveControl.gameObject.GetComponent<ControlNavigation> ().SelectOnUp != null) {
							dfGUIManager.ActiveControl.gameObject.GetComponent<ControlNavigation> ().SelectOnUp.Focus ();
						}
					}
				} else if(dfGUIManager.ActiveControl is dfListbox || dfGUIManager.ActiveControl is dfScrollPanel) {
					DLog.Log ("Listbox detected");
					dfGUIManager.ActiveControl.OnKeyDown(new dfKeyEventArgs(dfGUIManager.ActiveControl, KeyCode.UpArrow, false, false, false));
				} else {
					ControlNavigation cn = dfGUIManager.ActiveControl.gameObject.GetComponent<ControlNavigation> ();
					if (cn != null) {
						if (cn.SelectOnUp != null) {
							dfControl startActive = dfGUIManager.ActiveControl;
							try {
								dfGUIManager.ActiveControl.gameObject.GetComponent<ControlNavigation> ().SelectOnUp.Focus ();
							} catch (System.Exception ex) {
								DLog.Log ("Exception: " + ex);
							}

							// Same fallback chain as left and right: each alternate link is tried
							// only if focus has not moved yet.
							if (dfGUIManager.ActiveControl == startActive) {
								try {
									cn.SelectOnUpState2.Focus ();
								} catch (System.Exception ex) {
									DLog.Log ("Exception: " + ex);
								}
							}

							if (dfGUIManager.ActiveControl == startActive) {
								try {
									cn.SelectOnUpState3.Focus ();
								} catch (System.Exception ex) {
									DLog.Log ("Exception: " + ex);
								}
							}
						}
					} else {
						DLog.LogError ("CN is null for: " + dfGUIManager.ActiveControl.name);
					}
				}
				break;
			case KeyCode.DownArrow:
				DLog.Log ("Menu state in down arrow: " + MenuState.mState.ToString (), Color.cyan);
				// Item store Down is blocked only on the exit button and during a running
				// "scrolldown" tween.
				if (MenuState.mState == ActiveMenu.ItemStore) {
					DLog.Log ("Menu state in down arrow INSIDE if statement: " + MenuState.mState.ToString (), Color.cyan);
					if (!DOTween.IsTweening ("scrolldown", false) && dfGUIManager.ActiveControl.name != "StoreButton-Exit") {
						// Scrolls down 210 units when y is at most 420. Example: from 420 the
						// tween targets 630, while at 421 only focus moves.
						if (itemStoreScroll.ScrollPosition.y <= 420) {
							DOTween.To (() => itemStoreScroll.ScrollPosition, x => itemStoreScroll.ScrollPosition = x, new Vector2 (itemStoreScroll.ScrollPosition.x, itemStoreScroll.ScrollPosition.y + 210), 0.2f).SetOptions (AxisConstraint.Y, true).SetId ("scrolldown");
						}

						if (dfGUIManager.ActiveControl.gameObject.GetComponent<ControlNavigation> ().SelectOnDown != null) {
							dfGUIManager.ActiveControl.gameObject.GetComponent<ControlNavigation> ().SelectOnDown.Focus ();
						}
					}
				} else if (MenuState.mState == ActiveMenu.GoldStore || MenuState.mState == ActiveMenu.GoldStoreConfirm) {
					DLog.Log ("Menu state in down arrow INSIDE if statement: " + MenuState.mState.ToString (), Color.cyan);
					// Gold store Down follows the item store rule, plus a block in the confirm
					// state.
					if (!DOTween.IsTweening ("scrolldown", false) && dfGUIManager.ActiveControl.name != "Button-Exit" && MenuState.mState != ActiveMenu.GoldStoreConfirm) {
						if (goldStoreScroll.ScrollPosition.y <= 420) {
							DOTween.To (() => goldStoreScroll.ScrollPosition, x => goldStoreScroll.ScrollPosition = x, new Vector2 (goldStoreScroll.ScrollPosition.x, goldStoreScroll.ScrollPosition.y + 210), 0.2f).SetOptions (AxisConstraint.Y, true).SetId ("scrolldown");
						}

						if (dfGUIManager.ActiveControl.gameObject.GetComponent<ControlNavigation> ().SelectOnDown != null) {
							dfGUIManager.ActiveControl.gameObject.GetComponent<ControlNavigation> ().SelectOnDown.Focus ();
						}
					}
				} else if(dfGUIManager.ActiveControl is dfListbox || dfGUIManager.ActiveControl is dfScrollPanel) {
					// The key is forwarded so the list or panel moves its own selection or scroll
					// position.
					DLog.Log ("Listbox detected");
					dfGUIManager.ActiveControl.OnKeyDown(new dfKeyEventArgs(dfGUIManager.ActiveControl, KeyCode.DownArrow, false, false, false));
				} else {
					ControlNavigation cn = dfGUIManager.ActiveControl.gameObject.GetComponent<ControlNavigation> ();
					if (cn != null) {
						if (cn.SelectOnDown != null) {
							dfControl startActive = dfGUIManager.ActiveControl;
							try {
								dfGUIManager.ActiveControl.gameObject.GetComponent<ControlNavigation> ().SelectOnDown.Focus ();
							} catch (System.Exception ex) {
								DLog.Log ("Exception: " + ex);
							}

							// Alternate down links run only while focus still sits on the starting
							// control.
							if (dfGUIManager.ActiveControl == startActive) {
								try {
									cn.SelectOnDownState2.Focus ();
								} catch (System.Exception ex) {
									DLog.Log ("Exception: " + ex);
								}
							}

							if (dfGUIManager.ActiveControl == startActive) {
								try {
									cn.SelectOnDownState3.Focus ();
								} catch (System.Exception ex) {
									DLog.Log ("Exception: " + ex);
								}
							}
						}
					} else {
						DLog.LogError ("CN is null for: " + dfGUIManager.ActiveControl.name);
					}
				}
				break;
			}
		}
	}

	private IEnumerator ScrollHack(dfScrollPanel scroll) {
		yield return wfs2;
		scroll.ScrollPosition = new Vector2 (scroll.ScrollPosition.x, scroll.ScrollPosition.y + (1f));
		yield return wfs2;
		scroll.ScrollPosition = new Vector2 (scroll.ScrollPosition.x, scroll.ScrollPosition.y - (1f));
		scroll.Invalidate ();
	}

	/// <summary>
	/// Escape is checked every frame, whatever the control scheme. The branch order decides the
	/// action: quit from the main menu, press the main-menu back button from its submenus, press
	/// the score back button on the score screen, toggle pause in play or while paused, and
	/// otherwise close the popup for the current state.
	/// </summary>
	void Update () {
		if (Input.GetKeyDown (KeyCode.Escape)) {
			DLog.Log("Back button detected");
			if(MenuState.mState == ActiveMenu.MainMenu) {
				DLog.Log ("Quitting app");
				Application.Quit ();
			} else if(MenuState.mState == ActiveMenu.Mode || MenuState.mState == ActiveMenu.Controls || MenuState.mState == ActiveMenu.Character || MenuState.mState == ActiveMenu.Ability || MenuState.mState == ActiveMenu.LevelSelect) {
				// The back button gets a synthetic mouse-down whose source is this object's
				// dfControl.
				mmBackButton.OnMouseDown(new dfMouseEventArgs(GetComponent<dfControl>()));
			} else if(MenuState.mState == ActiveMenu.Score) {
                scoreBackButton.OnMouseDown(new dfMouseEventArgs(GetComponent<dfControl>()));
            } else if(pc.controlsEnabled) {
				pauseButton.PauseGame ();
			} else if(pauseButton.isPaused) {
				pauseButton.PauseGame ();
			} else{
				DLog.Log ("PopupClose event in state: " + MenuState.mState);
				events.PopupClose(MenuState.mState);
			}
		}

		// Unscaled time keeps both timers advancing when Time.timeScale is zero, as it may be in
		// paused menus.
		if (AppOptions.controls == 1 && !ignoreInput && !pc.controlsEnabled) {
			timer += Time.unscaledDeltaTime;
			buttonTimer += Time.unscaledDeltaTime;

			device = InControl.InputManager.ActiveDevice;

			// The touch device is left to touch handling. The timers have already advanced, so the
			// next gamepad input is not delayed.
			if (device == TouchManager.Device) {
				return;
			}

			// Priority is right, left, up, down, then buttons, and only one input is handled per
			// frame. A diagonal with X at or above deadzone goes right even when Y is larger.
			if (device.Direction.X >= deadzone) {
				KeyDown (KeyCode.RightArrow);
			} else if (device.Direction.X <= -deadzone) {
				KeyDown (KeyCode.LeftArrow);
			} else if (device.Direction.Y >= deadzone) {
				KeyDown (KeyCode.UpArrow);
			} else if (device.Direction.Y <= -deadzone) {
				KeyDown (KeyCode.DownArrow);
			} else if (InputManager.ActiveDevice.GetControl (InputControlType.Action1) || InputManager.ActiveDevice.GetControl (InputControlType.RightTrigger)) {
				OnClick ();
			} else if (InputManager.ActiveDevice.GetControl (InputControlType.Action2) || InputManager.ActiveDevice.GetControl (InputControlType.LeftTrigger)) {
				DLog.Log ("Action2 pressed in InputAdapter");
				events.PopupClose (MenuState.mState);
				ignoreInput = true;
				StartCoroutine (IgnoreFastChange ());
			}
		} else if(AppOptions.controls == 1 && pc.controlsEnabled) {
			// During play, the Command button toggles pause. The blocked flag keeps a held button
			// from toggling pause again for one real second.
			if (InputManager.ActiveDevice.GetControl (InputControlType.Command) && !blocked) {
				blocked = true;
				StartCoroutine (BlockFastChange ());
				pauseButton.PauseGame();
			}
		}
	}

	/// <summary>
	/// Waits one second of realtimeSinceStartup, which timeScale does not affect, yielding a frame
	/// at a time, then clears blocked. Both callers start it only when blocked was false, so one
	/// instance runs at a time.
	/// </summary>
	private IEnumerator BlockFastChange() {
		float endingTime = Time.realtimeSinceStartup + 1f;
		while (Time.realtimeSinceStartup < endingTime) {
			yield return null;
		}
		blocked = false;
	}

	/// <summary>
	/// Same real-time wait for half a second, after which ignoreInput is cleared and menu
	/// navigation in Update resumes.
	/// </summary>
	private IEnumerator IgnoreFastChange() {
		float endingTime = Time.realtimeSinceStartup + 0.5f;
		while (Time.realtimeSinceStartup < endingTime) {
			yield return null;
		}
		ignoreInput = false;
	}
}
