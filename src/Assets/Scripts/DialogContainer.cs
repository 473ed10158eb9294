// The game's string table (on the Dict object): dialog maps text ids to the current language's strings; ChangeLanguage switches and tells every GetStrings() listener.
using System.Collections.Generic;
using UnityEngine;

public class DialogContainer : MonoBehaviour
{
	// One table per gameLanguage, in its order; filled where the scene is built (the game's texts are not in the repository).
	public Dictionary<int, string>[] languages = new Dictionary<int, string>[0];
	public Dictionary<int, string> dialog = new Dictionary<int, string>();

	void Awake()
	{
		LoadLanguage(AppOptions.gLanguage);
	}

	// Index as in the options menu's language list; saved the way AppOptions reads it back ("English", "Spanish" ...).
	public void ChangeLanguage(int index)
	{
		gameLanguage language = (gameLanguage)index;
		string name = language.ToString();
		GameStorage.SetValue("DefaultLanguage", char.ToUpper(name[0]) + name.Substring(1));
		AppOptions.gLanguage = language;
		LoadLanguage(language);
		GameObject.FindGameObjectWithTag("Scripts2").GetComponent<GameEvents>().ChangedLanguage();
	}

	void LoadLanguage(gameLanguage language)
	{
		int index = (int)language;
		dialog = index < languages.Length && languages[index] != null ? languages[index] : new Dictionary<int, string>();
	}
}
