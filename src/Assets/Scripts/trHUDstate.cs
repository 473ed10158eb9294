// The game's top-right HUD states (HUDIntro.trHUDs); 0 is off screen, as UnlockManager reads it.
public enum trHUDstate
{
	offscreen = 0,
	movingin = 1,
	onscreen = 2,
	movingout = 3
}
