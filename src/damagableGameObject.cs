/*
 * Base class for anything with hit points. takeDamage subtracts non-negative amounts, and isDead
 * reports HP at or below zero. The two TakeDamage overloads are empty hooks for subclasses to
 * override.
 */
using UnityEngine;

public class damagableGameObject : MonoBehaviour
{

    public bool isAI = false;
    public int curHP;
    public int maxHP;
    public int damageReduction;
    public pDamage damageProfile;
    public int baseRegen;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }


    public void takeDamage(int amount)
    {
        Debug.Log(this.transform.name + " is taking " + amount + " damage.");
        // Negative amounts are ignored rather than healing.
        if (amount >= 0)
            curHP -= amount;
    }

    public virtual void TakeDamage(int amount, string where)
    {

    }

    public virtual void TakeDamage(sDamage damageByType, string where)
    {

    }

    public bool isDead()
    {
        if (curHP <= 0)
        {
            return true;
        }
        else
            return false;
    }

}
