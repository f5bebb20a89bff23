/*
 * Serializable attack definition with a distance band, timing and the effects it lists; inRangeOf
 * tests a point pair or a distance against that band.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class attack {
	
	public string animationDescription;
	public float minDistance;
	public float maxDistance;
	public float attackTime;
	public int requiredEquipmentSet;
	public float attackDuration;

	public List<spawnablePrefab> spawnablePrefabs;
	public List<temporaryEnableGO> temporaryEnableGOs;
	public List<particleSystemsEnable> particleSystemsToEnable;
	
	public bool inRangeOf(Vector3 here, Vector3 target){
		float dist = Vector3.Distance(here, target);
		return inRangeOf(dist);
	}
	
	/// <summary>
	/// Both bounds are inclusive: with min 1 and max 3, a distance of 3 counts.
	/// </summary>
	public bool inRangeOf(float dist){
		if((dist <= maxDistance) && (dist >= minDistance))
			return true;
		return false;
	}

}
