// The game's weapon list object; PlayerControl keeps a reference (wl) and reads nothing from it.
using UnityEngine;

public class WeaponList : MonoBehaviour
{
}
