// The game's ability-menu demo states (UIBlockTrigger.dState): which ability the menu is showing off.
public enum demoState
{
	none,
	block,
	shot,
	dash
}
