/*
 * Spawns a random number of randomly chosen book prefabs in a row along the world x axis. Each
 * book is jittered in z, stretched along its local z and parented to this object.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultiBookSpawner : MonoBehaviour
{
    public float offsetBetweenBooks = 0.055f;
    public float zPosJitter = 0.025f;
    public float zScaleRange = 0.15f;

    public int minNumBooks = 1;
    public int maxNumBooks = 10;

    public List<GameObject> books = new List<GameObject>();

    public bool spawn = false;

    // Start is called before the first frame update
    void Start()
    {
        if(spawn)
            spawnBooks();

    }

    /// <summary>
    /// Throws if books is empty.
    /// </summary>
    GameObject getRandomBook()
    {
        return books[Random.Range(0, books.Count)];
    }

    public void spawnBooks()
    {
        // The int overload of Random.Range excludes its maximum, so with the defaults 1 and 10
        // this yields 1 to 9 books.
        int newBooks = Random.Range(minNumBooks, maxNumBooks);
        Vector3 spawnPos;

        for(int i = 0; i < newBooks; ++i)
        {
            spawnPos = gameObject.transform.position;
            spawnPos += new Vector3(offsetBetweenBooks * i, 0, Random.Range(-zPosJitter, zPosJitter));

            GameObject cur = Instantiate(getRandomBook(), spawnPos, Quaternion.Euler(-90,0,0));
            cur.transform.localScale += new Vector3(0, 0, Random.Range(0, zScaleRange));
            cur.transform.parent = transform;
        }
    }
}
