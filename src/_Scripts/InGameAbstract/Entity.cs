/*
 * Abstract MonoBehaviour base with no members, which Enemy derives from.
 */
using UnityEngine;

public abstract class Entity : MonoBehaviour {
}
