// The UI part of a slime's prefab: the first commit only declares fields of it.
using UnityEngine;

public class UIinstantiate : MonoBehaviour
{
}
