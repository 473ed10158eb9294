/*
 * Marker component whose one flag tags a game object as a menu monster.
 */
using UnityEngine;

public class IsMenuMonster : MonoBehaviour
{
	public bool bIsMenuMonster;
}
