/*
 * Animates a chest lid between closed and open over openTime and closeTime, rotating Hinge between
 * zero and the configured Euler angles and playing a sound as each move starts. interact toggles
 * the chest only from a resting state, while Update advances the timer each frame. The first time
 * the lid reaches fully open, each spawn location rolls once for loot drawn from lManager at
 * treasureLevel.
 */
using UnityEngine;
using System.Collections.Generic;

public class lootChest : InteractableGameObject {

	public float spawnChance = 0.25f;
	public int treasureLevel;
	public LootManager lManager;
	public List<Transform> spawnLocations;
	public float openTime = 3f;
	public float closeTime = 1.5f;

	public float xRotation = 0f;
	public float yRotation = 0f;
	public float zRotation = 0f;
	
	public GameObject Hinge;
	
	/// <summary>
	/// Update handles only opening and closing; closed and open are resting states.
	/// </summary>
	private containerState State = containerState.closed;
	private containerState lastState = containerState.closed;
	private float timer = 0f;
	public bool hasBeenLooted = false;
	public bool DEBUG = false;

	public AudioSource asrc;
	public AudioClip openingSound;
	public AudioClip closingSound;

	// Use this for initialization
	void Start () {	
    }

    // Update is called once per frame
    void Update () {
        switch (State) {
            case containerState.opening:
                timer += Time.deltaTime;

                if (timer >= openTime) {
                    Hinge.transform.rotation = Quaternion.Euler(xRotation, yRotation, zRotation);
                    State = containerState.open;
                } else {
                    // Angles scale linearly with elapsed time: with openTime 3 and timer 1.5, each
                    // angle is half its target.
                    float time_fraction = (timer / openTime);
                    Hinge.transform.rotation = Quaternion.Euler(time_fraction * xRotation, time_fraction * yRotation, time_fraction * zRotation);
                }

                // Reached only on the frame the lid finishes opening, so spawnLoot runs once per
                // completed opening, and hasBeenLooted then limits loot to the first one.
                if (State == containerState.open) {
                    // do spawn things
                    spawnLoot();
                }

                break;
            case containerState.closing:
                timer += Time.deltaTime;

                if (timer >= closeTime) {
                    Hinge.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
                    State = containerState.closed;
                } else {
                    // Mirror of opening: the angles fall linearly from the targets to zero.
                    float time_fraction = (timer / closeTime);
                    Hinge.transform.rotation = Quaternion.Euler(
                        xRotation - (time_fraction * xRotation),
                        yRotation - (time_fraction * yRotation),
                        zRotation - (time_fraction * zRotation)
                        );
                }

                break;
        }
	}
	
	public override void interact()
	{
		base.interact();
		// openChest sets opening, not open, so the second check cannot also fire on the same call;
		// while the lid is moving, interact changes nothing here.
		if(State == containerState.closed)
			openChest();
		if(State == containerState.open)
			closeChest();
	}

	public void openChest()
	{
		if(State != containerState.open)
		{
			timer = 0f;
			State = containerState.opening;
			asrc.clip = openingSound;
			asrc.Play();
		}
	}

	public void closeChest()
	{
		if(State != containerState.closed)
		{
			timer = 0f;
			State = containerState.closing;
			asrc.clip = closingSound;
			asrc.Play();
		}
	}

	private void spawnLoot()
	{
		if(!hasBeenLooted)
		{
			hasBeenLooted = true;

			foreach(Transform trans in spawnLocations)
			{
				float rand = Random.Range(0f, 1f);

                if (DEBUG) Debug.Log(this.transform.name + " rolled " + rand + " and needs a " + spawnChance + ".");
				// Each location rolls on its own: with spawnChance 0.25, each has about a
				// one-in-four chance.
				if(rand <= spawnChance)
				{
					GameObject objToSpawn = lManager.GetRandomLootByLevel(this.treasureLevel);
				
					if(objToSpawn)
					{
                        if (DEBUG) Debug.Log("Spawning a " + objToSpawn.name + "!");
						GameObject obj = Instantiate(objToSpawn, trans.position, trans.rotation);

						// The spawned prefab must carry an Item component; its modifiers are
						// generated from treasureLevel.
						obj.GetComponent<Item>().generateModifiers(this.treasureLevel, 0f, 1f);
					}
                    else
                    {
                        if (DEBUG) Debug.Log("Loot was NULL!");
                    }
				}
			}
		}
        else
        {
            if (DEBUG) Debug.Log(this.transform.name + " was already looted!");
        }
	}
}
