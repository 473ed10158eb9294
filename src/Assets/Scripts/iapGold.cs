/*
 * Declares GoldStore, an empty MonoBehaviour with only an explicit parameterless constructor.
 */
using UnityEngine;


public class GoldStore : MonoBehaviour {
    public GoldStore()
    {
    }
}
