using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// This is where the gameObject that gets hit ends up updating its hp.
/// </summary>

[System.Serializable]
public class hitbox : MonoBehaviour
{
    public static bool hitboxDebug = false;

    public bool debugThisHitbox = false;

    public damagableGameObject dGameObj;

    public bool isBackstabArea = false;

    public List<Armor> armors;

    public string where;
    Renderer myRenderer;
    // Start is called before the first frame update
    public void Start()
    {
        myRenderer = this.GetComponent<Renderer>();
        // The hitbox mesh is visible only when the static debug flag is set at Start.
        myRenderer.enabled = hitboxDebug;
    }

    // Update is called once per frame
    public void Update()
    {

    }

    void OnTriggerEnter(Collider other)
    {


        if (debugThisHitbox)
            Debug.Log("OnTriggerEntered: " + this.name + " other: " + other.name);
        if (!dGameObj.isDead() && other.tag == "weapon")
        {
            if (debugThisHitbox)
                Debug.Log("weapon " + other.name + " has entered a hitbox " + this.name);
            //if we collide with a weaponHitbox (which is what the hitboxes on a creature are called) then we need to get some damage done to us, even if the weapon is not actively attacking, we  care if it enters our trigger area.

            Weapon otherWeapon = other.GetComponent<Weapon>();
            // An AI's weapon touching another AI's hitbox causes no damage.
            if (otherWeapon != null && dGameObj.isAI && otherWeapon.isAIWeapon) //making sure these are not weapons either held by an AI enemy
            {
                if(debugThisHitbox)
                    Debug.Log("AI bumped itself.");
            }
            else
            {

                // This skips hits from the creature's own weapon, matched by GameObject name.
                if (otherWeapon != null && otherWeapon.playerObject.name == dGameObj.name) //solving bullets hitting the player
                    return;

                // Only weapons moving at 3 or more, or those flagged to override, deal damage, so
                // gentle contact is ignored.
                if (otherWeapon != null && (otherWeapon.getSpeed() >= 3.0f || otherWeapon.overrideSpeedRequirement) )
                {

                    sDamage rawDam = otherWeapon.GetSDamage();       //this is where we read the ammount of damage
                    float finalMultiplier = 1.0f;

                    // The multiplier is chosen by material instance name and applied to rawDam below.
                    switch (this.gameObject.GetComponent<Renderer>().material.name)
                    {

                        case ("Half (Instance)"):
                            if (debugThisHitbox)
                                Debug.Log(".5x Damage Hitbox");
                            finalMultiplier = 0.5f;
                            break;
                        case ("Full (Instance)"):
                            if (debugThisHitbox)
                                Debug.Log("1x Damage Hitbox");
                            finalMultiplier = 1.0f;
                            break;

                        case ("OneAndAHalf (Instance)"):
                            if (debugThisHitbox)
                                Debug.Log("1.5x Damage Hitbox");
                            finalMultiplier = 1.5f;
                            break;

                        case ("Double (Instance)"):
                            if (debugThisHitbox)
                                Debug.Log("2x Damage Hitbox");
                            finalMultiplier = 2.0f;
                            break;

                        case ("Shield (Instance)"):
                            if (debugThisHitbox)
                                Debug.Log("HIT A SHIELD!");
                            // A shield hit also delays the attacker's next swing: rawDam is read
                            // above, so the delay falls on the swing after this one.
                            otherWeapon.delayNextAttack();
                            finalMultiplier = 0.5f;
                            break;
                        default:
                            finalMultiplier = 1.0f;
                            break;
                    }


                    if (debugThisHitbox)
                        Debug.Log("(S) HITBOX:  Multiplier is "+ finalMultiplier + ":" + this.gameObject.GetComponent<Renderer>().material.name);
                    rawDam.damage = (int)(rawDam.damage * finalMultiplier);

                    if (debugThisHitbox)
                        Debug.Log(rawDam.ToString());
                    // An empty where skips the typed path and the hit animations, and subtracts
                    // the damage directly.
                    if(where != "")
                    {
                        dGameObj.TakeDamage(rawDam, where); //where is used to check Armor + Damage Reduction, and also called for a description for existing animations (takeDamage&headshot&sword&silver&fire)
                    }
                    else
                    {
                        dGameObj.takeDamage(rawDam.damage);
                    }
                }

            }
        }
    }

    /// <summary>
    /// Deals a fixed 5 damage through the same routing as a real hit.
    /// </summary>
    public void simulateHit()
    {
        if (where != "")
        {
            dGameObj.TakeDamage(5, where); //where is used to check Armor + Damage Reduction, and also called for a description for existing animations (takeDamage&headshot&sword&silver&fire)
        }
        else
        {
            dGameObj.takeDamage(5);
        }
    }

}
