/*
 * Sets the sprite's draw order to 100 whenever OnSpawned is called.
 */
using UnityEngine;

public class PointerZDepth : MonoBehaviour {

    //sprite
    public dfSprite thisSprite;

    void OnSpawned() {
        thisSprite.ZOrder = 100;
    }
}
