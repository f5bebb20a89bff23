/*
 * Holds prefix and suffix buff templates and turns a randomly chosen eligible template into a
 * concrete gem buff with rolled values.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each pair of Min and Max fields is a range that createBuff rolls within.
/// </summary>
[System.Serializable]
public struct gemBuffraw {
    public string name;
    public int bufflevel;
    public bool isPrefix, isSuffix;
    public magicType magic ;
    public float durabilityPerBuffMin, durabilityPerBuffMax;
    public float damageBuffPerMin, damageBuffPerMax;
    public int damageBuffMinMin, damageBuffMinMax;
    public int damageBuffMaxMin, damageBuffMaxMax;
    public int castingLevelBuff;
    public int manaSaveMin, manaSaveMax;
    public int extraRuneSlots;

    public gemBuff createBuff() {
        gemBuff newGemBuff = default(gemBuff);
        newGemBuff.name = name;
        if (isPrefix) newGemBuff.prefix = true;
        if (isSuffix) newGemBuff.suffix = true;

        newGemBuff.magic = magic;
        // Float ranges can return either end. The integer rolls below never return their Max, and
        // a range with equal ends always gives that value.
        newGemBuff.durabilityBuffPer = Random.Range(durabilityPerBuffMin, durabilityPerBuffMax);
        newGemBuff.damageBuffPer = Random.Range(damageBuffPerMin, damageBuffPerMax);
        newGemBuff.damageBuffMin = Random.Range(damageBuffMinMin, damageBuffMinMax);
        newGemBuff.damageBuffMax = Random.Range(damageBuffMaxMin, damageBuffMaxMax);
        newGemBuff.castingLevelBuff = castingLevelBuff;
        newGemBuff.manaSave = Random.Range(manaSaveMin, manaSaveMax);
        newGemBuff.extraRuneSlots = extraRuneSlots;
        return newGemBuff;
    }

}
public class gemModifierManager : MonoBehaviour {
    public List<gemBuffraw> prefixes = new List<gemBuffraw>();
    public List<gemBuffraw> suffixes = new List<gemBuffraw>();

    

    public gemBuff getPrefix(int magicLevel) {
        // Templates whose bufflevel is at most magicLevel are eligible, and one is picked
        // uniformly. If none qualifies, Range(0,0) gives 0 and indexing the empty list throws.
        List<gemBuffraw> availablePrefixes = prefixes.FindAll(entry => magicLevel >= entry.bufflevel);

        return availablePrefixes[Random.Range(0, availablePrefixes.Count)].createBuff();
    }
    public gemBuff getSuffix(int magicLevel) {
        List<gemBuffraw> availableSuffixes = suffixes.FindAll(entry => magicLevel >= entry.bufflevel);
        return availableSuffixes[Random.Range(0, availableSuffixes.Count)].createBuff();
    }
}
