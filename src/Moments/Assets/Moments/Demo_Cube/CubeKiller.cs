/*
 * Destroys every game object whose collider enters this object's trigger.
 */
using UnityEngine;

namespace Moments
{
	[AddComponentMenu("")]
	public class CubeKiller : MonoBehaviour
	{
		void OnTriggerEnter(Collider other)
		{
			Destroy(other.gameObject);
		}
	}
}
