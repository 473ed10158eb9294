/*
 * Spawns a copy of CubePrefab at this object's position with a random rotation each time more than
 * Interval seconds pass; nothing spawns without a prefab.
 */
using UnityEngine;
using System.Collections;

namespace Moments
{
	[AddComponentMenu("")]
	public class CubeSpawner : MonoBehaviour
	{
		public Transform CubePrefab;
		public float Interval = 0.5f;
	
		void Start()
		{
			if (CubePrefab == null)
			{
				return;
			}
			StartCoroutine(SpawnCube());
		}
		
		IEnumerator SpawnCube()
		{
			float timer = 0;
			while (true)
			{
				timer += Time.deltaTime;
				if (timer > Interval)
				{
					timer = 0;
					Instantiate(CubePrefab, transform.position, Random.rotationUniform);
				}
				yield return null;
			}
		}
	}
}
