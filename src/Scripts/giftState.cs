// The game's daily-gift states (GiftTimer.gState).
public enum giftState
{
	setup,
	locked,
	first,
	available,
	clicked,
	timer
}
