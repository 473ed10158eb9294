// The game's inventory slot codes as StoreScript reads them (InventoryManager.heldItems): 0 empty, 5 health potion, 6 resurrection potion (one per player).
public enum PickupType
{
	NoItem = 0,
	Health = 5,
	Personal = 6
}
