// The game's level-select backgrounds (LevelSelectMenu.bState): the world shown behind the menu.
public enum backState
{
	forest,
	town,
	dungeon,
	throne
}
