/*
 * A pooled intro character walks to a spot, stops, opens a speech bubble above itself and types
 * out localized tutorial lines one character at a time. Each spawn reloads the strings, starts
 * pathing and runs IntroStoreTour, which plays the first line once the path completes. PlayDialog
 * and PlayHitDialog choose a string and hand it to Typewriter. Typewriter sizes the text to the
 * bubble, reveals it with a looping talk sound, can shake the label, and finally sets the
 * tutorial's okToProceed flag. Leave sends the character to a new target and can return it to the
 * pool.
 */
using PathologicalGames;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TeamUtility.IO;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class IntroOldManStore : MonoBehaviour{
	public dfSpriteAnimation tiltAnim, vpadAnim, stickAnim;
	public bool bStoreVisited;
	public bool solid;
	public Transform indicatorPrefab;
	private dfSprite indicatorSprite;
	public storeTrigger st;
	private Transform indicator;
	private dfFollowObject followScript;
	public dfGUIManager manager;
	public PathFindMod pathFindMod;
	public TargetMod targetMod;
	public float timeAvailable = 10f; // user input seconds to find the store - at bottom
	private Transform target; // the other side of oasis
	public AIController aicontrol;
	public Animator anim;
	public int level = 1;
	public GameObject spawnFX;
	public bool nextWave;
	public bool introStore;
	public int walkSeconds = 5;
	public int talkSeconds = 3;
	private GameplayManager gm;
	public bool atIntroSpot;
	public Transform speechBubble;
	private Transform speech;
	private dfSprite speechSprite;
	public dfTweenFloat flash;
	private float left;
	private dfLabel dialog;
	/// <summary>
	/// Gate for DialogSound: true while a talk sound is running; SoundPause sets it back to false
	/// so the next frame starts a new sound.
	/// </summary>
	private bool playSound;
	/// <summary>
	/// Zero means no bubble width has been recorded yet; later spawns reset a pooled bubble to this
	/// width before it expands again.
	/// </summary>
	private float originalWidth;
	private Tutorial tut;
	public float delaySound = 0.1f;
	private float textScale;
	/// <summary>
	/// Base label scale, restored before each measurement so that shrinking for one line does not
	/// add up across lines.
	/// </summary>
	private float origTextScale;
	private dfLabel lastLabel;
	/// <summary>
	/// Set by a backslash in Typewriter so that a following 'n' is treated as part of that escape.
	/// </summary>
	private bool escapeCharacter;

	[SoundGroup]
	public string talkSound;
	[SoundGroup]
	public string shakeSound;

	/// <summary>
	/// Localized lines keyed by integer id, filled from the DialogContainer found by the "Dict"
	/// tag.
	/// </summary>
	private Dictionary<int, string> textStrings;
	private string retrievedText;

	private string dialog1, dialog2, dialog3, dialog4, dialog5;
	private string dialogControls, dialog6, dialog7, dialog8, dialog9, dialog10, dialog11, dialog12, dialog13, dialog14, dialog15, dialog16, dialog17;

	private string hitDialog1, hitDialog2, hitDialog3;
	public Vector3 shakeAmount;
	public float shakeTime;
	public int shakeVibrato;
	public int shakeRandom;


	// Use this for initialization
	void Start(){
		// Both are looked up by tag, so the manager assigned in the inspector is replaced here.
		gm = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<GameplayManager>();
		manager = GameObject.FindGameObjectWithTag("UIManager").GetComponent<dfGUIManager>();
	}

	void OnSpawned(){
		// Runs on every pool spawn, so per-line state and strings are refreshed for each
		// appearance.
		tut = GameObject.FindGameObjectWithTag("Tutorial").GetComponent<Tutorial>();
		playSound = false;
		GetStrings();
		anim.SetInteger("Direction", 7);
		// RevertAnim puts Direction back to 0 after the transition, so the value 7 acts as a
		// one-shot trigger.
		StartCoroutine(RevertAnim("Direction"));
		nextWave = false;

		pathFindMod.StartPathing();
		StartCoroutine(IntroStoreTour());
	}

	void OnEnable(){
		// A language change reloads every line, so the next PlayDialog call shows the new
		// language.
		GameEvents.changedLanguage += GetStrings;
	}

	void OnDisable(){
		GameEvents.changedLanguage -= GetStrings;
	}

	void GetStrings(){
		// english text
		textStrings = GameObject.FindGameObjectWithTag("Dict").GetComponent<DialogContainer>().dialog;

		// TryGetValue sets retrievedText to null when an id is missing, so that dialog field
		// becomes null rather than keeping its old text.
		textStrings.TryGetValue(2340, out retrievedText);
		dialog1 = retrievedText;
		textStrings.TryGetValue(2355, out retrievedText);
		dialog2 = retrievedText;
		textStrings.TryGetValue(2360, out retrievedText);
		dialog3 = retrievedText;
		textStrings.TryGetValue(2370, out retrievedText); // 4 and below are intro tutorial, not keyable 
		dialog4 = retrievedText;
		textStrings.TryGetValue(2380, out retrievedText);
		dialog5 = retrievedText; 
		// Controls setting 1 reads id 2358, 2 reads 2357, and any other value reads 2356.
		textStrings.TryGetValue(AppOptions.controls == 1 ? 2358 : AppOptions.controls == 2 ? 2357 : 2356, out retrievedText); // the chosen controls' help, as the tutorial shows it
		dialogControls = retrievedText;
		textStrings.TryGetValue(2371, out retrievedText);
		dialog6 = retrievedText;
		textStrings.TryGetValue(2372, out retrievedText);
		dialog7 = retrievedText;
		textStrings.TryGetValue(2373, out retrievedText);
		dialog8 = retrievedText;
		textStrings.TryGetValue(2374, out retrievedText);
		dialog9 = retrievedText;
		textStrings.TryGetValue(2375, out retrievedText);
		dialog10 = retrievedText;
		textStrings.TryGetValue(2376, out retrievedText); // 11 and above are the nano tutorial ex9 keyable
		dialog11 = retrievedText;
		textStrings.TryGetValue(2377, out retrievedText);
		dialog12 = retrievedText;
		textStrings.TryGetValue(2378, out retrievedText);
		dialog13 = retrievedText;
		textStrings.TryGetValue(2379, out retrievedText);
		dialog14 = retrievedText;
		textStrings.TryGetValue(2380, out retrievedText);
		dialog15 = retrievedText;
		textStrings.TryGetValue(2381, out retrievedText);
		dialog16 = retrievedText;
		textStrings.TryGetValue(2385, out retrievedText);
		dialog17 = retrievedText;
		textStrings.TryGetValue(2391, out retrievedText);
		hitDialog1 = retrievedText; // 1st store bomb tutorial text
		textStrings.TryGetValue(2392, out retrievedText);
		hitDialog2 = retrievedText; // pick up tutorial text
		textStrings.TryGetValue(2393, out retrievedText);
		hitDialog3 = retrievedText; // store tutorial text
	}


	IEnumerator IntroStoreTour(){
		// Polls once per frame until the path finder reports the path complete.
		while(!pathFindMod.aiPathing.pathComplete){
			yield return null;
		}
		DLog.Log("Reached spot");
		pathFindMod.StopPathing();
		// Velocity is zeroed after pathing stops so the body does not keep sliding past the spot.
		GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		yield return new WaitForSeconds(0.5f);
		SpawnSpeech();
		atIntroSpot = true;
		// The bubble's width tween takes 0.5 s, so typing starts only after the bubble has fully
		// opened.
		yield return new WaitForSeconds(0.6f);
		PlayDialog(1);
	}

	/// <summary>
	/// Called by iTween on every update with the interpolated width.
	/// </summary>
	public void ExpandSpeechTween(float x){
		speechSprite.Width = x;
	}

	public void ContractSpeech(){
		speech.GetComponent<dfTweenFloat>().Play();
		// The 0.6 s wait in ContractSpeechTweenDone gives the contract tween time to play before
		// the bubble is cleared and despawned.
		StartCoroutine(ContractSpeechTweenDone());
	}

	public void SpawnSpeech(){
		DLog.Log("Spawning speech bubble");
		speech = (Transform)PoolBoss.Spawn(speechBubble, transform.position, Quaternion.identity, manager.transform);
		// Stored in slot 3 of the tutorial objects list so the gameplay manager can remove the
		// bubble.
		gm.tutorialObjs[3] = speech; // set this so we can clean up after tutorial
		dfFollowObject follow = speech.GetComponent<dfFollowObject>();
		speechSprite = speech.GetComponent<dfSprite>();
		if(originalWidth == 0){
			originalWidth = speechSprite.Width; // a speech bubble might come in here and expand because it's already been spawned and spawned again ***
		}
		else{
			speechSprite.Width = originalWidth;
		}
		dialog = speech.GetComponentInChildren<dfLabel>();
		dialog.TextAlignment = TextAlignment.Center;
		dialog.Height = 140f;
		follow.attach = gameObject;
		follow.enabled = true;
		left = speechSprite.Position.x;
		speech.localScale = new Vector3(2f, 2f, 1f);
		speech.GetComponent<dfSprite>().Opacity = 1f;
		DLog.Log("Speech scale: " + speech.localScale);
		// Grows the bubble from its current width to 175 over 0.5 s, calling ExpandSpeechTween on
		// this object.
		iTween.ValueTo(speech.gameObject, iTween.Hash("from", speechSprite.Width, "to", 175, "time", 0.5f, "onupdatetarget", gameObject, "onupdate", "ExpandSpeechTween"));
		speech.GetComponent<dfSprite>().IsVisible = true;
	}

	IEnumerator ContractSpeechTweenDone(){
		// wait for tween to finish		
		yield return new WaitForSeconds(0.6f);
		dialog.Text = string.Empty;
		// Detached before despawn so the pooled bubble stops following this character.
		speech.GetComponent<dfFollowObject>().attach = null;
		speech.GetComponent<dfFollowObject>().enabled = false;
		PoolBoss.Despawn(speech);
	}

	IEnumerator RevertAnim(string animName){
		// wait till out of transition
		while(anim.IsInTransition(0)){
			yield return null;
		}
		// Waits for layer 0 to leave its transition and for the end of the frame, then resets the
		// parameter so the state is not entered again.
		yield return new WaitForEndOfFrame();
		anim.SetInteger(animName, 0);
	}

	/// <summary>
	/// Measures the whole line, then shrinks the text scale to fit. A width overflow sets the
	/// ratio, and a height overflow replaces it. The font pixel size is then floored. Example: font
	/// 32, scale 1, ratio 0.8 gives floor(25.6) = 25, so the scale becomes 25/32 = 0.78125.
	/// </summary>
	public IEnumerator TestScale(string text){
		if (origTextScale != 0){
			dialog.TextScale = origTextScale;
		}
		else{
			origTextScale = dialog.TextScale;
		}
		// Hidden while the full text is placed and measured, then cleared and shown empty for
		// typing.
		dialog.IsVisible = false;
		dialog.Text = text;
		using (var renderer = dialog.obtainRenderer(false)){
			var contentSize = dfVectorExtensions.RoundToInt(renderer.MeasureString(text));
			var scaledWidth = contentSize.x;
			var scaledHeight = contentSize.y;

			float scaleAdjust = 0;
			if (scaledWidth > dialog.Size.x){
				scaleAdjust = dialog.Size.x / scaledWidth;
			}
			if (scaledHeight > dialog.Size.y){
				scaleAdjust = dialog.Size.y / scaledHeight;
			}

			if (scaleAdjust != 0){
				var final = Mathf.FloorToInt((dialog.Font.FontSize * dialog.TextScale) * scaleAdjust);
				scaleAdjust = (float)final / (dialog.Font.FontSize * dialog.TextScale);
				dialog.TextScale = dialog.TextScale * scaleAdjust;
			}
		}
		DLog.Log("Final text scale: " + dialog.TextScale);
		textScale = dialog.TextScale;
		dialog.Text = string.Empty;
		// With no scale mode, the computed scale stays fixed while characters are appended.
		dialog.TextScaleMode = dfTextScaleMode.None;
		dialog.IsVisible = true;
		yield return null;
	}

	IEnumerator Typewriter(string text, bool shake = false, bool delayShake = false, float shakeDelayTime = 0f, bool forceScale = false){
		// The scale must be set before typing begins, so TestScale is awaited rather than run
		// alongside.
		yield return StartCoroutine(TestScale(text));
		if (forceScale && AppOptions.gLanguage == gameLanguage.chinese){ // jury-rig to get bigger text at end of nano tut
			dialog.TextScale = 1.5f;
		}
		if (delayShake){
			StartCoroutine(MidShake(shakeDelayTime));
		}
		// Started by name so that StopCoroutine("DialogSound") after the loop can stop it.
		StartCoroutine("DialogSound");
		foreach (char c in text.ToCharArray()){
			if (c == ' '){ // space causes delay in sound
				// At each space the talk sound stops, and after delaySound it may play again,
				// which breaks the voice up by words.
				StartCoroutine(SoundPause());
			}
			// A backslash is never shown; it only sets the flag. If an 'n' follows, the two
			// characters backslash and n are appended with no delay. Any other character clears
			// the flag and appears after 0.03 s.
			if (c != '\\'){ // wrote \n as escape characters
				if (escapeCharacter && c == 'n'){
					dialog.Text = dialog.Text + "\\n";
				}
				else{
					escapeCharacter = false;
					dialog.Text = dialog.Text + c;
					// At 0.03 s per character, a 100-character line takes about 3 s.
					yield return new WaitForSeconds(0.03f);					
				}
			}
			else{
				escapeCharacter = true;
			}
		}
		StopCoroutine("DialogSound");
        // Stops any talk sound still playing after the loop has ended.
        MasterAudio.StopAllOfSound(talkSound);
		if (shake){
			dialog.transform.DOShakePosition(shakeTime, shakeAmount, shakeVibrato, shakeRandom);
			MasterAudio.PlaySoundAndForget(shakeSound);
		}	
		DLog.Log("Ok to proceed from typewriter");
		// The tutorial may move on only after the whole line has been typed.
		tut.okToProceed = true;
		yield return null;
	}

	/// <summary>
	/// Shakes the label while typing is still going on, after the given delay.
	/// </summary>
	IEnumerator MidShake(float shakeDelay){
		yield return new WaitForSeconds(shakeDelay);
		dialog.transform.DOShakePosition(shakeTime, shakeAmount, shakeVibrato, shakeRandom);
		MasterAudio.PlaySoundAndForget(shakeSound);
	}

	IEnumerator SoundPause(){
		MasterAudio.StopAllOfSound(talkSound);
		yield return new WaitForSeconds(delaySound);
		playSound = false;
	}

	IEnumerator DialogSound(){
		// Runs until stopped by name and starts at most one talk sound while playSound is false.
		while(true){
			if(!playSound){
				MasterAudio.PlaySound3DAtTransformAndForget(talkSound, null, 1f);
				playSound = true;
			}
			yield return null;
		}
	}

	public void PlayHitDialog(int num){
		anim.SetInteger("Direction", 10);
		StartCoroutine(RevertAnim("Direction"));
		dialog.Text = string.Empty;
		switch(num){
		case 1:
			DLog.Log("Dialog: " + hitDialog1);
			StartCoroutine(Typewriter(hitDialog1, false, true, 0.3f));
			break;

		case 2:
			DLog.Log("Dialog: " + hitDialog2);
			StartCoroutine(Typewriter(hitDialog2, true));
			break;

		case 3:
			DLog.Log("Dialog: " + hitDialog3);
			StartCoroutine(Typewriter(hitDialog3, false, true, 0.2f));
			break;
		}
	}

	/// <summary>
	/// Cases 6 to 18 are shifted: case 6 plays the controls help, and cases 7 to 18 play dialog6 to
	/// dialog17. Cases that do not set an alignment keep whatever alignment the label last had.
	/// </summary>
	public void PlayDialog(int num){
		// bubble in, speak, bubble out
		anim.SetInteger("Direction", 10);
		StartCoroutine(RevertAnim("Direction"));
		dialog.Text = string.Empty;
		switch(num){
		case 1:
			DLog.Log("Playing d1: " + dialog1);
			dialog.TextAlignment = TextAlignment.Center;
			StartCoroutine(Typewriter(dialog1));
			break;

		case 2:
			DLog.Log("Playing d2: " + dialog2);
			dialog.TextAlignment = TextAlignment.Center;
			StartCoroutine(Typewriter(dialog2, true));
			break;

		case 3:
			DLog.Log("Playing d3: " + dialog3);
			dialog.TextAlignment = TextAlignment.Center;
			StartCoroutine(Typewriter(dialog3));
			break;

		case 4:
			DLog.Log("Playing d4: " + dialog4);
			StartCoroutine(Typewriter(dialog4));
			break;

		case 5:
			DLog.Log("Playing d5: " + dialog5);
			StartCoroutine(Typewriter(dialog5));
			break;

		case 6:
			DLog.Log("Playing d6: " + dialogControls);
			StartCoroutine(Typewriter(dialogControls));
			break;

		case 7:
			DLog.Log("Playing d7: " + dialog6);
			dialog.TextAlignment = TextAlignment.Center;
			StartCoroutine(Typewriter(dialog6, true));
			break;

		case 8:
			DLog.Log("Playing d8: " + dialog7);
			dialog.TextAlignment = TextAlignment.Center;
			StartCoroutine(Typewriter(dialog7));
			break;

		case 9:
			DLog.Log("Playing d9: " + dialog8);
			dialog.TextAlignment = TextAlignment.Center;
			StartCoroutine(Typewriter(dialog8));
			break;

		case 10:
			DLog.Log("Playing d10: " + dialog9);
			StartCoroutine(Typewriter(dialog9));
			break;

		case 11:
			DLog.Log("Playing d11: " + dialog10);
			dialog.TextAlignment = TextAlignment.Center;
			StartCoroutine(Typewriter(dialog10));
			break;

		case 12:
			DLog.Log("Playing d12: " + dialog11);
			StartCoroutine(Typewriter(dialog11, false, true, 0.3f));
			break;

		case 13:
			DLog.Log("Playing d13: " + dialog12);
			// forceScale sets a scale of 1.5 after fitting, but only when the language is Chinese.
			StartCoroutine(Typewriter(dialog12, false, false, 0f, true));
			break;

		case 14:
			DLog.Log("Playing d14: " + dialog13);
			StartCoroutine(Typewriter(dialog13));
			break;

		case 15:
			DLog.Log("Playing d15: " + dialog14);
			StartCoroutine(Typewriter(dialog14));
			break;

		case 16:
			DLog.Log("Playing d16: " + dialog15);
			StartCoroutine(Typewriter(dialog15, true));
			break;

		case 17:
			DLog.Log("Playing d17: " + dialog16);
			StartCoroutine(Typewriter(dialog16, false, false, 0f, true));
			break;

		case 18:
			DLog.Log("Playing d18: " + dialog17);
			StartCoroutine(Typewriter(dialog17));
			break;
		}
	}

	// called by EnableStore anim event from animations/intro_store_guy
	public void ResetToDown(){
		// Direction 5 is applied as a one-shot; RevertAnim then clears it.
		anim.SetInteger("Direction", 5);
		StartCoroutine(RevertAnim("Direction"));
	}

	public void BubbleOut(){
		
	}

	public void DisableTutorial(){
		// Halts typing, the sound loop, pending shakes and any wait to despawn that this component
		// started.
		StopAllCoroutines();
	}
		
	/// <summary>
	/// Restarts pathing toward the given target. With despawn set, the character returns to the
	/// pool after 1.5 s whether or not it has arrived.
	/// </summary>
	public void Leave(Transform target, bool despawn = false){
		targetMod.target = target;
		pathFindMod.StartPathing();
		if (despawn){
			StartCoroutine(DespawnAfterWalk());
		}
	}

	IEnumerator DespawnAfterWalk(){
		DLog.Log("Waiting to despawn");
		yield return new WaitForSeconds(1.5f);
		PoolBoss.Despawn(transform);
	}

	void OnDespawned(){
		DLog.Log("Despawning intro store guy");
        // Stops a talk sound that may still be playing if the character is despawned in the middle
        // of a line.
        MasterAudio.StopAllOfSound(talkSound);
	}

	/// <summary>
	/// Returns a new string with the character at index replaced and leaves input unchanged; an
	/// index outside the string throws IndexOutOfRangeException.
	/// </summary>
	public string ReplaceString(string input, int index, char newChar){
		char[] chars = input.ToCharArray();
		chars[index] = newChar;
		return new string(chars);
	}
}
