/*
 * Ties the store sprite's in and out tweens to its home position, then parks the sprite where the
 * in-tween starts.
 */
using UnityEngine;

public class StorePositioning : MonoBehaviour {

    public Vector3 offset;
    public dfSprite storeHomeSprite;
    public dfTweenVector3 storeIn;
    public dfTweenVector3 storeOut;
    Vector3 storeHomePosition;
    void Start ()
    {
        if (AppOptions.ppResMode)
        {
            storeHomeSprite.Position += offset;
        }
        // Captured after the offset so both tweens share the shifted home.
        storeHomePosition = storeHomeSprite.Position;
        storeIn.EndValue = storeHomePosition;
        storeOut.StartValue = storeHomePosition;
        storeHomeSprite.Position = storeIn.StartValue;
        storeHomeSprite.Anchor = dfAnchorStyle.CenterHorizontal;
    }
}
