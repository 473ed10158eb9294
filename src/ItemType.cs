// The game's usable items, by InventoryManager's item codes (1 mayhem, 2 reach, 3 spin, 4 invulnerability, 5 health).
public enum ItemType
{
	mayhem = 1,
	reach = 2,
	speedUp = 3,
	iFrames = 4,
	health = 5
}
