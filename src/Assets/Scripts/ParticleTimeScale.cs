/*
 * Advances its particle system by real elapsed seconds each frame, so the effect keeps full speed
 * when Time.timeScale is lowered.
 */
using UnityEngine;

public class ParticleTimeScale : MonoBehaviour 
{

	private double lastInterval;
	ParticleSystem pSystem;
	private float deltaTime;

	void OnSpawned()
	{
		lastInterval = Time.realtimeSinceStartup;
		pSystem = gameObject.GetComponent<ParticleSystem>();
        // Puts the renderer on the "Player" sorting layer.
        pSystem.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "Player";
        pSystem.Stop();
		pSystem.Clear();
		pSystem.Play();
	}
	
	void Update () 
	{
		deltaTime = Time.realtimeSinceStartup - (float)lastInterval;
		// Simulate with restart set to false continues from the current state instead of starting
		// over.
		pSystem.Simulate(deltaTime, false, false);
		lastInterval = Time.realtimeSinceStartup;
	}
}
