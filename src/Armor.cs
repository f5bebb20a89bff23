/*
 * Turns incoming typed damage into reduced damage, scaling the reduction by the remaining
 * durability ratio and wearing durability down by the amount absorbed.
 */
using UnityEngine;

public class Armor : Item {
   
    public armorType type;
    public pDamage reductionPercentages;
    

    public float armorEffectiveness() {
        return data.cur_durability / data.max_durability;
    }

    private sDamage reduceDamage(sDamage incomingDamageByType) {

        sDamage result = incomingDamageByType.applyDamageReduction(armorEffectiveness(), reductionPercentages);
        // The absorbed amount is the incoming total minus what the reduced result still carries.
        int damageTaken = incomingDamageByType.damage - result.TypeToDamage();

        data.cur_durability -= damageTaken;
        if (data.cur_durability <= 0) breakArmor();
       return result;
    }

    public void breakArmor() {
    }
}
