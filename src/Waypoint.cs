/*
 * Marks a point on an AI route, hiding its renderer at start, listing weighted follow-on waypoints
 * and testing whether a position has reached it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Waypoint : MonoBehaviour
{
	public string actionToPerformOnArrival;
	public int chanceWeight;
	public List<Waypoint> nextWaypoints;
    private Renderer rend;
	public AItype AllowedAI;
	public bool isTemporary = false;

    public void Start()
    {
        rend=GetComponent<Renderer>();
        rend.enabled=false;
    }

	private int getTotalDecisionWeight()
	{
		// Adds up the follow-on weights, e.g. weights 3 and 1 give 4; an empty list gives 0.
		int value=0;
		foreach(Waypoint wp in nextWaypoints)
		{
			value+=wp.chanceWeight;
		}
		return (value);
	}
	public bool arrived(Vector3 position)
	{
		if(Vector3.Distance(gameObject.transform.position, position)<1.5)//within 1.5 meter distance
		{
			return true;
		}
		else return false;
	}
	public bool arrived(Vector3 position, float distance)
	{
		if(Vector3.Distance(gameObject.transform.position, position)<distance)//within the given distance
		{
			return true;
		}
		else return false;
	}

}
