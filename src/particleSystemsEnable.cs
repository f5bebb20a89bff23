/*
 * Named wrapper whose trigger plays the referenced particle system.
 */
using UnityEngine;

[System.Serializable]
public class particleSystemsEnable {
		
	public string name;
	public ParticleSystem particleSys;

	public void trigger(){
		particleSys.Play();
	}
}
