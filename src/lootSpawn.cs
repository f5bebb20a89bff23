/*
 * On start, rolls once against chanceToSpawnLoot as a percentage, then picks one spawnNode by
 * integer weight and instantiates it here.
 */
using UnityEngine;
using System.Collections.Generic;

public class lootSpawn : MonoBehaviour {


	public List<spawnNode> spawnables = new List<spawnNode>();
	private int totalChances = 0;
	public float chanceToSpawnLoot = 0;

	// Use this for initialization
	void Start () {
        float spawnOrNot = Random.Range(0f, 100f);

        if (spawnOrNot <= chanceToSpawnLoot) {
            for (int i = 0; i < spawnables.Count; i++) {
                totalChances += spawnables[i].chanceToSpawnThisNode;
            }

            int tmpWeight = 0;
            // Weighted pick: weights 1 and 3 give a total of 4, so rand 0 selects the first and 1
            // to 3 the second. With a total of zero, nothing spawns.
            int rand = Random.Range(0, totalChances);

            for (int i = 0; i < spawnables.Count; i++) {
                tmpWeight += spawnables[i].chanceToSpawnThisNode;
                if (tmpWeight > rand) {
                    Instantiate(spawnables[i].objectToSpawn, transform.position, Quaternion.identity);
                    break;
                }
            }
        }
    }
}
