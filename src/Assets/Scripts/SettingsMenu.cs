/*
 * An empty component: Start runs once but does nothing.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class SettingsMenu : MonoBehaviour
{
    void Start()
    {
    }
}
