/*
 * Serializable record of a threat: its object and tag, an amount, and when and where it was last
 * seen.
 */
using UnityEngine;

[System.Serializable]
public class threat {

	public GameObject threatObject;
	public string threatTag;
	public float threatAmount;
	public float lastSeen;
	public Vector3 lastSeenAt;

	public threat(){
		this.threatAmount = 0;
		this.lastSeen = 0;
	}

	public threat(GameObject go){
		this.threatObject = go;
		this.threatTag = go.tag;
		this.threatAmount = 0;
		this.lastSeenAt = go.transform.position;
		this.lastSeen = 0f;
	}

}
