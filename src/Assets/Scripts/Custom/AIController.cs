// The old man's walking controller: how fast he walks; his AIPathing moves him at this speed.
using UnityEngine;

public class AIController : MonoBehaviour
{
	public float speed = 0.5f;
}
