/*
 * Finds objects whose colliders lie within distance of this transform and within a cone around its
 * forward direction, optionally keeping only given tags.
 */
using System.Collections.Generic;
using UnityEngine;

public class visionCone : MonoBehaviour
{
    public float angle = 0;
    public float distance = 0;
    public int smoothness = 16;




    public List<GameObject> gameObjectsInVisionCone()
    {
        List<GameObject> gosInCone = new List<GameObject>();
        foreach (Collider col in Physics.OverlapSphere(transform.position, distance))
        {
            // Half the angle is allowed on each side of forward, so an angle of 90 keeps objects
            // up to 45 degrees off forward. The test uses each collider's transform position.
            if (Vector3.Angle(transform.forward, col.transform.position - transform.position) <= angle / 2)
                gosInCone.Add(col.gameObject);
        }
        return gosInCone;
    }

    public List<GameObject> gameObjectsInVisionConeWithTags(List<string> tags)
    {
        List<GameObject> gos = this.gameObjectsInVisionCone();

        // Iterates over a copy so entries can be removed from gos during the loop.
        foreach (GameObject go in gos.ToArray()) //we need to prune out any gameobjects that don't have a tag that we care about!
        {
            if (!tags.Contains(go.tag))
            {
                gos.Remove(go);
            }
        }

        return gos;

    }



}
