// The game's languages (AppOptions.gLanguage), in the order of the options menu's language list, so a list index casts to its language.
public enum gameLanguage
{
	english,
	spanish,
	french,
	italian,
	german,
	portuguese,
	russian,
	chinese
}
