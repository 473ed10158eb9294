// The game camera's pixel snapping switch (GameplayManager.camSmooth): callers only turn rounding on.
using UnityEngine;

public class TestCameraMovement : MonoBehaviour
{
	public bool rounding;
}
