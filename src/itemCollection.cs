/*
 * Describes one weapon loadout: the objects to activate, an attack string and a distance band.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public struct itemCollection
{
    public string collectionName;
    public List<GameObject> loadoutObjects;
    public string attackString;
    public bool enabled;
    public float minDistance;
    public float maxDistance;

    public void enableLoadout()
    {
        foreach(GameObject go in loadoutObjects)
        {
            go.SetActive(true);
        }
    }

    public float getOptimalRange()
    {
        // Midpoint of the band; for example, 2 and 10 give 6.
        return (minDistance + ((maxDistance - minDistance)/2));
    }
}
