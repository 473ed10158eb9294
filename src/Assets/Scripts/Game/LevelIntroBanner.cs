/*
 * Shows a two-line level intro: a localized welcome label and the level's name fade in with
 * DOTween, the name is typed out letter by letter, then both fade out and are hidden. MoveIn picks
 * the name and starts MoveInCoRo, which launches Typewriter; Typewriter first runs TestScale to
 * fit the name to its label, then sets doneTyping, which MoveInCoRo polls before fading out.
 * Strings reload at Start and on every language change.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class LevelIntroBanner : MonoBehaviour 
{
	private bool doneTyping = false;
	public dfTweenVector3 moveIn;
	public dfTweenVector3 moveOut;
	public int offset;
	public dfLabel labelWelcome;
	public dfLabel labelLevelName;
	public float opacityTime = 0.5f;
	public float timeBeforeText = 1f;
	public float waitTime = 3f;
	
	private string woodsLevelStr;
	private string townLevelStr;
	private string dungLevelStr;
	private string throneLevelStr;
	private string levelNameStr;
	private float textScale;
	private float origTextScale;
	private dfLabel lastLabel;
	
	private Dictionary<int, string> textStrings;
	private string retrievedText;

	void OnEnable()
	{
		GameEvents.changedLanguage += GetStrings;
		GameEvents.gameReset += GameReset;
	}
	void OnDisable()
	{
		GameEvents.changedLanguage -= GetStrings;
		GameEvents.gameReset -= GameReset;
	}
	void Start () 
	{
		this.doneTyping = false;
		this.labelLevelName.IsVisible = false;
		this.labelWelcome.IsVisible = false;
		GetStrings();
	}
	
	private void GameReset()
	{
		this.doneTyping = false;
	}
	private void GetStrings()
	{
		// The table is fetched from the Dict-tagged object on each call, so a language change
		// picks up the current one; a missing key makes TryGetValue yield null text.
		this.textStrings = GameObject.FindGameObjectWithTag("Dict").GetComponent<DialogContainer>().dialog;
		this.textStrings.TryGetValue(7500, out retrievedText);
		this.labelWelcome.Text = this.retrievedText;
		this.textStrings.TryGetValue(2821, out retrievedText);
		this.woodsLevelStr = this.retrievedText;
		this.textStrings.TryGetValue(2831, out retrievedText);
		this.townLevelStr = this.retrievedText;
		this.textStrings.TryGetValue(2841, out retrievedText);
		this.dungLevelStr = this.retrievedText;
		this.textStrings.TryGetValue(2851, out retrievedText);
		this.throneLevelStr = this.retrievedText;
	}
	
	public void MoveIn(int level)
	{
		this.labelWelcome.IsVisible = true;
		this.labelLevelName.IsVisible = true;
		this.labelLevelName.Text = string.Empty;
		// A level outside 1 to 4 keeps the name from the previous call.
		switch(level)
		{
		case 1:
			this.levelNameStr = this.woodsLevelStr;
			break;
		case 2:
			this.levelNameStr = this.townLevelStr;
			break;
		case 3:
			this.levelNameStr = this.dungLevelStr;
			break;
		case 4:
			this.levelNameStr = this.throneLevelStr;
			break;
		}
		StartCoroutine(MoveInCoRo());
	}
	
	IEnumerator MoveInCoRo()
	{
		this.labelWelcome.Opacity = 0;
		this.labelLevelName.Opacity = 0;
		DOTween.To(()=> labelWelcome.Opacity, x=> labelWelcome.Opacity = x, 1f, 0.5f);
		yield return new WaitForSeconds(0.25f);
		DOTween.To(()=> labelLevelName.Opacity, x=> labelLevelName.Opacity = x, 1f, 1f);
		StartCoroutine(Typewriter(this.levelNameStr));
		// With the defaults 3 and 1 this waits 2 seconds, then keeps waiting until typing ends, so
		// long names stay on screen longer.
		yield return new WaitForSeconds(this.waitTime-this.timeBeforeText);
		while(!this.doneTyping)
		{
			yield return null;
		}
		this.doneTyping = false;
		DOTween.To(()=> labelLevelName.Opacity, x=> labelLevelName.Opacity = x, 0f, 1f);
		yield return new WaitForSeconds(0.25f);
		DOTween.To(()=> labelWelcome.Opacity, x=> labelWelcome.Opacity = x, 0f, 0.65f);
		yield return new WaitForSeconds(0.75f);
		this.labelLevelName.IsVisible = false;
		this.labelWelcome.IsVisible = false;
	}

	public IEnumerator TestScale(string text, dfLabel dialog)
	{
		if(origTextScale == 0 || dialog != lastLabel)
		{
			this.origTextScale = dialog.TextScale;
		}
		else
		{
			dialog.TextScale = this.origTextScale;
		}
		dialog.IsVisible = false;
		dialog.Text = text;
		using(dfFontRendererBase fr = dialog.obtainRenderer(false))
		{
			Vector2 s = fr.MeasureString(text).RoundToInt();
			Vector2 temp = new Vector2(s.x, s.y);
			float scale = 0;
			// The height check runs last, so text that overflows both ways uses the height ratio:
			// 300x40 text in a 200x30 label gives 0.75, not 0.67.
			if (temp.x > dialog.Size.x)
			{
				scale = (float)dialog.Size.x / temp.x;
			}
			if (temp.y > dialog.Size.y)
			{
				scale = (float)dialog.Size.y / temp.y;
			}
			if (scale != 0)
			{
				// Rounds the rendered font size down to whole pixels: font 20, scale 1 and ratio
				// 0.87 give 17, so TextScale becomes 0.85.
				var reducedSize = Mathf.FloorToInt(dialog.Font.FontSize * dialog.TextScale * scale);
				scale = reducedSize / (dialog.Font.FontSize * dialog.TextScale);
				dialog.TextScale = dialog.TextScale * scale;
			}
		}
		DLog.Log("Final text scale: " + dialog.TextScale);
		textScale = dialog.TextScale;
		
		// Emptied so Typewriter builds the name from nothing; scale mode None stops the label from
		// rescaling the text itself.
		dialog.Text = string.Empty;
		dialog.TextScaleMode = dfTextScaleMode.None;
		dialog.IsVisible = true;
		
		dialog.TextScale = textScale;
		yield return null;
	}

	IEnumerator Typewriter(string text)
	{
		yield return StartCoroutine(TestScale(text, this.labelLevelName));

		string t = text;

		for (int i = 0; i < t.Length; i++)
		{
			char letter = t[i];
			this.labelLevelName.Text += letter;
			// One letter per 0.1 seconds, so a 15-letter name takes about 1.5 seconds.
			yield return new WaitForSeconds(0.1f);
		}
		doneTyping = true;
		yield return null;
	}
}
