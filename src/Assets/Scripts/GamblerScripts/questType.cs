// The game's quest kinds (Quest.type): what a quest counts.
public enum questType
{
	item,
	kill,
	level,
	score
}
