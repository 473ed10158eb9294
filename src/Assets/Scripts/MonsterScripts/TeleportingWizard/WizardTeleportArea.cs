// The arena's open floor, on the GameField object: enemies pick their teleport, patrol and retreat spots (and the camera its bounds) inside this world rectangle.
using UnityEngine;

public class WizardTeleportArea : MonoBehaviour
{
	public Rect teleportArea = new Rect(-6f, -3f, 11.5f, 6f);
}
