using System.Collections.Generic;
using UnityEngine;

public class visionCone : MonoBehaviour
{
    public float angle = 0;
    public float distance = 0;
    public int smoothness = 16;




    /// <summary>
    /// Always returns an empty list, so callers currently see nothing.
    /// </summary>
    public List<GameObject> gameObjectsInVisionCone()
    {
        List<GameObject> gosInCone = new List<GameObject>();

        return gosInCone;
    }

    public List<GameObject> gameObjectsInVisionConeWithTags(List<string> tags)
    {
        List<GameObject> gos = this.gameObjectsInVisionCone();

        // Calling Remove while foreach walks the same list throws InvalidOperationException once
        // the list is non-empty.
        foreach (GameObject go in gos) //we need to prune out any gameobjects that don't have a tag that we care about!
        {
            if (!tags.Contains(go.tag))
            {
                gos.Remove(go);
            }
        }

        return gos;

    }



}
