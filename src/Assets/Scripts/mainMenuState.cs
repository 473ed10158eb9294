// The game's main-menu set-up steps (MainMenuScript.mmState): logo screen, then mode, gender, controls, ability, level, game.
public enum mainMenuState
{
	logo,
	mode,
	gender,
	controls,
	ability,
	level,
	game
}
