/*
 * Toggles a UI sprite on and off every flashInterval seconds, starting visible.
 */
using UnityEngine;

public class SpriteFlash : MonoBehaviour {
    public dfSprite sprite;
    public float flashInterval;
    float timer;
    private bool visible = true;
	// Use this for initialization
	void Start () {
        timer = flashInterval;
	}
	
	// Update is called once per frame
	void Update () {
        // With flashInterval 0.5, the first toggle hides the sprite after 0.5 seconds and a full
        // hide-show cycle takes 1 second.
        timer -= Time.deltaTime;
        if (timer <= 0)
        {
            visible = !visible;
            timer = flashInterval;
            ShowHide();
        }
	}

    void ShowHide()
    {
        if (visible)
            sprite.IsVisible = true;
        else sprite.IsVisible = false;
    }
}
