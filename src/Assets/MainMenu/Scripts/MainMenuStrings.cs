/*
 * Fills six menu labels with localized text from the dictionary on the object tagged Dict, once at
 * Start and again on every GameEvents.changedLanguage, so a language switch relabels the menu in
 * place.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainMenuStrings : MonoBehaviour 
{

	Dictionary<int, string> textStrings = new Dictionary<int, string>();
	string retrievedText;

	public dfLabel selectLabel;
	public dfLabel knightLabel;
	public dfLabel chooseLabel;
	public dfLabel chooseLabel2;
	public dfLabel controlsLabel;
	public dfLabel skillsLabel;


	void Start()
	{
		GetStrings ();
	}

	void OnEnable()
	{
		GameEvents.changedLanguage += GetStrings;
	}

	void OnDisable()
	{
		GameEvents.changedLanguage -= GetStrings;
	}

	void GetStrings()
	{

		textStrings = GameObject.FindGameObjectWithTag("Dict").GetComponent<DialogContainer>().dialog;
		
		// Key 1860 feeds selectLabel, chooseLabel and chooseLabel2; a missing key makes
		// TryGetValue set retrievedText to null, blanking that label.
		textStrings.TryGetValue (1860, out retrievedText);
		
		selectLabel.Text = retrievedText;
		
		textStrings.TryGetValue (3350, out retrievedText);
		
		knightLabel.Text = retrievedText;
		
		textStrings.TryGetValue (1860, out retrievedText);
		
		chooseLabel.Text = retrievedText;
		chooseLabel2.Text = retrievedText;

		textStrings.TryGetValue (1870, out retrievedText);

		controlsLabel.Text = retrievedText;

		textStrings.TryGetValue (1880, out retrievedText);

		skillsLabel.Text = retrievedText;


	}






}
