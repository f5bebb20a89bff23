/*
 * Instantiates item prefabs by name under a given transform, optionally giving the new instance
 * stored item data. It can also group its prefabs into treasure levels by each item's
 * TreasureLevel.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LootEntry
{
    public string name;
    public GameObject itemPrefab;
    public float dropWeight = 1f;
    public int treasureLevel = 0;

    public LootEntry(string n, GameObject prefab, float weight, int tLevel)
    {
        name = n;
        itemPrefab = prefab;
        dropWeight = weight;
        this.treasureLevel = tLevel;
    }
}


public class ItemSpawnManager : MonoBehaviour
{
    public List<GameObject> gameObjects = new List<GameObject>();
    public List<treasureLevel> treasureLevels = new List<treasureLevel>();
    int currentNumberOfItems = 0;
    // Start is called before the first frame update
    private void Start()
    {
        currentNumberOfItems = gameObjects.Count;
    }

    public GameObject getGameObjectSpawnableByName(string name)
    {
        foreach (GameObject gameObject in gameObjects)
        {
            // The first prefab with a matching name wins; no match gives null, which Instantiate
            // rejects with an exception.
            if (gameObject.name == name) return gameObject;
        }
        return null;
    }

    public void spawnObject(string name, Transform location)
    {
        Instantiate(getGameObjectSpawnableByName(name), location);
        
    }
    public void spawnObject(string name, Transform location, itemData data)
    {
        GameObject temp = Instantiate(getGameObjectSpawnableByName(name), location);
        // Data is set after Instantiate, so the instance's Awake has already run with the prefab's
        // data. Its Start, such as Weapon's library lookup, sees the stored record.
        temp.GetComponent<Item>().data = data;

    }

    void parseTreasureLevels()
    {
        foreach (GameObject obj in gameObjects)
        {
            bool levelExists = false;
            // A prefab is added to every existing level with its TreasureLevel, and a new level is
            // made only when none matched.
            for (int i = 0; i < treasureLevels.Count; i++)
            {
                if (treasureLevels[i].tLevel == obj.GetComponent<Item>().data.TreasureLevel)
                {
                    levelExists = true;
                    treasureLevels[i].gameObjects.Add(obj);
                }

            }
            if (!levelExists)
            {
                treasureLevel newLevel = new treasureLevel();
                newLevel.tLevel = obj.GetComponent<Item>().data.TreasureLevel;
                newLevel.gameObjects.Add(obj);
                treasureLevels.Add(newLevel);
            }
        }
    }

    public void spawnByTreasureClass(int treasureClass)
    {
        

    }

}
