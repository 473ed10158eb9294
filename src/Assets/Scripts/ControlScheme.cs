// The game's control scheme ids as StoreScript reads them against AppOptions.controls (1 is gamepad).
public enum ControlScheme
{
	Gamepad = 1
}
