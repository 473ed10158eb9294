/*
 * Singleton that pauses by setting Time.timeScale to 0 and resumes by restoring it to 1.
 */
using System;
using UnityEngine;


public class GameManager : Singleton<GameManager>
{
    public Transform PlayerTransform;
    public Collider2D PlayerCollider;
    public Transform Target;
    public bool IsPaused;

    /// <summary>
    /// Protected, so code outside the class and its subclasses cannot create one with new.
    /// </summary>
    protected GameManager() { }


    public void PauseGame()
    {
        if (!IsPaused)
        {
            IsPaused = true;
            Time.timeScale = 0f;
            // Garbage collection is forced only on the change into pause, since the IsPaused guard
            // makes repeated calls do nothing.
            GC.Collect();
        }
    }

    public void UnpauseGame()
    {
        if (IsPaused)
        {
            IsPaused = false;
            Time.timeScale = 1f;
        }
    }
}
