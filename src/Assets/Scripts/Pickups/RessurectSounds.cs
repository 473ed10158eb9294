/*
 * Public helpers on this object: CallResSounds starts PlayerHealth's ResSounds coroutine only when
 * ph.resurrected is true, Disable deactivates the object, and TimeUpdate sets the global time
 * scale.
 */
using UnityEngine;

public class RessurectSounds : MonoBehaviour {

    public Animator anim;
    public StoreScript store;

    public PlayerHealth ph;

	public void CallResSounds () {
        DLog.Log("Res sounds! " + ph.resurrected, Color.cyan);
        if (!ph.resurrected)
        {

        }
        else
        {
            DLog.Log("Starting res sound coroutine! " + ph.resurrected, Color.cyan);
            // The coroutine runs on this component, so deactivating this object through Disable
            // stops it.
            StartCoroutine(ph.ResSounds());

        }
	}

    public void Disable()
    {
        gameObject.SetActive(false);
    }

    public void Timescale()
    {

    }


    public void TimeUpdate(float val)
    {
        // Affects the whole game: 0 freezes time-based motion and 1 is normal speed.
        Time.timeScale = val;
    }

}
