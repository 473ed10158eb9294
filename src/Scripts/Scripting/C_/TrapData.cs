/*
 * Holds a reference to a trap's spawn effect Transform and has no behaviour of its own.
 */
using UnityEngine;

public class TrapData : MonoBehaviour {

	public Transform spawnFX;

}
