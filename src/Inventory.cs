/*
 * Keeps items as itemData records and destroys their scene objects on storage. It respawns them at
 * spawnLocation through the ItemSpawnManager on the DataManager-tagged object. An offset cursor
 * steps through the list with wraparound for browsing and spawning.
 */
using System.Collections.Generic;
using UnityEngine;

public class Inventory : MonoBehaviour
{
    public static GameObject ItemSpawnManager;
    public List<itemData> items = new List<itemData>();
    public float maxInventoryWeight = 250f;
    public int maxItems = 35;
    public Transform spawnLocation;
    int offset = 0;

    // Update is called once per frame
    void Update()
    {
        // The static reference is shared by every inventory and looked up each frame until found.
        if(ItemSpawnManager == null) ItemSpawnManager = GameObject.FindGameObjectWithTag("DataManager");
    }

    public bool okToStoreItem(itemData item) {
         // Both limits count the new item: with 240 stored and a weight of 10, the total of 250 is
         // still allowed.
         if(item.weight + getCurrentWeight() <= maxInventoryWeight && !(items.Count + 1 > maxItems)) {
            return true;
        }
        return false;
    }

    public void storeItem(GameObject itemToStore) {
        items.Add(itemToStore.GetComponent<Item>().data);
        // DestroyImmediate removes the object at once; only its data record is kept.
        DestroyImmediate(itemToStore);
    }


    public void storeItem(Item itemToStore) {
        items.Add(itemToStore.data);
        DestroyImmediate(itemToStore.gameObject);
    }

    public void spawnItemAtOffset() {
        spawnItem(offset);
    }
    /// <summary>
    /// itemToSpawn must be a valid index. A stack loses one unit, and its last unit removes the
    /// entry, which shifts later indices down by one; an offset left past the end wraps to 0.
    /// </summary>
    public void spawnItem(int itemToSpawn) {
        if(ItemSpawnManager != null && items != null) {
            ItemSpawnManager.GetComponent<ItemSpawnManager>().spawnObject(items[itemToSpawn].name, spawnLocation, items[itemToSpawn]);
            if (items[itemToSpawn].amountInStack > 1) {
                items[itemToSpawn].amountInStack--;
            } else items.RemoveAt(itemToSpawn);
            if (offset >= items.Count) offset = 0;
        }
    }
    public float getCurrentWeight() {
        float weightCounter = 0;
        foreach (itemData item in items) {
            weightCounter += item.weight;
        }
        return weightCounter;
    }

    public void incrementOffset() {
        offset++;
        if (offset >= items.Count) offset = 0;
    }
    public void decrementOffset() {
        offset--;
        // With an empty list this leaves the offset at -1.
        if (offset < 0) offset = items.Count - 1;
    }
    public itemData getItemAtOffset(int off) {
        if (items.Count == 0)  return null;
       // Wraps by adding or subtracting the count until in range: with 5 items, -2 maps to 3 and
       // 12 maps to 2.
       if (off < 0) return getItemAtOffset(off + items.Count);
         if (off >= items.Count) return getItemAtOffset(off - items.Count);
        return items[off];

    }


}
