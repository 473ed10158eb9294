// The test bot (AppOptions.enableBot): PlayerControl steers the knight to targetPoint while enemyTarget is set.
using UnityEngine;

public class TestingBot : MonoBehaviour
{
	public static Transform enemyTarget;
	public static Vector3 targetPoint;
}
