// The game's special ability ids as StoreScript reads them against AppOptions.playerSpecial (0 is none chosen).
public enum SpecialAbilityType
{
	NoSpecial = 0
}
