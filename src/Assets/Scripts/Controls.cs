// The game's control scheme ids as UnlockManager reads them against AppOptions.controls (1 is joystick/pad).
public enum Controls
{
	Joystick = 1
}
