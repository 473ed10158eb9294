using UnityEngine;

/// <summary>
/// Stores pickup stats that are read by the ShopManager
/// </summary>
public class PickupStats : MonoBehaviour {
	
	// Price in both coins
	public int costInCoins;

	// Display name for ui elements
	public string displayName;

	// Stringkey for ui elements
	public int nameKey;
	
	// Used for loading the animations that correspond to different upgrade levels
	public string spriteName;
	
	// Pickup code that corresponds to the inventorymanager
	public int inventoryPickupCode;
	
	// Description for UI
	public string description;

	// Stringkey for UI
	public int descriptionKey;
	
	// Unlockkey for loading unlock animation
	public string unlockKey;
}
