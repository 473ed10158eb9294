/*
 * Passes a call-sound request to the assigned shopkeeper, OldManStore first, otherwise
 * OldManStoreTraps, unless disableSounds is set.
 */
using UnityEngine;

public class TalkSounds : MonoBehaviour {

    public OldManStore oldManStore;
    public OldManStoreTraps oldManStoreTraps;

    public bool disableSounds;

    public void CallSounds()
    {
        if (oldManStore != null && !disableSounds)
        {
            oldManStore.PlayCallSound();
        }
        else if (oldManStoreTraps != null && !disableSounds)
        {
            oldManStoreTraps.PlayCallSound();
        }
    }
}
