/*
 * Declares GameStore, an empty MonoBehaviour with only an explicit parameterless constructor.
 */
using UnityEngine;

public class GameStore : MonoBehaviour
{
    public GameStore()
    {
    }
}
