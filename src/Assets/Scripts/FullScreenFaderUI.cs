//for the animated py you use to obscure the screen, then fade in

using UnityEngine;

public class FullScreenFaderUI : MonoBehaviour
{
    dfSprite faderObject;
    public bool loadScene;
    public bool noResize;
    public bool heightOnly;
    public bool zeroOpacityOnEnable;
    public dfTweenFloat inTween;
    public dfTweenFloat outTween;

    void Awake()
    {
            faderObject = GetComponent<dfSprite>();
    }

    void Start()
    {
        // Sizes the sprite beyond the screen. The default adds 500 to both width and height,
        // heightOnly adds it to height only, and loadScene overrides either with double the screen
        // size, so 1280x720 becomes 2560x1440.
        if (!noResize)
        {
            if (!heightOnly)
            {
                faderObject.Size = new Vector2(Screen.width + 500, Screen.height + 500);

            }
            else
            {
                faderObject.Size = new Vector2(faderObject.Size.x, Screen.height + 500);
            }

            if (loadScene)
            {
                faderObject.Size = new Vector2(Screen.width * 2, Screen.height * 2);
            }
        }
    }

    void OnEnable()
    {
        // Opacity is reset on every enable, so the fade starts fully transparent.
        if (zeroOpacityOnEnable)
        {
            DLog.Log("zooe: Opacity: " + faderObject.Opacity);
            faderObject.Opacity = 0;
            DLog.Log("zooe: Opacity: " + faderObject.Opacity);
        }
    }

    public void PlayIn()
    {
        // Makes the sprite visible before the in tween plays, since it may have been hidden.
        faderObject.IsVisible = true;
        inTween.Play();
    } //animator calls this method

    public void PlayOut() //animator calls this method
    {
        outTween.Play();
    }

    public void SizeUp()
    {
        // Each call grows the sprite by 1000 in both directions, so repeated calls add up.
        faderObject.Size = new Vector2(faderObject.Size.x + 1000, faderObject.Size.y + 1000);
    }
}
