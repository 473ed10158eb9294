// Stand-in for the FadeObjectInOut community script (global namespace): only the component type, which PlayerHealth names as a field type.
using UnityEngine;

public class FadeObjectInOut : MonoBehaviour
{
}
