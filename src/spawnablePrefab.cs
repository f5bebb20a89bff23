/*
 * Timed spawn of prefab at spawnAnchor's pose; as a plain class, its Update runs only when a
 * caller invokes it.
 */
using UnityEngine;

[System.Serializable]
public class spawnablePrefab {

	public GameObject prefab;
	public GameObject spawnAnchor;

	public float spawnAfter = 3f;
	public float localTimer = 0f;
	public float DestroyAfter = 120f;
	
	public bool stopOnDeath;

	/// <summary>
	/// Copies every field from other, including the current localTimer.
	/// </summary>
	public spawnablePrefab(spawnablePrefab other){
		prefab = other.prefab;
		spawnAnchor = other.spawnAnchor;

		stopOnDeath = other.stopOnDeath ;

		spawnAfter = other.spawnAfter ;
		localTimer = other.localTimer;
		DestroyAfter = other.DestroyAfter;
	}

	public void Update(){
		localTimer += Time.deltaTime;

		if(localTimer >= spawnAfter){
			GameObject.Instantiate(prefab,spawnAnchor.transform.position, spawnAnchor.transform.rotation);
		}
	}
}
