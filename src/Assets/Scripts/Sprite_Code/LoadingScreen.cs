/*
 * A single persistent loading screen that shows a splash, loads scene 1 in the background and
 * shows its progress. Awake keeps only the first instance, sets the sprite draw order and frame
 * rate, survives scene changes and starts LoadLevel. LoadLevel fades in the backdrop, picks which
 * logo to show, starts the async load unless testingDontLoad is set, fades out the cover and plays
 * the sound. Update copies the async progress to the slider each frame. The static Load methods
 * change scenes directly without the async path.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using DG.Tweening;
using System;

public class LoadingScreen : MonoBehaviour
{
    private static LoadingScreen instance;
	public bool showLoadBar;
    public bool showNcLogo;
    public bool testingDontLoad;
    public dfSprite splashLogo;
    public dfSprite ncLogo;
    public dfSprite splashBack;
    public dfSprite coverSprite;
    public dfTweenFloat coverOut;
    public FullScreenFaderUI fader;
    public float delayTime;
    public float tweenTime = 0.5f, ncTime = 0.5f;
    public AudioSource clip;
    public dfSlider loadSlider;
    private AsyncOperation async;

    void Awake()
    {
        Application.targetFrameRate = 60;

        DLog.Log("Loading");
        // A second copy arriving with a later scene destroys itself, so the first one stays the
        // only instance.
        if ((bool)instance)
        {
            DLog.Log("Test");
            Destroy(gameObject);
            return;
        }
        DLog.Log("After instance check");

        instance = this;
        coverSprite.IsVisible = true;
        // Higher ZOrder draws on top: slider 4, cover 3, second logo 2, first logo 1, backdrop 0.
        coverSprite.ZOrder = 3;
        ncLogo.ZOrder = 2;
        splashLogo.ZOrder = 1;
        splashBack.ZOrder = 0;
        loadSlider.ZOrder = 4;
        loadSlider.IsVisible = false;
        transform.position = new Vector3(0.5f, 0.5f, 0f);
        // Keeps the screen alive across the load so it can keep showing progress.
        DontDestroyOnLoad(this);
        StartCoroutine(LoadLevel());
    }

    private IEnumerator LoadALevel(int levelInt)
    {
        // async is kept in the field so Update can read its progress.
        async = SceneManager.LoadSceneAsync(levelInt);
        yield return async;
    }

    void Update()
    {
        // Displays the progress of the async load in the UI
        if(async != null)
        {
            if(loadSlider != null)
            {
                DLog.Log("Progress: " + async.progress);
                // progress runs from 0 to 1, so the slider shows 0 to 100.
                loadSlider.Value = async.progress * 100;
            }
        }
    }

    private IEnumerator LoadLevel()
    {
        yield return new WaitForSeconds(0.1f);
        DLog.Log("Load level coroutine");
        DOTween.To(() => splashBack.Opacity, x => splashBack.Opacity = x, 1f, 0.3f);
        yield return new WaitForSeconds(0.3f);
        splashBack.IsVisible = true;
        if (!showNcLogo)
        {
            splashLogo.IsVisible = true;
            ncLogo.IsVisible = false;
        }
        else
        {
            splashLogo.IsVisible = false;
            ncLogo.IsVisible = true;
        }



        if (!testingDontLoad)
        {
            // Only one scene is loaded in game
            StartCoroutine(LoadALevel(1));
        }
        if (showLoadBar)
        {
            loadSlider.IsVisible = true;
        }

        // Delay for showing logo
        DOTween.To(() => coverSprite.Opacity, x => coverSprite.Opacity = x, 0f, delayTime / 2f);

        // Example with delayTime 2 and ncTime 0.5: wait 1 second here, then a wait of -0.5 ends on
        // the next frame, then 2 seconds more.
        yield return new WaitForSeconds(delayTime / 2f);
        if (SPrefs.HasKey("SoundVol"))
        {
            DLog.Log("Clip volume: " + SPrefs.GetFloat("SoundVol"));
            clip.volume = SPrefs.GetFloat("SoundVol");
        }
        clip.Play();
        yield return new WaitForSeconds(ncTime - (delayTime / 2f));


        yield return new WaitForSeconds(delayTime);
        DLog.Log("Done with logo coro", Color.magenta);
    }

    public static void Load(int index)
    {
        DLog.Log("Loading no instance? " + NoInstance());
        // Loads the scene even when there is no instance; NoInstance only logs here.
        Application.LoadLevel(index);
    }

    public static void Load(string name)
    {
        if (NoInstance())
        {
            return;
        }
        // Shows the GUITexture over the synchronous load and hides it after.
        instance.GetComponent<GUITexture>().enabled = true;
        Application.LoadLevel(name);
        instance.GetComponent<GUITexture>().enabled = false;
    }

    private static bool NoInstance()
    {
        if (!(bool)instance)
        {
            DLog.LogError("Loading Screen is not existing in scene.");
        }
        // Returns true when no instance is set, logging an error in that case.
        return !(bool)instance;
    }
}
