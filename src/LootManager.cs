using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the loot table that chests roll on.
/// </summary>
public class LootManager : MonoBehaviour
{
    public List<LootEntry> lootEntries = new List<LootEntry>();

    /// <summary>
    /// Only entries whose treasureLevel is at or below level qualify, and one of them is picked by
    /// dropWeight. With weights 1 and 3, the second comes about three times in four. Returns null
    /// when nothing qualifies.
    /// </summary>
    public GameObject GetRandomLootByLevel(int level)
    {
        List<LootEntry> availableEntries = lootEntries.FindAll(entry => level >= entry.treasureLevel);

        float totalWeight = 0f;
        foreach (LootEntry entry in availableEntries)
        {
            totalWeight += entry.dropWeight;
        }
        if (totalWeight <= 0f)
            return null;

        float roll = Random.Range(0f, totalWeight);
        float tmpWeight = 0f;
        foreach (LootEntry entry in availableEntries)
        {
            tmpWeight += entry.dropWeight;
            if (entry.dropWeight > 0f && roll <= tmpWeight)
                return entry.itemPrefab;
        }
        return null;
    }
}
