/*
 * Tells whether the target lies inside a radius, checked against the squared distance kept by
 * TargetMod.
 */
using System;
using UnityEngine;

[System.Serializable]
public class TargetAlertRadiusMod
{
	public TargetMod targetMod;
	public float AlertRadius;
	public bool IsTargetWithinAlertRadius
	{
		get
		{
			return targetMod.Distance < AlertRadius;
		}
	}

	public TargetAlertRadiusMod(TargetMod targetModule, string name, float radius)
	{
		this.targetMod = targetModule;
		// Stored squared to match TargetMod.Distance: a radius of 4 becomes 16.
		AlertRadius = radius * radius;
	}
}
