/*
 * Marker component; isGhost defaults to true and nothing here reads it.
 */
using UnityEngine;

public class IsGhost : MonoBehaviour {

    public bool isGhost = true;
}
