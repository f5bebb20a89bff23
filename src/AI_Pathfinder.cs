using UnityEngine;

public class AI_Pathfinder : MonoBehaviour {

	public Vector3 startingLocation;

	// Use this for initialization
	void Start () {
		// Records the spawn position once, before any movement happens.
		startingLocation = this.transform.position;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
